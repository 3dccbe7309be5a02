/*
 * Checks the help bar in a front-end world. A primary user is created before the screen is pushed,
 * so its display name can be compared with the name label. Two HelpBarMessage events are then
 * fired back to back, expecting the first title after one frame and the second title and body
 * later.
 */
using PELRILOR.Rugby.Menu;
using Xunit;

namespace Tests.FrontEnd
{
	// The help bar the menus push: the signed-in user and the queued messages one after the other.
	public class HelpBarTests : System.IDisposable
	{
		readonly FrontEndWorld world = new FrontEndWorld();

		public void Dispose()
		{
			world.Dispose();
		}

		[Fact]
		public void HelpBarShowsTheUserAndItsMessagesInTurn()
		{
			PELRILOR.UserManager.CreateInstance();
			FrontEndWorld.Fill(world.Screen<HelpBarViewController>(RUGBY_SCREENS.HelpBar, ViewController.PanelType.SCREEN, false));
			world.Push(RUGBY_SCREENS.HelpBar);
			HelpBarViewController helpBar = world.Top<HelpBarViewController>();
			Assert.Equal(PELRILOR.UserManager.GetInstance().GetPrimaryUser().displayName, helpBar.UserNameLabel.text);

			PELRILOR.GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.HelpBarMessage { Message = new HelpBarMessage("first", "one", 1f) });
			PELRILOR.GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.HelpBarMessage { Message = new HelpBarMessage("second", "two", 1f) });
			FrontEndWorld.Frames(1);
			Assert.Equal("first", helpBar.MessageTitleLabel.text);
			// Running 1.2 seconds of engine time past both messages' 1f argument is expected to
			// move the bar from the first queued message to the second.
			UnityEngine.EngineHost.Run(1.2f);
			Assert.Equal("second", helpBar.MessageTitleLabel.text);
			Assert.Equal("two", helpBar.MessageBodyLabel.text);
			PELRILOR.UserManager.DestroyInstance();
		}
	}
}
