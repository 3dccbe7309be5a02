using UnityEngine;
using System.Collections.Generic;

using PELRILOR.Rugby.Audio;

namespace PELRILOR.Rugby.Audio {
	/// <summary>
	/// Holds all of the data for a speech context and the conditions tied to it
	/// </summary>
	public class SpeechContext {
		/// <summary>
		/// A context can belong to several groups; the GetGroupMatch methods in SpeechManager treat
		/// any one shared group as a match.
		/// </summary>
		private List<SpeechContextManager.ContextGroups> contextGroup;
		private SpeechTrigger speechTrigger;		// parameter for trigger
		private List<SpeechConditions.Condition> conditions;
		private List<string> conditionNames;
		private List<object[]> paramList;
		private List<SpeechConditions.Condition> delayedConditions;

		/// <summary>
		/// Chance starts at 100, Delay at 0.1 and Reevaluate at false. conditionNames stays null
		/// until it is set, and paramList stays null until a trigger is assigned.
		/// </summary>
		public SpeechContext() {
			contextGroup = new List<SpeechContextManager.ContextGroups>();
			conditions = new List<SpeechConditions.Condition>();
			delayedConditions = new List<SpeechConditions.Condition>();
			Chance = 100;
			Delay = 0.1f;
			Reevaluate = false;
		}

		/// <summary>
		/// Lists and arrays are copied by reference, so the copy and the original share Conditions,
		/// ConditionResults, Params and DelayedConditions.
		/// </summary>
		private SpeechContext(SpeechContext original) {
			ContextName = original.ContextName;
			TriggerName = original.TriggerName;
			ContextGroup = original.ContextGroup;
			OutputEvents = original.OutputEvents;
			MultiBank = original.MultiBank;
			Conditions = original.Conditions;
			ConditionResults = original.ConditionResults;
			Params = original.Params;
			Trigger = original.Trigger;
			DelayedConditions = original.DelayedConditions;
			PlayedTime = original.PlayedTime;
			TimeStamp = original.TimeStamp;
			TimesActive = original.TimesActive;
			TimesValid = original.TimesValid;
			TimesChosen = original.TimesChosen;
			DoNotInterrupt = original.DoNotInterrupt;
			BankIndex = original.BankIndex;
		}

		/// <summary>
		/// Gets or sets the name of the context.
		/// </summary>
		/// <value>The name of the context.</value>
		public string ContextName { get; set; }

		/// <summary>
		/// Gets or sets the name of the trigger.
		/// </summary>
		/// <value>The name of the trigger.</value>
		public SpeechContextManager.SpeechTrigger TriggerName { get; set; }

		/// <summary>
		/// Gets or sets the context group.
		/// </summary>
		/// <value>The context group.</value>
		public List<SpeechContextManager.ContextGroups> ContextGroup {
			get {
				return this.contextGroup;
			}
			set {
				contextGroup = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="SpeechContext"/> interrupt other speech.
		/// </summary>
		/// <value><c>true</c> if interrupt; otherwise, <c>false</c>.</value>
		public bool Interrupt { get; set; }

		public bool DoNotInterrupt { get; set; }

		public bool ClearQueue { get; set; }

		public bool ClearGroup { get; set; }

		/// <summary>
		/// Gets or sets the expiry.
		/// </summary>
		/// <value>The expiry.</value>
		public double Expiry { get; set; }

		/// <summary>
		/// Gets or sets the minimum rep time.
		/// </summary>
		/// <value>The minimum rep time.</value>
		public double MinRepTime { get; set; }

		/// <summary>
		/// Gets or sets the priority of the speech context. i.e. how important this line is.
		/// </summary>
		/// <value>The priority.</value>
		public float Priority { get; set; }

		/// <summary>
		/// Gets or sets the chance.
		/// </summary>
		/// <value>The chance.</value>
		public int Chance { get; set; }

		/// <summary>
		/// Gets or sets the delay.
		/// </summary>
		/// <value>The delay.</value>
		public float Delay { get; set; }

		public bool Reevaluate { get; set; }

		/// <summary>
		/// Gets or sets the output param.
		/// </summary>
		/// <value>The output param.</value>
		public SpeechContextManager.OutputParam OutputParam { get; set; }

		/// <summary>
		/// Gets or sets the output events.
		/// </summary>
		/// <value>The output events.</value>
		public string OutputEvents { get; set; }

		/// <summary>
		/// Is this sample belongs to a MultiBank(single sample single event)
		/// </summary>
		/// <value><c>true</c> if [multi bank]; otherwise, <c>false</c>.</value>
		public bool MultiBank { get; set; }
		/// <summary>
		/// Gets or sets the trigger.
		/// </summary>
		/// <value>The trigger.</value>
		public SpeechTrigger Trigger {
			get {
				return this.speechTrigger;
			}
			// The value must not be null, because OnTriggerChanged calls GetParams on it. Setting
			// OutputEvents first matters, since MultiBank is worked out from it here.
			set {
				this.speechTrigger = value;
				// once the trigger is set we want to call an internal method to update the list used by the conditions
				this.OnTriggerChanged();
			}
		}

		/// <summary>
		/// Gets or sets the conditions.
		/// </summary>
		/// <value>The conditions.</value>
		public List<SpeechConditions.Condition> Conditions {
			get {
				return this.conditions;
			}
			set {
				this.conditions = value;
			}
		}

		/// <summary>
		/// This is null unless it has been assigned, because the constructor never creates it.
		/// </summary>
		public List<string> ConditionNames {
			get {
				return this.conditionNames;
			}
			set {
				this.conditionNames = value;
			}
		}

		/// <summary>
		/// This array is never allocated here and stays null until something assigns it.
		/// </summary>
		public bool[] ConditionResults { get; set; }

		public List<object[]> Params {
			get {
				return this.paramList;
			}
			set {
				this.paramList = value;
			}
		}

		public List<SpeechConditions.Condition> DelayedConditions {
			get {
				return this.delayedConditions;
			}
			set {
				this.delayedConditions = value;
			}
		}

		/// <summary>
		/// Gets or sets the played time.
		/// </summary>
		/// <value>The played time.</value>
		public double PlayedTime { get; set; }

		/// <summary>
		/// Gets or sets the time stamp.
		/// </summary>
		/// <value>The time stamp.</value>
		public double TimeStamp { get; set; }

		/// <summary>
		/// Gets or sets the times active.
		/// </summary>
		/// <value>The times active.</value>
		public int TimesActive { get;set; }

		/// <summary>
		/// Gets or sets the times valid.
		/// </summary>
		/// <value>The times valid.</value>
		public int TimesValid { get; set; }

		/// <summary>
		/// Gets or sets the times chosen.
		/// </summary>
		/// <value>The times chosen.</value>
		public int TimesChosen { get; set; }

		/// <summary>
		/// Gets or sets the spawn index, variation, of the context
		/// </summary>
		public int BankIndex { get; set; }

		/// <summary>
		/// Resets the context data, used when clearing all the data out of speech context manager
		/// </summary>
		public void ResetContext() {
			// Only the play history and counters are reset. Configuration and Reevaluate keep
			// their values.
			PlayedTime = 0;
			TimeStamp = 0;
			TimesActive = 0;
			TimesValid = 0;
			TimesChosen = 0;
		}

		/// <summary>
		/// Only Reevaluate is treated as a per-run flag; every other setting is left as it is.
		/// </summary>
		public void ClearRuntimeFlags() {
			Reevaluate = false;
		}

		/// <summary>
		/// Handles what happens when trigger is changed
		/// </summary>
		private void OnTriggerChanged() {
			// set the param list to the trigger that is given
			this.paramList = this.speechTrigger.GetParams();
			// These strings must stay equal to SpeechManager.PlayerMultiBank and TeamMultiBank.
			// Changing OutputEvents later does not update this value until the trigger is set
			// again.
			MultiBank = OutputEvents == "MULTIBANK_pn" ||
						OutputEvents == "MULTIBANK_tm";
		}
	}
}
