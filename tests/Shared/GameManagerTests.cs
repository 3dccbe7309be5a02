using PELRILOR;
using PELRILOR.Rugby;
using UnityEngine;
using Xunit;

namespace Tests.Shared
{
	// GameManager as ManagerInitializer adds it: the front end writes the match set-up, the match reads it.
	public class GameManagerTests
	{
		[Fact]
		public void HoldsTheMatchSetUpAndResetClearsIt()
		{
			GameObject managers = new GameObject("Managers");
			GameManager manager = managers.AddComponent<GameManager>();
			try
			{
				Assert.Same(manager, GameManager.GetInstance());
				Assert.Null(manager.GetGameData());

				GameData fixture = new GameData();
				GameSettings settings = new GameSettings { CurrentAIDifficulty = GameSettings.AIDifficulty.AI_DIFFICULTY_HARD };
				settings.GenerateWind(GameSettings.WindType.WINDTYPE_STRONG);
				GameOptions options = new GameOptions { VibrationEnabled = false };
				manager.SetGameData(fixture);
				manager.SetGameSettings(settings);
				manager.SetGameOptions(options);

				GameManager match = GameManager.GetInstance();
				Assert.Same(fixture, match.GetGameData());
				Assert.Equal(GameSettings.AIDifficulty.AI_DIFFICULTY_HARD, match.GetDifficulty());
				Assert.True(match.UseWindOpenPlay());
				Assert.False(match.GetGameOptions().VibrationEnabled);

				// Back at the main menu the match is forgotten; the player's options stay until a new profile.
				manager.ResetData();
				Assert.Null(manager.GetGameData());
				Assert.Equal(GameSettings.AIDifficulty.AI_DIFFICULTY_EASY, manager.GetDifficulty());
				Assert.False(manager.UseWindOpenPlay());
				Assert.Same(options, manager.GetGameOptions());
				manager.Reset();
				Assert.True(manager.GetGameOptions().VibrationEnabled);
			}
			finally
			{
				Object.DestroyImmediate(managers);
			}
			Assert.False(GameManager.Exists());
		}
	}
}
