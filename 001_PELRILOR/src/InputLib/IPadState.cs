namespace InputLib
{
	/// <summary>
	/// One pad as read at the latest update.
	/// </summary>
	public interface IPadState
	{
		bool IsConnected { get; }
		GamePadState.ButtonSet Buttons { get; }
		GamePadState.DPadSet DPad { get; }
		GamePadState.Pair<GamePadState.Stick> ThumbSticks { get; }
		GamePadState.Pair<float> Triggers { get; }
	}
}
