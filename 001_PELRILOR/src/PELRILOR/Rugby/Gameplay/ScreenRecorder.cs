/*
 * Runs an in-game camera tool that switches the view between the match camera and a free-flight
 * shot camera, pauses or resumes gameplay around it, and saves screenshots from whichever camera
 * is active. Each frame, Update polls named buttons and calls the first pressed handler from one
 * of two maps, chosen by recordMode. The entry handlers switch to the shot camera and set
 * recordMode. RestoreCamera and the freeflightMode setter undo that work. GamePauseChange events
 * keep isGamePaused in step with the game, and ScreenshotCreator reports finished saves through a
 * callback that sets the on-screen notice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Gameplay
{
    public class ScreenRecorder : MonoBehaviour
    {
        /// <summary>
        /// Handlers take no arguments; both maps key them by the same button names that
        /// OnInitInputMapping registers.
        /// </summary>
        delegate void OnButtonPress();
        
        /// <summary>
        /// Seconds a notice stays visible, counted down in OnGUI.
        /// </summary>
        const float notificationTimeout = 5.0f;

        /// <summary>
        /// Only a real change runs the setter body, so repeated assignments never add a second
        /// camera callback. Entering free flight subscribes OnCameraChanged, points Back at OnBack
        /// and resumes a paused game; leaving only unsubscribes the callback and re-enables team
        /// controls.
        /// </summary>
        bool freeflightMode
        {
            get { return freeflightMode_; }
            set {
                if( freeflightMode_ != value )
                {
                    freeflightMode_ = value;
				    TeamControllerManager.disableControls = freeflightMode_;
                    if( freeflightMode_ )
                    {
                        CameraManager.GetInstance().onActivateCameraCallback += new CameraManager.OnActivateCameraCallback(OnCameraChanged);
                        // Undoes OnScreenshotMode's redirect of Back to OnBackToFreeflight once
                        // flight resumes.
                        activeButtonPressHandlers["OnBack"] = this.OnBack;
                        if( isGamePaused )
                        {
                            GameEventManager.Instance.FireEvent<ResumeGameplay>(new ResumeGameplay());
                        }
                    }
                    else
                    {
                        CameraManager.GetInstance().onActivateCameraCallback -= new CameraManager.OnActivateCameraCallback(OnCameraChanged);

                    }
                }
            }
        }
        bool freeflightMode_;
        /// <summary>
        /// Used only while recordMode is false, so only the three entry actions respond.
        /// </summary>
        private Dictionary<string, OnButtonPress> buttonPressHandlers = new Dictionary<string, OnButtonPress>();
        /// <summary>
        /// Used while recordMode is true; handlers overwrite its "OnBack" entry to change where
        /// Back leads.
        /// </summary>
        private Dictionary<string, OnButtonPress> activeButtonPressHandlers = new Dictionary<string, OnButtonPress>();
        private bool recordMode = false;
        private bool showGUI = true;
        [SerializeField]
        private Vector2 screenSize = new Vector2(1920, 1080);
        [SerializeField]
        private ScreenshotCreator.EncodeFormat format = ScreenshotCreator.EncodeFormat.JPG;
        private ScreenshotCreator screenshotCreator = null;
        private float notificationTimer = 0.0f;
        private string notifiactionMessage = "Screenshot saved.";
        /// <summary>
        /// Camera that RestoreCamera switches back to; it is never the shot camera.
        /// </summary>
        private Camera prevCamera = null;
        private FreeFlightCameraController shotCamera = null;
        /// <summary>
        /// Copy of the last GamePauseChange state, updated only in OnPauseChange.
        /// </summary>
        private bool isGamePaused = false;

        void OnCameraChanged()
        {
            Camera activeCamera = CameraManager.GetInstance().ActiveCamera;
            // Keeps the last match camera so RestoreCamera can return to it; the shot camera
            // itself is never stored. Reads shotCamera.camera only when Start found the
            // FreeFlightCamera object.
            if (activeCamera != prevCamera && (shotCamera == null || activeCamera != shotCamera.camera))
            {
                prevCamera = activeCamera;
            }
        }

        void OnScreenshotMode()
        {
            // Only a screenshot taken during active free flight gets a Back that returns to
            // flying; otherwise Back leaves the tool.
            if( freeflightMode && recordMode )
            {
                activeButtonPressHandlers["OnBack"] = this.OnBackToFreeflight;
            }
            else
            {
                activeButtonPressHandlers["OnBack"] = this.OnBack;
            }
            // Dropping free flight before pausing matters: the setter resumes a paused game only
            // when it turns free flight on, so setting it false here cannot undo the pause below.
            freeflightMode = false;
            if( !isGamePaused )
            {
                GameEventManager.Instance.FireEvent<PauseGameplay>(new PauseGameplay());
            }

            // Without a FreeFlightCamera object, recordMode is still set and the match camera
            // stays active for screenshots.
            if (!recordMode)
            {
                if (shotCamera != null)
                {
                    Camera activeCamera = CameraManager.GetInstance().ActiveCamera;
                    if (activeCamera != shotCamera.camera)
                    {
                        prevCamera = activeCamera;

                        // The shot camera is set up from the camera being left, before that camera
                        // is disabled.
                        shotCamera.Initialize(prevCamera);
                        prevCamera.enabled = false;
                        shotCamera.enabled = true;
                        CameraManager.GetInstance().SwitchCamera(shotCamera.camera);
                    }
                }
                recordMode = true;
            }            
        }

        void OnFreeflightMode()
        {
            freeflightMode = true;

            if (!recordMode)
            {
                if (shotCamera != null)
                {
                    Camera activeCamera = CameraManager.GetInstance().ActiveCamera;
                    if (activeCamera != shotCamera.camera)
                    {
                        prevCamera = activeCamera;

                        shotCamera.Initialize(prevCamera);
                        prevCamera.enabled = false;
                        shotCamera.enabled = true;
                        CameraManager.GetInstance().SwitchCamera(shotCamera.camera);
                    }
                }
                recordMode = true;
            }

            // Camera lock stays on until RestoreCamera clears it.
            CameraManager.GetInstance().IsCameraLocked = true;
        }

        void OnBackToFreeflight()
        {
            // The setter resumes the game that screenshot mode paused and restores the plain
            // OnBack handler.
            freeflightMode = true;
            CameraManager.GetInstance().IsCameraLocked = true;
        }

        void OnBack()
        {
            if (recordMode)
            {
                // This equals "not (free flight and paused)". With free flight on and the game
                // paused, Back does nothing; with free flight off it always restores, paused or
                // not.
                if( (freeflightMode && !isGamePaused) || (!freeflightMode) )
                {
                    StartCoroutine(RestoreCamera());
                    // recordMode is cleared before ResumeGameplay fires, so if that resume returns
                    // through OnPauseChange, its recordMode test fails and the camera is not
                    // restored twice.
                    recordMode = false;               
                    if ( isGamePaused )
                    {
                        GameEventManager.Instance.FireEvent<ResumeGameplay>(new ResumeGameplay());
                    }
                }
            }
        }

        public void OnPauseChange(GamePauseChange eventData)
        {
            if (freeflightMode)
            {
                if (shotCamera != null)
                {
                    // While flying, the shot camera controller is frozen during a pause and runs
                    // again on resume.
                    shotCamera.enabled = !eventData.Paused;
                }
            }
            else
            {
                // A resume that comes from elsewhere during screenshot mode ends the tool and
                // returns to the match camera.
                if (recordMode && eventData.Paused != true)
                {
                    StartCoroutine(RestoreCamera());
                    recordMode = false;
                }
            }
            // Stored last, so the branches above act on the event itself, not on the previous
            // state.
            isGamePaused = eventData.Paused;
        }

        void OnDebugShowCameraGUI()
        {
            showGUI = !showGUI;
        }

        void OnRecord()
        {
            if (screenshotCreator != null)
            {
                notifiactionMessage = "Taking screenshot...";
                notificationTimer = notificationTimeout;

                Camera activeCamera = CameraManager.GetInstance().ActiveCamera;
                screenshotCreator.TakeScreenshot(activeCamera, (int)screenSize.x, (int)screenSize.y, format);
            }
        }

        /// <summary>
        /// Always returns true; the path is shown only when the GUI is visible.
        /// </summary>
        bool OnSaveScreenshot(string fn, byte[] img)
        {
            if (showGUI)
            {
                notifiactionMessage = "Screenshot saved to '" + fn + "'";
                notificationTimer = notificationTimeout;
            }
            return true;
        }

        /// <summary>
        /// Several inputs may map to one name: OnRecord answers to BUTTON0 and Return, and OnBack
        /// to BUTTON1, Delete and Backspace.
        /// </summary>
        static public void OnInitInputMapping()
        {            
            InputLib.GameInput.AddNamedButton( "OnRecord", InputLib.LogicalInputs.Button.BUTTON0);
            InputLib.GameInput.AddNamedButton( "OnBack", InputLib.LogicalInputs.Button.BUTTON1);

            InputLib.GameInput.AddNamedButton("OnScreenshotMode", KeyCode.F12);
            InputLib.GameInput.AddNamedButton("OnFreeflightMode", KeyCode.F11);
            InputLib.GameInput.AddNamedButton("OnTakeScreenshot", KeyCode.F10);

            InputLib.GameInput.AddNamedButton( "OnRecord", KeyCode.Return);
            InputLib.GameInput.AddNamedButton( "OnBack", KeyCode.Delete);
            InputLib.GameInput.AddNamedButton( "OnBack", KeyCode.Backspace);

        }

        void OnDestroy()
        {
            // Checks existence first so that destroying this object after the event manager has
            // gone does not call Instance.
            if (GameEventManager.Exists() == true)
            {
                GameEventManager.Instance.RemoveEventListener<GamePauseChange>(OnPauseChange);
            }
        }

        void Awake()
        {
            // Registers the mapping and also runs it right away.
            GameInputConfig.RegisterAndExecute(new GameInputConfig.OnInitFn(OnInitInputMapping));
        }

        void OnRestoreCamera()
        {
            StartCoroutine(RestoreCamera());
        }

        /// <summary>
        /// No yield comes before yield break, so StartCoroutine runs the whole body at once.
        /// Setting freeflightMode false also unsubscribes the camera callback and re-enables team
        /// controls; with prevCamera unset, the active camera is left alone.
        /// </summary>
        IEnumerator RestoreCamera()
        {
            freeflightMode = false;
            CameraManager.GetInstance().IsCameraLocked = false;
            if (prevCamera != null)
            {
                if (shotCamera != null)
                {
                    shotCamera.Initialize(prevCamera);
                    shotCamera.enabled = false;
                }
                CameraManager.GetInstance().SwitchCamera(prevCamera);
            }

            yield break;
        }

        void Start()
        {
            buttonPressHandlers["OnScreenshotMode"] = this.OnScreenshotMode;
            buttonPressHandlers["OnFreeflightMode"] = this.OnFreeflightMode;
            buttonPressHandlers["OnTakeScreenshot"] = this.OnRecord;
            
            activeButtonPressHandlers["OnRecord"] = this.OnRecord;
            activeButtonPressHandlers["OnBack"] = this.OnBack;

            activeButtonPressHandlers["OnTakeScreenshot"] = this.OnRecord;
            activeButtonPressHandlers["OnScreenshotMode"] = this.OnScreenshotMode;
            activeButtonPressHandlers["OnFreeflightMode"] = this.OnFreeflightMode;

            screenshotCreator = GetComponent<ScreenshotCreator>();
            if (screenshotCreator != null)
            {
                screenshotCreator.onPostScreenshotCallback += new ScreenshotCreator.OnPostScreenshotCallback(OnSaveScreenshot);
            }

            // Looked up by name; if it is absent, shotCamera stays null and every camera swap is
            // skipped.
            GameObject shotCam = GameObject.Find("FreeFlightCamera");
            // Disabled at start so the flight controller stays idle until a mode switches to it.
            if ((bool)shotCam)
            {
                shotCamera = shotCam.GetComponent<FreeFlightCameraController>();
                shotCamera.enabled = false;
            }

            GameEventManager.Instance.AddEventListener<GamePauseChange>(OnPauseChange);
        }

        /// <summary>
        /// Only the first pressed button in dictionary order fires each frame. Returning right
        /// after it also keeps the loop from continuing over a map the handler may have just
        /// changed.
        /// </summary>
        void HandleInput( Dictionary<string, OnButtonPress> handlers )
        {
			foreach (KeyValuePair<string,OnButtonPress> handler in handlers)
			{
                if (InputLib.GameInput.GetButtonDown(handler.Key) == true)
				{
					handler.Value();
                    return;
				}
			}
        }

        // Update is called once per frame
        void Update()
        {
            // Chooses the entry map or the active map by mode.
            if( recordMode == false )
            {
                HandleInput( buttonPressHandlers);
            }
            else
            {
                HandleInput( activeButtonPressHandlers);
            }
        }

        void OnGUI()
        {
            if (!showGUI)
            {
                return;
            }

            // The countdown runs only while the GUI is shown, so hiding it freezes a notice that
            // appears again when the GUI is toggled back on.
            if (notificationTimer > 0.0f)
            {
                notificationTimer -= Time.deltaTime;
                if (notifiactionMessage.Length > 0)
                {
                    var style = new GUIStyle();
                    style.normal.textColor = Color.yellow;

                    Util.DrawOutline(new Rect(5, 10, 600, 30), notifiactionMessage, style, Color.black);
                }

                if (notificationTimer <= 0.0f)
                {
                    // Clearing the text keeps an expired notice from showing when a later action
                    // resets the timer without setting a message.
                    notifiactionMessage = string.Empty;
                }
            }
        }
    }
}
