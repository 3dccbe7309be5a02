/*
 * Maps a generic joystick's Unity input names onto logical buttons and axes. GamePad.GetInputMap
 * picks this table for any device name without "xbox", and GamePad builds one accessor per entry.
 * Each entry pairs a logical id with a Unity input name; analog entries also carry two limits that
 * GamePad's GetAxis clamps to.
 */
namespace InputLib.Profile.Unity3D
{
    public static class HID
    {
        /// <summary>
        /// GamePad keys each entry by its logical id, so array order and the trailing index notes
        /// do not affect processing. The first three Unity buttons are rotated: "button 0" feeds
        /// BUTTON2, "button 1" feeds BUTTON0 and "button 2" feeds BUTTON1. Each D-pad axis name
        /// appears twice, with limits 1,0 and 0,-1, so one entry reacts only to positive deflection
        /// and the other only to negative. For example, a raw -0.8 on "7th axis" clamps to 0 for
        /// DPLeft and to magnitude 0.8 for DPUp, which is above the 0.25 press threshold.
        /// </summary>
        public static AxisDef[] inputMap = new AxisDef[]
        {
            	new AxisDef(LogicalInputs.Button.BUTTON2, "button 0"),							//0
                new AxisDef(LogicalInputs.Button.BUTTON0, "button 1"),							//1
                new AxisDef(LogicalInputs.Button.BUTTON1, "button 2"),							//2
                new AxisDef(LogicalInputs.Button.BUTTON3, "button 3"),							//3
                new AxisDef(LogicalInputs.Button.BUTTON4, "button 4"),							//4
                new AxisDef(LogicalInputs.Button.BUTTON5, "button 5"),							//5
				new AxisDef(LogicalInputs.Button.BUTTON14, "button 6"),							//6
				new AxisDef(LogicalInputs.Button.BUTTON15, "button 7"),							//7
                new AxisDef(LogicalInputs.Button.BUTTON6, "button 8"),							//8
                new AxisDef(LogicalInputs.Button.BUTTON7, "button 9"),							//9
                new AxisDef(LogicalInputs.Button.BUTTON12, "button 10"),						//10
                new AxisDef(LogicalInputs.Button.BUTTON13, "button 11"),						//11
                new AxisDef(LogicalInputs.Button.BUTTON16, "button 12"),						//12
                new AxisDef(LogicalInputs.Button.BUTTON17, "button 13"),						//13


				new AxisDef(LogicalInputs.Axes.AXIS0, "X axis", 1.0f, -1.0f),					//14 LX		
				new AxisDef(LogicalInputs.Axes.AXIS1, "Y axis", -1.0f, 1.0f),					//15 LY
				new AxisDef(LogicalInputs.Axes.AXIS2, "3rd axis", 1.0f, -1.0f),					//16 RX
				new AxisDef(LogicalInputs.Axes.AXIS3, "6th axis", -1.0f, 1.0f),					//17 RY
				new AxisDef(LogicalInputs.Axes.AXIS4, "4th axis", 1.0f, 0.0f),					//18 LT
				new AxisDef(LogicalInputs.Axes.AXIS5, "5th axis", 1.0f, 0.0f),					//19 RT
				new AxisDef(LogicalInputs.Button.BUTTON10, "7th axis", AxisDef.InputType.Axis, 1.0f, 0.0f),		//20 DPLeft
				new AxisDef(LogicalInputs.Button.BUTTON8, "7th axis", AxisDef.InputType.Axis, 0.0f, -1.0f),		//21 DPUp
				new AxisDef(LogicalInputs.Button.BUTTON11, "8th axis", AxisDef.InputType.Axis, 0.0f, -1.0f),		//22 DPRight
				new AxisDef(LogicalInputs.Button.BUTTON9, "8th axis", AxisDef.InputType.Axis, 1.0f, 0.0f),        //23 DPDown
        };

    }
}
