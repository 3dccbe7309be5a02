using System.Collections;
using System.Collections.Generic;
using PELRILOR.Rugby.Menu;
using UnityEngine;
using Xunit;

namespace Tests.FrontEnd
{
	// The rules the screens rest on: where GUIControl sends an input, how a WidgetPanel moves its
	// selection, how the stack enters and leaves screens, and the screen table's range.
	public class FrameworkTests : System.IDisposable
	{
		readonly FrontEndWorld world = new FrontEndWorld();
		readonly List<string> hits = new List<string>();

		public void Dispose()
		{
			world.Dispose();
		}

		// A screen with a column of buttons; A on each logs its name, the d-pad moves the selection.
		WidgetPanel Menu(RUGBY_SCREENS screen, params string[] buttons)
		{
			ViewController view = world.Placeholder(screen);
			view.gameObject.AddComponent<WidgetPanel>();
			for (int i = 0; i < buttons.Length; i++)
			{
				FrontEndWorld.Child<Button>(view, buttons[i]).transform.localPosition = new Vector3(0f, -100f * i, 0f);
			}
			world.Push(screen);
			WidgetPanel panel = world.Stack.GetPanelInStack(screen).GetComponent<WidgetPanel>();
			panel.RegisterAction(InputType.dPad, panel.SelectClosestWidget);
			foreach (Button button in panel.GetComponentsInChildren<Button>())
			{
				string name = button.name;
				button.RegisterAction(InputType.aButton, data => hits.Add(name));
			}
			return panel;
		}

		[Fact]
		public void InputGoesToTheScreenInFocusThroughItsSelection()
		{
			WidgetPanel main = Menu(RUGBY_SCREENS.Main, "first", "second");
			world.Placeholder(RUGBY_SCREENS.HelpBar, ViewController.PanelType.SCREEN);
			ViewController popUp = world.Placeholder(RUGBY_SCREENS.GenericPopUp, ViewController.PanelType.POPUP);

			// The help bar goes on top but takes no input, so the menu keeps it.
			world.Push(RUGBY_SCREENS.HelpBar);
			world.Press(InputType.aButton);
			world.Move(-Vector2.up, InputType.analogStickOne);
			world.Press(InputType.aButton);
			Assert.Equal(new[] { "first", "second" }, hits);
			Assert.Equal(Button.BUTTON_STATE.HIGHLIGHTED, main.CurrentSelected.GetComponent<Button>().State);

			// A popup that takes input keeps it all, even the inputs it has no action for.
			world.Push(RUGBY_SCREENS.GenericPopUp);
			world.Stack.GetPanelInStack(RUGBY_SCREENS.GenericPopUp).RegisterAction(InputType.bButton, data => hits.Add("popup"));
			world.Press(InputType.aButton);
			world.Press(InputType.bButton);
			world.Stack.PopPanel(RUGBY_SCREENS.GenericPopUp);
			FrontEndWorld.Frames();
			world.Press(InputType.aButton);
			Assert.Equal(new[] { "first", "second", "popup", "second" }, hits);

			// No focus holds every input back until a screen is focused again.
			world.Stack.GUIControl.SetFocusOnWidget(null);
			world.Press(InputType.aButton);
			world.Stack.GUIControl.SetFocusOnWidget(main);
			world.Press(InputType.aButton);
			Assert.Equal(5, hits.Count);
		}

		[Fact]
		public void SelectionMovesToTheClosestWidgetThatWay()
		{
			WidgetPanel panel = Menu(RUGBY_SCREENS.Main, "top", "middle", "bottom");
			Button disabled = panel.GetComponentsInChildren<Button>()[1];
			disabled.IsDisabled = true;
			panel.GetComponentsInChildren<Button>()[2].transform.localPosition = new Vector3(60f, -200f, 0f);

			// Down passes the disabled button; down again finds nothing and stays; sideways too.
			world.Move(-Vector2.up);
			Assert.Equal("bottom", panel.CurrentSelected.name);
			world.Move(-Vector2.up);
			world.Move(new Vector2(1f, 0f));
			Assert.Equal("bottom", panel.CurrentSelected.name);
			// A held push waits before it repeats.
			world.Stack.GUIControl.SendInput(new InputData { type = InputType.dPad, axis = Vector2.up, oldAxis = Vector2.up });
			Assert.Equal("bottom", panel.CurrentSelected.name);
			world.Move(Vector2.up);
			Assert.Equal("top", panel.CurrentSelected.name);
			Assert.False(disabled.InFocus);
		}

		[Fact]
		public void FullScreensExitUnderEachOtherAndComeBackOnPop()
		{
			ViewController main = world.Placeholder(RUGBY_SCREENS.Main);
			main.panelActivationType = WidgetOverlayStack.PanelActivationType.DEACTIVATE_ON_TRANSITION_OFF;
			world.Placeholder(RUGBY_SCREENS.Settings);
			world.Push(RUGBY_SCREENS.Main);
			world.Push(RUGBY_SCREENS.Settings);
			Widget live = world.Stack.GetPanelInStack(RUGBY_SCREENS.Main);
			live.RegisterAction(InputType.bButton, data => hits.Add("main"));
			Assert.False(live.gameObject.activeSelf);

			// Pushing a screen already in the stack brings it back to the front instead.
			world.Push(RUGBY_SCREENS.Main);
			Assert.True(live.gameObject.activeSelf);
			Assert.Equal(RUGBY_SCREENS.Main, world.Stack.GetTopScreen());
			world.Press(InputType.bButton);
			Assert.Equal(new[] { "main" }, hits);
		}

		// A screen that keeps the screen the stack told it it came from.
		public class EnteredFrom : ViewController
		{
			public RUGBY_SCREENS previous = RUGBY_SCREENS.TOP;

			public override IEnumerator OnEnter(ScreenTransitionData transitionData)
			{
				previous = transitionData.previousScreenID;
				return base.OnEnter(transitionData);
			}
		}

		[Fact]
		public void APushedScreenIsToldTheScreenItCameFrom()
		{
			world.Screen<EnteredFrom>(RUGBY_SCREENS.Main, ViewController.PanelType.FULL_SCREEN_PANEL, false);
			world.Screen<EnteredFrom>(RUGBY_SCREENS.Settings, ViewController.PanelType.FULL_SCREEN_PANEL, false);
			world.Push(RUGBY_SCREENS.Main);
			world.Push(RUGBY_SCREENS.Settings);
			Assert.Equal(RUGBY_SCREENS.NULL, world.Stack.GetPanelInStack(RUGBY_SCREENS.Main).GetComponent<EnteredFrom>().previous);
			Assert.Equal(RUGBY_SCREENS.Main, world.Top<EnteredFrom>().previous);
		}

		// A screen whose prefab does not load is given up, and the pushes after it go on.
		[Fact]
		public void AScreenThatDoesNotLoadHoldsUpNoOtherPush()
		{
			world.Placeholder(RUGBY_SCREENS.Main);
			world.Push(RUGBY_SCREENS.Credits);
			world.Push(RUGBY_SCREENS.Main);
			Assert.False(world.Stack.IsPanelInStack(RUGBY_SCREENS.Credits));
			Assert.Equal(RUGBY_SCREENS.Main, world.Stack.GetTopScreen());
			Assert.False(world.Stack.LoadingPanel);
		}

		// A screen with no view controller of its own (a bare widget) is popped like any other.
		[Fact]
		public void AWidgetWithNoViewControllerPopsOffTheTop()
		{
			world.Placeholder(RUGBY_SCREENS.Main);
			GameObject prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			world.Stack.AddWidgetPrefab(RUGBY_SCREENS.loadingIcon, FrontEndWorld.Child<Widget>(prefabs.transform, "LoadingIcon").gameObject);
			world.Push(RUGBY_SCREENS.Main);
			world.Push(RUGBY_SCREENS.loadingIcon);
			world.Stack.PopPanel(RUGBY_SCREENS.TOP);
			FrontEndWorld.Frames();
			Assert.False(world.Stack.IsPanelInStack(RUGBY_SCREENS.loadingIcon));
			Assert.Equal(RUGBY_SCREENS.Main, world.Stack.GetTopScreen());
		}

		// Popping the top over a screen whose widget was freed leaves that entry on top, with no error.
		[Fact]
		public void PoppingOverAFreedScreenKeepsItsEntry()
		{
			List<string> errors = new List<string>();
			Application.RegisterLogCallback((condition, stackTrace, type) =>
			{
				if (type == LogType.Exception || type == LogType.Error)
				{
					errors.Add(condition);
				}
			});
			world.Placeholder(RUGBY_SCREENS.Main);
			world.Placeholder(RUGBY_SCREENS.Settings);
			world.Push(RUGBY_SCREENS.Main);
			world.Push(RUGBY_SCREENS.Settings);
			world.Stack.FreeHiddenWidgets();
			world.Stack.PopPanel(RUGBY_SCREENS.TOP);
			FrontEndWorld.Frames();
			Assert.Empty(errors);
			Assert.Equal(RUGBY_SCREENS.Main, world.Stack.GetTopScreen());
		}

		[Fact]
		public void ScreensFitThePrefabTable()
		{
			foreach (RUGBY_SCREENS screen in System.Enum.GetValues(typeof(RUGBY_SCREENS)))
			{
				Assert.InRange((int)screen, 0, 60);
			}
			Assert.Equal(world.Stack.GetResourcePath(RUGBY_SCREENS.PenaltyChoice), world.Stack.GetResourcePath(RUGBY_SCREENS.PennaltyChoice));
			Assert.Equal("GUIPrefabs/PauseMenu/HalfTimeMenu", world.Stack.GetResourcePath(RUGBY_SCREENS.Pause));
			Assert.Null(world.Stack.GetResourcePath(RUGBY_SCREENS.NULL));
		}
	}
}
