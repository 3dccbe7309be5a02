using System;
using System.Collections.Generic;
using System.Linq;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;
using Tests.Match;
using UnityEngine;
using Xunit;

namespace Tests.Presentation
{
	// Kits as a match puts them on: each team's kit (team_jerseys) picked by its away-kit flag,
	// the flag set when the two first kits share a colour group, and each shirt's number.
	public class KitTests
	{
		static Material Shirt(Team team, int number)
		{
			Player player = team.Players.First(p => p.GetComponent<PlayerNumbers>().PlayerNumber == number);
			return player.GetComponentInChildren<SkinnedMeshRenderer>().material;
		}

		[Fact]
		public void ClashingKitsPutTheAwaySideInItsSecondKitAndEachShirtCarriesItsNumber()
		{
			TeamData home = null;
			TeamData away = null;
			using (MatchWorld world = MatchWorld.Start(scene: w =>
			{
				// A friendly between the database's teams 2 and 3.
				List<TeamData> teams = FrontEndDataManager.GetInstance().GetTeamDataList();
				home = teams.Find(t => t.id == 2);
				away = teams.Find(t => t.id == 3);
				// Both first kits are in colour group 9, so the team selection switches the away
				// side to its second kit.
				Assert.True(home.DoesColorGroupClash(away.GetTeamColorGroup()));
				away.UseAwayKitColors = true;
				Assert.False(home.DoesColorGroupClash(away.GetTeamColorGroup()));
				GameManager.GetInstance().SetGameData(new GameData { HomeTeam = home, AwayTeam = away, GameCondition = GameData.GameType.FRIENDLY_MATCH });
			}))
			{
				Referee referee = world.Referee;
				TeamJersey homeKit = referee.HomeTeam.GetComponent<TeamJersey>();
				TeamJersey awayKit = referee.AwayTeam.GetComponent<TeamJersey>();
				Assert.Equal(new[] { 0, 0, 0 }, new[] { homeKit.AssetShirt, homeKit.AssetShorts, homeKit.AssetNumbers });
				Assert.Equal(new[] { 1, 1, 1 }, new[] { awayKit.AssetShirt, awayKit.AssetShorts, awayKit.AssetNumbers });
				Assert.Equal(new Color(122 / 255f, 0f, 25 / 255f, 1f), home.GetTeamColor());
				Assert.Equal(new Color(20 / 255f, 20 / 255f, 20 / 255f, 1f), away.GetTeamColor());

				// Each side's shirts are numbered 1 to 15; 12 shows two digits, 7 one.
				Assert.Equal(Enumerable.Range(1, 15), referee.AwayTeam.Players.Select(p => p.GetComponent<PlayerNumbers>().PlayerNumber).OrderBy(n => n));
				Material twelve = Shirt(referee.HomeTeam, 12);
				Assert.Equal(1.14f, twelve.GetFloat("_Number1"), 3);
				Assert.Equal(2.16f, twelve.GetFloat("_Number2"), 3);
				Material seven = Shirt(referee.AwayTeam, 7);
				Assert.Equal(0f, seven.GetFloat("_Number1"));
				Assert.Equal(7f, seven.GetFloat("_Number2"));
			}
		}
	}
}
