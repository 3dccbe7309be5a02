/*
 * Runs the match radar panel: it draws the player dots in home and away colours and shows or hides
 * the panel as match and conversion events arrive and as the user option changes. Each frame it
 * projects the ball to the viewport and changes the radar line alpha when the ball lies over the
 * radar area. Visibility depends on two flags. Enabled records the last request, and
 * radarEnabledInUserOptions comes from the game options. The panel alpha is 1 only when both are
 * true. Start must run before the radar can show, because it caches the panel, registers the
 * listeners and takes the start position used for resizing.
 */
using UnityEngine;
using System.Collections.Generic;
using PELRILOR.Rugby;

using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Gameplay
{
    public class Radar : MonoBehaviour
    {
        /// <summary>
        /// The line alpha while the ball is over the radar. LINE_ALPHA is the alpha at other times.
        /// </summary>
        private const float TRANSPARENT_ALPHA = 0.4f;

        /// <summary>
        /// Half-extents, in the units of the background line's world position, of the box that
        /// IsCoordinateOverRadar tests.
        /// </summary>
        private const float BACKGROUND_WIDTH = 0.4f;
        private const float BACKGROUND_HEIGHT = 0.2f;
        private const float BACKGROUND_ALPHA = 0.4f;
        private const float LINE_ALPHA = 0.2f;

        private float height;
        private float width;
        private float halfHeight;
        private float halfWidth;

        private RadarMarker ballPosition;
        public UISprite BackgroundLine;
        public UISprite Background;

        private Color homeColor;
        private Color awayColor;
        /// <summary>
        /// Set by SetTeamColor so that Start does not overwrite colours given before it ran.
        /// </summary>
        private bool teamColorSet = false;

        private List<RadarMarker> teamHomePosition = new List<RadarMarker>();
        private List<RadarMarker> teamAwayPosition = new List<RadarMarker>();

        public PlayerDotMesh PlayerDots;

        public Referee Referee
        {
            get
            {
                return RugbyGame.GetInstance().Referee;
            }
        }

        private bool radarEnabledInUserOptions = true;

        /// <summary>
        /// Holds the last value requested through SetEnabled, including requests made while the
        /// user option hides the radar.
        /// </summary>
        public bool Enabled
        {
            get;
            private set;
        }

        public void Awake()
        {
            Enabled = true;
        }

        private UIPanel uiPanel;

        private Vector3 MarkerScaleVector = new Vector3(0.02f, 0.02f, 0.02f);

        public float lowAspectRatio;

        public Vector3 lowAspectRatioOffset;

        private Vector3 startPosition;


        // Use this for initialization
        public void Start()
        {
            // The panel is cached here. Until Start runs, SetEnabled records the flag but changes
            // nothing visible, because uiPanel is still null.
            uiPanel = GetComponent<UIPanel>();

            Background.alpha = BACKGROUND_ALPHA;
            height = BackgroundLine.height;
            width = BackgroundLine.width;
            halfHeight = height / 2;
            halfWidth = width / 2;

            // Red and blue are used only if SetTeamColor was not called before Start.
            if (!teamColorSet)
            {
                homeColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
                awayColor = new Color(0.0f, 0.0f, 1.0f, 1.0f);
            }

            PlayerDots.SetHomeColor(homeColor);
            PlayerDots.SetAwayColor(awayColor);

            // The position is taken before ScreenSizeChanged, so the offset is always added to the
            // original position and never builds up across resizes.
            startPosition = transform.localPosition;

            RegisterEventHandlers();
            ScreenSizeChanged();
            // Calls the settings handler with a fresh event so the stored radar option takes
            // effect at once, without waiting for a real settings change.
            OnSettingsChange(new PELRILOR.Rugby.GameEvents.SettingsChanged());
        }

        public void OnDestroy()
        {
            ReleaseEventHandlers();
        }

        public void Update()
        {
            RadarUpdate();
        }

        public void RadarUpdate()
        {
            // Referee comes from RugbyGame on each access. The test is skipped while it is null,
            // for example before a match exists.
            if ((true == Enabled) && (Referee != null))
            {
                Vector3 ballViewPort = CameraManager.GetInstance().ActiveCamera.WorldToViewportPoint(Referee.Ball.Position);
                // For example, a ball at viewport (0.5, 0.9) passes the test if the background
                // line's world position lies within the box, in which case the line alpha becomes
                // 0.4.
                if (IsCoordinateOverRadar(ballViewPort))
                {
                    SetTransparent(true);
                }
                else
                {
                    SetTransparent(false);
                }
            }
        }

        public void RegisterEventHandlers()
        {
            GameEventManager.Instance.AddEventListener<Halftime>(OnHalftTime);
            GameEventManager.Instance.AddEventListener<Fulltime>(OnFullTime);
            GameEventManager.Instance.AddEventListener<ExtraTime>(OnExtratime);
            GameEventManager.Instance.AddEventListener<SuddenDeath>(OnSuddenDeath);

            GameEventManager.Instance.AddEventListener<GameStateChange>(OnChangeState);
            GameEventManager.Instance.AddEventListener<ConversionStateChange>(OnKickConversion);
            GameEventManager.Instance.AddEventListener<SettingsChanged>(OnSettingsChange);

            GameEventManager.Instance.AddEventListener<KickAtGoalMissed>(OnKickAtGoalMissed);

            UICamera.onScreenResize += ScreenSizeChanged;
        }

        public void ReleaseEventHandlers()
        {
            // The manager may already be gone during teardown. The screen-resize handler is
            // removed whether or not it exists.
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<Halftime>(OnHalftTime);
                GameEventManager.Instance.RemoveEventListener<Fulltime>(OnFullTime);
                GameEventManager.Instance.RemoveEventListener<ExtraTime>(OnExtratime);
                GameEventManager.Instance.RemoveEventListener<SuddenDeath>(OnSuddenDeath);

                GameEventManager.Instance.RemoveEventListener<GameStateChange>(OnChangeState);
                GameEventManager.Instance.RemoveEventListener<ConversionStateChange>(OnKickConversion);
                GameEventManager.Instance.RemoveEventListener<SettingsChanged>(OnSettingsChange);

                GameEventManager.Instance.RemoveEventListener<KickAtGoalMissed>(OnKickAtGoalMissed);
            }
            UICamera.onScreenResize -= ScreenSizeChanged;
        }

        public void SetEnabled(bool enabled)
        {
            Enabled = enabled;
            // The panel becomes visible only when both the request and the user option are true.
            // Either one being false sets alpha 0 and turns off the dot mesh.
            if ((enabled) && (radarEnabledInUserOptions))
            {
                if (uiPanel != null)
                {
                    uiPanel.alpha = 1;
                    PlayerDots.gameObject.SetActive(true);
                }
            }
            else
            {
                if (uiPanel != null)
                {
                    uiPanel.alpha = 0;
                    PlayerDots.gameObject.SetActive(false);
                }
            }
        }

        public void SetTeamColor(Color home, Color away)
        {
            homeColor = home;
            awayColor = away;
            teamColorSet = true;
            PlayerDots.SetHomeColor(homeColor);
            PlayerDots.SetAwayColor(awayColor);
        }

        public void SetTransparent(bool transparent)
        {
            if (transparent)
            {
                BackgroundLine.alpha = TRANSPARENT_ALPHA;
            }
            else
            {
                BackgroundLine.alpha = LINE_ALPHA;
            }
        }

        public bool IsCoordinateOverRadar(Vector3 coordinate)
        {
            bool located = false;

            // Maps viewport values from 0..1 to -1..1. For example, x 0.75 becomes 0.5. The point
            // then counts as over the radar when it lies strictly within ±BACKGROUND_WIDTH in x
            // and ±BACKGROUND_HEIGHT in y of the background line's world position.
            coordinate = new Vector3((coordinate.x * 2.0f) - 1.0f, (coordinate.y * 2.0f) - 1.0f, (coordinate.z * 2.0f) - 1.0f);
            if (coordinate.x > (BackgroundLine.transform.position.x - BACKGROUND_WIDTH))
            {
                if (coordinate.x < (BackgroundLine.transform.position.x + BACKGROUND_WIDTH))
                {
                    if (coordinate.y > (BackgroundLine.transform.position.y - BACKGROUND_HEIGHT))
                    {
                        if (coordinate.y < (BackgroundLine.transform.position.y + BACKGROUND_HEIGHT))
                        {
                            located = true;
                        }
                    }
                }
            }
            return located;
        }

        private void ScreenSizeChanged()
        {
            float aspectRatio = (float)Screen.width / (float)Screen.height;
            // Below the lowAspectRatio threshold, for example a 4:3 screen (1.33) against a
            // threshold of 1.5, the panel moves by lowAspectRatioOffset. At any wider ratio it
            // goes back to the start position.
            if (aspectRatio < lowAspectRatio)
            {
                transform.localPosition = startPosition + lowAspectRatioOffset;
            }
            else
            {
                transform.localPosition = startPosition;
            }
        }

        private void OnChangeState(PELRILOR.Rugby.GameEvents.GameStateChange eventData)
        {

            // Only a change that leaves Conversion is handled here. The referee's state then
            // decides whether the radar stays hidden, at full time or end of half, or comes back.
            if ((eventData.CurrentState == Referee.GameState.Conversion) && (eventData.NewState != Referee.GameState.Conversion))
            {
                switch (Referee.State)
                {
                    case Referee.GameState.Fulltime:
                    case Referee.GameState.EndOfHalf:
                        //Hide Radar
                        SetEnabled(false);
                        break;
                    default:
                        SetEnabled(true);
                        break;
                }
            }
            else if (eventData.NewState == Referee.GameState.Kickoff)
            {
                // Also reactivates the GameObject, which ResetToKickOff deactivates in the
                // conversion handler.
                SetEnabled(true);
                this.gameObject.SetActive(true);
            }
        }

        private void OnKickConversion(PELRILOR.Rugby.GameEvents.ConversionStateChange eventData)
        {
            switch (eventData.NewState)
            {
                // The radar is hidden through every stage of setting up and taking the conversion
                // kick.
                case Referee.ConversionState.Init:
                case Referee.ConversionState.PlaceBall:
                case Referee.ConversionState.ReadyToKickBall:
                case Referee.ConversionState.BallIsKicked:
                case Referee.ConversionState.SetupKickAtGoal:
                    SetEnabled(false);
                    break;
                case Referee.ConversionState.ReturnToOpenPlay:
                    Enabled = true;
                    SetEnabled(true);
                    break;
                case Referee.ConversionState.ResetToKickOff:
                    Enabled = true;
                    SetEnabled(true);
                    // The request flags are set, but the GameObject is turned off, so Update stops
                    // until Kickoff or a missed kick at goal reactivates it. The listeners stay
                    // registered, because only OnDestroy removes them.
                    this.gameObject.SetActive(false);
                    break;
                default:
                    // An unlisted conversion state only sets the flag. The panel alpha and the
                    // dots stay as they are.
                    Enabled = true;
                    break;
            }
        }

        public void OnKickAtGoalMissed(PELRILOR.Rugby.GameEvents.KickAtGoalMissed eventData)
        {
            // show the radar so that it is correct when another player kicks
            this.gameObject.SetActive(true);
        }


        private void OnHalftTime(PELRILOR.Rugby.GameEvents.Halftime eventData)
        {
            SetEnabled(false);
        }

        private void OnFullTime(PELRILOR.Rugby.GameEvents.Fulltime eventData)
        {
            SetEnabled(false);
        }

        private void OnExtratime(PELRILOR.Rugby.GameEvents.ExtraTime eventData)
        {
            SetEnabled(false);
        }

        private void OnSuddenDeath(PELRILOR.Rugby.GameEvents.SuddenDeath eventData)
        {
            SetEnabled(false);
        }

        public void OnSettingsChange(PELRILOR.Rugby.GameEvents.SettingsChanged eventData)
        {
            GameManager instance = GameManager.GetInstance();
            if (instance != null)
            {
                GameOptions options = instance.GetGameOptions();
                if (options != null)
                {
                    // Turning the option on calls SetEnabled(true) even if a conversion or
                    // half-time handler had hidden the radar.
                    radarEnabledInUserOptions = options.RadarEnabled;
                    SetEnabled(radarEnabledInUserOptions);
                }
            }
        }
    }
}
