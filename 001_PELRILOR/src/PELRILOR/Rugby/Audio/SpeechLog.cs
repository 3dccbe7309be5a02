using UnityEngine;
using System.Collections.Generic;

using PELRILOR.Rugby.Audio;

namespace PELRILOR.Rugby.Audio {
	/// <summary>
	/// Logger for the speech behavior:
	/// Keeps log of what triggers are fired, what context was evaluated, and what context is fired
	/// </summary>
	public static class SpeechLog {

		/// <summary>
		/// Newest entries sit at the front. The list holds LogData_Trigger and LogData_Context
		/// objects and never grows past 1024.
		/// </summary>
		public static LinkedList<object> logData = new LinkedList<object>();
		public static System.Action onLogUpdated;

		static SpeechLog() {
			_OnLogUpdated();
		}

		public static void Clear() {
			logData.Clear();
			_OnLogUpdated();
		}

		public static void LogEvent(object logSpeech) {
			// The oldest entry is dropped before the new one is added. For example, at 1024
			// entries one is removed and one is added, so the count stays at 1024.
			if (logData.Count >= 1024) {
				logData.RemoveLast();
			}

			logData.AddFirst(logSpeech);
			_OnLogUpdated();
		}

		private static void _OnLogUpdated() {
			if (onLogUpdated != null) {
				onLogUpdated();
			}
		}

		/// <summary>
		/// Data structure used in the logger for trigger data
		/// </summary>
		public class LogData_Trigger {
			/// <summary>
			/// The fold flags only hold display state for whatever draws the log.
			/// </summary>
			public bool foldoutState;
			public bool triggerFold;
			public bool contextFold;

			public SpeechTrigger triggerData;
			public List<SpeechContext> activeContexts;
		}

		/// <summary>
		/// Data structure used in the logger for context data
		/// </summary>
		public class LogData_Context {
			public bool foldoutState;
			public bool validFold;
			public bool invalidFold;
			public bool[] conditionsFold;

			public SpeechTrigger triggerData;
			public SpeechContext context;
			public List<SpeechContext> validContexts;
			public List<SpeechContext> invalidContexts;
			public string sampleName;
		}
	}
}
