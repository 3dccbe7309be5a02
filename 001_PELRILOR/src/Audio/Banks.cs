/*
 * Names audio banks in a nested enum; the class holds no state.
 */
using UnityEngine;

namespace Audio
{
	public class Banks
	{
		public enum Bank 
		{
			crowd_boos,
			crowd_cheers_try,
			crowd_applause_big,
			crowd_applause_med,
			crowd_applause_small,
			Tackle_contact,
			Tackle_grunt,
			Catch_Generic,
			Kick_Generic,
			Ref_Whistle_Single,
			UISfx,

			/// <summary>
			/// Last, so its value, 11, counts the banks above.
			/// </summary>
			NumberOfBanks
		}

		public Banks()
		{
		}
	}
}
