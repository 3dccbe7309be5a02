/*
 * A MonoBehaviour that tracks four independent indicators (full-screen loading, loading icon,
 * saving, please-wait) as flags. Its GameObject stays active while any flag is set and is
 * deactivated when the last one clears. Static SetVisible updates one flag, then calls
 * ShowLoadingScreen or HideLoadingScreen; only the full-screen type toggles the background, logo
 * and tips. Saving has a minimum on-screen time: a hide that arrives early is remembered and
 * completed by Update. Visibility changes are announced with LoadingScreenVisibilityChange events,
 * and coroutines pick a random tip and load a mode-specific background texture.
 */
namespace PELRILOR.Rugby
{
    using Rugby.GameEvents;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class StaticLoadingScreen : MonoBehaviour
    {
        /// <summary>
        /// Resources paths for the background texture; UpdateBackgroundImage uses the world cup one
        /// only for WORLD_CUP mode.
        /// </summary>
        private const string normalBackgroundPath = "GUIPrefabs/Background/background";
        private const string worldCupBackgroundPath = "GUIPrefabs/Background/background_RWC";
        /// <summary>
        /// Seconds, compared against Time.time in Update; for example, saving shown at 10.0 and
        /// hidden at 10.4 stays up until the first frame after 11.0.
        /// </summary>
        public const float MinSaveIconTimeOnScreen = 1f;

        /// <summary>
        /// Starts at the enum's default value, so a SetMode call with that value loads no
        /// background.
        /// </summary>
        private FrontEndDataManager.GameModes currentMode;
        private UITexture background;
        private GameObject logo;
        /// <summary>
        /// This flag and the three below, one per LoadIconType, are the state that decides whether
        /// the GameObject stays active.
        /// </summary>
        private bool loadingScreenActive;
        private bool savingIconActive;
        private bool loadingIconActive;
        private bool pleaseWaitIconActive;
        /// <summary>
        /// Receives the text asked for a non-saving indicator while saving is active;
        /// ClearAllLoadingIcons resets it to the loading key.
        /// </summary>
        private string pendingIconText = "STR_LOADING";
        /// <summary>
        /// Time.time when saving was last shown; each new show restarts it.
        /// </summary>
        private float saveIconTimerStartTime;
        /// <summary>
        /// Set by Update once the minimum time has passed, and reset whenever saving is shown again
        /// or fully hidden.
        /// </summary>
        private bool saveIconTimerFinished;
        /// <summary>
        /// Marks a saving hide that arrived before the minimum time, so Update completes it later.
        /// </summary>
        private bool closeSaveIcon;

        public LoadingScreenTip tip;
        public LoadingIcon loadingIcon;

        /// <summary>
        /// Each value drives one flag; only LOADING_FULLSCREEN also shows or hides the background
        /// and logo.
        /// </summary>
        public enum LoadIconType
        {
            LOADING_FULLSCREEN,
            LOADING,
            SAVING,
            PLEASE_WAIT
        }

        /// <summary>
        /// Assigned in Start and cleared in OnDestroy; the static helpers check it, but Addtip and
        /// RemoveTips need it to be set.
        /// </summary>
        private static StaticLoadingScreen instance = null;
        public static StaticLoadingScreen GetInstance()
        {
            return instance;
        }

        public static bool Exists()
        {
            return instance != null;
        }

        /// <summary>
        /// Set the visibility of the Loading Screen
        /// </summary>
        /// <param name="active">if set to <c>true</c> it will be visible.</param>
        public static void SetVisible(bool active)
        {
            SetVisible(active, LoadIconType.LOADING_FULLSCREEN);
        }

        /// <summary>
        /// Does nothing when no instance exists. Show or hide runs on every call, even when the
        /// flag already had that value, so each call can fire a visibility event.
        /// </summary>
        public static void SetVisible(bool active, LoadIconType type)
        {
            if (instance != null)
            {				
                // Passed to both show and hide, so the background, logo and tips follow only the
                // full-screen flag.
                bool showBackground = false;

                switch (type)
                {
                    case LoadIconType.LOADING_FULLSCREEN:
                        instance.loadingScreenActive = active;
                        showBackground = true;
                        break;
                    case LoadIconType.LOADING:
                        instance.loadingIconActive = active;
                        break;
                    case LoadIconType.SAVING:
                        // Showing saving restarts the minimum-time timer and cancels any pending
                        // close.
                        if (active)
                        {
                            instance.savingIconActive = true;
                            instance.closeSaveIcon = false;
                            instance.saveIconTimerFinished = false;
                            instance.saveIconTimerStartTime = Time.time;
                        }
                        else if (instance.saveIconTimerFinished)
                        {
                            instance.savingIconActive = false;
                            instance.closeSaveIcon = false;
                            instance.saveIconTimerFinished = false;
                        }
                        else
                        {
                            // savingIconActive stays true here, so the HideLoadingScreen call
                            // below finds an indicator still showing and keeps the object active
                            // until Update repeats this hide.
                            instance.closeSaveIcon = true;
                        }
                        break;
                    case LoadIconType.PLEASE_WAIT:
                        instance.pleaseWaitIconActive = active;
                        break;
                    default:
                        break;
                }

                if (active)
                {
                    instance.ShowLoadingScreen(showBackground);
                }
                else
                {
                    instance.HideLoadingScreen(showBackground);
                }
            }
        }

        /// <summary>
        /// Always called on the instance. Background and logo are switched on only when asked and
        /// every reference exists. A visible event is fired on each call, even if the screen was
        /// already showing.
        /// </summary>
        private void ShowLoadingScreen(bool showBackground)
        {
            if (showBackground && instance != null && instance.background != null && instance.background.gameObject != null && instance.logo != null)
            {
                instance.background.gameObject.SetActive(true);
                instance.logo.SetActive(true);
            }
			
            if (loadingIcon != null)
            {
                loadingIcon.ShowLoadingIcon(true);
            }

            if (instance != null && instance.gameObject != null)
            {
                instance.gameObject.SetActive(true);
            }

            // Refreshes the label so the highest-priority active indicator is named, not just the
            // one being shown.
            SetLoadingTextForActive();

            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.FireEvent(new LoadingScreenVisibilityChange() { IsVisible = true });
            }
        }
		
        /// <summary>
        /// The background and tips go away with the full-screen flag, but the icon, GameObject and
        /// the hidden event go away only when no flag remains. Unlike the show path, the event is
        /// created without setting IsVisible.
        /// </summary>
        private void HideLoadingScreen(bool hideBackground)
        {
            if (hideBackground && instance != null && instance.background != null && instance.background.gameObject != null && instance.logo != null)
            {
                instance.background.gameObject.SetActive(false);
                instance.logo.SetActive(false);

                // remove tips
                RemoveTips();
            }

            if (!IsAnyLoadingIconShowing())
            {
                if (loadingIcon != null)
                {
                    loadingIcon.ShowLoadingIcon(false);
                }
                if (instance != null && instance.gameObject != null)
                {
                    instance.gameObject.SetActive(false);				
                }
                if (GameEventManager.Exists())
                {
                    GameEventManager.Instance.FireEvent(new LoadingScreenVisibilityChange());
                }
            }

            // Runs even when the screen stays up; for example, hiding PLEASE_WAIT while LOADING
            // remains switches the label back to the loading text.
            SetLoadingTextForActive();
        }

        /// <summary>
        /// Picks saving first, then please-wait, and otherwise the loading text, which is also
        /// chosen when no flag is set.
        /// </summary>
        private void SetLoadingTextForActive()
        {
            if (instance.savingIconActive)
            {
                SetLoadingText(LoadIconType.SAVING);
            }
            else if (instance.pleaseWaitIconActive)
            {
                SetLoadingText(LoadIconType.PLEASE_WAIT);
            }
            else
            {
                SetLoadingText(LoadIconType.LOADING);
            }
        }

        /// <summary>
        /// Maps the type to a localisation key, with LOADING and LOADING_FULLSCREEN both using the
        /// loading key.
        /// </summary>
        private void SetLoadingText(LoadIconType type)
        {
            string localisedTextStr = "STR_LOADING";
            if (type == LoadIconType.SAVING)
            {
                localisedTextStr = "STR_SAVING";
            }
            else if (type == LoadIconType.PLEASE_WAIT)
            {
                localisedTextStr = "STR_RESET_LOADING";
            }

            // While saving is active, a request for any other label is stored in pendingIconText
            // instead of replacing the saving text.
            if (savingIconActive && type != LoadIconType.SAVING)
            {
                pendingIconText = localisedTextStr;
            }
            else if (loadingIcon != null)
            {
                loadingIcon.SetLoadingIconText(localisedTextStr);
            }
        }

        /// <summary>
        /// The instance is registered in Start, so static calls made before this runs do nothing.
        /// </summary>
        private void Start()
        {	
            instance = this;

            this.logo = Util.FindChildRecursive(this.transform, "rugbyLogoSprite").gameObject;
            this.background = this.GetComponentInChildren<UITexture>();

            // With no flag set, this hides the background and deactivates the GameObject, which in
            // Unity also triggers OnDisable.
            SetVisible(false);

            // Resets the pending text and every flag, each through SetVisible(false) for its type.
            ClearAllLoadingIcons();
        }

        /// <summary>
        /// Dropping the static reference makes every static query return false and SetVisible a
        /// no-op from here on.
        /// </summary>
        public void OnDestroy()
        {
            instance = null;

            if (background != null)
            {
                // Clears the texture the background was showing before the references are dropped.
                background.mainTexture = null;
            }

            background = null;
            logo = null;
        }

        /// <summary>
        /// Each deactivation resets all flags unless SystemUIManager reports shutdown, so flags do
        /// not stay set while the object is hidden.
        /// </summary>
        public void OnDisable()
        {
            if (Exists() && !SystemUIManager.IsShuttingDown())
            {
                ClearAllLoadingIcons();
            }
        }

        /// <summary>
        /// Uses activeInHierarchy, so an inactive parent also counts as not visible, whatever the
        /// flags say.
        /// </summary>
        public bool IsVisible()
        {
            if (!Exists())
            {
                return false;
            }

            return instance.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Unity calls this only while the GameObject is active, which holds while saving is set
        /// because hiding keeps the object up. The check uses a strict greater-than: shown at 5.0,
        /// it finishes on the first frame after 6.0.
        /// </summary>
        private void Update()
        {
            if (savingIconActive && !saveIconTimerFinished && Time.time - saveIconTimerStartTime > MinSaveIconTimeOnScreen)
            {
                saveIconTimerFinished = true;
                // Completes an early hide; without one, saving stays up until the next
                // SetVisible(false, SAVING), which then hides at once.
                if (closeSaveIcon)
                {
                    SetVisible(false, LoadIconType.SAVING);
                }
            }
        }

        /// <summary>
        /// A saving indicator shown less than one second ago is not hidden here; its hide is
        /// deferred to Update like any early request.
        /// </summary>
        public static void ClearAllLoadingIcons()
        {
            if (Exists())
            {
                instance.pendingIconText = "STR_LOADING";
            }

            SetVisible(false, LoadIconType.LOADING_FULLSCREEN);
            SetVisible(false, LoadIconType.LOADING);
            SetVisible(false, LoadIconType.SAVING);
            SetVisible(false, LoadIconType.PLEASE_WAIT);
        }

        /// <summary>
        /// Input is blocked while any indicator flag is set or while the application flow reports a
        /// transition.
        /// </summary>
        public static bool ShouldLoadingBlockInput()
        {
            if (StaticLoadingScreen.IsAnyLoadingIconShowing())
            {
                return true;
            }

            if (Static.Exists() && Static.ApplicationFlow != null && Static.ApplicationFlow.Transitioning)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// ORs the four flags; with no instance this returns false.
        /// </summary>
        public static bool IsAnyLoadingIconShowing()
        {
            if (Exists())
            {
                return instance.loadingScreenActive || instance.savingIconActive || instance.loadingIconActive || instance.pleaseWaitIconActive;
            }

            return false;
        }

        public static bool IsLoadingIconActive()
        {
            if (Exists())
            {
                return instance.loadingIconActive;
            }

            return false;
        }

        public static bool IsLoadingScreenActive()
        {
            if (Exists())
            {
                return instance.loadingScreenActive;
            }

            return false;
        }

        /// <summary>
        /// True only when the current state's name exactly matches one of three strings; the
        /// comparison is case-sensitive.
        /// </summary>
        public static bool UseLoadingIconOnScreenTransitions()
        {
            if (Static.Exists() && Static.ApplicationFlow != null && Static.ApplicationFlow.CurrentState != null)
            {
                if (Static.ApplicationFlow.CurrentState.name == "Menu" || Static.ApplicationFlow.CurrentState.name == "SeasonMenu" || Static.ApplicationFlow.CurrentState.name == "Match")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Coroutine that switches the tip object on, builds a fixed list of 23 tips on every call
        /// and passes a random one to the tip. Each entry pairs localisation keys with an image
        /// resource path and the inputs to display.
        /// </summary>
        public static IEnumerator Addtip()
        {
			// Happens before the null check on tip further down.
			instance.tip.gameObject.SetActive(true);
            List<LoadIngScreenTipData> tipPrefabPaths = new List<LoadIngScreenTipData> ();
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR1_NAME_MISSPASS",
                Description = "STR_TUTORIAL_SCR1_DESC_MISSPASS",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading1",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.r2 }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR1_NAME_DIRECTPASS",
                Description = "STR_TUTORIAL_SCR1_DESC_DIRECTPASS",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading2",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.analogStickTwo, Menu.InputType.r2 }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR1_NAME_SCORETRY",
                Description = "STR_TUTORIAL_SCR1_DESC_SCORETRY",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading3",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.xButton, Menu.InputType.aButton }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR2_NAME_PUNT",
                Description = "STR_TUTORIAL_SCR2_DESC_PUNT",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading4",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.aButton }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR2_NAME_DROPGOAL",
                Description = "STR_TUTORIAL_SCR2_DESC_DROPGOAL",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading5",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.bButton }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR2_NAME_GRUBBER",
                Description = "STR_TUTORIAL_SCR2_DESC_GRUBBER",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading6",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.yButton }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR2_NAME_UP&UNDER",
                Description = "STR_TUTORIAL_SCR2_DESC_UP&UNDER",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading7",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.xButton }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR2_NAME_CHIP",
                Description = "STR_TUTORIAL_SCR2_DESC_CHIP",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading8",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.xButton }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR2_NAME_SOCCER",
                Description = "STR_TUTORIAL_SCR2_DESC_SOCCER",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading9",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.aButton, Menu.InputType.bButton, Menu.InputType.xButton, Menu.InputType.yButton }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR3_NAME_SWITCH",
                Description = "STR_TUTORIAL_SCR3_DESC_SWITCH",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading10",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.l1 }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR3_NAME_DIVETACKLE",
                Description = "STR_TUTORIAL_SCR3_DESC_DIVETACKLE",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading12",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.analogStickOne, Menu.InputType.aButton }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR4_NAME_RELEASE",
                Description = "STR_TUTORIAL_SCR4_DESC_RELEASE",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading13",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.aButton }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR10_NAME_SIDESTEP",
                Description = "STR_TUTORIAL_SCR10_DESC_SIDESTEP",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading14",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.analogStickTwo }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR10_NAME_SHOULDER",
                Description = "STR_TUTORIAL_SCR10_DESC_SHOULDER",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading15",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.analogStickTwo }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR10_NAME_HANDOFF",
                Description = "STR_TUTORIAL_SCR10_DESC_HANDOFF",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading16",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.analogStickTwo }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR10_NAME_SPIN",
                Description = "STR_TUTORIAL_SCR10_DESC_SPIN",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading17",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.analogStickTwo }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR1_NAME_POPPASS",
                Description = "STR_TUTORIAL_SCR1_DESC_POPPASS",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading18",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.analogStickTwo, Menu.InputType.r1 }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR11_NAME_SCISSORS",
                Description = "STR_TUTORIAL_SCR11_DESC_SCISSORS",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading19",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.l1, Menu.InputType.r1 }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR11_NAME_DIVE_FOR_BALL",
                Description = "STR_TUTORIAL_SCR11_DESC_DIVE_FOR_BALL",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading20",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.aButton }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR11_NAME_SIDESTEP_ADVANCED",
                Description = "STR_TUTORIAL_SCR11_DESC_SIDESTEP_ADVANCED",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading21",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.l2, Menu.InputType.analogStickTwo }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR11_NAME_SWITCH_ADVANCED",
                Description = "STR_TUTORIAL_SCR11_DESC_SWITCH_ADVANCED",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading22",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.analogStickTwo }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR11_NAME_DEFENSIVE_TOUCHDOWN",
                Description = "STR_TUTORIAL_SCR11_DESC_DEFENSIVE_TOUCHDOWN",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading23",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.bButton }
            });
            tipPrefabPaths.Add (new LoadIngScreenTipData () {
                Title = "STR_TUTORIAL_SCR12_HEADER",
                Description = "STR_TUTORIAL_SCR12_DESC_ACTIVATE",
                ImagePath = "GUIArtwork/Loading Screens/loadingImages/loading24",
                Inputs = new List<Menu.InputType> (){ Menu.InputType.l1, Menu.InputType.r2 }
            });


            // Random resolves to UnityEngine.Random here, and its int overload excludes the upper
            // bound, so with 23 entries the index is 0 to 22.
            int id = Random.Range (0, tipPrefabPaths.Count);
            if (instance.tip != null) {
                // SetData runs as its own coroutine on GuiRoot, so it continues after this
                // coroutine yields once and ends.
                Static.GuiRoot.StartCoroutine (instance.tip.SetData (tipPrefabPaths [id]));
            }
			
            yield return null;
        }

        /// <summary>
        /// Called from HideLoadingScreen when the full-screen background is hidden, so tips
        /// disappear together with it.
        /// </summary>
        public static void RemoveTips()
        {
            if (instance.tip != null)
            {
                instance.tip.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A background load starts only when the mode actually changes.
        /// </summary>
        public void SetMode(FrontEndDataManager.GameModes newMode)
        {
            if (currentMode != newMode)
            {
                currentMode = newMode;

                // Unity does not let an inactive GameObject start coroutines, and this object is
                // inactive whenever no flag is set, so the load is started on the overlay stack
                // instead.
                Menu.WidgetOverlayStack.GetInstance().StartCoroutine(UpdateBackgroundImage());
            }
        }

        /// <summary>
        /// Polls the asynchronous load once per frame, then assigns the result. The cast yields
        /// null if nothing could be loaded as a Texture2D.
        /// </summary>
        private IEnumerator UpdateBackgroundImage()
        {
            // The mode is read once at the start, so the path is chosen from the mode in effect
            // when the load began.
            FrontEndDataManager.GameModes gameMode = currentMode;
            switch (gameMode)
            {
                case FrontEndDataManager.GameModes.WORLD_CUP:
                    {
                        ResourceRequest newBackgroundRequest = Resources.LoadAsync(worldCupBackgroundPath, typeof(Texture2D));
                        while (!newBackgroundRequest.isDone)
                        {
                            yield return null;
                        }

                        background.mainTexture = newBackgroundRequest.asset as Texture2D;
                    }
                    break;

                default:
                    {
                        ResourceRequest newBackgroundRequest = Resources.LoadAsync(normalBackgroundPath, typeof(Texture2D));
                        while (!newBackgroundRequest.isDone)
                        {
                            yield return null;
                        }

                        background.mainTexture = newBackgroundRequest.asset as Texture2D;
                    }
                    break;
            }
        }
    }
}
