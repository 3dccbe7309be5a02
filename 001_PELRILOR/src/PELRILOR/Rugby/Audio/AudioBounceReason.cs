namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// Why the ball bounced, as SpeechEventDispatcher works it out. Invalid, the default, is none of
	/// the others.
	/// </summary>
	public enum AudioBounceReason
	{
		Invalid,
		Dropped,
		Kicked,
		Lineout,
		Passed
	}
}
