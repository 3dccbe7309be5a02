using UnityEngine;
using System;
using System.Collections.Generic;

using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Audio {
	/// <summary>
	/// This is the top level class for the speech system. Holds the context and trigger managers
	/// Also handles the dispatch for game events to speech events
	/// </summary>
	public class SpeechManager : MonoBehaviour {
        /// <summary>
        /// These are the capacities of the trigger and context history buffers created in Awake.
        /// </summary>
        private const int MAX_NUM_TRIGGERS = 256;
		private const int MAX_NUM_CONTEXT = 512;
		/// <summary>
		/// The value is in seconds of AudioSettings.dspTime, so passive contexts are evaluated
		/// about once per second.
		/// </summary>
		private const double PASSIVE_CONTEXT_EVALUATION = 1.0;

        /// <summary>
        /// Bank names compared against BankDefEntry.BankName and against
        /// SpeechContext.OutputEvents. The three places must use the same strings.
        /// </summary>
        public static string PlayerMultiBank = "MULTIBANK_pn";
        public static string TeamMultiBank = "MULTIBANK_tm";

        private static SpeechManager instance = null;

		private AudioManager audioManager = null;
		private SpeechBankDefs speechBankDefs;

        private SpeechEventDispatcher speechEventDispatcher;
        public SpeechEventDispatcher SpeechEventDispatcher {
            get {
                return speechEventDispatcher;
            }
            private set {
            }
        }

		[SerializeField] private SpeechContextManager speechContextManager = null;
		public SpeechContextManager SpeechContextManager {
			get {
				return this.speechContextManager;
			}
		}

		[SerializeField]
		public bool DisableSpeech;

		[SerializeField]
		private bool DisableSpeechPrints = true;

		[SerializeField]
		public bool DisableSpeechLogging;

		/// <summary>
		/// Get the list of banks and clips
		/// </summary>
		/// <value>The master sample def.</value>
		public List<BankDefEntry> MasterSampleDef {
			get {
				return this.speechBankDefs.MasterSampleDef;
			}
		}

		public List<BankDefEntry> SingleBank {
			get {
				return speechBankDefs.SingleBankDef;
			}
		}

        private List<BankDefEntry> playerMultibank;
        public List<BankDefEntry> PlayerMultibank {
            get {
                return playerMultibank;
            }
            set {
                playerMultibank = value;
            }
        }

        private List<BankDefEntry> teamMultibank;
        public List<BankDefEntry> TeamMultibank {
            get {
                return teamMultibank;
            }
            set {
                teamMultibank = value;
            }
        }

        private double previousTime;
        private double deltaTime;

        private CircularBuffer<SpeechTriggerHistory> triggerHistory;
        public CircularBuffer<SpeechTriggerHistory> TriggerHistory {
            get {
                return triggerHistory;
            }
            set {
                triggerHistory = value;
            }
        }

        private CircularBuffer<SpeechContextHistory> contextHistory;
        public CircularBuffer<SpeechContextHistory> ContextHistory {
            get {
                return contextHistory;
            }
            set {
                contextHistory = value;
            }
        }

        private int triggerHistoryIdCounter;

        private OpenPlay openPlayEvent;

        public static bool Exists() {
            return !ReferenceEquals(instance, null);
        }

        public static SpeechManager GetInstance() {
            return instance;
        }

        //--Monobehaviors----------------------------------------------------------------
        // Use this for initialization
		void Start() {
			// Event handlers are registered last, so game events reach the context manager only
			// after its pool is populated.
			this.audioManager   = FindObjectOfType(typeof(AudioManager)) as AudioManager;
			this.speechBankDefs = FindObjectOfType(typeof(SpeechBankDefs)) as SpeechBankDefs;
			this.speechContextManager.RegisterSpeechContextMoldules();

			// populate the self contained pool of object used by the context manager
			this.speechContextManager.PopulateContextPool();

            // Fire off the game event dispatcher
            speechEventDispatcher = new SpeechEventDispatcher(this);
            speechEventDispatcher.RegisterEventHandlers();
		}

        /// <summary>
        /// Awake runs before Start, so the instance and history buffers exist before any Start code
        /// looks them up. AudioController.Instance must already exist at this point.
        /// </summary>
        void Awake () {
            instance = this;
            playerMultibank = new List<BankDefEntry>(128);
            teamMultibank = new List<BankDefEntry>(128);
            // populate trigger and context history
            TriggerHistory = new CircularBuffer<SpeechTriggerHistory>(MAX_NUM_TRIGGERS);
            ContextHistory = new CircularBuffer<SpeechContextHistory>(MAX_NUM_CONTEXT);
            // Get the time for handling passive contexts, i.e just running things every second
            previousTime = AudioSettings.dspTime;
            // This overwrites any value set for DisableSpeech in the Inspector.
            DisableSpeech = AudioController.Instance.DisableAudio;
            openPlayEvent = new OpenPlay();
        }

        void OnDestroy() {
            // clear out the static instance
            instance = null;

            // unregister all the delegates used by the speech system
            if (speechEventDispatcher != null) {
                // Handlers are released before the dispatcher reference is dropped, so game events
                // stop reaching this manager.
                speechEventDispatcher.ReleaseEventHandlers();
                speechEventDispatcher.ReleaseReferences();
            }

            speechEventDispatcher = null;

            audioManager = null;
            speechBankDefs = null;
            playerMultibank = null;
            teamMultibank = null;
            // clear out the circular buffers
            triggerHistory = null;
            contextHistory = null;
            openPlayEvent = null;
        }

        // Every Frame
        void Update () {
            // Elapsed audio time is accumulated across frames. At 60 fps each frame adds about
            // 0.0167, so OpenPlay fires after roughly 60 frames.
            deltaTime += AudioSettings.dspTime - previousTime;
            previousTime = AudioSettings.dspTime;
            // handle out passive checking
            if (deltaTime >= PASSIVE_CONTEXT_EVALUATION) {
                if (GameEventManager.Exists()) {
                    // The same OpenPlay instance is fired every time.
                    GameEventManager.Instance.FireEvent<OpenPlay>(openPlayEvent);
                }
                // The counter is set to zero rather than reduced by one second, so any overshoot
                // is dropped and the gap between firings is at least one second.
                deltaTime = 0;
            }
        }


        //--Private/Public Methods-------------------------------------------------------
        /// <summary>
        /// Fills the player and team multibank lists with the bank entries that match
        /// generic player ids or the players and teams of the current match
        /// </summary>
        public void PopulateSpeechDef() {
            // speechBankDefs is only assigned in Start, so this must run after Start.
            if (speechBankDefs == null) {
            	Debug.LogError("PopulateSpeechDef unable to run because speechBankDefs doesn't exist");
                return;
            }

            // This loop calls Update synchronously until the banks report loaded, and the frame
            // waits for it.
            while (!speechBankDefs.IsLoaded()) {
                Debug.LogWarning("PopulateSpeechDef being forced to update because speechmanager is trying to access it");
                speechBankDefs.Update();
            }

            // populate the internal lists used so that we don't have to keep linesearching
            bool hasTeams = AudioHelpers.Instance.referee != null &&
                            AudioHelpers.Instance.referee.HomeTeam != null &&
                            AudioHelpers.Instance.referee.AwayTeam != null;
            int numberHomePlayers = hasTeams ? AudioHelpers.Instance.referee.HomeTeam.Data.Roster.Count : 0;
            int numberAwayPlayers = hasTeams ? AudioHelpers.Instance.referee.AwayTeam.Data.Roster.Count : 0;

            Roster homeRoster = hasTeams ? AudioHelpers.Instance.referee.HomeTeam.Data.Roster : default(Roster);
            Roster awayRoster = hasTeams ? AudioHelpers.Instance.referee.AwayTeam.Data.Roster : default(Roster);

            // Matching entries are appended to whatever the multibank lists already hold.
            for (int bankdefs = 0; bankdefs < speechBankDefs.MasterSampleDef.Count; bankdefs++) {
                BankDefEntry workingBankDef = speechBankDefs.MasterSampleDef[bankdefs];

                if (workingBankDef.BankName == SpeechManager.PlayerMultiBank) {
                    int bankId = workingBankDef.Id0;

                    // handled already if it's a generic id
                    if (AudioHelpers.IsGenericPlayerId(bankId)) {
                        playerMultibank.Add(workingBankDef);
                        continue;
                    } else {
                        // skip this section if there is no referee or team
                        if (AudioHelpers.Instance.referee == null ||
                            AudioHelpers.Instance.referee.HomeTeam == null ||
                            AudioHelpers.Instance.referee.AwayTeam == null)
                        {
                            continue;
                        }

                        // compare the whole roster
                        bool bankWasAdded = false;
                        for (int playerHomeId = 0; playerHomeId < numberHomePlayers; playerHomeId++) {
                            if (bankId == homeRoster[playerHomeId].player.id) {
                                playerMultibank.Add(workingBankDef);
                                bankWasAdded = true;
                                break;
                            }
                        }
                        // The away roster is only searched when the home roster had no match, so
                        // each entry is added at most once.
                        if (!bankWasAdded) {
                            for (int playerAwayId = 0; playerAwayId < numberAwayPlayers; playerAwayId++ ) {
                                if (bankId == awayRoster[playerAwayId].player.id) {
                                    playerMultibank.Add(workingBankDef);

                                    break;
                                }
                            }
                        }
                    }
                } else if (workingBankDef.BankName == SpeechManager.TeamMultiBank) {
                    int bankId = workingBankDef.Id0;

                    // A team bank is kept only when its Id0 is the home or the away team id.
                    if (hasTeams && (bankId == AudioHelpers.Instance.referee.HomeTeam.Data.id    ||
                        bankId == AudioHelpers.Instance.referee.AwayTeam.Data.id)) {
                        teamMultibank.Add(workingBankDef);
                    }
                }
            }
        }

        /// <summary>
        /// Triggers a custom speech context, this handles any arbitrary context
        /// </summary>
        /// <param name="trigger">Trigger.</param>
        public void TriggerSpeechEvent(SpeechTrigger trigger) {
            // When speech is disabled or halted, the trigger is dropped without using an id or
            // writing history.
            if (!DisableSpeech && !AudioController.Instance.DisableAudio && !speechContextManager.HaltSpeech) {
                // set the id of the playing speech event
                trigger.TriggerID = triggerHistoryIdCounter;
                // Eliminate the previously played speech events, and get the current dspTime
                if (triggerHistoryIdCounter >= 9999) {
                    triggerHistoryIdCounter = 0;
                } else {
                    triggerHistoryIdCounter++;
                }
                // The id and time must be set before the history entry is built, because
                // SpeechTriggerHistory copies them when it is constructed.
                trigger.TriggerTime = AudioSettings.dspTime;
                // add the id to the history
                TriggerHistory.Add(new SpeechTriggerHistory(trigger));
                // get the generator's list of all the contexts that passed their conditions
                speechContextManager.CreateContextList(trigger);
            }
        }

        /// <summary>
        /// Get if the two contexts have a guy group match
        /// </summary>
        /// <param name="first">Firstc context hitory</param>
        /// <param name="second">Second.</param>
        public bool GetGroupMatch(ref SpeechContextHistory first, SpeechContext second) {
            // The history is passed by ref to avoid copying the struct. A null or empty group list
            // on the context gives false.
            if (second.ContextGroup != null) {                
                for (int i = 0; i < first.Count; i++) {
                    for (int j = 0; j < second.ContextGroup.Count; j++) {
                        if (first[i] == second.ContextGroup[j]) {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Get if the two contexts have a guy group match
        /// </summary>
        /// <param name="first">Firstc context hitory</param>
        /// <param name="second">Second.</param>
        public bool GetGroupMatch(SpeechContext first, SpeechContext second) {
            // Returns false if either group list is null, and true on the first group the two
            // lists share.
            if (first.ContextGroup != null && second.ContextGroup != null) {
                for (int i = 0; i < first.ContextGroup.Count; i++) {
                    for (int j = 0; j < second.ContextGroup.Count; j++) {
                        if (first.ContextGroup[i] == second.ContextGroup[j]) {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if the given context has a group match with provided context group
        /// </summary>
        public bool GetGroupMatchSpecific(SpeechContext first, SpeechContextManager.ContextGroups contextGroup) {
            // A null group list gives false.
            if (first.ContextGroup != null) {
                for (int i = 0; i < first.ContextGroup.Count; i++) {
                    if (first.ContextGroup[i] == contextGroup) {
                        return true;
                    }
                }
            }

            return false;
        }

		/// <summary>
		/// Returns true if the given context history has a group match with provided context group
		/// </summary>
		public bool GetGroupMatchSpecific(ref SpeechContextHistory first, SpeechContextManager.ContextGroups contextGroup) {
				for (int i = 0; i < first.Count; i++) {
					if (first[i] == contextGroup) {
						return true;
					}
				}
			return false;
		}

        //--Common Functions---------------------------------------------------------------
        //--Output Event Code-----------------------------------------------------
        /// <summary>
        /// Pauses or resumes the speech audio category
        /// </summary>
        public void PauseEvent(bool pauseState) {
			if (pauseState) {
				AudioController.PauseCategory(AudioCategories.Speech.ToString(), 0.25f);
			} else {
				AudioController.UnpauseCategory(AudioCategories.Speech.ToString(), 0.25f);
			}
        }

		/// <summary>
		/// Calls to methods marked Conditional are removed when DEBUGBUILD is not defined, and
		/// their arguments are not evaluated either.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUGBUILD")]
		public void SpeechPrint(object message) {

		}

		[System.Diagnostics.Conditional("DEBUGBUILD")]
		public void SpeechPrint(object message, UnityEngine.Object context) {
			// Even in a DEBUGBUILD, printing needs DisableSpeechPrints turned off, and it defaults
			// to true.
			if (!DisableSpeechPrints) {
				Debug.Log(message, context);
			}
		}

		[System.Diagnostics.Conditional("DEBUGBUILD")]
		public void DumpSampleDef() {
			foreach (BankDefEntry bde in this.MasterSampleDef) {
				if (bde.TimeStamp > 0) {
				}
			}
		}
	}
}
