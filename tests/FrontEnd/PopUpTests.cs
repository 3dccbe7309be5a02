using System.Collections.Generic;
using PELRILOR.Rugby.Menu;
using UnityEngine;
using Xunit;

namespace Tests.FrontEnd
{
	// Generic popups over a screen: buttons, the message queue, the delayed popup.
	public class PopUpTests : System.IDisposable
	{
		readonly FrontEndWorld world = new FrontEndWorld();

		public void Dispose()
		{
			world.Dispose();
		}

		[Fact]
		public void NewestPopUpShowsFirstAndItsButtonsAnswerIt()
		{
			world.Placeholder(RUGBY_SCREENS.Main);
			world.PopUp();
			world.Push(RUGBY_SCREENS.Main);
			List<string> answers = new List<string>();
			bool newerClosed = false;

			GenericPopUpViewController.ShowNewPopUp(new List<PopUpButtonData>
			{
				new PopUpButtonData { ButtonText = "STR_YES", ButtonCallback = () => answers.Add("yes") },
				new PopUpButtonData { ButtonText = "STR_NO", ButtonCallback = () => answers.Add("no") }
			}, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_OLDER");
			GenericPopUpViewController.ShowNewPopUp(new List<PopUpButtonData>
			{
				new PopUpButtonData { ButtonText = "STR_OK" }
			}, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_NEWER", () => newerClosed = true);
			FrontEndWorld.Frames();
			Assert.True(GenericPopUpViewController.IsPopupShowing("STR_NEWER"));

			// B closes the message on screen and brings back the one queued behind it.
			world.Press(InputType.bButton);
			Assert.True(newerClosed);
			Assert.True(GenericPopUpViewController.IsPopupShowing("STR_OLDER"));

			// The popup takes the input from the screen below: down moves to the second button,
			// A answers with it and closes the popup.
			world.Move(-Vector2.up);
			world.Press(InputType.aButton);
			Assert.Equal(new[] { "no" }, answers);
			Assert.False(GenericPopUpViewController.IsPopupShowing());
			Assert.Equal(RUGBY_SCREENS.Main, world.Stack.GetTopScreen());
		}

		[Fact]
		public void DelayedPopUpWaitsForTheScreenBeingLoaded()
		{
			world.Placeholder(RUGBY_SCREENS.Main);
			world.PopUp();
			world.Stack.StartCoroutine(world.Stack.PushPanel(RUGBY_SCREENS.Main));
			bool closed = false;
			WidgetOverlayStack.ShowDelayedPopup(new List<CallOutButtonData>
			{
				new CallOutButtonData { ButtonText = "STR_OK", InputButton = InputType.aButton, ButtonCallback = GenericPopUpViewController.CloseWindow }
			}, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_DELAYED", false, () => closed = true);

			Assert.True(world.Stack.WaitingForPopup);
			FrontEndWorld.Frames();
			Assert.False(world.Stack.WaitingForPopup);
			Assert.True(GenericPopUpViewController.IsPopupShowing("STR_DELAYED"));
			// Without a close action only the callout's own button answers.
			world.Press(InputType.bButton);
			Assert.True(GenericPopUpViewController.IsPopupShowing());
			world.Press(InputType.aButton);
			Assert.True(closed);
			Assert.False(GenericPopUpViewController.IsPopupShowing());
		}

		// A queued message opens on its first button, whichever button was chosen on the one before.
		[Fact]
		public void QueuedPopUpOpensOnItsFirstButton()
		{
			world.Placeholder(RUGBY_SCREENS.Main);
			world.PopUp();
			world.Push(RUGBY_SCREENS.Main);
			List<string> answers = new List<string>();

			GenericPopUpViewController.ShowNewPopUp(new List<PopUpButtonData>
			{
				new PopUpButtonData { ButtonText = "STR_OK", ButtonCallback = () => answers.Add("ok") }
			}, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_OLDER");
			GenericPopUpViewController.ShowNewPopUp(new List<PopUpButtonData>
			{
				new PopUpButtonData { ButtonText = "STR_YES" },
				new PopUpButtonData { ButtonText = "STR_NO" }
			}, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_NEWER");
			FrontEndWorld.Frames();
			world.Move(-Vector2.up);
			world.Press(InputType.bButton);
			Assert.True(GenericPopUpViewController.IsPopupShowing("STR_OLDER"));

			world.Press(InputType.aButton);
			Assert.Equal(new[] { "ok" }, answers);
			Assert.False(GenericPopUpViewController.IsPopupShowing());
		}
	}
}
