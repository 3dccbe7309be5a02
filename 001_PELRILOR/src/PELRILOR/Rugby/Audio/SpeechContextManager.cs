using UnityEngine;
using System.Collections.Generic;
///////////////////////////////////////

// SpeechContextManager

///////////////////////////////////////

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// SpeechContextManager: Component to create speech contexts
	/// a manage processed speech triggers
	/// </summary>
	public class SpeechContextManager : MonoBehaviour, AudioPlayer.IAudioCallback
	{
		/// <summary>
		/// whether to halt speech
		/// </summary>
		public bool HaltSpeech { get; set; }
		/// <summary>
		/// whether we should free the active speech context
		/// next frame
		/// </summary>
		private bool FreeActiveContextAfterFrame;
		/// <summary>
		/// Consumed in LateUpdate, where only the module list is re-registered; contextPool is not
		/// rebuilt there.
		/// </summary>
		[SerializeField]
		public bool ForceContextReloadOnNextUpdate;
		[SerializeField]
		public bool DumpParamResults;
		
		/// <summary>
		/// audio manager reference
		/// </summary>
		public AudioManager audioManager;
		/// <summary>
		/// audio player reference
		/// </summary>
		public AudioPlayer audioPlayer;
		private SpeechManager speechManager;

		///<summary>
		///the complete pool of speech contexts
		///</summary>
		private List<SpeechContext> contextPool;
		///<summary>
		///all valid input speech contexts (when LateUpdate is called)
		///</summary>
		private List<SpeechContext> activeContexts;
		///<summary>
		///temp list to put valid contexts into for SpeechLog analysis
		///</summary>
		private List<SpeechContext> validContexts;
		///<summary>
		///temp list to put invalid contexts into for SpeechLog analysis
		///</summary>
		private List<SpeechContext> invalidContexts;
		///<summary>
		///all valid speech contexts (when Update is called) and part
		///processed
		///</summary>
		private List<SpeechContext> tempShortList;
		///<summary>
		///all speech contexts considered for playing after Update is
		///called
		///</summary>
		private List<SpeechContext> normalizedSpeechList;
		///<summary>
		///temp list to put sample ids in to build multi-bank
		///</summary>
		private List<BankDefEntry> tempGetSampleList;
		///<summary>
		///contains all parameter combinations set by the current
		///context params
		///</summary>
		private List<string[]> tempParameterCombinations;
		///<summary>
		///list to build each output parameter combination
		///</summary>
		private List<string> tempParameterBuilder;
		///<summary>
		///short list of samples to be chosen from the multi-bank
		///</summary>
		private List<BankDefEntry> tempBankShortList;
		/// <summary>
		/// list of floats that track the normalized probablity for each
		/// speech context to play
		/// </summary>
		private List<float> tempNormalizedList;
		/// <summary>
		/// the speech context to chose to speak
		/// </summary>
		private SpeechContext chosenSpeechContent;
		/// <summary>
		/// the speech sample to be chosen to speak
		/// </summary>
		private string chosenSpeechSample;
		
		// list of global speech modules
		private List<Context> speechContextModules = new System.Collections.Generic.List<Context>();
		
		/// <summary>
		/// reference to SpeechConditions for testing conditions
		/// </summary>
		private SpeechConditions speechConditionManager;
		/// <summary>
		/// While true, TestConditions invokes every condition and never reads or writes
		/// SpeechConditions.ConditionsCache.
		/// </summary>
		private bool DisableConditionCache = true;
		
		/// <summary>
		/// reference to the bank def that holds the currently playing speech object if any
		/// </summary>
		private AudioObject speechObject;
		
		/// <summary>
		/// speech id of the current speech being played
		/// </summary>
		private string playingSpeechId;
		
		// Timer to track how long since our last played speech has finished
		private double contextWindowCounter;
		/// <summary>
		/// Compared against contextWindowCounter, which grows by AudioController.systemDeltaTime
		/// each Update.
		/// </summary>
		[SerializeField]
		private double contextEvalWindow;
		
		/// <summary>
		/// Seconds of AudioSettings.dspTime since a player parameter's multibank entry was last
		/// stamped.
		/// </summary>
		[SerializeField]
		private float playerRepetitionThreshold;
		/// <summary>
		/// Seconds of AudioSettings.dspTime since a sample was last stamped; recently played
		/// samples end the short list in GetSample.
		/// </summary>
		[SerializeField]
		private float sampleRepetitionThreshold;
		[SerializeField]
		private bool ignoreMinTime;
		[SerializeField]
		private bool ignoreChance;
		
		// mark whether we chose an speech context to play and succeeded
		private bool chosenOneResult;
		
		// SpeechEvalutationState to track the state of speech playing across
		// multiple frames
		private SpeechEvalutationState speechState;

		/// <summary>
		/// Waiting moves to Processing when a sample starts loading. OnAsyncFinished moves
		/// Processing to AsyncFinished. PlaySpeechFinished then sets Finished, and Finished cleans
		/// up and returns to Waiting. If no sample is found, Waiting goes straight to Finished.
		/// </summary>
		private enum SpeechEvalutationState
		{
			Waiting,
			Processing,
			AsyncFinished,
			Finished
		}

		public enum ContextGroups
		{
			BallHeld,
			Breakaway,
			BreakawaySecondary,
			Card,
			Intro,
			Fulltime,
			Generic,
			Halftime,
			KickMain,
			KickColour,
			Lineout,
			PassMade,
			PlayByPlay,
			Outro,
			Run,
			Score,
			Signoff,
			Specific,
			Stats,
			Stoppage,
			StoppageColour,
			StoppageMain,
			Tackle,
			TryMain,
			TryColour,
			Welcome
		}

		public enum SpeechTrigger
		{
			None,
			AdvantageBegin,
			AdvantageEnd,
			AudioStoppage,
			BallBounce,
			BallHeld,
			BallHitPost,
			BallPickup,
			Break,
			DropGoalAttempt,
			EndShootOut,
			GameStateChange,
			GoalKickRunUp,
			GoalKickFailure,
			GoalKickStart,
			GoalKickSuccess,
			injury,
			Interception,
			Intro,
			Kick,
			KickOffStart,
			KickReceived,
			LineOutCatch,
			LineoutStart,
			LineOutThrow,
			LineTurnOver,
			MarkCalled,
			OutOfBounds,
			Passive,
			PassReleased,
			PassReceived,
			PeriodRefWhistle,
			PlayerCarded,
			RefWhistle,
			RuckPass,
			RuckStart,
			RuckTurnOver,
			Run,
			ScrumStart,
			StartShootOut,
			Tackle,
			TackleBroken,
			TackleSuccessful,
			Try,
			TryPenalty,
			TryScrum
		}
		
		///<summary>
		/// Initialize all module lists, and components
		///</summary>
		private void Awake ()
		{
			// Load cached components
			audioManager = FindObjectOfType<AudioManager>();
			audioPlayer = FindObjectOfType<AudioPlayer>();
			speechManager = FindObjectOfType<SpeechManager>();
			speechConditionManager = new SpeechConditions();

			// Initialize collections and temp collections
			contextPool = new List<SpeechContext>(16);
			activeContexts = new List<SpeechContext>(16);
			invalidContexts = new List<SpeechContext>(16);
			validContexts	= new List<SpeechContext>(16);
			tempNormalizedList	= new List<float>(16);
			tempShortList	= new List<SpeechContext>(16);
			tempGetSampleList	= new List<BankDefEntry>(2048);
			tempParameterCombinations	= new List<string[]>(32);
			tempParameterBuilder		= new List<string>(16);
			tempBankShortList			= new List<BankDefEntry>(1024);

			chosenSpeechContent = null;
			chosenOneResult = false;
			speechState = SpeechEvalutationState.Waiting;
			speechObject = null;
		}
		
		///<summary>
		///Empty
		///</summary>
		private void Start() 
		{
		}
		
		///<summary>
		///Cleanup all references and clear collections
		///</summary>
		///<returns>void</returns>
		private void OnDestroy() 
		{
			// Clear component references
			audioManager 		= null;
			audioPlayer		= null;
			speechManager 		= null;
			speechConditionManager= null;

			// clear collections
			if (contextPool != null)
			{
				contextPool.Clear();
			}
			contextPool = null;
			if (activeContexts != null)
			{
				activeContexts.Clear();
			}
			activeContexts = null;
			if (invalidContexts != null)
			{
				invalidContexts.Clear();
			}
			invalidContexts = null;
			if (validContexts != null)
			{
				validContexts.Clear();
			}
			validContexts = null;
			if (tempNormalizedList != null)
			{
				tempNormalizedList.Clear();
			}
			tempNormalizedList = null;
			if (tempShortList != null)
			{
				tempShortList.Clear();
			}
			tempShortList = null;
			if (tempGetSampleList != null)
			{
				tempGetSampleList.Clear();
			}
			tempGetSampleList = null;
			if (tempParameterCombinations != null)
			{
				tempParameterCombinations.Clear();
			}
			tempParameterCombinations = null;
			if (tempParameterBuilder != null)
			{
				tempParameterBuilder.Clear();
			}
			tempParameterBuilder = null;
			if (tempBankShortList != null)
			{
				tempBankShortList.Clear();
			}
			tempBankShortList = null;

			// local non-collections
			chosenSpeechContent = null;
			chosenSpeechSample = null;
			speechObject = null;
		}
		
		
		///<summary>
		/// Load all speech context modules on demand
		/// so can use the inspector to load/reload them
		///</summary>
		public void RegisterSpeechContextMoldules()
		{
			// Cleared first so that reloading from the inspector does not register each module
			// twice.
			this.speechContextModules.Clear();
			AddSpeechContextModule(new IntroContext());
			AddSpeechContextModule(new PlayByPlayContext());
			AddSpeechContextModule(new PassiveContext());
			AddSpeechContextModule(new RefereeContext());
			AddSpeechContextModule(new TriesContext());
		}

		///<summary>
		/// Load all speech voice and parameter types tables
		/// from the structure module
		///</summary>
		public void PopulateContextPool ()
		{
			// CreateContextConditions must run before GetContexts. contextPool is never cleared
			// here, so each call appends the modules' contexts again.
			for (int i = 0; i < speechContextModules.Count; i++)
			{
				speechContextModules[i].CreateContextConditions(speechManager);
				contextPool.AddRange(speechContextModules[i].GetContexts());
			}
			// cache current speech condition strings within each context for processing
			for (int i = 0; i < contextPool.Count; i++)
			{
				SpeechContext context = contextPool[i];
				int conditionsCount = context.Conditions.Count;
				if (conditionsCount > 0)
				{
					// Method names serve as condition cache keys and log labels, indexed in step
					// with Conditions. Contexts with no conditions keep ConditionNames unset,
					// which is fine because TestConditions never indexes it for them.
					context.ConditionNames = new List<string>(conditionsCount);
					for (int j = 0; j < conditionsCount; j++)
					{
						context.ConditionNames.Add(context.Conditions[j].Method.Name);
					}
				}
			}
		}

		///<summary>
		///Adds a speech context module to the module collection
		///</summary>
		///<param name="speechContextModule">Speech context module being loaded</param>
		///<returns>void</returns>
		private void AddSpeechContextModule(Context speechContextModule)
		{
			this.speechContextModules.Add(speechContextModule);
		}
		
		// Context Evaluation //
		///<summary>
		/// Enumerates through all speech contexts for matches 
		/// to determine the pool of valid speech contexts
		///</summary>
		public void CreateContextList (PELRILOR.Rugby.Audio.SpeechTrigger trigger)
		{
			for (int i = 0; i < this.contextPool.Count; i++)
			{
				// Contexts still waiting on delayed conditions are not re-triggered, so their
				// original TimeStamp and expiry stay in force.
				if (this.contextPool[i].TriggerName == trigger.TriggerName && 
					!this.contextPool[i].Reevaluate 
					&& TestChance(this.contextPool[i]))
				{
					this.contextPool[i].Trigger = trigger;
					// Start of the expiry clock checked by HasExpired.
					this.contextPool[i].TimeStamp = AudioSettings.dspTime;
					this.contextPool[i].TimesActive++;
					this.contextPool[i].ClearRuntimeFlags();
					activeContexts.Add(this.contextPool[i]);
				}
			}
			// collect data about the current trigger and active contexts
			if (!speechManager.DisableSpeechLogging)
			{
				SpeechLog.LogData_Trigger logData = new SpeechLog.LogData_Trigger()
				{
					triggerData = trigger,
					activeContexts = new List<SpeechContext>(activeContexts)
				};
				SpeechLog.LogEvent(logData);
			}
		}

		/// <summary>
		/// Returns true only if every condition holds. With logging on, every condition runs and
		/// ConditionResults is fully populated. With logging off, evaluation stops at the first
		/// failure.
		/// </summary>
		private bool TestConditions (SpeechConditions speechConditionsManager, SpeechContext context)
		{
			if (!speechManager.DisableSpeechLogging)
			{
				context.ConditionResults = new bool[context.Conditions.Count];
			}
			bool result = true;
			
			bool useCache =
				speechConditionsManager != null &&
				!DisableConditionCache;
				
			for (int j = 0; j < context.Conditions.Count; j++)
			{
				bool v;
				SpeechConditions.Condition cond = context.Conditions[j];
				
				// Keyed by method name, so contexts that share a condition method would share one
				// cached value.
				string id = context.ConditionNames[j];
				if (useCache && speechConditionsManager.ConditionsCache.ContainsKey(id))
				{
					v = (bool)speechConditionsManager.ConditionsCache[id];
				}
				else
				{
					ConditionPair pair = cond.Invoke(context);
					v = pair[0];
					// pair[1] reports whether this result may be reused for the rest of the
					// cache's lifetime.
					if (useCache && pair[1])
					{
						speechConditionsManager.ConditionsCache.Add(id, v);
					}
				}
				
				if (!v)
				{
					result = false;
					if (speechManager.DisableSpeechLogging)
					{
						break;
					}
				}
				if (!speechManager.DisableSpeechLogging)
				{
					context.ConditionResults[j] = v;
				}
			}
			return result;
		}

		///<summary>
		/// Test all dealyed conditions for validation of a speech context
		///</summary>
		private bool TestDelayedConditions (SpeechContext context)
		{
			bool result = true;
			for (int i = 0; i < context.DelayedConditions.Count; i++)
			{ 
				if (!context.DelayedConditions[i].Invoke(context)[0])
				{
					result = false;
					break;
				}
			}
			return result;
		}
		
		///<summary>
		// Test whether the context is still with in the 
		// allowed expiry to be validated
		///</summary>
		private bool HasExpired (SpeechContext context)
		{
			// Example: triggered at dspTime 10.0 with Expiry 2, the context becomes invalid once
			// dspTime passes 12.0.
			double timeElapsed = AudioSettings.dspTime - context.TimeStamp;
			if (timeElapsed > context.Expiry)
			{ 
				return true;
			}
			return false;
		}
		
		///<summary>
		/// Test whether the context has played before and min
		/// time has elapsed before allowing replaying
		///</summary>
		private bool IsWithinMinTime (SpeechContext context)
		{
			// are we within the minimum repetition time
			if (context.PlayedTime > 0)
			{
				// A PlayedTime of 0 means the context has never played, so no repetition limit
				// applies.
				double timeElapsed = AudioSettings.dspTime - context.PlayedTime;
				if (timeElapsed < context.MinRepTime)
				{
					// ignoreMinTime makes a context inside its repetition window count as outside
					// it.
					if (ignoreMinTime)
					{
						return false;
					}
					return true;
				}
				return false;
			} 
			// otherwise all other conditions are met
			return false;
		}

		///<summary>
		/// Is a certain parameter type within the min time to be played?
		///</summary>
		private bool IsPlayerWithinMinTime (string param)
		{
			for (int i = 0; i < speechManager.PlayerMultibank.Count; i++)
			{
				// Parameters[0] of a multibank entry is the player parameter matched against the
				// sample's own first parameter.
				if (speechManager.PlayerMultibank[i].Parameters[0] == param &&
					AudioSettings.dspTime - speechManager.PlayerMultibank[i].TimeStamp < playerRepetitionThreshold)
				{ 
					return true;
				}
			}
			return false;
		}
		
		private bool TestChance(SpeechContext context)
		{
			if (ignoreChance)
			{ 
				return true;
			}
			// Chance acts as a percentage, compared against a draw starting at 1. A Chance of 0 or
			// less never passes.
			return (AudioManager.RandomNumber.Next(1, 100) <= context.Chance);
		}

		#region get voice sample logic
		///<summary>
		/// Finds a sample from a bank based on the given paramaters.
		/// Prevent cuts offs simulataneous play, using unplayed samples
		/// Accept culled list of possible samples from multi-bank
		///</summary>
		private string GetSample (SpeechContext context)
		{
			string voiceName = context.OutputEvents;
			string sampleName = null;
			tempGetSampleList.Clear();

			if (context.MultiBank)
			{
				// Player contexts draw from the player multibank; every other multibank output
				// draws from the team multibank.
				if (context.OutputEvents == SpeechManager.PlayerMultiBank)
				{
					BuildMultibankList (context, speechManager.PlayerMultibank, tempGetSampleList);
				}
				else
				{
					BuildMultibankList (context, speechManager.TeamMultibank, tempGetSampleList);
				}
			}
			else // single banks
			{
				for (int i = 0; i < speechManager.SingleBank.Count; i++)
				{
					tempGetSampleList.Add(speechManager.SingleBank[i]);
				}
			}
			// clear any sample not belonging to the current output voice and event
			for (int i = tempGetSampleList.Count - 1; i >= 0; i--)
			{ 
				if (tempGetSampleList[i].BankName != voiceName)
				{ 
					tempGetSampleList.RemoveAt(i);
				}
			}
			
			// select a sample from the remaining list
			if (tempGetSampleList.Count > 0)
			{
				// sort the current list by time ascending
				tempGetSampleList.Sort(delegate(BankDefEntry x, BankDefEntry y)
				{
					return x.TimeStamp.CompareTo(y.TimeStamp);
				});
				// get a range of the sorted list to randomise the selection
				float dist = tempGetSampleList.Count == 1 ? 1 : Mathf.Ceil(tempGetSampleList.Count / 3.0f);
				float unplayed = tempGetSampleList[(int)dist - 1].TimeStamp;
				tempBankShortList.Clear();
				for (int i = 0; i < tempGetSampleList.Count; i++)
				{
					// The list is sorted oldest first, so the first recent or newer-than-cutoff
					// sample ends the scan. A time stamp of 0 (never played) is always kept. If
					// the oldest sample is itself too recent, the short list is empty and null is
					// returned.
					if (tempGetSampleList[i].TimeStamp > 0 && 
						(AudioSettings.dspTime - tempGetSampleList[i].TimeStamp < sampleRepetitionThreshold ||
						tempGetSampleList[i].TimeStamp > unplayed))
					{
						break;
					}
					tempBankShortList.Add(tempGetSampleList[i]);
				}

				// select a random voice sample
				if (tempBankShortList.Count > 0)
				{
					int randomIdx = AudioManager.RandomNumber.Next(0, tempBankShortList.Count);
					sampleName = tempBankShortList[randomIdx].SampleName;
				}
				tempBankShortList.Clear();
			}
			
			tempGetSampleList.Clear();
			return sampleName;
		}
		#endregion
		
		///<summary>
		/// Manually clear the current speech queue and any runtime
		/// flags set in active contexts
		///</summary>
		public void ClearSpeechQueue ()
		{
			// clear all contexts as we are force freeing
			// the current context by interruption
			for (int i = 0; i < activeContexts.Count; i++)
			{
				activeContexts[i].ClearRuntimeFlags();
			}
			validContexts.Clear();
			activeContexts.Clear();
		}
		
		///<summary>
		/// Clear a group affinity context based on the current
		/// chosen speech ContextGroup array
		///</summary>
		private void ClearSpeechGroup (SpeechContext context)
		{
			// Removes every active context whose groups match the chosen one, walking backwards so
			// RemoveAt stays safe.
			int i = activeContexts.Count - 1;
			for (; i >= 0; i--)
			{
				if (speechManager.GetGroupMatch(activeContexts[i], context))
				{
					activeContexts[i].ClearRuntimeFlags();
					activeContexts.RemoveAt(i);
				}
			}
			// The chosen context is removed explicitly in case GetGroupMatch did not match it
			// against itself.
			context.ClearRuntimeFlags();
			validContexts.Remove(context);
			activeContexts.Remove(context);
		}

		///<summary>
		/// return an indices of an array of one dimensional weight values
		///</summary>
		private int WeightedRandom(List<float> input)
		{
			// Expects weights that sum to 1 and a non-empty list. If the draw is not used up by
			// the last weight (a value of 1 or rounding), the outer loop simply draws again.
			// Example: weights 0.5, 0.5 and a draw of 0.7 leave 0.2, then -0.3, so index 1 is
			// returned.
			for( ;; )
			{
				float rand = UnityEngine.Random.value;
				for (int i=0; i<input.Count; ++i)
				{
					rand -= input[i];
					if (rand < 0f)
					{
						return i;
					}
				}
			}
		}

		/// <summary>
		/// Update after all contexts have been processed
		/// </summary>
		private void LateUpdate ()
		{
			// Only stops context maintenance; Update still runs PlaySpeechAsync, so speech already
			// chosen completes.
			if (HaltSpeech)
			{ 
				return;
			}

			if (ForceContextReloadOnNextUpdate)
			{
				ForceContextReloadOnNextUpdate = false;
				RegisterSpeechContextMoldules();
			}

			if (speechConditionManager != null)
			{ 
				speechConditionManager.LateUpdate();
			}
			
			// Restarts the window only after it has fully elapsed with nothing queued, so the next
			// trigger gets a fresh evaluation period.
			if (contextWindowCounter > contextEvalWindow &&
				activeContexts.Count == 0)
			{ 
				contextWindowCounter = 0;
			}
		}

		/// <summary>
		/// Update all speech contexts
		/// </summary>
		private void Update () 
		{
			// Selection runs before playback so a context chosen this frame can start playing in
			// the same frame.
			UpdateContexts();
			PlaySpeechAsync();
		}
		
		/// <summary>
		/// Validates active contexts, then randomly picks among the ready contexts tied at the
		/// highest priority.
		/// </summary>
		void UpdateContexts()
		{
			if (HaltSpeech)
			{ 
				return;
			}

			contextWindowCounter += AudioController.systemDeltaTime;

			if (!ValidateContexts())
			{ 
				return;
			}

			// Descending priority, so the loop below can stop at the first lower value.
			activeContexts.Sort(delegate(SpeechContext x, SpeechContext y) 
			{
				return y.Priority.CompareTo(x.Priority);
			});

			// short list contexts to Priority class
			tempShortList.Clear();
			float cumulative = 0.0f;
			// The first ready context sets the bar, and only ready contexts of that same priority
			// join. Contexts with negative priority are never shortlisted.
			float priority = 0.0f; // Force highest priority
			for (int i = 0; i < activeContexts.Count; i++)
			{
				if (!activeContexts[i].Reevaluate) // Only select from "ready" contexts
				{
					if (activeContexts[i].Priority < priority)
					{ 
						break;
					}
					priority = activeContexts[i].Priority;
					cumulative += priority;
					tempShortList.Add(activeContexts[i]);
				}
			}

			// pass if short list is empty
			if (tempShortList.Count == 0)
			{ 
				return;
			}
	
			// normalize cumulative
			tempNormalizedList.Clear();
			for (int i = 0; i < tempShortList.Count; i++)
			{
				// All shortlisted priorities are equal, so each weight is 1/n. Example: ready
				// priorities 5, 5, 3 shortlist the two 5s at 0.5 each.
				tempNormalizedList.Add(cumulative > 0.0f ? tempShortList[i].Priority / cumulative : 1.0f / tempShortList.Count);
			}
			
			// pick a priority from the set
			var selectPriority = tempShortList[WeightedRandom(this.tempNormalizedList)];
			
			// if we are within the context evaluation window and the 
			// contexts priority does not interrupt wait for it to evaluate
			if (contextWindowCounter < contextEvalWindow &&
				!selectPriority.Interrupt)
			{ 
				// Non-interrupting contexts wait for the window. The random pick is redone each
				// frame until then.
				return;
			}

			// A context already handed to PlaySpeechAsync is never replaced mid-playback.
			if (chosenSpeechContent == null)
			{
				// set spech content to play
				chosenSpeechContent = selectPriority;
			}
		}

		///<summary>
		/// Process the selected context to play, asyncronously pulling
		/// from resources and playing the sample of the context
		///</summary>
		void PlaySpeechAsync ()
		{
			switch (speechState)
			{
				case SpeechEvalutationState.Waiting:
				{
					// play the chosen context
					if (chosenSpeechContent != null)
					{ 
						chosenOneResult = false;
						if (PrepareSpeech(chosenSpeechContent))
						{ 
							PlaySpeechStart(chosenSpeechContent);
						}
						else
						{ 
							chosenSpeechContent = null;
						}
					}
					break;
				}
				case SpeechEvalutationState.AsyncFinished:
				{
					PlaySpeechFinished(chosenSpeechContent);
					break;
				}
				case SpeechEvalutationState.Finished:
				{
					if (chosenOneResult)
					{ 
						// Removing the chosen context (or its group, or the whole queue) happens
						// only after a successful play. Failure paths have already removed it
						// themselves.
						if (chosenSpeechContent.ClearQueue || this.FreeActiveContextAfterFrame)
						{ 
							ClearSpeechQueue();
						}
						else if (chosenSpeechContent.ClearGroup)
						{ 
							ClearSpeechGroup(chosenSpeechContent);
						}
						else
						{ 
							activeContexts.Remove(chosenSpeechContent);
						}
						chosenOneResult = false;
						invalidContexts.Clear();
					}
					// Cleared every time, so UpdateContexts can hand over a new pick on the next
					// frame.
					chosenSpeechSample = null;
					chosenSpeechContent = null;
					speechState = SpeechEvalutationState.Waiting;
					break;
				}
			}	
		} // PlaySpeechAsync()
		
		/// <summary>
		/// reset the context evaluation window timer to allow for the creation
		/// of new contexts
		/// </summary>
		/// <param name="audioObject"></param>
		private void ResetContextEvalWindow (AudioObject audioObject)
		{ 
			contextWindowCounter = 0;
		}

		#region context processing
		/// <summary>
		/// Drops expired, repeating or condition-failing contexts. Returns false when none remain,
		/// which skips selection this frame.
		/// </summary>
		private bool ValidateContexts ()
		{
			bool verbose = !speechManager.DisableSpeechLogging;
			bool valid = true;

			if (verbose)
			{ 
				validContexts.Clear();
			}

			// Walks backwards because invalid contexts are removed inside the loop.
			for (int i = activeContexts.Count - 1; i >= 0; i--)
			{
				valid = true;
				// Cheap timing checks come first, so conditions only run for contexts that pass
				// them.
				if (HasExpired(activeContexts[i])
				  || IsWithinMinTime(activeContexts[i])
				  || !TestConditions(speechConditionManager, activeContexts[i]))
				{
					valid = false;
					if (verbose)
					{
						invalidContexts.Add(activeContexts[i]);
					}
				}
				else if (activeContexts[i].DelayedConditions.Count > 0)
				{
					// Evaluate each frame until "positive" condition returns true
					activeContexts[i].Reevaluate = !TestDelayedConditions(activeContexts[i]);
				}

				// remove the invalide context, speeding up loop
				if (!valid)
				{
					activeContexts[i].ClearRuntimeFlags();
					activeContexts.RemoveAt(i);
				}
				else
				{
					// Contexts still failing delayed conditions stay active with Reevaluate set,
					// which keeps them out of selection until they pass. TimesValid counts frames
					// spent valid.
					activeContexts[i].TimesValid++;
					if (verbose)
					{
						validContexts.Add(activeContexts[i]);
					}
				}
			}
			return (activeContexts.Count > 0);
		}
		
		/// <summary>
		/// Ensure the speech audiobject source is free of pending interruption
		/// conditions
		/// </summary>
		/// <returns>true if the audio source will be available to play the current
		/// context</returns>
		private bool PrepareSpeech(SpeechContext chosenOne)
		{
			// A clip is still loading; the caller drops this pick and retries on a later frame.
			if (audioPlayer.IsLoadingAsync)
			{ 
				return false;
			}

			// A non-null reference means speech is currently playing.
			speechObject = audioPlayer.SpeechReference.Get();
			if (speechObject != null)
			{ 
				// speech sample interruption test
				if (chosenOne.Interrupt &&
					!speechManager.ContextHistory[speechManager.ContextHistory.Head].DoNotInterrupt)
				{ 
					// The completion handlers, including ResetContextEvalWindow, are detached
					// before stopping, so the window is not reset for an interrupted sample.
					speechObject.completelyPlayedDelegate = null;
					speechObject.Stop();
					audioPlayer.UnloadClipAsync(speechObject.subItem.Clip);
				}
				else 
				{ 
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// On a missing sample, the context is discarded and the state jumps to Finished without
		/// counting as a success.
		/// </summary>
		private void PlaySpeechStart(SpeechContext chosenOne)
		{
			// get speech sample to play
			chosenSpeechSample = this.GetSample(chosenOne);
			if (chosenSpeechSample != null)
			{
				// Sample paths are grouped by language folder.
				string speechSample = AudioManager.SpeechLanguage + "/" + chosenSpeechSample;
				var subItem = new AudioEvent(speechSample, AudioCategories.Speech, transform);
				speechState = SpeechEvalutationState.Processing;
				StartCoroutine(audioPlayer.PlayAsync(subItem, this));

			}
			else // invalid sample name: remove context
			{
				chosenOne.ClearRuntimeFlags();
				activeContexts.Remove(chosenOne);
				speechState = SpeechEvalutationState.Finished;
				chosenOneResult = false;
			}
		}
		
		/// <summary>
		/// Called by AudioPlayer when async playback setup ends. Only advances from Processing, so
		/// a late callback cannot disturb a later cycle.
		/// </summary>
		public void OnAsyncFinished()
		{ 
			if (speechState == SpeechEvalutationState.Processing)
			{ 
				speechState = SpeechEvalutationState.AsyncFinished;
			}
		}
		
		private void PlaySpeechFinished(SpeechContext chosenOne)
		{
			if (chosenSpeechSample != null)
			{
				// Fetched again because PlayAsync has created the new speech object.
				speechObject = audioPlayer.SpeechReference.Get();
				if (speechObject != null)
				{
					// Bookkeeping happens only once a speech object exists. ResetContextEvalWindow
					// fires only when the sample completes fully. The history Head is what
					// PrepareSpeech checks for DoNotInterrupt.
					chosenOne.TimesChosen++;
					chosenOne.PlayedTime = AudioSettings.dspTime;
					chosenOne.ClearRuntimeFlags();

					// Store whether this has completed
					speechObject.completelyPlayedDelegate += ResetContextEvalWindow;
					speechManager.ContextHistory.Add(new SpeechContextHistory(chosenOne));

					// update the time stamp of any played sample from the master sample def to favour unplayed samples
					for (int i = 0; i < speechManager.MasterSampleDef.Count; i++)
					{
						// Stamping the master definition is what pushes this sample to the back of
						// GetSample's oldest-first ordering. Only the first entry with this name
						// is updated.
						if (speechManager.MasterSampleDef[i].SampleName == chosenSpeechSample)
						{
							speechManager.MasterSampleDef[i].SetTimeStamp((float)AudioSettings.dspTime);
							break;
						}
					}
					// Log Speech Data
					if (!speechManager.DisableSpeechLogging)
					{
						SpeechLog.LogData_Context logData = new SpeechLog.LogData_Context()
						{
							context = chosenOne,
							triggerData = chosenOne.Trigger,
							validContexts = new List<SpeechContext>(validContexts),
							invalidContexts = new List<SpeechContext>(invalidContexts),
							conditionsFold = new bool[invalidContexts.Count],
							sampleName = chosenSpeechSample
						};
						SpeechLog.LogEvent(logData);
					}
				}
				else // speechObject could not be retrieved, try again
				{
					// free context, start on next frame update in Update
					chosenOne.ClearRuntimeFlags();
					activeContexts.Remove(chosenOne);
					speechState = SpeechEvalutationState.Finished;
					chosenOneResult = false;
					return;
				}
			}
			speechState = SpeechEvalutationState.Finished;
			chosenOneResult = true;
		}
		#endregion
		
		///<summary>
		/// Create and output the processed speech respose string based on
		/// the chosen output param
		///</summary>
		#region string param multibank processing
		public enum OutputParam
		{
			make_tackle,
			to_player,
			TwentyTwo_metre,
			one_metre,
			over_half,
			runs,
			start_out,
			kicks,
			chip,
			upunder,
			pass,
			has_ball,
			breaks,
			again,
			normal,
			excited,
			pressure,
			advantage,
			scrum,
			penalty,
			trailing,
			leading,
			line_out,
			trys,
			clinching_try
		}
		
		/// <summary>
		/// Indexed by the OutputParam value, so entries must stay in the same order and count as
		/// the enum.
		/// </summary>
		private static string[] outputParamString = new string[]
		{
			 "make_tackle",
			 "to_player",
			 "TwentyTwo_metre",
			 "one_metre",
			 "over_half",
			 "runs",
			 "start_out",
			 "kicks",
			 "chip",
			 "upunder",
			 "pass",
			 "has_ball",
			 "breaks",
			 "again",
			 "normal",
			 "excited",
			 "pressure",
			 "advantage",
			 "scrum",
			 "penalty",
			 "trailing",
			 "leading",
			 "line_out",
			 "trys",
			 "clinching_try"
		};
		
		public static string GetOutputParamString (OutputParam paramType)
		{
			return outputParamString[(int)paramType];
		}
		
		/// <summary>
		/// Appends every parameter combination built from one first-list value to
		/// parameterCombinations.
		/// </summary>
		private delegate void ProcessParamSets (ref List<string[]> parameterCombinations, ref List<string> paramList, string paramZero, SpeechContext context);
		
		///<summary>
		/// Build the multi-bank sample list 
		/// for a given context and sample definition and store them in the
		/// provided multibankList
		///</summary>
		private void BuildMultibankList (SpeechContext context, List<BankDefEntry> sampleDef, List<BankDefEntry> multibankList)
		{
			tempParameterCombinations.Clear();
			tempParameterBuilder.Clear();

			// since we dont support multiple players we are forcing
			// the input param to always be players (0)
			int numParams = context.Params.Count;
			
			ProcessParamSets processParamSets = null ;
			// Only two- or three-list contexts get a combination builder.
			if (numParams > 0)
			{
				// build the list of params sets
				if (numParams == 3)
				{
					processParamSets = ParamTestThreeParameterSets;
				}
				else if (numParams == 2)
				{
					processParamSets = ParamTestTwoParameterSets;
				}
				// Each first-list value is crossed with every entry of the other lists. Example:
				// {A, B} by {X, Y} gives A X, A Y, B X, B Y.
				foreach (string paramZero in context.Params[0])
				{
					processParamSets (ref tempParameterCombinations, ref tempParameterBuilder, paramZero, context);
				}
			  
				// now process the params set that was input, to see if the current sample def contains
				// a sample that matches those parameters
				string outputParam = GetOutputParamString(context.OutputParam);
				// A sample qualifies only if its second parameter is the context's output param
				// and its full parameter sequence matches a combination.
				for (int i = 0; i < tempParameterCombinations.Count; i++)
				{
					for (int j = 0; j < sampleDef.Count; j++)
					{
						// player parameter is special as it also contains generic prefixes, so we must process
						// that logic so we get an even spread of samples
						if (sampleDef[j].Parameters[1] == outputParam &&
							SequenceEquals(ref sampleDef[j].Parameters, tempParameterCombinations[i]))
						{
							// Non-generic player samples are skipped while that player is inside
							// playerRepetitionThreshold.
							if (AudioHelpers.IsGenericPrefix(sampleDef[j].Parameters[0]))
							{
								// generic player params are always added, other generic params half of the time
								if (AudioHelpers.IsGenericPlayer(sampleDef[j].Parameters[0]))
								{
									multibankList.Add(sampleDef[j]);
								}
								else if (AudioManager.RandomNumber.Next(1, 100) <= 50)
								{
									multibankList.Add(sampleDef[j]);
								}
							}
							else if (!IsPlayerWithinMinTime(sampleDef[j].Parameters[0]))
							{
								multibankList.Add(sampleDef[j]);
							}
						}
					}
				}
			}
			tempParameterCombinations.Clear();
			tempParameterBuilder.Clear();
		}

		private void ParamTestTwoParameterSets (ref List<string[]> parameterCombinations, ref List<string> paramList, string paramZero, SpeechContext context)
		{
			for (int i = 0; i < context.Params[1].Length; i++)
			{
				// Ignore placeholders become null and are left out, which shortens the
				// combination; samples must have the same shorter length to match.
				string paramOne = ConvertSpeechParameter(context, context.Params[1][i]);
							
				if (paramZero != null) 
				{ 
					paramList.Add(paramZero);
				}
				if (paramOne != null) 
				{ 
					paramList.Add(paramOne);
				}
							
				// ToArray copies the builder so it can be cleared for the next combination.
				parameterCombinations.Add(paramList.ToArray());
				paramList.Clear();
			}
		}
		
		private void ParamTestThreeParameterSets (ref List<string[]> parameterCombinations, ref List<string> paramList, string paramZero, SpeechContext context)
		{
			for (int i = 0; i < context.Params[1].Length; i++)
			{
				string paramOne = ConvertSpeechParameter(context, context.Params[1][i]);
				for (int j = 0; j < context.Params[2].Length; j++)
				{
					string paramTwo = ConvertSpeechParameter(context, context.Params[2][j]);
					paramList.Add(paramZero);
					if (paramOne != null) 
					{
						paramList.Add(paramOne);
					}
					if (paramTwo != null) 
					{
						paramList.Add(paramTwo);
					}
									
					parameterCombinations.Add(paramList.ToArray());
					paramList.Clear();
				}
			}
		}
		
		/// <summary>
		/// Ordinal, element-by-element comparison; arrays of different length never match.
		/// </summary>
		private bool SequenceEquals (ref string[] source, string[] target)
		{
			bool r = true;
			if (source.Length == target.Length)
			{
				// test whether all parameters are equal
				for (int i = 0; i < source.Length; i++)
				{
					if (source[i] != target[i])
					{
						r = false;
						break;
					}
				}
			}
			else
			{
				r = false;
			}
			return r;
		}

		/// <summary>
		/// Replaces the OutputEvent placeholder with this context's output param string and the
		/// Ignore placeholder with null. Other values pass through unchanged.
		/// </summary>
		private string ConvertSpeechParameter (SpeechContext context, object param)
		{
			if (param == null)
			{
				return null;
			}
			string modifiedParam = param.ToString();
			if (modifiedParam == PELRILOR.Rugby.Audio.SpeechTrigger.GetSpeechParamTypeString(PELRILOR.Rugby.Audio.SpeechTrigger.SpeechParamType.OutputEvent))
			{
				modifiedParam = GetOutputParamString(context.OutputParam);
			}
			else if (modifiedParam == PELRILOR.Rugby.Audio.SpeechTrigger.GetSpeechParamTypeString(PELRILOR.Rugby.Audio.SpeechTrigger.SpeechParamType.Ignore))
			{
				modifiedParam = null;
			}
			return modifiedParam;
		}
		#endregion
	} // SpeechContextManager
} // PELRILOR.Rugby.Audio
