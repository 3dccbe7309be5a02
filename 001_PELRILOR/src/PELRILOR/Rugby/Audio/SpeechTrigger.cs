/*
 * Pools speech triggers and the parameter lists they carry to speech contexts. CreateTriggerCache
 * fills a static ring of 512 triggers, and GetNew hands them out in turn, clearing each one before
 * reuse. A trigger taken from GetNew therefore stays unchanged only until 512 more GetNew calls
 * wrap back round to its slot. Callers fill parameters by position with the SetParam methods, and
 * readers take them back through GetParam or GetParams. ClearTriggerReferences empties every
 * pooled trigger but keeps it, while ClearTriggerCache also tears the triggers down and drops the
 * pool.
 */
using UnityEngine;
using System.Collections.Generic;

using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Audio {
	/// <summary>
	/// This class holds the triggers for speech contexts
	/// </summary>
	public class SpeechTrigger {
        public enum SpeechParamType {
			OutputEvent = 0,
			Ignore
		}

		/// <summary>
		/// -1 marks a trigger that has not been dispatched; SpeechManager.TriggerSpeechEvent
		/// replaces it with a counter running from 0 to 9999.
		/// </summary>
		private const int InvalidTriggerId = -1;
        private const int CacheSize = 512;

		private SpeechTriggerData data = null;
        private List<object[]> paramList = null;
        private object[] paramTwoDefault = null;

		/// <summary>
		/// Shared by every caller; it stays null until CreateTriggerCache runs, so GetNew needs
		/// that call first.
		/// </summary>
		private static SpeechTrigger[] triggerCache = null;
        private static int cacheEntry = 0;

		private SpeechTrigger () {
			this.TriggerName = SpeechContextManager.SpeechTrigger.None;
			CommonConstructor();
		}
			
		private SpeechTrigger (SpeechContextManager.SpeechTrigger trigger) {
            this.TriggerName = trigger;
			CommonConstructor();
        }

        // 0=OutputEvent
        // 1=Ignore
        public static string[] SpeechParamTypeStrings = new string[]{"OutputEvent", "Ignore"};


        /// <summary>
        /// The enum value is used as the array index, so OutputEvent (0) gives "OutputEvent" and
        /// Ignore (1) gives "Ignore"; the enum and the string array must stay in the same order.
        /// </summary>
        public static string GetSpeechParamTypeString(SpeechParamType paramType) {
            return SpeechParamTypeStrings[(int) paramType];
        }

            /// <summary>
        /// Gets or sets the name of the trigger.
        /// </summary>
        /// <value>The name of the trigger.</value>
        public SpeechContextManager.SpeechTrigger TriggerName { get; set; }

        public int TriggerID { get; set; }
        public double TriggerTime { get; set; }

		public SpeechTriggerData CustomData {
			get {
				return this.data;
			}
		}

		//------------------------------------------------------
		// Common Trigger Methods
		//------------------------------------------------------

		private void CommonConstructor() {
            this.TriggerID = InvalidTriggerId;
            this.TriggerTime = 0;
            this.data = new SpeechTriggerData();
			this.paramList = new List<object[]>(4);
			// SetParamTwo(string) reuses this one-element array, so that overload allocates
			// nothing.
			this.paramTwoDefault = new object[1];
		}

		private void CommonDestructor() {
			this.paramList = null;
			if (this.data != null) {
				data.ReleaseReferences();
			}
            this.data = null;
			this.paramTwoDefault = null;
		}

        public void Clear() {
            this.TriggerName = SpeechContextManager.SpeechTrigger.None;
            ClearCommon();
        }

        public void Clear(SpeechContextManager.SpeechTrigger trigger) {
            this.TriggerName = trigger;
            ClearCommon();
        }

        /// <summary>
        /// Keeps the list and the data object for reuse, emptying them instead of allocating new
        /// ones.
        /// </summary>
        private void ClearCommon() {
            this.TriggerID = InvalidTriggerId;
            this.TriggerTime = 0;
            if (this.paramList != null) {
            	paramList.Clear();
            }

            if (this.paramTwoDefault != null) {
            	this.paramTwoDefault[0] = null;
            }
            if (this.data != null) {
            	data.ReleaseReferences();
            }
        }


		/// <summary>
		/// Sets the param one.
		/// </summary>
		/// <param name="param">Parameter.</param>
		public void SetParamOne(string param) {
			// Insert shifts any existing entries up, and it throws if the index is beyond the
			// current count, so parameter two needs one entry already in the list and parameter
			// three needs two.
			this.paramList.Insert(0, new object[] {param});
		}

		public void SetParamOne(params object[] param) {
			this.paramList.Insert(0, param);
		}

		/// <summary>
		/// Sets the param two.
		/// </summary>
		/// <param name="param">Parameter.</param>
		public void SetParamTwo(string param) {
			// Because the same array is reused, its content is overwritten by the next
			// SetParamTwo(string) call or by Clear.
			this.paramTwoDefault[0] = param;
			this.paramList.Insert(1, this.paramTwoDefault);
		}

		public void SetParamTwo(object[] param) {
			this.paramList.Insert(1, param);
		}

		/// <summary>
		/// Sets the param three.
		/// </summary>
		/// <param name="param">Parameter.</param>
		public void SetParamThree(string param) {
			this.paramList.Insert(2, new object[] {param} );
		}

		public void SetParamThree(params object[] param) {
			this.paramList.Insert(2, param);
		}

        /// <summary>
        /// Indexes directly into the speech param data
        /// </summary>
        public object[] GetParam(int index) {
			// Throws if index is not below the number of parameters set.
			return this.paramList[index];
		}

        /// <summary>
        /// Retrieves a the parameter lists for all the different params
        /// </summary>
    	public List<object[]> GetParams() {
			// Returns the live list rather than a copy; SpeechContext stores this reference, so
			// clearing or refilling this trigger changes what the context sees.
			return this.paramList;
		}

		public static bool CacheExists() {
			return !(triggerCache == null);
		}

		public static void CreateTriggerCache () {
			if (triggerCache != null) {
                return;
			}

			triggerCache = new SpeechTrigger[CacheSize];

			for (int i = 0; i < triggerCache.Length; i++) {
				triggerCache[i] = new SpeechTrigger();
			}
        }

		/// <summary>
		/// Unlike ClearTriggerReferences, this also nulls each trigger's fields and drops the
		/// array, so CacheExists is false until CreateTriggerCache builds a new pool.
		/// </summary>
		public static void ClearTriggerCache() {
			if (triggerCache != null) {
				for (int i = 0; i < triggerCache.Length; i++) {
					SpeechTrigger trigger = triggerCache[i];
					if (trigger != null) {
						trigger.Clear();
						trigger.CommonDestructor();
					}
					triggerCache[i] = null;
				}
				triggerCache = null;
			}
		}

		/// <summary>
		/// Clear out the speech system triggers when swapping scenes
		/// </summary>
		public static void ClearTriggerReferences() {
			if (triggerCache != null) {
				for (int i = 0; i < triggerCache.Length; i++) {
					SpeechTrigger trigger = triggerCache[i];
					if (trigger != null) {
						trigger.Clear();
					}
				}
			}
		}

		/// <summary>
		/// Retrieves a new speech trigger
		/// </summary>
		/// <returns>new speech trigger.</returns>
		/// <param name="triggerName">Trigger name.</param>
		public static SpeechTrigger GetNew(SpeechContextManager.SpeechTrigger triggerName) {
			// Round robin: with cacheEntry at 511, slot 511 is returned and cacheEntry wraps to 0.
			SpeechTrigger trigger = triggerCache[cacheEntry];
            cacheEntry++;
            if (cacheEntry >= triggerCache.Length) {
                cacheEntry = 0;
            }

			trigger.Clear(triggerName);
            return trigger;
        }

        public static SpeechTrigger GetNew() {
            SpeechTrigger trigger = triggerCache[cacheEntry];
            cacheEntry++;
            if (cacheEntry >= triggerCache.Length) {
                cacheEntry = 0;
            }

            trigger.Clear();
            return trigger;
        }
    }
}
