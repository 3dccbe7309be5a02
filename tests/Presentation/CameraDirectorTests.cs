using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using Tests.Match;
using Tests.MatchFlow;
using UnityEngine;
using Xunit;

namespace Tests.Presentation
{
	// The TV director on the main camera of a match the referee runs (CPU against CPU).
	public class CameraDirectorTests
	{
		// The match with the camera option the settings screen saved.
		static MatchWorld Start(GameSettings.CameraSettings setting)
		{
			return MatchWorld.Start(scene: w => GameManager.GetInstance().GetGameOptions().CurrentCameraSettings = setting);
		}

		[Fact]
		public void SideOnDirectorPansBeforeTheGameFollowsPlayAndPansAtTheBreaks()
		{
			using (MatchWorld world = Start(GameSettings.CameraSettings.SIDE_ON))
			{
				Referee referee = world.Referee;
				BroadcastController camera = Camera.main.GetComponent<BroadcastController>();
				var pans = world.Record<PregameCameraChange>();

				// The pre-game pans play one after the other; when they are done the referee kicks off
				// and the camera frames the kick-off from the touchline.
				world.RunUntil(() => camera.State == BroadcastController.CameraState.StoppageKick);
				Assert.Equal(new[] { 0, 1, 2 }, pans.ConvertAll(p => p.CurrentPan));
				Assert.Equal(Referee.GameState.Kickoff, referee.State);
				Assert.Equal(BroadcastController.CameraMode.Standard, camera.Mode);

				// Once the ball is kicked the camera moves to open play: from the near touchline,
				// looking straight across the pitch.
				world.KickOff();
				world.RunUntil(() => camera.State == BroadcastController.CameraState.Gameplay);
				world.Frame();
				Assert.True(camera.transform.position.x > world.Ball.Position.x);
				Assert.True(camera.transform.forward.x < 0f);
				Assert.True(Mathf.Abs(camera.transform.forward.z) < 0.01f);

				// A penalty kick at goal: the camera frames the ball being placed, then the kick,
				// then follows the ball; after the goal the restart is a kick-off again.
				var transitions = world.Record<CameraTransition>();
				referee.RulesManager.InfringementPosition = new Vector3(0f, 0f, 25f * referee.PossessionTeam.TargetDirection);
				referee.ResetToKickAtGoal(referee.PossessionTeam);
				world.RunUntil(() => camera.State == BroadcastController.CameraState.Conversion);
				MatchFlowTests.KickAtGoal(world, true);
				world.RunUntil(() => camera.State == BroadcastController.CameraState.StoppageKick);
				Assert.Equal(new[] { CameraTransition.TransitionType.TransitionToConversionSetup, CameraTransition.TransitionType.TransitionToGoalKick,
					CameraTransition.TransitionType.TransitionToBallKickedAtGoal, CameraTransition.TransitionType.TransitionToKickoff }, transitions.ConvertAll(t => t.Type));

				// The end of the first half (the match clock's signal) swaps ends and pans round the
				// ground.
				GameEventManager.Instance.FireEvent(new Halftime());
				world.RunUntil(() => camera.State == BroadcastController.CameraState.EndOfHalf);
				Assert.Equal(Referee.GameState.Halftime, referee.State);
				world.Frame();
				Assert.Equal(new Vector2(40f, 10f), new Vector2(camera.transform.position.x, camera.transform.position.y));

				// The second half played out with a winner: full time ends the match on the
				// game-over pans.
				referee.HomeTeamScore = 5;
				referee.ResumeFromHalftime();
				MatchFlowTests.PlayOutThePeriod(world);
				world.RunUntil(() => camera.State == BroadcastController.CameraState.GameOver);
				Assert.Equal(Referee.GameState.Fulltime, referee.State);
			}
		}

		[Fact]
		public void EndOnOptionPutsTheCameraBehindThePlay()
		{
			using (MatchWorld world = Start(GameSettings.CameraSettings.END_ON))
			{
				Referee referee = world.Referee;
				BroadcastController camera = Camera.main.GetComponent<BroadcastController>();

				world.KickOff();
				world.RunUntil(() => camera.State == BroadcastController.CameraState.Gameplay);
				world.Frames(5);
				Assert.Equal(BroadcastController.CameraMode.EndOn, camera.Mode);
				// Behind the ball along the way the side in possession plays, looking up the pitch.
				float direction = referee.PossessionTeam.TargetDirection;
				Assert.True((camera.transform.position.z - world.Ball.Position.z) * direction < 0f);
				Assert.True(camera.transform.forward.z * direction > 0f);
			}
		}
	}
}
