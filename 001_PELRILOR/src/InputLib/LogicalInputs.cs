namespace InputLib
{
	/// <summary>
	/// The device-independent names of a pad's inputs. The profiles map engine axes and buttons
	/// onto them; a logical id of 1000 or above is a button, anything lower an axis.
	/// </summary>
	public static class LogicalInputs
	{
		/// <summary>
		/// As the game binds them: 0 A (cross), 1 B (circle), 2 X (square), 3 Y (triangle), 4 L1,
		/// 5 R1, 6 Back, 7 Start, 8 to 11 the d-pad left, up, right and down, 12 and 13 the stick
		/// clicks, 14 L2, 15 R2.
		/// </summary>
		public enum Button
		{
			BUTTON0 = 1000,
			BUTTON1,
			BUTTON2,
			BUTTON3,
			BUTTON4,
			BUTTON5,
			BUTTON6,
			BUTTON7,
			BUTTON8,
			BUTTON9,
			BUTTON10,
			BUTTON11,
			BUTTON12,
			BUTTON13,
			BUTTON14,
			BUTTON15,
			BUTTON16,
			BUTTON17,
		}

		/// <summary>
		/// 0 and 1 the left stick, 2 and 3 the right stick (up is positive), 4 and 5 the left and
		/// right triggers.
		/// </summary>
		public enum Axes
		{
			AXIS0,
			AXIS1,
			AXIS2,
			AXIS3,
			AXIS4,
			AXIS5,
		}
	}
}
