/*
 * Lists the Unity input names for a PS4-style pad as logical buttons and axes for GamePad's
 * accessors. Unity "button 6" feeds BUTTON16 and sits later in the array. This position does not
 * matter, because processing keys each entry by its logical id.
 */
namespace InputLib.Profile.Unity3D
{
    public static class PS4
    {
        /// <summary>
        /// Unlike the PS3 table, some trigger entries here use full two-sided limits. BUTTON15
        /// reads "3rd axis" with limits -1,1, so a raw reading past 0.25 in either direction
        /// presses it: -0.5 and 0.5 both do. AXIS4 on "8th axis" and AXIS5 on "3rd axis" also pass
        /// the whole -1 to 1 range. BUTTON14 on "8th axis" keeps one-sided 1,0 limits.
        /// </summary>
        public static AxisDef[] inputMap = new AxisDef[]
        {
			    new AxisDef(LogicalInputs.Button.BUTTON0, "button 0"),						//0
				new AxisDef(LogicalInputs.Button.BUTTON1, "button 1"),						//1
                new AxisDef(LogicalInputs.Button.BUTTON2, "button 2"),						//2
                new AxisDef(LogicalInputs.Button.BUTTON3, "button 3"),						//3
                new AxisDef(LogicalInputs.Button.BUTTON4, "button 4"),						//4
                new AxisDef(LogicalInputs.Button.BUTTON5, "button 5"),						//5
                new AxisDef(LogicalInputs.Button.BUTTON7, "button 7"),						//7
                new AxisDef(LogicalInputs.Button.BUTTON12, "button 8"),						//8
                new AxisDef(LogicalInputs.Button.BUTTON13, "button 9"),						//9
                new AxisDef(LogicalInputs.Button.BUTTON14, "8th axis", AxisDef.InputType.Axis, 1.0f, 0.0f),	//10 RT
                new AxisDef(LogicalInputs.Button.BUTTON15, "3rd axis", AxisDef.InputType.Axis, -1.0f , 1.0f),			//11 L2 button
                new AxisDef(LogicalInputs.Button.BUTTON16, "button 6"),										//12 button 6

				new AxisDef(LogicalInputs.Axes.AXIS0, "X axis", 1.0f, -1.0f),								//13 LX		
				new AxisDef(LogicalInputs.Axes.AXIS1, "Y axis", -1.0f, 1.0f),								//14 LY
				new AxisDef(LogicalInputs.Axes.AXIS2, "4th axis", 1.0f, -1.0f),								//15 RX
				new AxisDef(LogicalInputs.Axes.AXIS3, "5th axis", -1.0f, 1.0f),								//16 RY
				new AxisDef(LogicalInputs.Axes.AXIS4, "8th axis", 1.0f, -1.0f),								//17 R2
				new AxisDef(LogicalInputs.Axes.AXIS5, "3rd axis", -1.0f, 1.0f),								//18 L2
				new AxisDef(LogicalInputs.Button.BUTTON10, "6th axis", AxisDef.InputType.Axis, 1.0f, 0.0f),					//19 DPLeft
				new AxisDef(LogicalInputs.Button.BUTTON8, "6th axis", AxisDef.InputType.Axis, 0.0f, -1.0f),					//20 DPUp
				new AxisDef(LogicalInputs.Button.BUTTON11, "7th axis", AxisDef.InputType.Axis, 0.0f, -1.0f),				//21 DPRight
				new AxisDef(LogicalInputs.Button.BUTTON9, "7th axis", AxisDef.InputType.Axis, 1.0f, 0.0f),		//22 DPDown
        };

    }
}
