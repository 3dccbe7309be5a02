namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// Why play stopped, as the commentary tells it. Generic, the default, names no reason.
	/// </summary>
	public enum AudioStoppageReason
	{
		Generic,
		DangerousTackle,
		ForwardPass,
		FoulPlayInRuck,
		HandlingBallInRuck,
		HighTackle,
		KickOOB,
		KnockOn,
		LeavingFeetInRuck,
		NotReleasingBall,
		Offside,
		PreventingRelease,
		ScrumCollapse,
		Touchdown
	}
}
