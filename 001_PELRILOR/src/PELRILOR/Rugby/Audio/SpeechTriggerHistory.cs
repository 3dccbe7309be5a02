using UnityEngine;

using PELRILOR.Rugby.Audio;

namespace PELRILOR.Rugby.Audio {
	/// <summary>
	/// This is a value snapshot of a trigger's name, id and time. It keeps its values after the
	/// pooled trigger is cleared, which resets the trigger's id to -1.
	/// </summary>
	public struct SpeechTriggerHistory {
		public SpeechTriggerHistory(SpeechTrigger trigger) : this() {
			this.TriggerName = trigger.TriggerName;
			this.TriggerID = trigger.TriggerID;
			this.TriggerTime = trigger.TriggerTime;
		}

		#region Public Members
		public SpeechContextManager.SpeechTrigger TriggerName { get; set; }
		public int TriggerID { get; set; }
		public double TriggerTime { get; set; }

		/// <summary>
		/// Returns true if the given trigger matches this history
		/// </summary>
		/// <returns><c>true</c>, if trigger was matchesed, <c>false</c> otherwise.</returns>
		/// <param name="trigger">Trigger.</param>
		public bool MatchesTrigger(SpeechTrigger trigger) {
			// Only the id is compared. Ids wrap after 9999, so a much older entry can carry the
			// same id.
			if (TriggerID == trigger.TriggerID) {
				return true;
			}
			return false;
		}

		#endregion // Public Members
	}
}
