namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// Values shared by the pushing formations (scrum and maul).
	/// </summary>
	public static class FormationConstants
	{
		/// <summary>
		/// How a side is pushing this frame. None is also an exhausted side or one whose stick is
		/// idle or pointed the wrong way; the two rotations wheel the formation.
		/// </summary>
		public enum PushType
		{
			None,
			Push,
			Clockwise,
			CounterClockwise
		}
	}
}
