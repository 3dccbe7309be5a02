namespace PELRILOR.Rugby.SimEngine
{
	/// <summary>
	/// One thing that happened in a simulated match. Codes: 1 try, 2/3 conversion made/missed,
	/// 4/5 penalty goal made/missed, 6 drop goal, 7/8 player off/on, 9 injury, 10 yellow card,
	/// 11 red card.
	/// </summary>
	public class RugbySimulationEvent
	{
		public int		EventCode;
		public int		FixtureInstanceId;
		public int		PlayerId;
		public int		TeamId;
		public int		Time;
		public bool		IsHome;

		public RugbySimulationEvent(int eventCode, int fixtureInstanceId, int playerId, int teamId, int time, bool isHome)
		{
			EventCode			= eventCode;
			FixtureInstanceId	= fixtureInstanceId;
			PlayerId			= playerId;
			TeamId				= teamId;
			Time				= time;
			IsHome				= isHome;
		}
	}
}
