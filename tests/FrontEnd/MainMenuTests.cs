/*
 * Drives the main menu through a FrontEndWorld. Each entry gets a Button bound under its name, and
 * every target screen is a placeholder, so a choice shows up as the stack's top screen. One test
 * then chooses the entries in turn, popping whatever each pushed, and checks the quit popup, the
 * World Cup popup with a save present, the custom cup and the exit request.
 */
using System.IO;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Menu;
using UnityEngine;
using Xunit;

namespace Tests.FrontEnd
{
	// The main menu's entries, each pressed as the player would: its button selected, then A.
	public class MainMenuTests : System.IDisposable
	{
		/// <summary>
		/// Order matters: the first four line up by index with the screens array in the test, and
		/// each entry's index sets its button's place on screen.
		/// </summary>
		static readonly string[] entries = { "friendlyMatchButton", "TrainingButton", "SquadsButton", "SettingsButton", "tournamentMatchButton", "customCupButton", "ExitButton" };

		readonly FrontEndWorld world = new FrontEndWorld();

		public void Dispose()
		{
			world.Dispose();
		}

		void Choose(string entry)
		{
			world.Choose(RUGBY_SCREENS.Main, entry);
		}

		[Fact]
		public void EachEntryLeadsWhereItsHandlerSays()
		{
			world.Managers.AddComponent<GameDataManager>();
			world.Managers.AddComponent<CompetitionDataManager>();
			world.Managers.AddComponent<SeasonDataManager>();
			world.LoadingScreen();
			MainMenuViewController main = world.Screen<MainMenuViewController>(RUGBY_SCREENS.Main);
			for (int i = 0; i < entries.Length; i++)
			{
				Button button = FrontEndWorld.Child<Button>(main, entries[i]);
				// Each button sits 60 units below the one before, stacking them top to bottom in
				// array order: entry 0 at y 0, the exit button at index 6 at y -360.
				button.transform.localPosition = new Vector3(0f, -60f * i, 0f);
				FrontEndWorld.Bind(main, entries[i], button);
			}
			world.Placeholder(RUGBY_SCREENS.HelpBar, ViewController.PanelType.SCREEN);
			foreach (RUGBY_SCREENS screen in new[] { RUGBY_SCREENS.FriendlyMatch, RUGBY_SCREENS.TrainingHub, RUGBY_SCREENS.SquadsHub, RUGBY_SCREENS.Settings, RUGBY_SCREENS.TournamentSplash, RUGBY_SCREENS.CustomCup })
			{
				world.Placeholder(screen);
			}
			world.PopUp();
			world.Push(RUGBY_SCREENS.Main);
			Assert.True(world.Stack.IsPanelInStack(RUGBY_SCREENS.HelpBar));

			// Friendly, training, squads and settings open their screens; only friendly is a mode.
			RUGBY_SCREENS[] screens = { RUGBY_SCREENS.FriendlyMatch, RUGBY_SCREENS.TrainingHub, RUGBY_SCREENS.SquadsHub, RUGBY_SCREENS.Settings };
			for (int i = 0; i < screens.Length; i++)
			{
				Choose(entries[i]);
				Assert.Equal(screens[i], world.Stack.GetTopScreen());
				Assert.Equal(i == 0 ? FrontEndDataManager.GameModes.FRIENDLY_MATCH : FrontEndDataManager.GameModes.NONE, FrontEndDataManager.GetInstance().GameMode);
				// Popping the screen just pushed and running frames puts Main back on top before
				// the next entry is chosen.
				world.Stack.PopPanel(screens[i]);
				FrontEndWorld.Frames();
			}

			// Escape asks before quitting; No stays.
			EngineHost.SetKey(KeyCode.Escape, true);
			FrontEndWorld.Frames(1);
			EngineHost.SetKey(KeyCode.Escape, false);
			FrontEndWorld.Frames();
			Assert.True(GenericPopUpViewController.IsPopupShowing("STR_POPUP_QUITFRIENDLYMATCHCONFIRM"));
			// Down moves the selection off the popup's first button before A answers it.
			world.Move(-Vector2.up);
			world.Press(InputType.aButton);
			Assert.False(GenericPopUpViewController.IsPopupShowing());
			Assert.False(EngineHost.QuitRequested);

			// The World Cup with a save asks continue or new; new goes to the tournament splash.
			FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.WORLD_CUP;
			string save = GameDataManager.GetUserProfileDataPath() + GameDataManager.GetFileNameForSlot(FrontEndDataManager.GetInstance().GetSlotIdForMode());
			// The file is written empty; only its existence at the mode's slot path is set up
			// before the tournament entry is chosen.
			File.WriteAllText(save, string.Empty);
			Choose("tournamentMatchButton");
			Assert.True(GenericPopUpViewController.IsPopupShowing(FrontEndDataManager.GetGameModeLocalizationKey(false)));
			world.Move(-Vector2.up);
			world.Press(InputType.aButton);
			Assert.Equal(RUGBY_SCREENS.TournamentSplash, world.Stack.GetTopScreen());

			// Back at the menu, the custom cup replaces it.
			world.Stack.PopPanel(RUGBY_SCREENS.TournamentSplash);
			// Main is pushed again before each later choice; the assertion after the custom cup
			// checks that choosing it took Main off the stack.
			world.Push(RUGBY_SCREENS.Main);
			Choose("customCupButton");
			Assert.Equal(RUGBY_SCREENS.CustomCup, world.Stack.GetTopScreen());
			Assert.False(world.Stack.IsPanelInStack(RUGBY_SCREENS.Main));

			// Exit quits.
			world.Push(RUGBY_SCREENS.Main);
			Choose("ExitButton");
			Assert.True(EngineHost.QuitRequested);
		}
	}
}
