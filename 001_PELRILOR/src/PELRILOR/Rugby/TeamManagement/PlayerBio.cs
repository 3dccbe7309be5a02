namespace PELRILOR.Rugby.TeamManagement
{
	/// <summary>
	/// Who a player is: name, body, nationality, the three positions he plays (best first), his
	/// current place and shirt, and birth date. Heights are centimetres and weights kilograms;
	/// FootPreference is "L" or "R".
	/// </summary>
	public class PlayerBio
	{
		public int ID;
		public string FirstName;
		public string LastName;
		public int Height;
		public int Weight;
		public string FootPreference;
		public Nationality Nationality;
		public Position Position1;
		public Position Position2;
		public Position Position3;
		public Position CurrentPosition;
		public int JerseyNumber;
		public int DayOfBirth;
		public int MonthOfBirth;
		public int YearOfBirth;
		public int GoalKickStyle;
		public int SoundID;
		public string PlayerPortrait;

		/// <summary>
		/// A shallow copy: the copy refers to the same Position and Nationality rows, which are
		/// shared lookups and never edited through a player.
		/// </summary>
		public PlayerBio Clone()
		{
			return (PlayerBio)this.MemberwiseClone();
		}
	}
}
