using System;
using System.Collections.Generic;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;
using Xunit;

namespace Tests.Presentation
{
	// The TV director on the main camera of a match the referee runs (CPU against CPU).
	public class CameraDirectorTests : IDisposable
	{
		public void Dispose()
		{
			PresentationMatch.End();
		}

		[Fact]
		public void SideOnDirectorPansBeforeTheGameFollowsPlayAndPansAtTheBreaks()
		{
			Referee referee = PresentationMatch.Start(GameSettings.CameraSettings.SIDE_ON);
			BroadcastController camera = PresentationMatch.Camera;
			List<int> pans = new List<int>();
			GameEventManager.Instance.AddEventListener<PregameCameraChange>(e => pans.Add(e.CurrentPan));

			// The pre-game pans play one after the other; when they are done the referee kicks off
			// and the camera frames the kick-off from the touchline.
			PresentationMatch.RunUntil(() => camera.State == BroadcastController.CameraState.StoppageKick);
			Assert.Equal(new[] { 0, 1, 2 }, pans);
			Assert.Equal(Referee.GameState.Kickoff, referee.State);
			Assert.Equal(BroadcastController.CameraMode.Standard, camera.Mode);

			// Once the ball is kicked the camera moves to open play: from the near touchline,
			// looking straight across the pitch.
			PresentationMatch.RunUntil(() => camera.State == BroadcastController.CameraState.Gameplay && referee.State == Referee.GameState.OpenPlay);
			EngineHost.Frame();
			Assert.True(camera.transform.position.x > referee.Ball.Position.x);
			Assert.True(camera.transform.forward.x < 0f);
			Assert.True(Mathf.Abs(camera.transform.forward.z) < 0.01f);

			// The end of the first half (the match clock's signal) swaps ends and pans round the
			// ground.
			GameEventManager.Instance.FireEvent(new Halftime());
			PresentationMatch.RunUntil(() => camera.State == BroadcastController.CameraState.EndOfHalf);
			Assert.Equal(Referee.GameState.Halftime, referee.State);
			EngineHost.Frame();
			Assert.Equal(new Vector2(40f, 10f), new Vector2(camera.transform.position.x, camera.transform.position.y));

			// Full time with a winner ends the match on the game-over pans.
			referee.HomeTeamScore = 5;
			GameEventManager.Instance.FireEvent(new Fulltime());
			PresentationMatch.RunUntil(() => camera.State == BroadcastController.CameraState.GameOver);
		}

		[Fact]
		public void EndOnOptionPutsTheCameraBehindThePlay()
		{
			Referee referee = PresentationMatch.Start(GameSettings.CameraSettings.END_ON);
			BroadcastController camera = PresentationMatch.Camera;

			PresentationMatch.RunUntil(() => camera.State == BroadcastController.CameraState.Gameplay && referee.State == Referee.GameState.OpenPlay);
			EngineHost.RunFrames(5);
			Assert.Equal(BroadcastController.CameraMode.EndOn, camera.Mode);
			// Behind the ball along the way the side in possession plays, looking up the pitch.
			float direction = referee.PossessionTeam.TargetDirection;
			Assert.True((camera.transform.position.z - referee.Ball.Position.z) * direction < 0f);
			Assert.True(camera.transform.forward.z * direction > 0f);
		}
	}
}
