namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// The steps of a lineout, in the order they happen. A catch by a jumper waits for the tap
	/// down to the scrum half (or for a maul); any other catch, or a throw that lands, ends the
	/// lineout.
	/// </summary>
	public enum LineoutState
	{
		WaitingForThrow,
		HasBeenThrown,
		HasBeenCaughtByFrontPod,
		HasBeenThrownToScrumHalf,
		PlayerCatch,
		Finished
	}
}
