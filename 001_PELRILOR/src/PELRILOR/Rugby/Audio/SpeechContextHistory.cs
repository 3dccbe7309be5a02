/*
 * Takes a value-type snapshot of a speech context. It copies the name, trigger, interrupt flag,
 * play time, trigger ID and group count. It keeps up to five context groups in fixed fields, which
 * the indexer maps to indices 0–4. Unfilled or out-of-range slots read as Welcome. HasTrigger
 * compares by trigger ID only.
 */
using UnityEngine;

///////////////////////////////
#region Speech Struct Types //
/////////////////////////////
namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// Speech context history.
	/// </summary>
	public struct SpeechContextHistory
	{
		public string ContextName;
		public SpeechContextManager.SpeechTrigger TriggerName;
		public bool DoNotInterrupt;
		public double PlayedTime;
		public int TriggerID;
		/// <summary>
		/// Holds the source's full group count, which can exceed the five slots; groups past index
		/// 4 are not kept.
		/// </summary>
		public int Count;
		private SpeechContextManager.ContextGroups zero;
		private SpeechContextManager.ContextGroups one;
		private SpeechContextManager.ContextGroups two;
		private SpeechContextManager.ContextGroups three;
		private SpeechContextManager.ContextGroups four;
		
		public SpeechContextHistory (SpeechContext original)
		{
			// generic available props
			ContextName = original.ContextName;
			TriggerName = original.TriggerName;
			DoNotInterrupt = original.DoNotInterrupt;
			PlayedTime = original.PlayedTime;
			TriggerID = original.Trigger.TriggerID;
			Count = original.ContextGroup.Count;
			// Slots at or past Count are filled with Welcome, so a Welcome slot is ambiguous
			// without Count; e.g. Count 2 leaves slots 2–4 as Welcome.
			if (Count > 0)
			{
				zero = original.ContextGroup[0];
			}
			else
			{
				zero = SpeechContextManager.ContextGroups.Welcome;
			}
			if (Count > 1)
			{
				one = original.ContextGroup[1];
			}
			else
			{
				one = SpeechContextManager.ContextGroups.Welcome;
			}
			if (Count > 2)
			{
				two = original.ContextGroup[2];
			}
			else
			{
				two = SpeechContextManager.ContextGroups.Welcome;
			}
			if (Count > 3)
			{
				three = original.ContextGroup[3];
			}
			else
			{
				three = SpeechContextManager.ContextGroups.Welcome;
			}
			if (Count > 4)
			{
				four = original.ContextGroup[4];
			}
			else
			{
				four = SpeechContextManager.ContextGroups.Welcome;
			}
		}
		
		public SpeechContextManager.ContextGroups this[int i]
		{
			get
			{
				if (i == 0)
				{
					return zero;
				}
				else if (i == 1)
				{
					return one;
				}
				else if (i == 2)
				{
					return two;
				}
				else if (i == 3)
				{
					return three;
				}
				else if (i == 4)
				{
					return four;
				}
				// Any index outside 0–4, including negatives, returns Welcome rather than
				// throwing.
				return SpeechContextManager.ContextGroups.Welcome;
			}
			// Writes to indices outside 0–4 are silently dropped, and setting a slot never changes
			// Count.
			set
			{
				if (i == 0)
				{
					zero = value;
				}
				else if (i == 1)
				{
					one = value;
				}
				else if (i == 2)
				{
					two = value;
				}
				else if (i == 3)
				{
					three = value;
				}
				else if (i == 4)
				{
					four = value;
				}
			}
		}
		public bool HasTrigger (SpeechTrigger trigger)
		{
			// Only TriggerID is compared, so distinct triggers sharing an ID match.
			if (this.TriggerID == trigger.TriggerID)
			{
				return true;
			}
			return false;
		}
	} // SpeechContextHistory
} // PELRILOR.Rugby.Audio
#endregion
