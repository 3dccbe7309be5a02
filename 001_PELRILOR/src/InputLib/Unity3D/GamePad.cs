/*
 * Adapts Unity's Input class to the library's gamepad device interface. Each joystick listed at
 * construction, and each one later reported connected, becomes a Controller. Its button and axis
 * accessors are built from a profile table and read Unity input entries named after the table name
 * plus "_" and the 1-based joystick number. UpdateStates polls every connected controller, summing
 * axis readings into its GamePadState and stepping button states through Down, Pressed, Up and
 * Released. GetState returns that state by joystick index. Connection events add or count
 * controllers before reaching the registered callback, and RegisterTouchButton can attach
 * screen-touch buttons.
 */
using System;
using System.Collections.Generic;
using InputLib;
using LogicalInputs = InputLib.LogicalInputs;
using UnityEngine;

namespace InputLib.Unity3D
{
	class GamePad:GamePadDevice
	{
		
		/// <summary>
		/// Returned by Name and also hashed together with the joystick index into each controller's
		/// UID.
		/// </summary>
		public const string name = "InputManager";
		/// <summary>
		/// Used only as the initial capacity of controllers; nothing here caps how many controllers
		/// are added.
		/// </summary>
		const uint MaxControllers = 8;
		/// <summary>
		/// Name given to controllers added by connection events. It lacks "xbox", so these
		/// controllers get the HID table.
		/// </summary>
		const string ControllerName = "Non-Xinput device";
		GamePadState.OnDeviceStatusChanged onDeviceStateChanged;
		/// <summary>
		/// Static, so every GamePad and every Accessor.GetAxis share one threshold. A raw reading
		/// whose magnitude is below it becomes 0.
		/// </summary>
		static float axisDeadZone;
		/// <summary>
		/// Read by GetInputMap only when a controller is built. Changing it later leaves existing
		/// controllers on the Xbox table they already have.
		/// </summary>
		public static DeadZone triggerType = DeadZone.Default;
		/// <summary>
		/// Raised by AddController, lowered by RemoveController, and overwritten by the recount in
		/// UpdateStates.
		/// </summary>
		int numberOfConnectedControllers;		
		
		/// <summary>
		/// AddController inserts each controller at the list position equal to its index, but
		/// lookups search by the stored index.
		/// </summary>
		List<Controller> controllers = new List<Controller>((int)MaxControllers);
		
		/// <summary>
		/// Joysticks get indices 0, 1, 2 and so on in the order Unity lists their names. All of
		/// them are added as connected before the connection handler is subscribed.
		/// </summary>
		internal GamePad()   
		{
			
			uint i=0;
			var names = Input.GetJoystickNames();
			foreach(string n in names)
			{
				AddController(i, n);
				++i;
			}
			
			AddDeviceStateChangeHandler();
			
		}
		

		public override string Name
		{
			get{
				return name;
			}
		}
		
		public override int NumberOfControllers
		{
			get{
				return numberOfConnectedControllers;
				
			}			
		}
		
		public override float AxisDeadZone
		{
			get
			{
				return axisDeadZone;
			}
			set
			{
				axisDeadZone = value;
			}
		}
		
		
		/// <summary>
		/// Only controllers flagged connected are polled; the others keep their last state. The
		/// number polled replaces numberOfConnectedControllers, so three controllers with one
		/// flagged disconnected leaves 2.
		/// </summary>
		public override void UpdateStates(DeadZone deadZone)
		{
			if(controllers.Count>0)
			{
				int l = 0;
				for(int i=0;i<controllers.Count;i++)
				{
					var controller = controllers[i];
					var state = controller.gamePadState;
					
					if (state.isConnected)
					{
						ProcessInputState(controller, deadZone);
						++l;
					}
				}
				
				if (l != numberOfConnectedControllers)
				{
					numberOfConnectedControllers = l;
				}
			}
		}
		
		public override void UpdateAxisDataHighRes(long timeStamp){
		}
		
		/// <summary>
		/// Searches linearly by each controller's stored index rather than its list position. Null
		/// entries are skipped and the first match wins.
		/// </summary>
		bool TryGetController(int controllerIndex, out Controller controller)
		{
			for(int i = 0; i < controllers.Count; i++)
			{
				Controller c = controllers[i];
				if(c!=null && c.index == controllerIndex)
				{
					controller = c;
					return true;
				}
			}
			
			controller = null;
			return false;
		}
		
		public override IPadState GetState(int controllerIndex)
		{
			
			Controller controller;
			if (TryGetController(controllerIndex, out controller))
			{
				return controller.gamePadState;
			}
			
			return null;
		}
		
		public override void SetVibration(int controllerIndex, float leftMotor, float rightMotor)
		{
			Controller controller;
			if (TryGetController(controllerIndex, out controller))
			{
			}
		}
		
		/// <summary>
		/// Base class for the accessors. It binds one profile entry to the Unity input name it
		/// reads and turns that reading into a clamped float or a bool.
		/// </summary>
		class Accessor
		{
			protected Profile.Unity3D.AxisDef axisDefinition;
			protected string deviceAccessorName;
			
			/// <summary>
			/// A negative deviceId reads the bare name. Otherwise the 1-based joystick number is
			/// appended, so joystick 0 reading "X axis" uses "X axis_1".
			/// </summary>
			protected Accessor (Profile.Unity3D.AxisDef def, int deviceId)
			{
				axisDefinition = def;
				if(deviceId<0)
				{
					deviceAccessorName = def.unityName;
				}
				else
				{
					deviceAccessorName = def.unityName + "_"+ (deviceId + 1);
				}
			}
			
			/// <summary>
			/// Zeroes readings inside the dead zone, then clamps to the entry's limits, negating
			/// when positiveValue is below negativeValue. With positiveValue 1 and negativeValue
			/// -1, a raw 1.3 becomes 1. With positiveValue -1 and negativeValue 1, a raw 0.4
			/// becomes -0.4.
			/// </summary>
			protected float GetAxis()
			{
				float value = 0;
				try{
					// Unity throws for a name missing from its Input Manager. The catch below then
					// returns -0f, which compares equal to 0.
					value = Input.GetAxisRaw(deviceAccessorName);
					if(Math.Abs(value)<GamePad.axisDeadZone)
					{
						value = 0;
					}
					else if(axisDefinition.positiveValue<axisDefinition.negativeValue)
					{
						value = Mathf.Clamp(value, axisDefinition.positiveValue,axisDefinition.negativeValue) * -1;
					}
					else
					{
						value = Mathf.Clamp(value, axisDefinition.negativeValue, axisDefinition.positiveValue);
					}
				}
				catch(Exception e)
				{
					value = -0f;
				}
				
				return value;
			}
			
			/// <summary>
			/// Uses the same name lookup as GetAxis. Any exception, such as a missing Input Manager
			/// entry, reads as not pressed.
			/// </summary>
			protected bool GetButton()
			{
				try
				{
					return Input.GetButton(deviceAccessorName);	
				}
				catch(Exception e)
				{
				}
				
				return false;
			}
		}
		
		/// <summary>
		/// Feeds a logical axis. Axis-type entries read the analog value; Button-type entries
		/// report positiveValue while held and negativeValue otherwise.
		/// </summary>
		class AxisAccessor:Accessor
		{
			internal delegate float GetValueFn();
			internal GetValueFn GetValue;
			internal LogicalInputs.Axes axis;
			
			internal AxisAccessor(Profile.Unity3D.AxisDef def, int deviceId):base(def,deviceId)
			{
				switch(def.type)
				{
					case Profile.Unity3D.AxisDef.InputType.Axis:
					GetValue=GetAxis;
					break;
					case Profile.Unity3D.AxisDef.InputType.Button:
					GetValue = GetAxisFromButton;
					break;
				}
				axis = (LogicalInputs.Axes)def;
			}
			
			float GetAxisFromButton()
			{
				var b = GetButton();
				return b?axisDefinition.positiveValue:axisDefinition.negativeValue;
			}
		}
		
		/// <summary>
		/// Feeds a logical button. Button-type entries read Unity's button state; Axis-type entries
		/// derive it from the analog value.
		/// </summary>
		class ButtonAccessor:Accessor
		{
			internal delegate bool GetValueFn();
			internal GetValueFn GetValue;
			internal LogicalInputs.Button button;
			
			internal ButtonAccessor(Profile.Unity3D.AxisDef def, int deviceId):base(def, deviceId)
			{
				switch(def.type)
				{
					case Profile.Unity3D.AxisDef.InputType.Axis:
					GetValue=GetButtonFromAxis;
					break;
					case Profile.Unity3D.AxisDef.InputType.Button:
					GetValue=GetButton;
					break;
				}
				button = (LogicalInputs.Button)def;
			}
			
			/// <summary>
			/// Pressed only when the clamped magnitude is strictly above 0.25, so a raw 0.25 stays
			/// released and 0.3 is pressed. The dead-zone zeroing in GetAxis applies first.
			/// </summary>
			bool GetButtonFromAxis()
			{
				var b = Mathf.Abs(GetAxis());
				return (b>0.25f)?true:false;
			}
		}

		/// <summary>
		/// The base constructor leaves GetValue unset for Touch-type entries, so this constructor
		/// assigns it. Touch device 0 reads the screen, and any other id always reports false.
		/// Entries of other types keep the base choice.
		/// </summary>
		class TouchAccessor:ButtonAccessor
		{
			Rect rect;
			bool pressed = false;
			bool isInside = false;
			int fingerId = 0;

			internal TouchAccessor(Profile.Unity3D.AxisDef def, int deviceId, Rect rect, int touchDeviceId):base(def, deviceId)
			{
				this.rect = rect;
				switch(def.type)
				{
					case Profile.Unity3D.AxisDef.InputType.Touch:
					switch(touchDeviceId)
					{
						case 0:
						GetValue=GetTouch;
						break;
						default:
						GetValue=delegate(){return false;};
						break;
					}
					break;
				}
			}

			/// <summary>
			/// Latches onto the first finger that begins inside rect and then follows only that
			/// finger: its moves update isInside and its end releases the latch. Any canceled
			/// touch, or no touches at all, also releases it. The result is pressed and inside, so
			/// sliding out reads false while the finger stays latched, and sliding back in reads
			/// true again.
			/// </summary>
			bool GetTouch()
			{
				
				if(Input.touchCount == 0)
				{
					pressed = false;
					isInside = false;
				}
				for (int i=0; i < Input.touchCount; ++i) 
				{
					Touch finger = Input.GetTouch(i);
					if(!pressed && finger.phase == TouchPhase.Began)
					{						
						Vector2 position = finger.position;
						// Unity reports touch y from the bottom edge; this converts it to a
						// distance from the top before testing rect.
						position.y = Screen.height - position.y;
						isInside = rect.Contains(position);
						
						if(isInside)
						{
							fingerId = finger.fingerId;
							pressed = true;
						}
					}
					else if(pressed && finger.phase == TouchPhase.Moved && fingerId == finger.fingerId)
					{
						Vector2 position = finger.position;
						position.y = Screen.height - position.y;
						isInside = rect.Contains(position);

					}
					else if(pressed && finger.phase == TouchPhase.Ended && fingerId == finger.fingerId)
					{
						fingerId = 0;
						pressed = false;
						isInside = false;
					}
					else if(finger.phase == TouchPhase.Canceled)
					{
						fingerId = 0;
						pressed = false;
						isInside = false;
					}
				}

				return pressed && isInside;
			}
		}
		
		/// <summary>
		/// The state object lives as long as the controller, so ProcessInputState can compare each
		/// button's previous state with its new reading.
		/// </summary>
		class Controller
		{
			internal uint index;
			internal GamePadState gamePadState = new GamePadState();
			internal List<ButtonAccessor> buttonMapping = new List<ButtonAccessor>();
			internal List<AxisAccessor> axesMapping = new List<AxisAccessor>();
			

			public Controller(uint index)
			{
				this.index = index;
			}
		}
		/// <summary>
		/// Holds a single callback; a later call replaces the earlier one.
		/// </summary>
		public override void SetDeviceStatusChangedCallback(GamePadState.OnDeviceStatusChanged onStatusChanged)
		{
			onDeviceStateChanged = onStatusChanged;
		}	
		
		void AddDeviceStateChangeHandler()
		{
			JoystickStatusChanged += OnDeviceStateChanged;
		}
		
		/// <summary>
		/// A connect rebuilds the controller at that index with ControllerName, replacing any
		/// existing one. A disconnect only lowers the count and leaves the controller in place. The
		/// flag is set after either step, so a newly added controller is found and marked before
		/// the callback is told.
		/// </summary>
		void OnDeviceStateChanged(int controllerIndex, bool isConnected)
		{
			if(isConnected)
			{
				AddController((uint)controllerIndex, ControllerName);
			}
			else
			{
				RemoveController();
			}
			Controller c = null;
			if(TryGetController(controllerIndex, out c))
			{
				c.gamePadState.IsConnected = isConnected;
			}
			
			if(onDeviceStateChanged!=null)
			{
				onDeviceStateChanged(controllerIndex,isConnected);
			}
		}
		/// <summary>
		/// Entries whose logicalId is at least 1000 become button accessors and the rest become
		/// axis accessors; the two counts are stored in the state.
		/// </summary>
		void AddController(uint index, string controllerName, bool isConnected=true)
		{
			var controller = new Controller(index);
			int buttonCount = 0;
			int axisCount = 0;
			var inputMap = GetInputMap(controllerName);
			foreach(var i in inputMap)
			{
				if(i.logicalId>=1000)
				{
					controller.buttonMapping.Add(new ButtonAccessor(i, (int)index));
					buttonCount++;
				}
				else
				{
					controller.axesMapping.Add(new AxisAccessor(i, (int)index));
					axisCount++;
				}
			}
			
			controller.gamePadState.Name = controllerName;
			controller.gamePadState.isConnected = isConnected;
			
			// Counted even when an existing controller at this index is being replaced;
			// UpdateStates recounts later.
			++numberOfConnectedControllers;
			// Hashes the string name plus index, for example "InputManager0".
			controller.gamePadState.UID = (uint)((name + index).GetHashCode()); 
			controller.gamePadState.NumberOfAxes = axisCount;
			controller.gamePadState.NumberOfButtons = buttonCount;
			
			// Drops any older controller with the same index so the list holds one controller per
			// index.
			for(int i = 0; i < controllers.Count; i++)
			{
				if(controllers[i].index == index)
				{
					controllers.RemoveAt(i);
					break;
				}
			}
			// List.Insert throws ArgumentOutOfRangeException when index exceeds the current Count,
			// for example index 3 when two controllers are held.
			controllers.Insert((int)index, controller);
		}
		
		/// <summary>
		/// Only the counter changes; the controller and its accessors stay in the list.
		/// </summary>
		void RemoveController()
		{
			--numberOfConnectedControllers;
		}
		
		/// <summary>
		/// Matches "xbox" anywhere in the name, ignoring case, so "Xbox 360 Controller" qualifies.
		/// Every other name, including ControllerName, gets the HID table. The PS3, PS4, PSP2, Mac
		/// and Linux tables are not chosen here.
		/// </summary>
		Profile.Unity3D.AxisDef[] GetInputMap(string controllerName)
		{  
			Profile.Unity3D.AxisDef[] map = null;
			if(controllerName.ToLower().Contains("xbox"))//xbox
			{
				if(triggerType == DeadZone.Default)
				{
					map = Profile.Unity3D.Xbox360.inputMap;
				}
				else
				{
					map = Profile.Unity3D.Xbox360.inputMapCombinedTrigger;
				}
			}
			else
			{
				map = Profile.Unity3D.HID.inputMap;
			}
			return map;
		}
		
		/// <summary>
		/// ResetAxes runs first, so the += sums only this update's readings from every entry for a
		/// logical axis. Buttons step through a small state machine: held for three updates and
		/// then free for two gives Down, Pressed, Pressed, Up, Released.
		/// </summary>
		void ProcessInputState(Controller controller, DeadZone deadZone)
		{			
			var state = controller.gamePadState;
			state.ResetAxes();
			for(int i = 0; i < controller.axesMapping.Count; i++)
			{
				var axis = controller.axesMapping[i];
				state[axis.axis] += axis.GetValue();
			}
			
			for(int i = 0; i < controller.buttonMapping.Count; i++)
			{
				var button = controller.buttonMapping[i];
				var curState = state[button.button];
				var newState = (button.GetValue())?ButtonState.Pressed:ButtonState.Released;
				if(newState == ButtonState.Pressed)
				{
					if(curState == ButtonState.Up || curState == ButtonState.Released)
					{
						newState = ButtonState.Down;
					}
				}
				else if(newState == ButtonState.Released)
				{
					if(curState == ButtonState.Down || curState == ButtonState.Pressed)
					{
						newState = ButtonState.Up;
					}
				}	
				state[button.button] = newState;
			}
		}
		
		/// <summary>
		/// Returns 0 for values under deadZone. Otherwise it maps a signed 16-bit reading onto -1
		/// to 1: -32768 gives -1, 32767 gives 1, and 0 gives about 0.0000153.
		/// </summary>
		internal float AdjustToDeadzone(float value, float deadZone)
		{
			if (Math.Abs(value) < deadZone)
			{
				return 0.0f;
			}
			return ((value) + 0.5f) / 32767.5f;
		}

		/// <summary>
		/// Does nothing for an unknown controller index. A logical button with no accessor yet gets
		/// a new TouchAccessor. An existing one is swapped in place only when replace is set, and
		/// is left alone otherwise. The synthetic entry is named "Touch_" plus the enum name, for
		/// example "Touch_BUTTON3".
		/// </summary>
		public void RegisterTouchButton(int controllerIndex, LogicalInputs.Button id, Rect rect, int touchDeviceId, bool replace)
		{
			Controller c = null;
			if(TryGetController(controllerIndex, out c))
			{
				var b = c.buttonMapping.Find(ad => ad.button == id);
				if(b == null)
				{
					var d = new Profile.Unity3D.AxisDef(id, "Touch_" + id);
					d.type = Profile.Unity3D.AxisDef.InputType.Touch;
					c.buttonMapping.Add(new TouchAccessor(d, (int)c.index, rect, touchDeviceId));
				}
				else if(replace && b!=null)
				{
					var d = new Profile.Unity3D.AxisDef(id, "Touch_" + id);
					d.type = Profile.Unity3D.AxisDef.InputType.Touch;
					var i = c.buttonMapping.IndexOf(b);
					if(i>=0)
					{
						c.buttonMapping[i] = new TouchAccessor(d, (int)c.index, rect, touchDeviceId);
					}
					else
					{
						c.buttonMapping.Add(new TouchAccessor(d, (int)c.index, rect, touchDeviceId));
					}
				}
			}
		}
		
	}
}
