using System;
using System.Collections;
using System.Linq;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;
using Xunit;

namespace Tests.Presentation
{
	// Kits as a match puts them on: each team's kit (team_jerseys) picked by its away-kit flag,
	// the flag set when the two first kits share a colour group, and each shirt's number.
	public class KitTests : IDisposable
	{
		public void Dispose()
		{
			PresentationMatch.End();
		}

		static void Run(MonoBehaviour owner, IEnumerator routine)
		{
			bool done = false;
			owner.StartCoroutine(Then(owner, routine, () => done = true));
			for (int frame = 0; frame < 600 && !done; frame++)
			{
				EngineHost.Frame();
			}
			Assert.True(done);
		}

		static IEnumerator Then(MonoBehaviour owner, IEnumerator routine, Action done)
		{
			yield return owner.StartCoroutine(routine);
			done();
		}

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
			Referee referee = PresentationMatch.Start(GameSettings.CameraSettings.SIDE_ON, () =>
			{
				// A friendly between the database's teams 2 and 3, loaded as the instant match loads
				// its two teams.
				FrontEndDataManager data = FrontEndDataManager.GetInstance();
				Run(data, data.Init());
				Run(data, data.LoadBackendRoster(2, 3));
				home = data.GetTeamDataList().Find(t => t.id == 2);
				away = data.GetTeamDataList().Find(t => t.id == 3);
				// Both first kits are in colour group 9, so the team selection switches the away
				// side to its second kit.
				Assert.True(home.DoesColorGroupClash(away.GetTeamColorGroup()));
				away.UseAwayKitColors = true;
				Assert.False(home.DoesColorGroupClash(away.GetTeamColorGroup()));
				GameData friendly = new GameData();
				friendly.HomeTeam = home;
				friendly.AwayTeam = away;
				friendly.GameCondition = GameData.GameType.FRIENDLY_MATCH;
				GameManager.GetInstance().SetGameData(friendly);
			});

			PresentationMatch.RunUntil(() => referee.HomeTeam.Players != null && referee.HomeTeam.Players[11].gameObject.activeInHierarchy);
			EngineHost.Frame();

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
