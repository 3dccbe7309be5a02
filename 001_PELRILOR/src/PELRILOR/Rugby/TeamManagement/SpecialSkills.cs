namespace PELRILOR.Rugby.TeamManagement
{
	/// <summary>
	/// The thirteen special skills (PlayerData.PlayerSkill) as flags: true when the player has it.
	/// </summary>
	public class SpecialSkills
	{
		public bool Command;
		public bool Passer;
		public bool Playmaker;
		public bool Scoring;
		public bool GoalKicker;
		public bool TacticalKicking;
		public bool CrashBall;
		public bool TackleBreaker;
		public bool Tackling;
		public bool BallWinner;
		public bool DefensiveOrganisation;
		public bool Scrummager;
		public bool Jumper;
	}
}
