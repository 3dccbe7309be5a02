namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// What a computer side does in a scrum or maul: drive toward the sweet spot, or hold back and
	/// save its stamina.
	/// </summary>
	public enum FormationTactic
	{
		Push,
		Hold
	}
}
