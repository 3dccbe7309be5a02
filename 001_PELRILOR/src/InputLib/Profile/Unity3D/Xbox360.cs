/*
 * Holds four Unity input tables for Xbox 360-style pads, all in the entry format GamePad turns
 * into accessors. GamePad.GetInputMap picks inputMap when GamePad.triggerType is DeadZone.Default
 * and inputMapCombinedTrigger otherwise. It makes that choice only when a controller is added. The
 * Mac table renumbers Unity buttons, for example "button 16" feeds BUTTON0. It also reads the
 * D-pad from plain Unity buttons 5 to 8 and takes the triggers from the 5th and 6th axes with
 * one-sided limits. The Linux table keeps the Windows-style button numbers but skips "button 8".
 */
namespace InputLib.Profile.Unity3D
{
    public static class Xbox360
    {
        /// <summary>
        /// Separate-trigger layout. The 9th and 10th axes each feed a trigger button with one-sided
        /// 1,0 limits, pressed above 0.25, and a trigger axis: AXIS4 and AXIS5 with full 1,-1
        /// limits. Unity buttons 8 and 9 go to BUTTON12 and BUTTON13. The D-pad splits the 6th and
        /// 7th axes by sign. For example, a raw 0.7 on "6th axis" presses DPLeft (limits 1,0),
        /// while DPUp (limits 0,-1) clamps to 0.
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
			new AxisDef(LogicalInputs.Axes.AXIS0, "X axis", 1.0f, -1.0f),					//13 LX		
			new AxisDef(LogicalInputs.Axes.AXIS1, "Y axis", -1.0f, 1.0f),					//14 LY
			new AxisDef(LogicalInputs.Axes.AXIS2, "4th axis", 1.0f, -1.0f),					//15 RX
			new AxisDef(LogicalInputs.Axes.AXIS3, "5th axis", -1.0f, 1.0f),					//16 RY
			new AxisDef(LogicalInputs.Axes.AXIS4, "9th axis", 1.0f, -1.0f),					//17 R2
			new AxisDef(LogicalInputs.Axes.AXIS5, "10th axis", 1.0f, -1.0f),					//18 R2
			new AxisDef(LogicalInputs.Button.BUTTON10, "6th axis", AxisDef.InputType.Axis, 1.0f, 0.0f),		//19 DPLeft
			new AxisDef(LogicalInputs.Button.BUTTON8, "6th axis", AxisDef.InputType.Axis, 0.0f, -1.0f),		//20 DPUp
			new AxisDef(LogicalInputs.Button.BUTTON11, "7th axis", AxisDef.InputType.Axis, 0.0f, -1.0f),	//21 DPRight
			new AxisDef(LogicalInputs.Button.BUTTON9, "7th axis", AxisDef.InputType.Axis, 1.0f, 0.0f),		//22 DPDown
        };

	    /// <summary>
	    /// Both triggers come from the single "3rd axis", split by sign. Limits 1,0 keep the
	    /// positive half for BUTTON14 and AXIS4, and limits -1,0 keep the negative half for
	    /// BUTTON15 and AXIS5. Traced through GetAxis, a raw 0.6 gives AXIS4 magnitude 0.6 and
	    /// AXIS5 zero, and presses only BUTTON14. A raw -0.3 presses only BUTTON15, because 0.3
	    /// exceeds the 0.25 threshold. A raw 0 reads as neither trigger.
	    /// </summary>
	    public static AxisDef[] inputMapCombinedTrigger = new AxisDef[]
	    {
		    new AxisDef(LogicalInputs.Button.BUTTON0, "button 0"),						//0
		    new AxisDef(LogicalInputs.Button.BUTTON1, "button 1"),						//1
		    new AxisDef(LogicalInputs.Button.BUTTON2, "button 2"),						//2
		    new AxisDef(LogicalInputs.Button.BUTTON3, "button 3"),						//3
		    new AxisDef(LogicalInputs.Button.BUTTON4, "button 4"),						//4
		    new AxisDef(LogicalInputs.Button.BUTTON5, "button 5"),						//5
		    new AxisDef(LogicalInputs.Button.BUTTON6, "button 6"),						//6
		    new AxisDef(LogicalInputs.Button.BUTTON7, "button 7"),						//7
		    new AxisDef(LogicalInputs.Button.BUTTON12, "button 8"),						//8
		    new AxisDef(LogicalInputs.Button.BUTTON13, "button 9"),						//9
		    new AxisDef(LogicalInputs.Button.BUTTON14, "3rd axis", AxisDef.InputType.Axis, 1.0f, 0.0f),				//10 2 buttons
		    new AxisDef(LogicalInputs.Button.BUTTON15, "3rd axis", AxisDef.InputType.Axis, -1.0f , 0.0f),			//11

		    new AxisDef(LogicalInputs.Axes.AXIS0, "X axis", 1.0f, -1.0f),								//12 LX	
		    new AxisDef(LogicalInputs.Axes.AXIS1, "Y axis", -1.0f, 1.0f),								//13 LY
		    new AxisDef(LogicalInputs.Axes.AXIS2, "4th axis", 1.0f, -1.0f),								//14 RX
		    new AxisDef(LogicalInputs.Axes.AXIS3, "5th axis", -1.0f, 1.0f),								//15 RY
		    new AxisDef(LogicalInputs.Axes.AXIS4, "3rd axis", 1.0f, 0.0f),								//16 2 buttons
		    new AxisDef(LogicalInputs.Axes.AXIS5, "3rd axis", -1.0f, 0.0f),								//17
		    new AxisDef(LogicalInputs.Button.BUTTON10, "6th axis", AxisDef.InputType.Axis, 1.0f, 0.0f),					//18 DPLeft
		    new AxisDef(LogicalInputs.Button.BUTTON8, "6th axis", AxisDef.InputType.Axis, 0.0f, -1.0f),				//19 DPUp
		    new AxisDef(LogicalInputs.Button.BUTTON11, "7th axis", AxisDef.InputType.Axis, 0.0f, -1.0f),				//20 DPRight
		    new AxisDef(LogicalInputs.Button.BUTTON9, "7th axis", AxisDef.InputType.Axis, 1.0f, 0.0f),					//21 DPDown
	    };
        
		//Mapping for macs
        public static AxisDef[] inputMapMac = new AxisDef[]
		{	
            new AxisDef(LogicalInputs.Button.BUTTON0, "button 16"),							//0
			new AxisDef(LogicalInputs.Button.BUTTON1, "button 17"),							//1
            new AxisDef(LogicalInputs.Button.BUTTON2, "button 18"),							//2
            new AxisDef(LogicalInputs.Button.BUTTON3, "button 19"),							//3
			new AxisDef(LogicalInputs.Button.BUTTON4, "button 13"),							//4
			new AxisDef(LogicalInputs.Button.BUTTON5, "button 14"),							//5
			new AxisDef(LogicalInputs.Button.BUTTON6, "button 10"),							//6
			new AxisDef(LogicalInputs.Button.BUTTON7, "button 9"),							//7
			new AxisDef(LogicalInputs.Button.BUTTON12, "button 11"),							//8
			new AxisDef(LogicalInputs.Button.BUTTON13, "button 12"),							//9
			new AxisDef(LogicalInputs.Button.BUTTON16, "button 15"),							//10
			new AxisDef(LogicalInputs.Button.BUTTON14, "5th axis", AxisDef.InputType.Axis, 0.0f, -1.0f),  //11 RT
			new AxisDef(LogicalInputs.Button.BUTTON15, "6th axis", AxisDef.InputType.Axis, 0.0f, 1.0f),  //12 LT
				

			new AxisDef(LogicalInputs.Axes.AXIS0, "X axis", 1.0f, -1.0f),					//13 LX		
			new AxisDef(LogicalInputs.Axes.AXIS1, "Y axis", -1.0f, 1.0f),					//14 LY
			new AxisDef(LogicalInputs.Axes.AXIS2, "3rd axis", 1.0f, -1.0f),				//15 RX
			new AxisDef(LogicalInputs.Axes.AXIS3, "4th axis", -1.0f, 1.0f),				//16 RY
			new AxisDef(LogicalInputs.Axes.AXIS4, "5th axis", 1.0f, -1.0f),					//17 R trigger
			new AxisDef(LogicalInputs.Axes.AXIS5, "6th axis", 1.0f, -1.0f),					//18 L trigger
			new AxisDef(LogicalInputs.Button.BUTTON10, "button 7"),							//19 DPLeft
			new AxisDef(LogicalInputs.Button.BUTTON8, "button 8"),							//20 DPUp
			new AxisDef(LogicalInputs.Button.BUTTON11, "button 5"),							//21 DPRight
			new AxisDef(LogicalInputs.Button.BUTTON9, "button 6")                          //22 DPDown
        };

        /// <summary>
        /// Triggers sit on the 3rd and 6th axes with one-sided limits 0,-1 and 0,1. BUTTON14 and
        /// AXIS4 each pass only the negative half of "3rd axis", and BUTTON15 and AXIS5 each pass
        /// only the positive half of "6th axis". Unity buttons 9 and 10 feed BUTTON12 and BUTTON13,
        /// and the D-pad splits the 7th and 8th axes by sign.
        /// </summary>
        public static AxisDef[] inputMapLinux = new AxisDef[]
        {	
            new AxisDef(LogicalInputs.Button.BUTTON0, "button 0"),							//0
            new AxisDef(LogicalInputs.Button.BUTTON1, "button 1"),							//1
            new AxisDef(LogicalInputs.Button.BUTTON2, "button 2"),							//2
            new AxisDef(LogicalInputs.Button.BUTTON3, "button 3"),							//3
            new AxisDef(LogicalInputs.Button.BUTTON4, "button 4"),							//4
            new AxisDef(LogicalInputs.Button.BUTTON5, "button 5"),							//5
            new AxisDef(LogicalInputs.Button.BUTTON6, "button 6"),							//6
            new AxisDef(LogicalInputs.Button.BUTTON7, "button 7"),							//7
            new AxisDef(LogicalInputs.Button.BUTTON12, "button 9"),							//8
            new AxisDef(LogicalInputs.Button.BUTTON13, "button 10"),							//9
            new AxisDef(LogicalInputs.Button.BUTTON14, "3rd axis", AxisDef.InputType.Axis, 0.0f, -1.0f),				//10 Right Trigger
            new AxisDef(LogicalInputs.Button.BUTTON15, "6th axis", AxisDef.InputType.Axis, 0.0f , 1.0f),				//11 Left Trigger

            new AxisDef(LogicalInputs.Axes.AXIS0, "X axis", 1.0f, -1.0f),					//13 LX		
            new AxisDef(LogicalInputs.Axes.AXIS1, "Y axis", -1.0f, 1.0f),					//14 LY
            new AxisDef(LogicalInputs.Axes.AXIS2, "4th axis", 1.0f, -1.0f),					//15 RX
            new AxisDef(LogicalInputs.Axes.AXIS3, "5th axis", -1.0f, 1.0f),					//16 RY
            new AxisDef(LogicalInputs.Axes.AXIS4, "3rd axis", 0.0f, -1.0f),					//17 2 buttons
            new AxisDef(LogicalInputs.Axes.AXIS5, "6th axis", 0.0f, 1.0f),					//18 2 buttons
            new AxisDef(LogicalInputs.Button.BUTTON10, "7th axis", AxisDef.InputType.Axis, 1.0f, 0.0f),		//19 DPLeft
            new AxisDef(LogicalInputs.Button.BUTTON8, "7th axis", AxisDef.InputType.Axis, 0.0f, -1.0f),		//20 DPUp
            new AxisDef(LogicalInputs.Button.BUTTON11, "8th axis", AxisDef.InputType.Axis, 0.0f, -1.0f),		//21 DPRight
            new AxisDef(LogicalInputs.Button.BUTTON9, "8th axis", AxisDef.InputType.Axis, 1.0f, 0.0f),			//22 DPDown
        };


    }
}
