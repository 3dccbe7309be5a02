using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Menu;
using UnityEngine;
using Xunit;

namespace Tests.FrontEnd
{
	// The application flow as Static starts it: title, menus, match.
	public class ApplicationFlowTests : System.IDisposable
	{
		readonly FrontEndWorld world = new FrontEndWorld();

		public void Dispose()
		{
			world.Dispose();
		}

		[Fact]
		public void EachStateDoesWhatItsCallersExpect()
		{
			foreach (RUGBY_SCREENS screen in new[] { RUGBY_SCREENS.RugbylogoLogoSplash, RUGBY_SCREENS.UnityLogoSplash, RUGBY_SCREENS.PublisherLogoSplash,
				RUGBY_SCREENS.HBStudiosSplash, RUGBY_SCREENS.LegalSplash, RUGBY_SCREENS.TitleSplash, RUGBY_SCREENS.Main, RUGBY_SCREENS.SeasonHub })
			{
				world.Placeholder(screen);
			}
			world.Placeholder(RUGBY_SCREENS.Background, ViewController.PanelType.BACKGROUND);
			FrontEndDataManager frontEnd = FrontEndDataManager.GetInstance();

			// The title: the splash screens one after the other, then the title screen waiting for
			// a press; the profile and roster load meanwhile.
			new GameObject("Static").AddComponent<Static>();
			EngineHost.Run(7f);
			Assert.Equal("Title", Static.ApplicationFlow.CurrentState.name);
			Assert.Equal(RUGBY_SCREENS.HBStudiosSplash, world.Stack.GetTopScreen());
			EngineHost.Run(8f);
			Assert.Equal(RUGBY_SCREENS.TitleSplash, world.Stack.GetTopScreen());
			Assert.False(Static.ApplicationFlow.Transitioning);

			// Start on the second pad: that pad leads, and the main menu follows over its background.
			world.Press(InputType.startButton, 1);
			EngineHost.Run(5f);
			Assert.True(frontEnd.ProfileAndRosterSetupComplete);
			Assert.Equal(1, frontEnd.LeadController.SysIndex);
			Assert.Equal("Menu", Static.ApplicationFlow.CurrentState.name);
			Assert.Contains("LoadLevelAsync Menu", EngineHost.LevelRequests);
			Assert.True(world.Stack.IsPanelInStack(RUGBY_SCREENS.Background));
			Assert.Equal(RUGBY_SCREENS.Main, world.Stack.GetTopScreen());

			// A match: input waits from the queuing on, the game counts as loading, the menus go.
			Static.ApplicationFlow.QueueTransitionTo(Static.States.matchLoadingState);
			Assert.True(StaticLoadingScreen.ShouldLoadingBlockInput());
			FrontEndWorld.Frames();
			Assert.True(GameManager.GetInstance().IsGameLoading);
			Assert.True(Static.ApplicationFlow.IsStateLoadingGameplay);
			Assert.Contains("LoadLevelAsync Match", EngineHost.LevelRequests);
			Assert.False(world.Stack.IsPanelInStack(RUGBY_SCREENS.Main));

			// Back to the season: the hub over the background.
			Static.ApplicationFlow.QueueTransitionTo(Static.States.seasonHubLoadingState);
			FrontEndWorld.Frames(30);
			Assert.Equal("SeasonMenu", Static.ApplicationFlow.CurrentState.name);
			Assert.Equal(RUGBY_SCREENS.SeasonHub, world.Stack.GetTopScreen());

			// A sign-out goes back to the title screen, without the splash screens.
			Static.ApplicationFlow.QueueTransitionTo(Static.States.titleLoadingState);
			FrontEndWorld.Frames(30);
			Assert.Contains("LoadLevelAsync Title", EngineHost.LevelRequests);
			Assert.Equal(RUGBY_SCREENS.TitleSplash, world.Stack.GetTopScreen());
			Assert.False(world.Stack.IsPanelInStack(RUGBY_SCREENS.RugbylogoLogoSplash));
		}
	}
}
