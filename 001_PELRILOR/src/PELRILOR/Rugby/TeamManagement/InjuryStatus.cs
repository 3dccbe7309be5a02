namespace PELRILOR.Rugby.TeamManagement
{
	/// <summary>
	/// A player's injury (a Gameplay.Player.PlayerInjuryTypes value, 0 for none) and the number of
	/// matches it still keeps him out.
	/// </summary>
	public class InjuryStatus
	{
		public int Injury;
		public int InjuryDuration;
	}
}
