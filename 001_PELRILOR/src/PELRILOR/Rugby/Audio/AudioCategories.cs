namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// The audio toolkit's categories, by name (ToString gives the category name). The USER_
	/// categories carry the volumes the player sets in the audio settings.
	/// </summary>
	public enum AudioCategories
	{
		CrowdReactions,
		IngameSfx,
		Music,
		Speech,
		StadiumPA,
		USER_MUSIC,
		USER_SFX,
		USER_SPEECH
	}
}
