namespace InputLib
{
	/// <summary>
	/// None until the button is first read; then Released, Down for the one update it goes down,
	/// Pressed while held, Up for the one update it comes up.
	/// </summary>
	public enum ButtonState
	{
		None,
		Released,
		Down,
		Pressed,
		Up,
	}
}
