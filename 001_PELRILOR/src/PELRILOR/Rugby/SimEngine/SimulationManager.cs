using UnityEngine;

namespace PELRILOR.Rugby.SimEngine
{
	/// <summary>
	/// Plays a fixture by simulation instead of on the pitch (RugbySimulation): the score, tries,
	/// kicks and cards from the two teams' ratings, written to the fixture and to player_stats.
	/// Added by ManagerInitializer in the front end; the last one to wake is the instance.
	/// </summary>
	public class SimulationManager : MonoBehaviour
	{
		private static SimulationManager	instance	= null;

		private RugbySimulation				simulation	= new RugbySimulation();

		public static SimulationManager GetInstance()
		{
			return instance;
		}

		private void Awake()
		{
			instance = this;
		}

		private void OnDestroy()
		{
			if(instance == this)
			{
				instance = null;
			}
		}

		/// <summary>
		/// Simulates a fixture not yet completed and marks it completed. A game that cannot end in
		/// a draw goes to extra time and sudden death; lastLegFixture is the earlier leg of a
		/// two-legged tie, whose score counts towards the aggregate.
		/// </summary>
		public void SimulateMatch(GameData fixture, bool canEndInDraw, GameData lastLegFixture)
		{
			if(fixture == null || fixture.Completed)
			{
				return;
			}

			simulation.SimulateGame(fixture, canEndInDraw, lastLegFixture);
			simulation.EndCompletedGame(fixture);
			fixture.Completed = true;
		}
	}
}
