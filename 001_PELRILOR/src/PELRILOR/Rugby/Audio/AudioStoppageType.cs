namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// The restart a stoppage leads to, as the commentary and the whistles tell it.
	/// </summary>
	public enum AudioStoppageType
	{
		DropOut,
		Penalty,
		Scrum
	}
}
