using System.Collections;
using System.Collections.Generic;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Menu;
using UnityEngine;
using Xunit;

namespace Tests.FrontEnd
{
	// The season hub of a World Cup drawn for one user team: its entries, a simulated match to its
	// results, and back to the main menu.
	public class SeasonHubTests : System.IDisposable
	{
		readonly FrontEndWorld world = new FrontEndWorld();

		public void Dispose()
		{
			world.Dispose();
			UserManager.DestroyInstance();
		}

		void Choose(string button)
		{
			world.Choose(RUGBY_SCREENS.SeasonHub, button);
		}

		[Fact]
		public void HubEntriesLeadToTheirScreensAndASimulatedMatchToItsResults()
		{
			UserManager.CreateInstance();
			world.DrawWorldCup();
			world.LoadingScreen();
			world.PopUp();
			FrontEndWorld.Fill(world.Screen<SeasonHubViewController>(RUGBY_SCREENS.SeasonHub));
			world.Placeholder(RUGBY_SCREENS.HelpBar, ViewController.PanelType.SCREEN);
			world.Placeholder(RUGBY_SCREENS.Background, ViewController.PanelType.BACKGROUND);
			foreach (RUGBY_SCREENS screen in new[] { RUGBY_SCREENS.FixturesAndResults, RUGBY_SCREENS.Standings, RUGBY_SCREENS.Stats,
				RUGBY_SCREENS.SquadManagementModeSelect, RUGBY_SCREENS.FriendlyMatch, RUGBY_SCREENS.MatchResults, RUGBY_SCREENS.Main })
			{
				world.Placeholder(screen);
			}
			world.Push(RUGBY_SCREENS.SeasonHub);
			EngineHost.Run(1f);

			string[] buttons = { "fixturesAndResultsButton", "standingsButton", "statsButton", "squadButton" };
			RUGBY_SCREENS[] screens = { RUGBY_SCREENS.FixturesAndResults, RUGBY_SCREENS.Standings, RUGBY_SCREENS.Stats, RUGBY_SCREENS.SquadManagementModeSelect };
			for (int i = 0; i < buttons.Length; i++)
			{
				Choose(buttons[i]);
				Assert.Equal(screens[i], world.Stack.GetTopScreen());
				world.Stack.PopPanel(screens[i]);
				FrontEndWorld.Frames();
			}

			// Play sets the user's next match up for the match set-up.
			GameData next = SeasonDataManager.GetInstance().FindNextUserMatch();
			Choose("playMatchButton");
			Assert.Same(next, GameManager.GetInstance().GetGameData());
			Assert.Equal(RUGBY_SCREENS.FriendlyMatch, world.Stack.GetTopScreen());
			world.Stack.PopPanel(RUGBY_SCREENS.FriendlyMatch);
			FrontEndWorld.Frames();

			// Simulate, once confirmed, plays the match out and shows its results.
			Choose("simMatchButton");
			Assert.True(GenericPopUpViewController.IsPopupShowing("STR_POPUP_MATCHSIMCONFIRM"));
			world.Press(InputType.aButton);
			EngineHost.Run(3f);
			Assert.True(next.Completed);
			Assert.Equal(RUGBY_SCREENS.MatchResults, world.Stack.GetTopScreen());
			world.Stack.PopPanel(RUGBY_SCREENS.MatchResults);
			EngineHost.Run(1f);

			// B, once confirmed, saves and goes back to the main menu.
			world.Press(InputType.bButton);
			world.Press(InputType.aButton);
			EngineHost.Run(3f);
			Assert.Equal(FrontEndDataManager.GameModes.NONE, FrontEndDataManager.GetInstance().GameMode);
			Assert.False(world.Stack.IsPanelInStack(RUGBY_SCREENS.SeasonHub));
			Assert.Equal(RUGBY_SCREENS.Main, world.Stack.GetTopScreen());
		}
	}
}
