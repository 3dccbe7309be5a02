/*
 * Practice-mode out-of-bounds handling: it changes only what happens when play dies at an end and
 * inherits every other check.
 */
using UnityEngine;

using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Menu;

namespace PELRILOR.Rugby.Gameplay
{
	public class PracticeOutOfBoundsHelper : OutOfBoundsHelper
	{
		public PracticeOutOfBoundsHelper ()
		{
		}

		private PracticeReferee practiceRef
		{
			get { return RugbyGame.GetInstance ().PracticeReferee; }
		}

		/// <summary>
		/// In free-play and place-kick drills, a ball dead at an end just resets the drill; other
		/// drills use the match restarts.
		/// </summary>
		protected override void HandleOutOfGoalBounds (Team.GoalDirection goalDirection)
		{
			switch (practiceRef.CurrentDrillType) {
			case PracticeReferee.DrillType.FREEPLAY:
			case PracticeReferee.DrillType.PLACE_KICK:
                practiceRef.ResetCurrentDrillWithTransition ();
                break;

			default:
				base.HandleOutOfGoalBounds (goalDirection);
				break;
			}
		}
	}
}
