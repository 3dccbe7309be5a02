/*
 * Holds one pad's readings: a float per axis and a ButtonState per button, each stored in an array
 * slot taken from its LogicalInputs value. The device writes through the two indexers each update,
 * and GameInput reads through them too, as pad[axis] and pad[button]. Buttons and DPad return
 * structs that keep a reference to this state, so they always show the latest values. ThumbSticks
 * and Triggers copy the axis values at the moment they are read.
 */
namespace InputLib
{
	/// <summary>
	/// The state of one pad, written by its device once per update: an axis value and a
	/// ButtonState for each logical input. Buttons, DPad, ThumbSticks and Triggers read it by the
	/// pad's names (see LogicalInputs).
	/// </summary>
	public class GamePadState : IPadState
	{
		public delegate void OnDeviceStatusChanged(int controllerIndex, bool isConnected);

		/// <summary>
		/// The axis indexer uses (int)axis directly, so the array covers every axis up to and
		/// including AXIS5.
		/// </summary>
		const int AxisCount = (int)LogicalInputs.Axes.AXIS5 + 1;
		/// <summary>
		/// Button slots are offset from BUTTON0, so BUTTON0 goes to slot 0 and BUTTON17 to the last
		/// slot.
		/// </summary>
		const int ButtonCount = LogicalInputs.Button.BUTTON17 - LogicalInputs.Button.BUTTON0 + 1;

		readonly float[] axes = new float[AxisCount];
		/// <summary>
		/// Each slot starts as None, the enum's first member, until the device writes it.
		/// </summary>
		readonly ButtonState[] buttons = new ButtonState[ButtonCount];

		/// <summary>
		/// IsConnected reads and writes this same field, so both names always agree.
		/// </summary>
		public bool isConnected;
		public string Name;
		public uint UID;
		public int NumberOfAxes;
		public int NumberOfButtons;

		public bool IsConnected
		{
			get { return isConnected; }
			set { isConnected = value; }
		}

		public float this[LogicalInputs.Axes axis]
		{
			// An axis beyond AXIS5, or before the first axis, throws IndexOutOfRangeException.
			get { return axes[(int)axis]; }
			set { axes[(int)axis] = value; }
		}

		public ButtonState this[LogicalInputs.Button button]
		{
			get { return buttons[button - LogicalInputs.Button.BUTTON0]; }
			set { buttons[button - LogicalInputs.Button.BUTTON0] = value; }
		}

		/// <summary>
		/// Only the axes are zeroed here; button states stay as they were.
		/// </summary>
		public void ResetAxes()
		{
			for (int i = 0; i < axes.Length; i++)
			{
				axes[i] = 0f;
			}
		}

		public ButtonSet Buttons
		{
			get { return new ButtonSet(this); }
		}

		public DPadSet DPad
		{
			get { return new DPadSet(this); }
		}

		public Pair<Stick> ThumbSticks
		{
			get
			{
				// The left stick is AXIS0 and AXIS1, the right stick AXIS2 and AXIS3.
				return new Pair<Stick>(new Stick(this[LogicalInputs.Axes.AXIS0], this[LogicalInputs.Axes.AXIS1]),
					new Stick(this[LogicalInputs.Axes.AXIS2], this[LogicalInputs.Axes.AXIS3]));
			}
		}

		public Pair<float> Triggers
		{
			// AXIS4 is the left trigger and AXIS5 the right.
			get { return new Pair<float>(this[LogicalInputs.Axes.AXIS4], this[LogicalInputs.Axes.AXIS5]); }
		}

		/// <summary>
		/// Both naming schemes read the same buttons: A is Cross, L1 is LeftShoulder.
		/// </summary>
		public struct ButtonSet
		{
			readonly GamePadState state;

			public ButtonSet(GamePadState state)
			{
				this.state = state;
			}

			public ButtonState GetState(LogicalInputs.Button button) { return state[button]; }

			public ButtonState A { get { return state[LogicalInputs.Button.BUTTON0]; } }
			public ButtonState B { get { return state[LogicalInputs.Button.BUTTON1]; } }
			public ButtonState X { get { return state[LogicalInputs.Button.BUTTON2]; } }
			public ButtonState Y { get { return state[LogicalInputs.Button.BUTTON3]; } }
			public ButtonState Cross { get { return A; } }
			public ButtonState Circle { get { return B; } }
			public ButtonState Square { get { return X; } }
			public ButtonState Triangle { get { return Y; } }
			public ButtonState L1 { get { return state[LogicalInputs.Button.BUTTON4]; } }
			public ButtonState R1 { get { return state[LogicalInputs.Button.BUTTON5]; } }
			public ButtonState LeftShoulder { get { return L1; } }
			public ButtonState RightShoulder { get { return R1; } }
			public ButtonState Back { get { return state[LogicalInputs.Button.BUTTON6]; } }
			public ButtonState Start { get { return state[LogicalInputs.Button.BUTTON7]; } }
			public ButtonState LeftStick { get { return state[LogicalInputs.Button.BUTTON12]; } }
			public ButtonState RightStick { get { return state[LogicalInputs.Button.BUTTON13]; } }
			/// <summary>
			/// L2 and R2 are button slots 14 and 15, separate from the trigger axes.
			/// </summary>
			public ButtonState L2 { get { return state[LogicalInputs.Button.BUTTON14]; } }
			public ButtonState R2 { get { return state[LogicalInputs.Button.BUTTON15]; } }
		}

		public struct DPadSet
		{
			readonly GamePadState state;

			public DPadSet(GamePadState state)
			{
				this.state = state;
			}

			/// <summary>
			/// The directions use button slots 8 to 11, in the order left, up, right, down.
			/// </summary>
			public ButtonState Left { get { return state[LogicalInputs.Button.BUTTON8]; } }
			public ButtonState Up { get { return state[LogicalInputs.Button.BUTTON9]; } }
			public ButtonState Right { get { return state[LogicalInputs.Button.BUTTON10]; } }
			public ButtonState Down { get { return state[LogicalInputs.Button.BUTTON11]; } }
		}

		public struct Stick
		{
			public readonly float X;
			public readonly float Y;

			public Stick(float x, float y)
			{
				X = x;
				Y = y;
			}
		}

		/// <summary>
		/// The left and right sticks, or triggers.
		/// </summary>
		public struct Pair<T>
		{
			public readonly T Left;
			public readonly T Right;

			public Pair(T left, T right)
			{
				Left = left;
				Right = right;
			}
		}
	}
}
