/*
 * Shows queued modal pop-ups on one overlay panel, each with a title and either selectable buttons
 * or input call-outs laid out vertically or horizontally. The static ShowNewPopUp overloads all go
 * through CreatePopup, which builds a message, puts it at the front of the static Messages queue,
 * and pushes the panel or reuses it if it is already stacked. OnButtonPopUpLoadComplete then
 * starts SwapPopupMessage, which rebuilds the buttons and input bindings from Messages[0].
 * CloseWindow removes the shown message and either shows the next one or pops the panel. Update
 * performs the deferred layout and throttles stick navigation, and the static loader methods must
 * resolve the call-out prefab before any button can be added.
 */
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    public class GenericPopUpViewController : ViewController
    {
        #region constants
        /// <summary>
        /// The spinner turns once per second, because Update scales this speed by the frame time.
        /// </summary>
        private const float ICON_SPINNER_SPEED = 360f; // deg/sec
        /// <summary>
        /// Dead zone for stick and d-pad navigation: the dominant axis must exceed 0.2 in magnitude
        /// to move the highlight.
        /// </summary>
        private const float MINIMUM_AXIS_VALUE = .200f;
        /// <summary>
        /// Resources-relative path of the call-out prefab, used by both the asynchronous and the
        /// blocking loader below.
        /// </summary>
        private const string GenericPopUpCallOutPrefabPath = "GUIPrefabs/GenericPopUp/GenericPopUpCallOut";
        #endregion

        #region UI variables
        public UILabel TitleLabel;
        /// <summary>
        /// The title exactly as passed in, before localization or formatting;
        /// IsPopupShowing(string) compares against it.
        /// </summary>
        public string RawTitle;
        public UISprite Background;
        /// <summary>
        /// Template cloned for each selectable button in Button mode; call-outs use the separately
        /// loaded call-out prefab instead.
        /// </summary>
        public GameObject GenericPopUpButtonPrefab;
        public GameObject LoadingIconSpinner;
        #endregion

        #region supporting data
        /// <summary>
        /// Buttons of the current message in display order; buttonIndex indexes into this list, and
        /// ClearButtons empties it before each message is shown.
        /// </summary>
        List<GenericPopUpButton> buttons = new List<GenericPopUpButton>();
        /// <summary>
        /// Call-outs of the current message; the realign methods position them, but Axis never
        /// navigates them.
        /// </summary>
        List<GenericPopUpCallOut> callouts = new List<GenericPopUpCallOut>();
        /// <summary>
        /// Parent for created buttons; when it is unassigned, the controller's own transform is
        /// used.
        /// </summary>
        public Transform ButtonRoot;
        private ButtonAlignment alignment;
        /// <summary>
        /// Time since the last navigation step; once it passes WidgetPanel.SCROLL_TIME_TAP, Update
        /// lifts the lockout and keeps the remainder.
        /// </summary>
        private float inputScrollTimer;
        /// <summary>
        /// Set false after each navigation step, which blocks further Axis moves until the timer in
        /// Update sets it true again.
        /// </summary>
        private bool isReadyForInput = true;
        /// <summary>
        /// Dirty flag: AddNewButton sets it and Update lays the buttons out on a later frame, so
        /// buttons added in a row are positioned once, with the alignment assigned after they were
        /// created.
        /// </summary>
        private bool buttonsNeedRealigning = true;
        private int buttonIndex;
        /// <summary>
        /// Size of the first button created. Later buttons and ClearButtons leave it unchanged, and
        /// it sets the spacing of every button.
        /// </summary>
        private Vector2 buttonSize;
        /// <summary>
        /// Shared by all instances. Index 0 is the message on screen, and CreatePopup inserts at
        /// the front, so a new pop-up covers the current one, which comes back once the newer one
        /// closes.
        /// </summary>
        public static List<GenericPopUpMessageData> Messages = new List<GenericPopUpMessageData>();
        /// <summary>
        /// The message last taken from the front of the queue; CloseWindow removes exactly this
        /// entry.
        /// </summary>
        private static GenericPopUpMessageData currentMessage;
        /// <summary>
        /// Copied from the current message when it is shown, and invoked by CloseWindow when that
        /// message closes.
        /// </summary>
        public Action onClose;
        /// <summary>
        /// Undefined until the first message is shown; in that state Invoke only plays a sound.
        /// </summary>
        private GenericPopUpMode mode = GenericPopUpMode.Undefined;
        /// <summary>
        /// Cached call-out prefab. The field below holds a pending asynchronous load, and
        /// GetPrefabFromLoader moves a finished load into this cache.
        /// </summary>
        private static GameObject genericPopUpCallOutPrefab = null;
        private static ResourceRequest genericPopUpCallOutAsync = null;
        /// <summary>
        /// Read each time a message is shown, to show or hide the spinner.
        /// </summary>
        public static bool ShowLoadingIcon = false;
        /// <summary>
        /// When set, Update maps the arrow keys, Return and Escape onto the same handlers as
        /// controller input; CloseWindow clears it whenever it pops the panel.
        /// </summary>
        public static bool allowKeyboardControls = false;
        /// <summary>
        /// Button mode gives highlighted buttons that are confirmed with A, CallOut mode binds each
        /// entry to its own input, and Undefined is the initial state.
        /// </summary>
        public enum GenericPopUpMode
        {
            Button,
            CallOut,
            Undefined
        }

        /// <summary>
        /// Chooses both the layout direction and which stick axis moves the highlight.
        /// </summary>
        public enum ButtonAlignment
        {
            Vertical,
            Horizontal
        }
        #endregion

        #region IWidget
        /// <summary>
        /// Only hides the spinner, and the iterator finishes at once; SwapPopupMessage shows the
        /// spinner again when ShowLoadingIcon is set.
        /// </summary>
        public override System.Collections.IEnumerator Init()
        {


            if (this.LoadingIconSpinner != null)
            {
                this.LoadingIconSpinner.gameObject.SetActive(false);
            }
            yield break;
        }
        #endregion

        #region Asset loading
        /// <summary>
        /// Starts a background load only when nothing is cached or in flight, so repeated calls
        /// issue no duplicate requests. GetPrefabFromLoader must be polled afterwards to pick up
        /// the result.
        /// </summary>
        public static void LoadGenericPopupPrefab()
        {
            if (genericPopUpCallOutAsync == null && genericPopUpCallOutPrefab == null)
            {
                genericPopUpCallOutAsync = Resources.LoadAsync(GenericPopUpCallOutPrefabPath, typeof(GameObject));
            }
        }

        /// <summary>
        /// Loads synchronously behind the same guard, so it does nothing while an asynchronous load
        /// is pending; GetPrefabFromLoader still collects that load.
        /// </summary>
        public static void LoadGenericPopupPrefabBlocking()
        {
            if (genericPopUpCallOutAsync == null && genericPopUpCallOutPrefab == null)
            {
                genericPopUpCallOutPrefab = Resources.Load(GenericPopUpCallOutPrefabPath, typeof(GameObject)) as GameObject;
            }
        }

        /// <summary>
        /// Drops both references, so the next load call starts a fresh request; a load still in
        /// flight is no longer tracked.
        /// </summary>
        public static void ReleaseGenericPopupPrefab()
        {
            genericPopUpCallOutPrefab = null;
            genericPopUpCallOutAsync = null;
        }

        /// <summary>
        /// Returns true when the prefab is already cached, or when an asynchronous load has
        /// finished, in which case the asset is cached and the request cleared. Returns false while
        /// the load runs or when no load was started.
        /// </summary>
        public static bool GetPrefabFromLoader()
        {
            if (genericPopUpCallOutPrefab != null)
            {
                return true;
            }
            else if (genericPopUpCallOutAsync != null && genericPopUpCallOutAsync.isDone)
            {
                genericPopUpCallOutPrefab = genericPopUpCallOutAsync.asset as GameObject;
                genericPopUpCallOutAsync = null;
                return true;
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Creates the pop up.
        /// </summary>
        /// <param name="mode">Mode.</param>
        /// <param name="definitions">Definitions.</param>
        /// <param name="alignment">Alignment.</param>
        /// <param name="title">Title.</param>
        /// <param name="titleParams">Parameters inserted into the title.</param>
        /// <param name="localize">When true, the title is a localization key.</param>
        /// <param name="callback">Callback.</param>
        /// <param name="hasCloseWindowAction">When true, the window can be closed outside of the callbacks.</param>
        private static void CreatePopup(GenericPopUpMode mode, List<object> definitions, ButtonAlignment alignment, string title, List<string> titleParams, bool localize, Action callback, bool hasCloseWindowAction = true)
        {
            // Any static loading screen is hidden first, whether the panel is pushed or reused.
            StaticLoadingScreen.SetVisible(false);

            // name this message
            GenericPopUpMessageData itemToAdd = new GenericPopUpMessageData();
            itemToAdd.mode = mode;
            itemToAdd.alignment = alignment;

            // rawTitle keeps the string as given, a localization key or a format string, while
            // title is replaced below by the text that is displayed.
            itemToAdd.title = itemToAdd.rawTitle = title;

            itemToAdd.onClose = callback;

            itemToAdd.titleParams = titleParams;
            itemToAdd.localize = localize;
            itemToAdd.hasCloseWindowAction = hasCloseWindowAction;
            /////////////////////////////////
            // POPUP BUTTON STUFF
            ////////////////////////////////

            if (itemToAdd.mode == GenericPopUpMode.Button)
            {
                // Definitions arrive as object and are cast back with 'as', so any entry of the
                // other data type becomes null in the typed list. Only the list that matches the
                // mode is filled.
                itemToAdd.buttonDefinitions = definitions.ConvertAll<PopUpButtonData>(x => x as PopUpButtonData);
            }
            else if (itemToAdd.mode == GenericPopUpMode.CallOut)
            {
                itemToAdd.calloutDefinitions = definitions.ConvertAll<CallOutButtonData>(x => x as CallOutButtonData);
            }

            // A null or empty title skips both paths and is shown as is. A localized title is
            // treated as a key and looked up with titleParams; otherwise the string goes through
            // String.Format with titleParams.
            if (itemToAdd.localize)
            {
                if (!string.IsNullOrEmpty(itemToAdd.title))
                {
                    itemToAdd.title = LocalizedTextObject.GetLocalizedText(itemToAdd.title, itemToAdd.titleParams);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(itemToAdd.title))
                {
                    itemToAdd.title = String.Format(itemToAdd.title, itemToAdd.titleParams);
                }
            }

            // add my item into the queue
            Messages.Insert(0, itemToAdd);

            // If the panel is not on the overlay stack, it is pushed and OnButtonPopUpLoadComplete
            // runs as its load callback; otherwise the stacked panel is passed in directly.
            // Example: while A shows, showing B puts B first; closing B removes it, and A is
            // rebuilt.
            if (!WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.GenericPopUp))
            {
                WidgetOverlayStack.GetInstance().StartCoroutine(
                    WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.GenericPopUp, OnButtonPopUpLoadComplete));
            }
            else
            {
                Widget panel = WidgetOverlayStack.GetInstance().GetPanelInStack(RUGBY_SCREENS.GenericPopUp);
                OnButtonPopUpLoadComplete(panel);
            }
        }

        /// <summary>
        /// Call-out pop-up with a localized title key and parameters.
        /// </summary>
        public static void ShowNewPopUp(List<CallOutButtonData> calloutDefinitions, ButtonAlignment alignment, string title, List<string> titleParams, Action callback = null, bool hasCloseWindowAction = true)
        {
            CreatePopup(GenericPopUpMode.CallOut, calloutDefinitions.ConvertAll<object>(x => x), alignment, title, titleParams, true, callback, hasCloseWindowAction);
        }

        /// <summary>
        /// Same as above, without title parameters.
        /// </summary>
        public static void ShowNewPopUp(List<CallOutButtonData> calloutDefinitions, ButtonAlignment alignment, string title, Action callback = null, bool hasCloseWindowAction = true)
        {
            CreatePopup(GenericPopUpMode.CallOut, calloutDefinitions.ConvertAll<object>(x => x), alignment, title, null, true, callback, hasCloseWindowAction);
        }

        /// <summary>
        /// Call-out pop-up whose localize flag chooses between key lookup and String.Format; B can
        /// always close it.
        /// </summary>
        public static void ShowNewPopUp(List<CallOutButtonData> calloutDefinitions, ButtonAlignment alignment, string title, bool localize, Action callback = null)
        {
            CreatePopup(GenericPopUpMode.CallOut, calloutDefinitions.ConvertAll<object>(x => x), alignment, title, null, localize, callback);
        }

        /// <summary>
        /// Button pop-ups always localize the title and always bind B to close, since
        /// hasCloseWindowAction keeps its default.
        /// </summary>
        public static void ShowNewPopUp(List<PopUpButtonData> buttonDefinitions, ButtonAlignment alignment, string title, List<string> titleParams, Action callback = null)
        {
            CreatePopup(GenericPopUpMode.Button, buttonDefinitions.ConvertAll<object>(x => x), alignment, title, titleParams, true, callback);
        }

        public static void ShowNewPopUp(List<PopUpButtonData> buttonDefinitions, ButtonAlignment alignment, string title, Action callback = null)
        {
            CreatePopup(GenericPopUpMode.Button, buttonDefinitions.ConvertAll<object>(x => x), alignment, title, null, true, callback);
        }

        /// <summary>
        /// Starts SwapPopupMessage on the overlay stack's coroutine runner when a message is queued
        /// and the panel carries this controller. With an empty queue it closes the window, and a
        /// null menu is ignored.
        /// </summary>
        public static void OnButtonPopUpLoadComplete(Widget menu)
        {
            if (menu != null)
            {
                if (Messages.Count > 0)
                {
                    GenericPopUpViewController gpv = menu.GetComponent<GenericPopUpViewController>();
                    if (gpv != null)
                    {
                        WidgetOverlayStack.GetInstance().StartCoroutine(menu.GetComponent<GenericPopUpViewController>().SwapPopupMessage(menu));
                    }
                    else
                    {
                        // this is so while the game is booting up, we don't accidentally try to call popups
                        // resulting in null references
                    }
                }
                else
                {
                    CloseWindow();
                }
            }
        }

        /// <summary>
        /// This should invoke on teardown, in case the UI is interrupted by a scene change
        /// </summary>
        public void OnDestroy()
        {
            // Messages is static, so destroying the panel discards every pending pop-up, not only
            // this instance's.
            ClearMessageQueue();
        }

        /// <summary>
        /// Builds the shown pop-up from the front of the queue. Waiting one frame means it reads
        /// whichever message is first when it resumes; the checks below close the window if the
        /// panel was destroyed or the queue emptied in the meantime.
        /// </summary>
        private IEnumerator SwapPopupMessage(Widget menu)
        {
            yield return null;
            if (menu == null)
            {
                CloseWindow();
                yield break;
            }

            if (Messages == null
                || Messages.Count <= 0)
            {
                CloseWindow();
                yield break;
            }

            currentMessage = Messages[0];

            // Input bindings are cleared and rebuilt for each message. B is bound to CloseWindow
            // only when the message may be closed outside its callbacks.
            menu.ClearInputActions();
            menu.RegisterAction(InputType.aButton, Invoke);
            menu.RegisterAction(InputType.analogStickOne, Axis);
            menu.RegisterAction(InputType.dPad, Axis);
            if (currentMessage.hasCloseWindowAction)
            {
                menu.RegisterAction(InputType.bButton, CloseWindow);
            }

            // Destroys the previous message's objects and resets the highlight to the first
            // button.
            ClearButtons();

            mode = currentMessage.mode;
            // Each entry creates a button. Layout waits for Update through the dirty flag, but the
            // highlight on index 0 is applied now.
            if (mode == GenericPopUpMode.Button)
            {
                for (int i = 0; i < currentMessage.buttonDefinitions.Count; i++)
                {
                    AddNewButton(currentMessage.buttonDefinitions[i].ButtonText, currentMessage.buttonDefinitions[i].ButtonCallback);
                }
                UpdateHighlight();
            }
            else if (mode == GenericPopUpMode.CallOut)
            {
                // Each call-out also binds its own input through RegisterAction, after the reset
                // above.
                for (int i = 0; i < currentMessage.calloutDefinitions.Count; i++)
                {
                    AddNewButton(currentMessage.calloutDefinitions[i].ButtonText,
                        currentMessage.calloutDefinitions[i].InputButton,
                        currentMessage.calloutDefinitions[i].ButtonCallback);
                }
            }

            // Alignment is assigned after the buttons exist; the layout that reads it runs later
            // in Update, so the new alignment applies.
            alignment = currentMessage.alignment;
            TitleLabel.text = currentMessage.title;
            RawTitle = currentMessage.rawTitle;
            mode = currentMessage.mode;
            // Replaces the callback after CloseWindow has already run the closing message's one. A
            // message covered by a newer one gets its own callback back when it is shown again.
            onClose = currentMessage.onClose;

            LoadingIconSpinner.gameObject.SetActive(ShowLoadingIcon);
        }

        /// <summary>
        /// Overload that matches the input-action signature, so CloseWindow can be bound to the B
        /// button.
        /// </summary>
        public static void CloseWindow(InputData data)
        {
            CloseWindow();
        }

        /// <summary>
        /// Removes the shown message from the queue. If others remain, the current callback runs
        /// and the next message is built on the same panel, which is not popped. For the last
        /// message, a UI sound plays (Accept if the panel is selected, Back otherwise), the
        /// callback runs and the panel is popped. With no panel on the stack, only the pop and the
        /// keyboard reset happen.
        /// </summary>
        public static void CloseWindow()
        {
            Widget currentMenu = WidgetOverlayStack.GetInstance().GetPanelInStack(RUGBY_SCREENS.GenericPopUp);
            if (currentMenu != null)
            {
                Messages.Remove(currentMessage);
                if (Messages.Count > 0)
                {
                    GenericPopUpViewController _instance = currentMenu.GetComponent<GenericPopUpViewController>();
                    if (_instance != null
                        && _instance.onClose != null)
                    {
                        _instance.onClose();
                    }
                    OnButtonPopUpLoadComplete(currentMenu);
                    return;
                }
                else
                {
                    if (currentMenu.IsSelected)
                    {
                        GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent()
                        { SFXType = UiSfxManager.UIEventType.Accept });
                    }
                    else
                    {
                        GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent()
                        { SFXType = UiSfxManager.UIEventType.Back });
                    }
                    GenericPopUpViewController _instance = currentMenu.GetComponent<GenericPopUpViewController>();
                    if (_instance != null
                        && _instance.onClose != null)
                    {
                        _instance.onClose();
                    }
                }
            }

            // Reached after the last message closes, or when no panel is stacked.
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.GenericPopUp);
            allowKeyboardControls = false;
        }

        /// <summary>
        /// The returned Widget converts to bool through UnityEngine.Object's implicit conversion,
        /// so this is true while the panel is on the stack.
        /// </summary>
        public static bool IsPopupShowing()
        {
            return WidgetOverlayStack.GetInstance().GetPanelInStack(RUGBY_SCREENS.GenericPopUp);
        }

        /// <summary>
        /// Compares with RawTitle, the title before localization and formatting, so callers pass
        /// the same key or format string they used to create the pop-up.
        /// </summary>
        public static bool IsPopupShowing(string rawTitle)
        {
            Widget currentMenu = WidgetOverlayStack.GetInstance().GetPanelInStack(RUGBY_SCREENS.GenericPopUp);
            if (currentMenu != null)
            {
                GenericPopUpViewController _instance = currentMenu.GetComponent<GenericPopUpViewController>();

                if (_instance != null)
                {
                    return _instance.RawTitle == rawTitle;
                }
            }

            return false;
        }

        #region Monobehavior
        /// <summary>
        /// Each frame it spins the icon, counts down the navigation lockout, runs any deferred
        /// layout, and then handles keyboard input when that is enabled.
        /// </summary>
        public void Update()
        {
            float delta = Time.deltaTime;

            // Rotation about z scaled by frame time; at 60 fps that is about 6 degrees per frame.
            LoadingIconSpinner.transform.Rotate(new Vector3(0,0,-ICON_SPINNER_SPEED *delta));

            if (!isReadyForInput)
            {
                inputScrollTimer += delta;
                // The threshold is subtracted rather than the timer being reset, so any overshoot
                // carries over and shortens the next lockout.
                if (inputScrollTimer > WidgetPanel.SCROLL_TIME_TAP)
                {
                    inputScrollTimer -= WidgetPanel.SCROLL_TIME_TAP;
                    isReadyForInput = true;
                }
            }

            if (buttonsNeedRealigning)
            {
                buttonsNeedRealigning = false;

                RealignButtons();
            }

            if (allowKeyboardControls)
            {
                // Keys become synthetic InputData: the up and down arrows drive Axis, Return
                // confirms like an A press, and Escape closes. Only one key is handled per frame,
                // in that order of priority.
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    Axis(new InputData() { axis = Vector2.up, oldAxis = Vector2.zero });
                }
                else if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    Axis(new InputData() { axis = -Vector2.up, oldAxis = Vector2.zero });
                }
                else if (Input.GetKeyDown(KeyCode.Return))
                {
                    Invoke(new InputData() { type = InputType.aButton });
                }
                else if (Input.GetKeyDown(KeyCode.Escape))
                {
                    GenericPopUpViewController.CloseWindow();
                }
            }
        }
        #endregion

        #region Button functions
        /// <summary>
        /// Creates a selectable button from GenericPopUpButtonPrefab. Like the call-out version, it
        /// returns without adding anything unless the call-out prefab is cached or its load has
        /// finished.
        /// </summary>
        public void AddNewButton(string buttonText, GenericPopUpButton.ButtonCallBack callback)
        {
            if (genericPopUpCallOutPrefab == null && !GenericPopUpViewController.GetPrefabFromLoader())
            {
                return;
            }

            GameObject tempButton = Instantiate(GenericPopUpButtonPrefab) as GameObject;

            GenericPopUpButton button = tempButton.GetComponent<GenericPopUpButton>();
            button.Callback = callback;
            button.SetText(buttonText);

            // Setting the parent keeps the world scale, so local scale is reset to one.
            // Background's depth is then added to every widget in the button except the background
            // itself; example: background depth 10 lifts a child of depth 2 to 12.
            tempButton.transform.parent = ButtonRoot ? ButtonRoot : transform;
            tempButton.transform.localScale = Vector3.one;
            foreach (UIWidget widget in tempButton.GetComponentsInChildren<UIWidget>())
            {
                if (widget.gameObject != Background.gameObject)
                {
                    widget.depth += Background.depth;
                }
            }
            buttons.Add(button);
            // Only the first button's size is recorded, and later buttons are spaced by it too.
            if (this.buttonSize == Vector2.zero)
            {
                buttonSize = button.GetSize();
            }
            this.buttonsNeedRealigning = true;
        }

        /// <summary>
        /// Creates a call-out for a given input and registers the callback on this panel's Widget
        /// for that input, so pressing it runs the callback directly without Invoke.
        /// </summary>
        public void AddNewButton(string buttonText, InputType button, Action<InputData> callback)
        {
            if (genericPopUpCallOutPrefab == null && !GenericPopUpViewController.GetPrefabFromLoader())
            {
                return;
            }

            GameObject tempButton = Instantiate(genericPopUpCallOutPrefab) as GameObject;

            GenericPopUpCallOut callOut = tempButton.GetComponent<GenericPopUpCallOut>();
            callOut.Callback = callback;
            callOut.SetText(buttonText);
            callOut.SetButton(button);
            this.GetComponent<Widget>().RegisterAction(button, callback);

            tempButton.transform.parent = ButtonRoot ? ButtonRoot : transform;
            tempButton.transform.localScale = Vector3.one;
            foreach (UIWidget widget in tempButton.GetComponentsInChildren<UIWidget>())
            {
                if (widget.gameObject != Background.gameObject)
                {
                    widget.depth += Background.depth;
                }
            }
            callouts.Add(callOut);
            this.buttonsNeedRealigning = true;
        }
        #endregion

        #region private functions
        /// <summary>
        /// In Button mode the panel is popped first, then the highlighted button's callback runs.
        /// In other modes confirmation comes from the inputs bound to each call-out, so only the
        /// accept sound, which every mode plays, is heard.
        /// </summary>
        public void Invoke(InputData data)
        {
            if (mode == GenericPopUpMode.Button)
            {
                WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.GenericPopUp);
                buttons[buttonIndex].Invoke();
            }

            GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent()
            { SFXType = UiSfxManager.UIEventType.Accept });
        }

        /// <summary>
        /// Moves the highlight by one step per accepted input: the dominant axis must match the
        /// layout and pass the dead zone, and each move locks input until Update releases it.
        /// Example: a vertical layout with axis (0.1, -0.5) increments, so down moves to the next
        /// button.
        /// </summary>
        private void Axis(InputData data)
        {
            if (mode == GenericPopUpMode.CallOut)
            {
                return;
            }
            if (!isReadyForInput)
            {
                return;
            }
            float x = data.axis.x;
            float y = data.axis.y;
            if (alignment == ButtonAlignment.Vertical)
            {
                if (Mathf.Abs(x) < Mathf.Abs(y))
                {
                    if (y < -MINIMUM_AXIS_VALUE)
                    {
                        IncrementIndex();
                        isReadyForInput = false;
                    }
                    else if (y > MINIMUM_AXIS_VALUE)
                    {
                        DecrementIndex();
                        isReadyForInput = false;
                    }
                }
            }
            else if (alignment == ButtonAlignment.Horizontal)
            {
                // In horizontal layout, left decrements and right increments. An exact diagonal
                // such as (0.3, 0.3) fails both strict comparisons and is ignored in either
                // layout.
                if (Mathf.Abs(x) > Mathf.Abs(y))
                {
                    if (x < -MINIMUM_AXIS_VALUE)
                    {
                        DecrementIndex();
                        isReadyForInput = false;
                    }
                    else if (x > MINIMUM_AXIS_VALUE)
                    {
                        IncrementIndex();
                        isReadyForInput = false;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps around: with three buttons, index 2 goes to 0. The menu-down sound plays even when
        /// the index does not change.
        /// </summary>
        private void IncrementIndex()
        {
            GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent()
            { SFXType = UiSfxManager.UIEventType.MenuDown });

            ++buttonIndex;
            if (buttonIndex >= buttons.Count)
            {
                buttonIndex = 0;
            }
            UpdateHighlight();
        }

        /// <summary>
        /// Wraps around backwards: index 0 goes to the last button, for example 2 when there are
        /// three buttons.
        /// </summary>
        private void DecrementIndex()
        {
            GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent()
            { SFXType = UiSfxManager.UIEventType.MenuUp });

            --buttonIndex;
            if (buttonIndex < 0)
            {
                buttonIndex = buttons.Count - 1;
            }
            UpdateHighlight();
        }

        /// <summary>
        /// Called from Update when the dirty flag is set; it positions buttons and call-outs along
        /// the current alignment, then refreshes the highlight.
        /// </summary>
        private void RealignButtons()
        {
            if (alignment == ButtonAlignment.Horizontal)
            {
                RealignButtonsHorizontal();
            }
            else if (alignment == ButtonAlignment.Vertical)
            {
                RealignButtonsVertical();
            }
            UpdateHighlight();
        }

        /// <summary>
        /// Buttons are centred on x = 0, spaced 1.1 times the recorded width apart. Example: width
        /// 100 and three buttons give a spacing of 110, a total of 330, and x positions -110, 0 and
        /// 110.
        /// </summary>
        private void RealignButtonsHorizontal()
        {
            float totalSize = 0;
            float margins = buttonSize.x * 1.1f;

            if (buttons.Count > 0)
            {
                for (int i = 0; i < buttons.Count; i++)
                {
                    totalSize += margins;
                }

                for (int i = 0; i < buttons.Count; i++)
                {
                    buttons[i].transform.localPosition = new Vector3(margins / 2 - totalSize / 2 + (i) * (margins), 0, 0);
                }
            }

            // Call-outs are placed end to end from minus half the total width, each set at nextX
            // and then advanced by its own width, keeping its y and z. Example with no buttons:
            // widths 80 and 120 give a total of 200 and x positions -100 and -20.
            if (callouts.Count > 0)
            {
                for (int i = 0; i < callouts.Count; i++)
                {
                    totalSize += callouts[i].GetSize().x;
                }

                float nextX = -totalSize / 2;

                for (int i = 0; i < callouts.Count; i++)
                {
                    callouts[i].transform.localPosition = new Vector3(nextX,
                            callouts[i].transform.localPosition.y,
                            callouts[i].transform.localPosition.z);
                    nextX += callouts[i].GetSize().x;
                }
            }
        }

        /// <summary>
        /// Buttons stack downward, spaced 1.1 times the recorded height apart, starting at a
        /// quarter of the total minus half a spacing. Example: height 40 and three buttons give a
        /// spacing of 44, a total of 132, and y positions 11, -33 and -77.
        /// </summary>
        private void RealignButtonsVertical()
        {
            float totalSize = 0;
            float margins = buttonSize.y * 1.1f;
            if (buttons.Count > 0)
            {
                for (int i = 0; i < buttons.Count; i++)
                {
                    totalSize += margins;
                }

                for (int i = 0; i < buttons.Count; i++)
                {
                    buttons[i].transform.localPosition = new Vector3(0, -margins / 2 + (totalSize*.25f) - (i) * margins, 0);
                }
            }

            // Call-outs stack downward from y = 0, each lowered by its own height, and each one's
            // x is moved left by half its width from its current x.
            if (callouts.Count > 0)
            {
                for (int i = 0; i < callouts.Count; i++)
                {
                    totalSize += callouts[i].GetSize().y;
                }
                Vector2 size;
                float nextY = 0;
                for (int i = 0; i < callouts.Count; i++)
                {
                    size = callouts[i].GetSize();
                    callouts[i].transform.localPosition = new Vector3(
                        callouts[i].transform.localPosition.x - size.x / 2f,
                        nextY,
                        callouts[i].transform.localPosition.z);
                    nextY -= size.y;
                }
            }
        }

        /// <summary>
        /// Only the button at buttonIndex is highlighted; call-outs are not affected.
        /// </summary>
        private void UpdateHighlight()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].EnableHighlight(i == buttonIndex);
            }
        }

        /// <summary>
        /// Empties the shared queue without closing the panel.
        /// </summary>
        public static void ClearMessageQueue()
        {
            Messages.Clear();
        }

        #region Clean up
        /// <summary>
        /// Destroys every button and call-out of the current message and returns the highlight to
        /// the first entry; buttonSize keeps its value.
        /// </summary>
        public void ClearButtons()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                Destroy(buttons[i].gameObject);
            }
            for (int i = 0; i < callouts.Count; i++)
            {
                Destroy(callouts[i].gameObject);
            }
            buttons.Clear();
            callouts.Clear();
            buttonIndex = 0;
        }
        #endregion
        #endregion
    }
}
