using System;
using System.Collections.Generic;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using Xunit;

namespace Tests.Audio
{
	// The match intro: when the game is ready to start, SpeechEventDispatcher works the focus team's
	// situation out from its pool's standings (as SeasonDataManager reckons them from the season's
	// results) and the intro cues pick their line from it.
	public class IntroTests
	{
		[Fact]
		public void AWorldCupPoolTeamThatMustWinItsLastGameIsIntroducedSo()
		{
			using (AudioScene scene = new AudioScene())
			{
				scene.StartSpeech();
				SeasonDataManager season = scene.Audio.AddComponent<SeasonDataManager>();
				scene.Audio.AddComponent<CompetitionDataManager>();
				season.SetSettings(4, 1, CompetitionData.PlayoffQualifyType.WINNEERS_AND_RUNNERS_UP, CompetitionData.PlayoffTieBreakType.EXTRA_TIME_PLUS_SUDDEN_DEATH, false);

				// Pool A: the home side (the player's), its opponent now, and two more; pool B the rest.
				TeamUIData a = new TeamUIData(scene.Home.Data) { mIsUserTeam = true }, d = new TeamUIData(scene.Away.Data);
				TeamUIData b = new TeamUIData(new TeamData { id = 3 }), c = new TeamUIData(new TeamData { id = 4 });
				season.GetSeasonData().TeamsUIList = new List<List<TeamUIData>>
				{
					new List<TeamUIData> { a, b, c, d },
					new List<TeamUIData> { new TeamUIData(new TeamData { id = 5 }), new TeamUIData(new TeamData { id = 6 }) },
				};
				// After two rounds and one game of the third, C and B have 8 points, the home side 4:
				// it needs a win with a bonus point to pass B or C into the top two.
				Play(season, a, b, 10, 20);
				Play(season, c, d, 30, 0);
				Play(season, a, c, 20, 10);
				Play(season, b, d, 25, 5);
				Play(season, c, b, 20, 10);
				GameData match = Play(season, a, d, -1, -1);
				GameManager.GetInstance().SetGameData(match);

				AudioScene.Fire(new GameReadyToStart());
				AudioHelpers helpers = AudioHelpers.Instance;
				Assert.Equal(2, helpers.FocusTeamGamesPlayed);
				Assert.False(helpers.TopOfTable);
				Assert.False(helpers.AlreadyEliminated);
				Assert.False(helpers.MustWin);
				Assert.True(helpers.MustWinBP);
				Assert.False(helpers.CouldAdvance);
				Assert.True(helpers.CouldAdvanceBP);

				List<string> lines = scene.Lines();
				Assert.Equal("Intro B_WELCOME_WC", lines[0]);
				// The cues for this situation, tied at the top priority, one picked at random.
				Assert.Matches("^Intro B_INTRO_(WC|TOURN)_GS_(MUSTWIN|COULDQUAL)$", lines[1]);
			}
		}

		static GameData Play(SeasonDataManager season, TeamUIData home, TeamUIData away, int homeScore, int awayScore)
		{
			SeasonData data = season.GetSeasonData();
			data.AddGameToSchedule(home, away, new DateTime(2030, 9, 1).AddDays(data.Schedule.Count), 1, GameData.GameType.SEASON);
			GameData game = data.Schedule[data.Schedule.Count - 1];
			game.TournamentCondition = GameData.TournamentType.WORLD_CUP;
			game.HomeScore = homeScore;
			game.AwayScore = awayScore;
			game.Completed = homeScore >= 0;
			return game;
		}
	}
}
