using System.Collections.Generic;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Menu;
using UnityEngine;
using Xunit;

namespace Tests.FrontEnd
{
	// Setting a friendly up: teams, kits and sides, then the match settings and on to the match.
	public class FriendlyMatchTests : System.IDisposable
	{
		readonly FrontEndWorld world = new FrontEndWorld();

		public void Dispose()
		{
			GlobalControllerManager.Destroy();
			PeripheralManager.Destroy();
			world.Dispose();
		}

		static void Screen(FriendlyMatchViewController friendly)
		{
			FrontEndWorld.Fill(friendly);
			FrontEndWorld.Fill(friendly.TeamSelectionButton.AddComponent<FriendlyMatchTeamSelectionPanel>());
			for (int i = 0; i < 4; i++)
			{
				FrontEndWorld.Fill(FrontEndWorld.Child<MoveControllerIcon>(friendly.ControllerSelectButton.transform, "Pad" + i));
			}
		}

		static void Settings(MatchSettingsViewController settings)
		{
			GameSettings.SettingsTypes[] rows = { GameSettings.SettingsTypes.HALF_LENGTH, GameSettings.SettingsTypes.AI_DIFFICULTY, GameSettings.SettingsTypes.WEATHER };
			settings.SettingsButtons = new MatchSettingsButton[rows.Length];
			for (int i = 0; i < rows.Length; i++)
			{
				MatchSettingsButton row = FrontEndWorld.Fill(FrontEndWorld.Child<MatchSettingsButton>(settings, rows[i].ToString()));
				row.gameObject.AddComponent<Button>();
				row.transform.localPosition = new Vector3(0f, -40f * i, 0f);
				row.SettingsType = rows[i];
				settings.SettingsButtons[i] = row;
			}
			settings.PlayButton = FrontEndWorld.Child<Button>(settings, "Play");
			settings.PlayButton.transform.localPosition = new Vector3(0f, -40f * rows.Length, 0f);
		}

		// The title's friendly match choice, led by pad 1, with the friendly match screen ready.
		void StartFriendly()
		{
			world.LoadRoster();
			world.StartAtTitle();
			world.PopUp();
			PeripheralManager.Create();
			PeripheralManager.GetInstance().Init();
			GlobalControllerManager.Create();
			GlobalControllerManager.GetInstance().Init();
			FrontEndDataManager frontEnd = FrontEndDataManager.GetInstance();
			frontEnd.GameMode = FrontEndDataManager.GameModes.FRIENDLY_MATCH;
			frontEnd.LeadController = new SystemControllerIndex(0);
			Screen(world.Screen<FriendlyMatchViewController>(RUGBY_SCREENS.FriendlyMatch));
		}

		[Fact]
		public void TeamsKitsAndSidesGoIntoTheGameAndMatchSettingsStartTheMatch()
		{
			StartFriendly();
			Settings(world.Screen<MatchSettingsViewController>(RUGBY_SCREENS.MatchSettings));
			world.Push(RUGBY_SCREENS.FriendlyMatch);
			FriendlyMatchViewController friendly = world.Top<FriendlyMatchViewController>();

			// The lead pad starts on the home side: down takes the next team, Y its other kit.
			TeamData firstHome = friendly.homeTeam;
			world.Move(-Vector2.up);
			Assert.NotSame(firstHome, friendly.homeTeam);
			world.Press(InputType.yButton);
			Assert.True(friendly.homeTeam.UseAwayKitColors);

			// With no pad on a side the match can't go on.
			world.Move(new Vector2(1f, 0f));
			world.Press(InputType.aButton);
			Assert.True(GenericPopUpViewController.IsPopupShowing("STR_POPUP_SIDESELECT_NOCONTROLLERASSIGNED"));
			world.Press(InputType.aButton);

			// The pad on the away side: the game data and the pads go into the game, and the
			// match settings follow.
			world.Move(new Vector2(1f, 0f));
			world.Press(InputType.aButton);
			GameData gameData = GameManager.GetInstance().GetGameData();
			Assert.Same(friendly.homeTeam, gameData.HomeTeam);
			Assert.False(gameData.IsHomeTeamHumanControlled);
			Assert.True(gameData.IsAwayTeamHumanControlled);
			Assert.Equal(GameSettings.ControllerSettings.AWAY, GameManager.GetInstance().GetGameSettings().GetControllerStatus()[0]);
			Assert.Equal(RUGBY_SCREENS.MatchSettings, world.Stack.GetTopScreen());

			// Ten-minute halves, then Start: the match loads with them.
			Widget settings = world.Stack.GetPanelInStack(RUGBY_SCREENS.MatchSettings);
			settings.GetComponent<WidgetPanel>().CurrentSelected = FrontEndWorld.Part<Widget>(settings, "HALF_LENGTH");
			world.Move(new Vector2(1f, 0f));
			world.Press(InputType.startButton);
			Assert.Equal(GameSettings.HalfLength.HALF_LENGTH_TEN_MINUTES, GameManager.GetInstance().GetGameSettings().CurrentHalfLength);
			Assert.Equal("Match", Static.ApplicationFlow.CurrentState.name);
		}

		// A stick pushed down takes the next team once, however its reading changes while it is
		// held; the next push takes the one after.
		[Fact]
		public void AHeldStickTakesOneTeamAPush()
		{
			StartFriendly();
			world.Push(RUGBY_SCREENS.FriendlyMatch);
			FriendlyMatchViewController friendly = world.Top<FriendlyMatchViewController>();

			TeamData first = friendly.homeTeam;
			Vector2 part = new Vector2(0f, -0.4f);
			world.Move(part, InputType.analogStickOne);
			TeamData second = friendly.homeTeam;
			Assert.NotSame(first, second);
			world.Stack.GUIControl.SendInput(new InputData { type = InputType.analogStickOne, axis = -Vector2.up, oldAxis = part });
			Assert.Same(second, friendly.homeTeam);
			world.Move(-Vector2.up, InputType.analogStickOne);
			Assert.NotSame(second, friendly.homeTeam);
		}

		// The friendly screen opened while the roster loads (a team a frame), with international
		// teams in but no Aviva team yet, the first league of the list: the screen starts with no
		// teams shown and without an exception.
		[Fact]
		public void OpenedWhileTheTeamsLoadItStartsWithoutAnException()
		{
			StartFriendly();
			FrontEndDataManager frontEnd = FrontEndDataManager.GetInstance();
			frontEnd.SetupProfileAndRoster(true);
			for (int i = 0; i < 600 && (frontEnd.GetTeamDataListForLeague(TeamData.LeagueInformation.AVIVA).Count > 0 || frontEnd.GetTeamDataListForLeague(TeamData.LeagueInformation.INTERNATIONAL).Count == 0); i++)
			{
				EngineHost.Frame();
			}
			List<string> exceptions = new List<string>();
			Application.RegisterLogCallback((condition, stackTrace, type) => { if (type == LogType.Exception) exceptions.Add(condition); });
			world.Push(RUGBY_SCREENS.FriendlyMatch);
			Application.RegisterLogCallback(null);
			Assert.Empty(frontEnd.GetTeamDataListForLeague(TeamData.LeagueInformation.AVIVA));
			Assert.Equal(RUGBY_SCREENS.FriendlyMatch, world.Stack.GetTopScreen());
			Assert.Null(world.Top<FriendlyMatchViewController>().homeTeam);
			Assert.Empty(exceptions);
		}
	}
}
