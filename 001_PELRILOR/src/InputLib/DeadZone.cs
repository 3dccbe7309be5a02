namespace InputLib
{
	/// <summary>
	/// How the sticks' dead zone applies: Default as the device does it, IndependentAxes to each
	/// axis on its own, None not at all. As GamePad.triggerType, Default keeps the triggers apart
	/// and any other value reads them from one combined axis.
	/// </summary>
	public enum DeadZone
	{
		Default,
		IndependentAxes,
		None,
	}
}
