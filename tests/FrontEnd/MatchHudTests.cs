/*
 * Pushes the game HUD after giving GameManager a GameData built from the first two international
 * teams of the loaded roster. It then drives the left kick power meter only through fired events,
 * checking that it opens, fills to the later power and closes once engine time passes its display
 * time.
 */
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Menu;
using Xunit;

namespace Tests.FrontEnd
{
	// The in-match HUD as the referee pushes it: the kick power meters driven by the kick events.
	public class MatchHudTests : System.IDisposable
	{
		readonly FrontEndWorld world = new FrontEndWorld();

		public void Dispose()
		{
			world.Dispose();
		}

		[Fact]
		public void KickPowerShowsOnTheKickersSideAndGoesWhenItsTimeIsUp()
		{
			world.LoadRoster();
			GameData gameData = new GameData();
			gameData.HomeTeam = FrontEndDataManager.GetInstance().GetTeamDataListForLeague(TeamData.LeagueInformation.INTERNATIONAL)[0];
			gameData.AwayTeam = FrontEndDataManager.GetInstance().GetTeamDataListForLeague(TeamData.LeagueInformation.INTERNATIONAL)[1];
			GameManager.GetInstance().SetGameData(gameData);
			FrontEndWorld.Fill(world.Screen<GameHudViewController>(RUGBY_SCREENS.GameHud, ViewController.PanelType.SCREEN, false));
			world.Push(RUGBY_SCREENS.GameHud);
			GameHudViewController hud = GameHudViewController.GetInstance();
			KickPowerMeter left = FrontEndWorld.Part<KickPowerMeter>(hud, "KickPowerLeft");
			KickPowerMeter right = FrontEndWorld.Part<KickPowerMeter>(hud, "KickPowerRight");
			Assert.False(left.Enabled);

			// The enable event carries power 0.25 but the update after it sets 0.75, so the
			// expected fill of 0.75 means the update overrides the enable's value.
			GameEventManager.Instance.FireEvent(new EnableKickPowerHUD { side = GameHudViewController.Side.LEFT, enabled = true, power = 0.25f, displayTime = 1f });
			GameEventManager.Instance.FireEvent(new UpdateKickPower { side = GameHudViewController.Side.LEFT, power = 0.75f });
			Assert.True(left.Enabled);
			Assert.False(right.Enabled);
			Assert.Equal(0.75f, left.PowerBar.fillAmount);
			Assert.True(hud.IsKickPowerHUDEnabled(GameHudViewController.Side.LEFT));

			// 1.5 seconds passes the displayTime of 1 given at enable, so the left meter is
			// expected to be off.
			UnityEngine.EngineHost.Run(1.5f);
			Assert.False(left.Enabled);
		}
	}
}
