/*
 * Drives two cup set-up screens inside a FrontEndWorld: the World Cup splash with its team
 * selector, reached after the title flow has run, and the custom cup, whose format, logo and
 * settings panels are built by hand. Each test adds the competition and season data managers,
 * loads the roster, registers the screen prefabs and pushes the first screen. It then sends menu
 * inputs and checks the stack and the saved data. The custom cup format is static, so Dispose sets
 * it back to tournament before the world is torn down.
 */
using System.Collections.Generic;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Menu;
using UnityEngine;
using Xunit;

namespace Tests.FrontEnd
{
	// Setting a cup up: the World Cup splash with the team selector, and the custom cup on to pool
	// selection.
	public class CupSetUpTests : System.IDisposable
	{
		readonly FrontEndWorld world = new FrontEndWorld();

		public void Dispose()
		{
			// The custom cup test leaves this static at LEAGUE, and it outlives the test, so it is
			// reset here for the tests that follow.
			CustomCupViewController.CompetitionFormat = CompetitionData.FormatType.TOURNAMENT;
			world.Dispose();
		}

		[Fact]
		public void WorldCupSplashPicksTheUserTeamsAndOpensTheSeasonHub()
		{
			// The world itself adds only the game, game data and front-end managers; the cup
			// screens also need these two.
			world.Managers.AddComponent<CompetitionDataManager>();
			world.Managers.AddComponent<SeasonDataManager>();
			world.LoadRoster();
			world.StartAtTitle();
			world.LoadingScreen();
			world.PopUp();
			world.TeamSelector();
			TournamentSplashViewController splash = world.Screen<TournamentSplashViewController>(RUGBY_SCREENS.TournamentSplash);
			// Bind reaches the splash's inspector field even when private; an empty array leaves
			// the splash no city markers to animate.
			FrontEndWorld.Bind(splash, "CityMarkerAnimations", new Animator[0]);
			world.Placeholder(RUGBY_SCREENS.Background, ViewController.PanelType.BACKGROUND);
			world.Placeholder(RUGBY_SCREENS.WorldCupBackground, ViewController.PanelType.BACKGROUND);
			world.Placeholder(RUGBY_SCREENS.HelpBar, ViewController.PanelType.SCREEN);
			world.Placeholder(RUGBY_SCREENS.SeasonHub);
			FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.WORLD_CUP;
			world.Push(RUGBY_SCREENS.TournamentSplash);
			// No prefab is registered for the animated background, yet it is in the stack once the
			// splash has been pushed.
			Assert.True(world.Stack.IsPanelInStack(RUGBY_SCREENS.AnimatedBackground));

			// A opens the selector over the World Cup background, under the help bar; the selector
			// takes the input.
			world.Press(InputType.aButton);
			// The selector holds the input: the screen GUIControl sends input to is the same live
			// widget the stack holds for the selector.
			Assert.Same(world.Stack.GetPanelInStack(RUGBY_SCREENS.TeamSelector), world.Stack.GUIControl.GetInputScreen());
			Assert.True(world.Stack.IsPanelInStack(RUGBY_SCREENS.WorldCupBackground));

			// Going on with no team of the user's is refused.
			world.Press(InputType.aButton);
			Assert.True(GenericPopUpViewController.IsPopupShowing("STR_POPUP_TOURNTEAMSELECT_NOHUMANTEAM"));
			// A popup that takes input keeps all of it while shown, so this A is spent on the
			// refusal.
			world.Press(InputType.aButton);

			// The second team becomes the user's; the cup is drawn for it and its hub opens.
			world.Move(-Vector2.up);
			// The grid places button i at x 100·(i/3) and y -100·(i%3), so down moves from team 0
			// to team 1 below it. That team is read before X marks it as the user's and A goes on.
			TeamData picked = world.Stack.GetPanelInStack(RUGBY_SCREENS.TeamSelector).GetComponent<TeamSelectorViewController>().mGrid.GetCurrentTeamData();
			world.Press(InputType.xButton);
			world.Press(InputType.aButton);
			// The cup is drawn over several frames; three seconds of engine time covers the draw
			// and the push of the hub.
			EngineHost.Run(3f);
			Assert.Contains(picked.id, SeasonDataManager.GetInstance().GetUserControlledTeamList());
			Assert.False(world.Stack.IsPanelInStack(RUGBY_SCREENS.TournamentSplash));
			Assert.False(world.Stack.IsPanelInStack(RUGBY_SCREENS.TeamSelector));
			Assert.Equal(RUGBY_SCREENS.SeasonHub, world.Stack.GetTopScreen());
		}

		/// <summary>
		/// Builds one settings row as the prefab would, 40 units below the last by its enum value
		/// (value 2 sits at y -80), so the rows form a column that d-pad moves can step through.
		/// </summary>
		static CustomCupSettingsButton SettingsRow(Component parent, CustomCupSettingsViewController.CompetitionSettings type)
		{
			CustomCupSettingsButton row = FrontEndWorld.Child<CustomCupSettingsButton>(parent, type.ToString());
			row.gameObject.AddComponent<Button>();
			row.settingsType = type;
			row.transform.localPosition = new Vector3(0f, -40f * (int)type, 0f);
			row.NameOn = FrontEndWorld.Child<UILabel>(row, "NameOn");
			row.ValueOn = FrontEndWorld.Child<UILabel>(row, "ValueOn");
			row.ValueOn.gameObject.AddComponent<LocalizedTextObject>();
			row.ValueHighlight = FrontEndWorld.Child<UILabel>(row, "ValueHighlight");
			row.ValueHighlight.gameObject.AddComponent<LocalizedTextObject>();
			row.Highlights = new UIWidget[0];
			return row;
		}

		[Fact]
		public void CustomCupTakesFormatAndLogoAndStartOpensPoolSelection()
		{
			world.Managers.AddComponent<CompetitionDataManager>();
			world.Managers.AddComponent<SeasonDataManager>();
			world.LoadRoster();
			world.PopUp();
			world.Placeholder(RUGBY_SCREENS.PoolSelect);
			CustomCupViewController cup = world.Screen<CustomCupViewController>(RUGBY_SCREENS.CustomCup);
			cup.Format = FrontEndWorld.Child<UISprite>(cup, "FormatIcon");
			cup.Logo = FrontEndWorld.Child<UISprite>(cup, "LogoIcon");
			cup.TitleLogo = FrontEndWorld.Child<UISprite>(cup, "TitleLogo");
			cup.CompetitionName = FrontEndWorld.Child<UILabel>(cup, "Name");
			cup.FormatPanel = FrontEndWorld.Child<CustomCupFormatViewController>(cup, "FormatPanel").gameObject;
			cup.LogoPanel = FrontEndWorld.Child<CustomCupLogoViewController>(cup, "LogoPanel").gameObject;
			CustomCupSettingsViewController settings = FrontEndWorld.Child<CustomCupSettingsViewController>(cup, "SettingsPanel");
			cup.SettingsPanel = settings.gameObject;
			GameObject[] panels = { cup.FormatPanel, cup.LogoPanel, cup.SettingsPanel };
			// Each panel is a Button placed at x 0, 300 and 600, so the cup screen's WidgetPanel
			// has three selectable panels side by side.
			for (int i = 0; i < 3; i++)
			{
				GameObject panel = panels[i];
				panel.AddComponent<Button>();
				panel.transform.localPosition = new Vector3(300f * i, 0f, 0f);
			}
			settings.TextInput = FrontEndWorld.Child<TextInputManager>(settings, "TextInput");
			settings.TextInput.TextInput = FrontEndWorld.Child<UIInput>(settings.TextInput, "Input");
			settings.TextInput.uiLabels = new UILabel[0];
			List<CustomCupSettingsButton> rows = new List<CustomCupSettingsButton>();
			// One row for every CompetitionSettings value, so the settings panel has a button for
			// each setting it may look up.
			foreach (CustomCupSettingsViewController.CompetitionSettings type in System.Enum.GetValues(typeof(CustomCupSettingsViewController.CompetitionSettings)))
			{
				rows.Add(SettingsRow(settings, type));
			}
			settings.SettingsButtons = rows.ToArray();
			world.Push(RUGBY_SCREENS.CustomCup);

			// Format: from tournament on to league; logo: the next logo in the next colour.
			world.Choose(RUGBY_SCREENS.CustomCup, "FormatPanel");
			// One step right moves the format on from tournament; B closes the panel and keeps the
			// choice.
			world.Move(new Vector2(1f, 0f));
			world.Press(InputType.bButton);
			Assert.Equal(CompetitionData.FormatType.LEAGUE, CustomCupViewController.CompetitionFormat);
			world.Choose(RUGBY_SCREENS.CustomCup, "LogoPanel");
			world.Move(new Vector2(1f, 0f));
			world.Move(-Vector2.up);
			world.Press(InputType.bButton);

			// Start saves the competition as set and goes on to pool selection.
			world.Press(InputType.startButton);
			CompetitionData saved = CompetitionDataManager.GetInstance().GetData();
			Assert.Equal(CompetitionData.FormatType.LEAGUE, saved.format);
			// The logo starts at the first entry, and the single right and down moves take it to
			// logo 1 in colour 1.
			Assert.Equal("customcup_logo_1", saved.logo);
			Assert.Equal(1, saved.ColourIndex);
			Assert.Equal(RUGBY_SCREENS.PoolSelect, world.Stack.GetTopScreen());
		}
	}
}
