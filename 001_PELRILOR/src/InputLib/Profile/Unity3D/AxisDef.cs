namespace InputLib.Profile.Unity3D
{
	/// <summary>
	/// One profile entry: the engine input unityName feeds the logical button or axis logicalId.
	/// An axis reads within negativeValue..positiveValue (listed the other way round it is
	/// inverted); a button read as an axis gives positiveValue when pressed, else negativeValue.
	/// </summary>
	public class AxisDef
	{
		public enum InputType
		{
			Axis,
			Button,
			Touch,
		}

		public string unityName;
		public float positiveValue;
		public float negativeValue;
		public InputType type;
		public int logicalId;

		public AxisDef(LogicalInputs.Button button, string unityName)
			: this(button, unityName, InputType.Button, 1.0f, 0.0f)
		{
		}

		public AxisDef(LogicalInputs.Axes axis, string unityName, float positiveValue, float negativeValue)
			: this((int)axis, unityName, InputType.Axis, positiveValue, negativeValue)
		{
		}

		public AxisDef(LogicalInputs.Button button, string unityName, InputType type, float positiveValue, float negativeValue)
			: this((int)button, unityName, type, positiveValue, negativeValue)
		{
		}

		AxisDef(int logicalId, string unityName, InputType type, float positiveValue, float negativeValue)
		{
			this.logicalId = logicalId;
			this.unityName = unityName;
			this.type = type;
			this.positiveValue = positiveValue;
			this.negativeValue = negativeValue;
		}

		public static explicit operator LogicalInputs.Axes(AxisDef def)
		{
			return (LogicalInputs.Axes)def.logicalId;
		}

		public static explicit operator LogicalInputs.Button(AxisDef def)
		{
			return (LogicalInputs.Button)def.logicalId;
		}
	}
}
