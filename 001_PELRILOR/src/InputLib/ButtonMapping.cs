namespace InputLib
{
	/// <summary>
	/// Face-button names for GamePadState.ButtonSet.GetState.
	/// </summary>
	public static class ButtonMapping
	{
		public const LogicalInputs.Button Cross = LogicalInputs.Button.BUTTON0;
	}
}
