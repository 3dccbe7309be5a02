using PELRILOR.Rugby;
using PELRILOR.Rugby.Menu;
using UnityEngine;
using Xunit;

namespace Tests.FrontEnd
{
	// The season's tables: the standings pool by pool, and the players' stats team by team.
	public class SeasonTablesTests : System.IDisposable
	{
		readonly FrontEndWorld world = new FrontEndWorld();

		public void Dispose()
		{
			world.Dispose();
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

		[Fact]
		public void StandingsAndPlayerStatsShowTheSeasonAndPageThroughIt()
		{
			world.DrawWorldCup();
			StandingsViewController standings = world.Screen<StandingsViewController>(RUGBY_SCREENS.Standings);
			standings.standingsList = Rows<ScrollableStandingsItem>(standings, 5);
			FrontEndWorld.Fill(standings);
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
	}
}
