/*
 * Drives the replay system from gameplay. A per-tick late update either stores a frame while
 * recording or plays frames back, and game events switch between these states. Recording starts at
 * kickoff, stops when the game pauses and resumes afterwards. Instant replay rewinds a tunable
 * number of seconds from an end marker, plays forward at a tunable speed and flags when it reaches
 * the marker, while scrub mode leaves cursor movement to the ReplaySystem stepping methods. Only
 * debug drawing runs unless DebugFlags exists with replays enabled, and the manager creates the
 * ReplaySystem singleton in Awake and destroys it in OnDestroy.
 */
using UnityEngine;
using PELRILOR.HBDebug;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Menu;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.GameEvents;


namespace PELRILOR.Rugby.Gameplay
{
    public class ReplayManager : MonoBehaviour
    {
        /// <summary>
        /// Used as the list capacity in Init and as the registration cap in
        /// RegisterObjectForReplay.
        /// </summary>
        private const int MAX_NUM_RECORDABLES = 38;         // 1 Ball + 30 Players + 5 Referees + 1 extra player and 1 extra referee
        public const int NUM_REPLAY_FRAMES_TO_STORE = 500;  // 10 seconds @ 50 FPS

        public enum ReplayState
        {
            Playing,
            Recording,
            Stopped,
            None
        }

        public enum PlaybackMode
        {
            InstantReplay,
            Scrub,
            None
        }

        private ReplayController replayController;
        private int numberOfRegisteredRecordables;
        private bool isShowingReplayUI;
        private PlaybackMode playbackMode;
        private Texture2D texture;
        private ResourceRequest textureLoadRequest;
        private float instantReplayTimer;
        private int startFrameIndex;
        /// <summary>
        /// -1 means no end marker is set; SetEndReplayMarker writes it only while it is -1, and
        /// StopInstantPlayback resets it.
        /// </summary>
        private int endFrameIndex = -1;
        private bool isMarkerReached;
        private ReplayState replayState;

        /// <summary>
        /// State saved when the game pauses, so OnPauseChange can tell whether recording should
        /// resume.
        /// </summary>
        private ReplayState prePauseState;

        private static ReplayManager instance;


        /// <summary>
        /// Sets the static instance and creates and sizes the ReplaySystem that registration needs.
        /// The icon texture load is only started here and is collected by ReplayManagerUpdate once
        /// done.
        /// </summary>
        void Awake()
        {
            instance = this;

            ReplaySystem.CreateInstance();
            this.Recorder = ReplaySystem.GetInstance();
            this.Recorder.Init(NUM_REPLAY_FRAMES_TO_STORE, MAX_NUM_RECORDABLES);

            FrameUpdateManager.AddLateUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, ReplayManagerUpdate, 1000);

            this.replayState = ReplayState.None;
            this.prePauseState = ReplayState.None;
            this.ForcePause = true;

            GameEventManager.Instance.AddEventListener<GameStateChange>(OnGameStateChangeEvent);
            GameEventManager.Instance.AddEventListener<ConversionStateChange>(OnConversionStateChange);
            GameEventManager.Instance.AddEventListener<GamePauseChange>(OnPauseChange);

            this.textureLoadRequest = Resources.LoadAsync("GUIArtwork/Replays/ReplayIcon", typeof(Texture2D));
        }

        public bool IsMarkerReached
        {
            get
            {
                return this.isMarkerReached;
            }
        }

        public ReplayState CurrentReplayState
        {
            get
            {
                return this.replayState;
            }

            set
            {
                this.replayState = value;
            }
        }

        public ReplaySystem Recorder { get; private set; }
        public static ReplayManager Instance { get { return instance; } }

        public static bool Exists()
        {
            return instance != null;
        }

        /// <summary>
        /// Lets callers check for a running replay without first checking that the manager exists.
        /// </summary>
        public static bool IsShowingReplaySafe()
        {
            return Exists() && instance.IsShowingReplay();
        }

        /// <summary>
        /// The first call wins: later calls are ignored until StopInstantPlayback clears the
        /// marker.
        /// </summary>
        public void SetEndReplayMarker()
        {
            if (this.endFrameIndex == -1)
            {
                this.endFrameIndex = this.Recorder.CurrentReplayFrame;
            }
        }

        public bool ForcePause { get; set; }

        /// <summary>
        /// Skipped when DebugFlags is missing or replays are disabled. The count comes back from
        /// the recorder, which ignores an object that is already registered.
        /// </summary>
        public void RegisterObjectForReplay(IRecordable recordableObject)
        {
            if (DebugFlags.Exists())
            {
                if (DebugFlags.GetInstance().EnableReplays && numberOfRegisteredRecordables <= MAX_NUM_RECORDABLES)
                {
                    this.numberOfRegisteredRecordables = this.Recorder.RegisterRecordable(recordableObject, false);
                }
            }
        }

        public void DeregisterObjectForReplay(IRecordable recordableObject)
        {
            if (DebugFlags.Exists())
            {
                if (DebugFlags.GetInstance().EnableReplays && numberOfRegisteredRecordables > 0)
                {
                    this.numberOfRegisteredRecordables = this.Recorder.DeregisterRecordable(recordableObject);
                    
                }
            }
        }

        /// <summary>
        /// Changes only the state; ReplaySystem.StartRecording must also be called for the
        /// recordables themselves, as the event handlers do.
        /// </summary>
        public void StartRecording()
        {
            this.replayState = ReplayState.Recording;
        }

        /// <summary>
        /// Does nothing unless currently recording, so pausing during playback leaves playback
        /// running.
        /// </summary>
        public void StopRecording()
        {
            if (this.replayState == ReplayState.Recording)
            {
                this.replayState = ReplayState.Stopped;
                this.Recorder.StopRecording();
            }
        }

        /// <summary>
        /// Ignored while already playing. Recordables are stopped and switched to playback, and the
        /// state becomes Playing last, which also stops ReplayManagerUpdate from storing frames.
        /// </summary>
        public void StartPlayback(PlaybackMode playbackMode)
        {
            if (this.replayState == ReplayState.Playing)
            {
                return;
            }

            this.playbackMode = playbackMode;
            this.Recorder.StopRecording();
            this.Recorder.IsShowingReplay = true;

            if (this.playbackMode == PlaybackMode.InstantReplay)
            {
                // Rewinds from the end marker by ScoreTrySeconds of recorded time; the frame
                // reached becomes the fixed start from which Play measures elapsed time.
                this.Recorder.GoBackInTime(Tunables.GetInstance().ScoreTrySeconds, this.endFrameIndex);
                this.instantReplayTimer = 0.0f;
                this.startFrameIndex = this.Recorder.CurrentReplayFrame;
                this.isMarkerReached = false;
            }
            else if (this.playbackMode == PlaybackMode.Scrub)
            {
                this.Recorder.AdvanceToLastFrame();
            }

            this.Recorder.StartPlayback();
            this.replayState = ReplayState.Playing;
        }

        /// <summary>
        /// The order matters. The newest frame is applied before playback stops, so recordables
        /// take their latest recorded state, and then recording resumes with clear false.
        /// </summary>
        public void StopPlayback()
        {
            this.Recorder.IsShowingReplay = false;
            this.Recorder.AdvanceToLastFrame();
            this.Recorder.ApplyReplayFrame();
            this.Recorder.StopPlayback();
            this.Recorder.StartRecording(false);
            this.replayState = ReplayState.Recording;
            this.playbackMode = PlaybackMode.None;
            this.ForcePause = true;
        }

        /// <summary>
        /// Only marks the end of the instant replay. The state stays Playing and Play keeps running
        /// until StopPlayback is called, as the sudden-death and conversion-setup handlers do.
        /// </summary>
        public void StopInstantPlayback()
        {
            endFrameIndex = -1;
            isMarkerReached = true;
            this.ForcePause = false;
        }

        public bool IsShowingReplay()
        {
            return this.replayState == ReplayState.Playing;
        }


        /// <summary>
        /// isShowingReplayUI makes the overlay push and pop happen once per change instead of on
        /// every OnGUI call. The overlay shows only after the icon texture has loaded and while an
        /// instant replay is playing.
        /// </summary>
        void OnGUI()
        {
            if (!object.ReferenceEquals(this.texture, null) && this.replayState == ReplayState.Playing && this.playbackMode == PlaybackMode.InstantReplay)
            {
                if (!this.isShowingReplayUI)
                {
                    this.isShowingReplayUI = true;
                    StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.ReplayOverlay));
                }
            }
            else
            {
                if (this.isShowingReplayUI)
                {
                    this.isShowingReplayUI = false;
                    WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.ReplayOverlay);
                }
            }
        }

        /// <summary>
        /// Undoes Awake: listeners and the late update are removed with the same arguments used to
        /// add them, and the ReplaySystem singleton is destroyed, releasing its buffer.
        /// </summary>
        void OnDestroy()
        {
            this.textureLoadRequest = null;
            this.texture = null;

            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<GameStateChange>(OnGameStateChangeEvent);
                GameEventManager.Instance.RemoveEventListener<ConversionStateChange>(OnConversionStateChange);
                GameEventManager.Instance.RemoveEventListener<GamePauseChange>(OnPauseChange);
            }

            FrameUpdateManager.RemoveLateUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, ReplayManagerUpdate, 1000);

            if (this.replayController != null)
            {
                this.replayController.OnDestroy();
            }

            this.replayController = null;
            this.Recorder = null;
            instance = null;
            ReplaySystem.DestroyInstance();
        }

        void ReplayManagerUpdate(float deltaTime)
        {
            if (DebugFlags.Exists() && DebugFlags.GetInstance().EnableReplays)
            {
                if (!ReferenceEquals(this.textureLoadRequest, null))
                {
                    if (this.textureLoadRequest.isDone)
                    {
                        this.texture = this.textureLoadRequest.asset as Texture2D;
                        this.textureLoadRequest = null;
                    }
                }

                if (this.replayController != null)
                {
                    this.replayController.Update();
                }

                switch (this.replayState)
                {
                    case ReplayState.Recording:

                        this.Recorder.StoreReplayFrameFromRecordable(deltaTime);

                        PELRILOR.HBDebug.DebugGraphics.DrawDebugGraphics();
                        break;

                    case ReplayState.Playing:

                        if (this.playbackMode == PlaybackMode.InstantReplay)
                        {
                            this.instantReplayTimer += deltaTime;
                            // Elapsed time is scaled by ReplaySpeed. For example, after 2 seconds
                            // at speed 0.5, Play is asked for the pose 1 second of recorded time
                            // after startFrameIndex.
                            this.Recorder.Play(this.startFrameIndex, this.instantReplayTimer * Tunables.GetInstance().ReplaySpeed);

                            // Compares the Time.time stamps of the frames, not their indices,
                            // because the buffer indices wrap; isMarkerReached stops the test from
                            // firing again.
                            if (!this.isMarkerReached && this.Recorder.GetFrame(this.Recorder.CurrentReplayFrame).AbsoluteTime >= this.Recorder.GetFrame(this.endFrameIndex).AbsoluteTime)
                            {
                                this.StopInstantPlayback();
                            }
                        }
                        else
                        {
                            this.Recorder.ApplyReplayFrame();
                            this.Recorder.PlaybackUpdate();
                        }

                        break;
                }
            }
            else
            {
                PELRILOR.HBDebug.DebugGraphics.DrawDebugGraphics();
            }
        }

        private void OnGameStateChangeEvent(GameStateChange eventData)
        {
            // Kickoff reached from PreGame or Init starts recording with clear true, whereas
            // resuming after a pause or playback passes false.
            if ((eventData.CurrentState == Referee.GameState.PreGame && eventData.NewState == Referee.GameState.Kickoff)
                    || (eventData.CurrentState == Referee.GameState.Init && eventData.NewState == Referee.GameState.Kickoff))
            {
                StartRecording();
                this.Recorder.StartRecording(true);
            }
            else if (eventData.NewState == Referee.GameState.SuddenDeath)
            {
                if (this.IsShowingReplay() && this.playbackMode == PlaybackMode.InstantReplay)
                {
                    StopPlayback();
                }
            }
        }

        private void OnConversionStateChange(ConversionStateChange eventData)
        {
            // Conversion setup likewise ends any instant replay still showing.
            if (eventData.NewState == Referee.ConversionState.Setup)
            {
                if (this.IsShowingReplay() && this.playbackMode == PlaybackMode.InstantReplay)
                {
                    StopPlayback();
                }
            }
        }

        /// <summary>
        /// Saves the state before stopping, so only a recording that the pause interrupted is
        /// resumed. If the game is paused during playback, prePauseState is Playing and unpausing
        /// changes nothing.
        /// </summary>
        public void OnPauseChange(GamePauseChange eventData)
        {
            if (eventData.Paused)
            {
                this.prePauseState = this.replayState;
                this.StopRecording();
            }
            else
            {
                if (this.prePauseState == ReplayState.Recording)
                {
                    this.StartRecording();
                    this.Recorder.StartRecording(false);
                }
            }
        }
    }
}
