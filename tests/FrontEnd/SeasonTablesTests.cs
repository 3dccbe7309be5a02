using System.Collections.Generic;
using System.Linq;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Menu;
using UnityEngine;
using Xunit;

namespace Tests.FrontEnd
{
	// The season's tables: the standings pool by pool, the players' stats team by team, the fixtures
	// and results round by round, and the hub's pool table and leading scorers.
	public class SeasonTablesTests : System.IDisposable
	{
		readonly FrontEndWorld world = new FrontEndWorld();

		public void Dispose()
		{
			world.Dispose();
			UserManager.DestroyInstance();
		}

		// The rows a table view binds, each with the parts it fills.
		static T[] Rows<T>(Component table, int count) where T : MonoBehaviour
		{
			T[] rows = new T[count];
			for (int i = 0; i < count; i++)
			{
				rows[i] = FrontEndWorld.Fill(FrontEndWorld.Child<T>(table, typeof(T).Name + i));
				rows[i].gameObject.AddComponent<Button>();
				rows[i].transform.localPosition = new Vector3(0f, -30f * i, 0f);
			}
			return rows;
		}

		// The standings screen with five rows, and the fixtures screen with four.
		void Standings()
		{
			StandingsViewController standings = world.Screen<StandingsViewController>(RUGBY_SCREENS.Standings);
			standings.standingsList = Rows<ScrollableStandingsItem>(standings, 5);
			FrontEndWorld.Fill(standings);
		}

		void Fixtures()
		{
			FixturesAndResultsViewController fixtures = world.Screen<FixturesAndResultsViewController>(RUGBY_SCREENS.FixturesAndResults);
			fixtures.fixtureList = Rows<ScrollableFixtureItem>(fixtures, 4);
			FrontEndWorld.Fill(fixtures);
		}

		[Fact]
		public void StandingsAndPlayerStatsShowTheSeasonAndPageThroughIt()
		{
			world.DrawWorldCup();
			Standings();
			PlayerStatsViewController stats = world.Screen<PlayerStatsViewController>(RUGBY_SCREENS.Stats);
			stats.playerInformation = Rows<ScrollablePlayerStatsItem>(stats, 8);
			// A highlight for each of the eleven columns, from NO to RC.
			stats.columnHighlight = new UISprite[11];
			for (int i = 0; i < stats.columnHighlight.Length; i++)
			{
				stats.columnHighlight[i] = FrontEndWorld.Child<UISprite>(stats, "Column" + i);
			}
			FrontEndWorld.Fill(stats);

			// The standings open on the first pool, its leader on top; R1 turns to the next pool.
			world.Push(RUGBY_SCREENS.Standings);
			Widget table = world.Stack.GetPanelInStack(RUGBY_SCREENS.Standings);
			UILabel leader = FrontEndWorld.Part<UILabel>(table, "TeamName");
			Assert.Equal(SeasonDataManager.GetInstance().GetStandings()[0][0].TeamName, leader.text);
			world.Press(InputType.r1);
			Assert.Equal(SeasonDataManager.GetInstance().GetStandings()[1][0].TeamName, leader.text);
			world.Stack.PopPanel(RUGBY_SCREENS.Standings);
			FrontEndWorld.Frames();

			// The stats open on the first team with its players; R1 turns to the next team.
			world.Push(RUGBY_SCREENS.Stats);
			Widget statsTable = world.Stack.GetPanelInStack(RUGBY_SCREENS.Stats);
			UILabel team = FrontEndWorld.Part<UILabel>(statsTable, "TeamNameLabel");
			string firstTeam = team.text;
			Assert.False(string.IsNullOrEmpty(FrontEndWorld.Part<UILabel>(statsTable, "PlayerName").text));
			world.Press(InputType.r1);
			Assert.NotEqual(firstTeam, team.text);
		}

		// From the hub's entry, B on the fixtures or the standings plays the back sound and goes back
		// to the hub.
		[Theory]
		[InlineData(RUGBY_SCREENS.FixturesAndResults, "fixturesAndResultsButton")]
		[InlineData(RUGBY_SCREENS.Standings, "standingsButton")]
		public void BOnAHubTableGoesBackToTheHub(RUGBY_SCREENS screen, string button)
		{
			UserManager.CreateInstance();
			world.DrawWorldCup();
			Fixtures();
			Standings();
			FrontEndWorld.Fill(world.Screen<SeasonHubViewController>(RUGBY_SCREENS.SeasonHub));
			world.LoadingScreen();
			world.PopUp();
			world.Placeholder(RUGBY_SCREENS.HelpBar, ViewController.PanelType.SCREEN);
			world.Placeholder(RUGBY_SCREENS.Background, ViewController.PanelType.BACKGROUND);
			world.Push(RUGBY_SCREENS.SeasonHub);
			EngineHost.Run(1f);

			world.Choose(RUGBY_SCREENS.SeasonHub, button);
			Assert.Equal(screen, world.Stack.GetTopScreen());
			List<UiSfxManager.UIEventType> sounds = new List<UiSfxManager.UIEventType>();
			GameEventManager.Instance.AddEventListener<UISFXEvent>(e => sounds.Add(e.SFXType));
			world.Press(InputType.bButton);
			Assert.Contains(UiSfxManager.UIEventType.Back, sounds);
			Assert.False(world.Stack.IsPanelInStack(screen));
			Assert.Same(world.Stack.GetPanelInStack(RUGBY_SCREENS.SeasonHub), world.Stack.GUIControl.GetInputScreen());
		}

		// Up to the user's second match: the fixtures open on pool A with its results, R1 turns to
		// pool B; the hub's table shows the user's pool and its scorer rows the leading try scorers.
		[Fact]
		public void FixturesResultsPoolTableAndLeadingScorersShowThePlayedRound()
		{
			UserManager.CreateInstance();
			world.DrawWorldCup();
			SeasonDataManager season = SeasonDataManager.GetInstance();
			season.SimToUserMatch(true);
			season.SimToUserMatch(false);
			Fixtures();

			world.Push(RUGBY_SCREENS.FixturesAndResults);
			Widget screen = world.Stack.GetPanelInStack(RUGBY_SCREENS.FixturesAndResults);
			ScrollableFixtureItem first = screen.GetComponent<FixturesAndResultsViewController>().fixtureList[0];
			SeasonData seasonData = season.GetSeasonData();
			GameData[] poolGames = season.GetScheduledGameList().Where(g => g.IsSeasonGame() && g.HomeTeam != null && g.AwayTeam != null).OrderBy(g => g.Date).ToArray();
			GameData firstA = poolGames.First(g => seasonData.GetPoolLetterForTeam(g.HomeTeam.Name) == 'A');
			Assert.Equal(firstA.HomeTeam.GetTeamName(), first.HomeTeam.text);
			Assert.Equal(firstA.AwayTeam.GetTeamName(), first.AwayTeam.text);
			Assert.Equal(firstA.HomeScore + " - " + firstA.AwayScore, first.Result.text);
			Assert.True(firstA.Completed);
			world.Press(InputType.r1);
			Assert.Equal(poolGames.First(g => seasonData.GetPoolLetterForTeam(g.HomeTeam.Name) == 'B').HomeTeam.GetTeamName(), first.HomeTeam.text);
			world.Stack.PopPanel(RUGBY_SCREENS.FixturesAndResults);
			FrontEndWorld.Frames();

			SeasonHubViewController hub = world.Screen<SeasonHubViewController>(RUGBY_SCREENS.SeasonHub);
			hub.LeagueTablePanel = FrontEndWorld.Child<LeagueStatsPanel>(hub, "LeagueTable");
			hub.LeagueTablePanel.LeagueStatsList = Rows<LeagueStatsViewController>(hub.LeagueTablePanel, 5);
			FrontEndWorld.Fill(hub.LeagueTablePanel);
			hub.LeadingScorerList = Rows<LeadingScorerViewController>(hub, 6);
			FrontEndWorld.Fill(hub);
			world.LoadingScreen();
			world.PopUp();
			world.Placeholder(RUGBY_SCREENS.HelpBar, ViewController.PanelType.SCREEN);
			world.Placeholder(RUGBY_SCREENS.Background, ViewController.PanelType.BACKGROUND);
			world.Push(RUGBY_SCREENS.SeasonHub);
			Widget live = world.Stack.GetPanelInStack(RUGBY_SCREENS.SeasonHub);
			GameData userGame = season.FindNextUserMatch();
			TeamData userTeam = userGame.IsHomeTeamHumanControlled ? userGame.HomeTeam : userGame.AwayTeam;
			TeamScore leader = season.GetPoolStandings(userTeam.id)[0];
			Assert.Equal(leader.TeamName.ToUpper(), FrontEndWorld.Part<UILabel>(live.GetComponent<SeasonHubViewController>().LeagueTablePanel, "TeamName").text);
			var tryScorers = season.GetLeadingTryScorers(6);
			Assert.NotEmpty(tryScorers);
			LeadingScorerViewController top = live.GetComponent<SeasonHubViewController>().LeadingScorerList[0];
			Assert.Equal(tryScorers[0].PlayerName.ToUpper(), FrontEndWorld.Part<UILabel>(top, "PlayerName").text);
			Assert.Equal(tryScorers[0].Tries.ToString(), FrontEndWorld.Part<UILabel>(top, "Points").text);
		}

		// The hub's pool table turns to the next pool every four seconds, its title and its rows.
		[Fact]
		public void HubPoolTableTurnsToTheNextPool()
		{
			UserManager.CreateInstance();
			world.DrawWorldCup();
			SeasonHubViewController hub = world.Screen<SeasonHubViewController>(RUGBY_SCREENS.SeasonHub);
			hub.LeagueTablePanel = FrontEndWorld.Child<LeagueStatsPanel>(hub, "LeagueTable");
			hub.LeagueTablePanel.LeagueStatsList = Rows<LeagueStatsViewController>(hub.LeagueTablePanel, 5);
			FrontEndWorld.Bind(hub.LeagueTablePanel, "Title", FrontEndWorld.Child<UILabel>(hub.LeagueTablePanel, "PoolTitle"));
			FrontEndWorld.Fill(hub.LeagueTablePanel);
			FrontEndWorld.Fill(hub);
			world.LoadingScreen();
			world.PopUp();
			world.Placeholder(RUGBY_SCREENS.HelpBar, ViewController.PanelType.SCREEN);
			world.Placeholder(RUGBY_SCREENS.Background, ViewController.PanelType.BACKGROUND);
			world.Push(RUGBY_SCREENS.SeasonHub);
			LeagueStatsPanel table = world.Stack.GetPanelInStack(RUGBY_SCREENS.SeasonHub).GetComponent<SeasonHubViewController>().LeagueTablePanel;
			UILabel leader = FrontEndWorld.Part<UILabel>(table.LeagueStatsList[0], "TeamName");
			UILabel title = FrontEndWorld.Part<UILabel>(table, "PoolTitle");
			List<List<TeamScore>> standings = SeasonDataManager.GetInstance().GetStandings();
			int pool = standings.FindIndex(p => p.Any(t => t.TeamName.ToUpper() == leader.text));
			Assert.True(pool >= 0);

			EngineHost.Run(4.5f);
			int next = (pool + 1) % standings.Count;
			Assert.Contains(standings[next], t => t.TeamName.ToUpper() == leader.text);
			Assert.Equal(LocalizedTextObject.GetLocalizedText("STR_POOL", SeasonData.GetPoolLetter(next).ToString()).ToUpper(), title.text);
		}
	}
}
