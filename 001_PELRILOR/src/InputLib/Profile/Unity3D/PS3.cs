/*
 * Lists the Unity input names for a PS3-style pad as logical buttons and axes, in the entry format
 * GamePad turns into accessors. Unity buttons 0 to 7 map one-to-one. Unity buttons 8, 9 and 10 go
 * to BUTTON12, BUTTON13 and BUTTON16.
 */
namespace InputLib.Profile.Unity3D
{
    public static class PS3
    {
        /// <summary>
        /// The 9th and 10th axes are each read twice. As AXIS4 and AXIS5 they have one-sided 1,0
        /// limits, so a negative raw value clamps to 0. As BUTTON14 and BUTTON15 they count as
        /// pressed once the clamped reading's magnitude exceeds 0.25, so a raw 0.3 presses and 0.2
        /// does not. The D-pad splits the 6th and 7th axes by sign.
        /// </summary>
        public static AxisDef[] inputMap = new AxisDef[]
        {
            	new AxisDef(LogicalInputs.Button.BUTTON0, "button 0"),							//0
                new AxisDef(LogicalInputs.Button.BUTTON1, "button 1"),							//1
                new AxisDef(LogicalInputs.Button.BUTTON2, "button 2"),							//2
                new AxisDef(LogicalInputs.Button.BUTTON3, "button 3"),							//3
                new AxisDef(LogicalInputs.Button.BUTTON4, "button 4"),							//4
                new AxisDef(LogicalInputs.Button.BUTTON5, "button 5"),							//5
                new AxisDef(LogicalInputs.Button.BUTTON6, "button 6"),							//6
                new AxisDef(LogicalInputs.Button.BUTTON7, "button 7"),							//7
                new AxisDef(LogicalInputs.Button.BUTTON12, "button 8"),							//8
                new AxisDef(LogicalInputs.Button.BUTTON13, "button 9"),							//9
                new AxisDef(LogicalInputs.Button.BUTTON14, "9th axis", AxisDef.InputType.Axis, 1.0f, 0.0f),  //10 RT
                new AxisDef(LogicalInputs.Button.BUTTON15, "10th axis", AxisDef.InputType.Axis, 1.0f, 0.0f),  //11 LT
                new AxisDef(LogicalInputs.Button.BUTTON16, "button 10"),						//12


				new AxisDef(LogicalInputs.Axes.AXIS0, "X axis", 1.0f, -1.0f),					//13 LX		
				new AxisDef(LogicalInputs.Axes.AXIS1, "Y axis", -1.0f, 1.0f),					//14 LY
				new AxisDef(LogicalInputs.Axes.AXIS2, "4th axis", 1.0f, -1.0f),					//15 RX
				new AxisDef(LogicalInputs.Axes.AXIS3, "5th axis", -1.0f, 1.0f),					//16 RY
				new AxisDef(LogicalInputs.Axes.AXIS4, "9th axis", 1.0f, 0.0f),					//17 RT
				new AxisDef(LogicalInputs.Axes.AXIS5, "10th axis", 1.0f, 0.0f),					//18 LT
				new AxisDef(LogicalInputs.Button.BUTTON10, "6th axis", AxisDef.InputType.Axis, 1.0f, 0.0f),		//19 DPLeft
				new AxisDef(LogicalInputs.Button.BUTTON8, "6th axis", AxisDef.InputType.Axis, 0.0f, -1.0f),		//20 DPUp
				new AxisDef(LogicalInputs.Button.BUTTON11, "7th axis", AxisDef.InputType.Axis, 0.0f, -1.0f),	//21 DPRight
				new AxisDef(LogicalInputs.Button.BUTTON9, "7th axis", AxisDef.InputType.Axis, 1.0f, 0.0f),		//22 DPDown
        };

    }
}
