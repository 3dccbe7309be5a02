using System;
using System.IO;
using System.Linq;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;
using Tests.Match;
using PELRILOR.Rugby.ScreenshotTool;
using UnityEngine;
using Xunit;

namespace Tests.Presentation
{
	// The photo scene: the screenshot tool with its slots and kit objects, the player accessories
	// and the texture loader with its model, as the scene file holds them. The tool does the rest.
	public class ScreenshotToolTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "presentation-photo-" + Guid.NewGuid());
		readonly string savedPersistentPath = EngineHost.PersistentDataPath;

		public ScreenshotToolTests()
		{
			EngineHost.Reset();
			EngineHost.PersistentDataPath = folder;
		}

		public void Dispose()
		{
			EngineHost.Reset();
			DatabaseManager.CleanupGameDatabase();
			EngineHost.PersistentDataPath = savedPersistentPath;
			Directory.Delete(folder, true);
		}

		static ScreenshotToolSetup.InternalPlayer Slot(ScreenshotToolSetup.TeamSide side, int number)
		{
			return new ScreenshotToolSetup.InternalPlayer { side = side, playerNumber = number };
		}

		[Fact]
		public void PhotoSceneLoadsTwoTeamsFromTheDatabaseAndPosesAPlayerInEachSlot()
		{
			new GameObject("PlayerAccessories").AddComponent<PlayerAccessories>();
			GameObject loader = new GameObject("PlayerTextureLoader");
			loader.SetActive(false);
			GameObject model = MatchWorld.PlayerModel(new GameObject("PlayerModel"));
			model.SetActive(false);
			Tests.FrontEnd.FrontEndWorld.Bind(loader.AddComponent<PlayerTextureLoader>(), "playerModel", model);
			loader.SetActive(true);

			GameObject photo = new GameObject("Photo");
			photo.SetActive(false);
			ScreenshotToolSetup tool = photo.AddComponent<ScreenshotToolSetup>();
			tool.HomeTeamId = 2;
			tool.AwayTeamId = 3;
			tool.homeJerseyObject = new GameObject("HomeKit", typeof(TeamJersey));
			tool.awayJerseyObject = new GameObject("AwayKit", typeof(TeamJersey));
			// Two home players (number 12 is in the squad, 30 is not) and the away number 7.
			tool.players = new[] { Slot(ScreenshotToolSetup.TeamSide.HOME, 12), Slot(ScreenshotToolSetup.TeamSide.HOME, 30), Slot(ScreenshotToolSetup.TeamSide.AWAY, 7) };
			photo.SetActive(true);

			for (int frame = 0; frame < 600 && EngineHost.HasRunningCoroutines(tool); frame++)
			{
				EngineHost.Frame();
			}
			Assert.False(EngineHost.HasRunningCoroutines(tool));

			// Both teams and their squads came from the game database, and their kits with them.
			GameData photoData = GameManager.GetInstance().GetGameData();
			Assert.Equal(new[] { 2, 3 }, new[] { photoData.HomeTeam.id, photoData.AwayTeam.id });
			Assert.Equal(23, photoData.HomeTeam.GetGameRoster().Count);
			Assert.Equal(0, tool.homeJerseyObject.GetComponent<TeamJersey>().AssetShirt);

			// A posed player per slot, under the tool, facing up the pitch, numbered as the slot says.
			for (int i = 0; i < tool.players.Length; i++)
			{
				ScreenshotToolPlayer player = tool.players[i].player;
				Assert.True(player.gameObject.activeInHierarchy);
				Assert.Same(photo.transform, player.transform.parent);
				Assert.Equal("PhotoPlayer" + (i + 1), player.name);
				Assert.True(Vector3.Angle(Vector3.forward, player.transform.forward) < 0.01f);
				Assert.Equal(tool.players[i].playerNumber, player.GetComponent<PlayerNumbers>().PlayerNumber);
				Assert.NotNull(player.GetComponent<LODGroup>());
				Assert.Equal(AnimatorCullingMode.AlwaysAnimate, player.GetComponent<Animator>().cullingMode);
			}
			Assert.Equal(new[] { 100, 101, 202 }, tool.players.Select(p => p.player.PlayerId).ToArray());

			// Then the stadium for the time of day and weather is loaded around them.
			Assert.StartsWith("LoadLevelAdditiveAsync Stadium02", EngineHost.LevelRequests.Last());
		}
	}
}
