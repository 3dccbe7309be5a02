using System;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;
using Xunit;

namespace Tests.Presentation
{
	// The in-match markers of a match the referee runs (CPU against CPU): the ball's landing spot,
	// the marker over the side in possession's ball carrier, and the HUD's wind meter.
	public class IndicatorTests : IDisposable
	{
		public void Dispose()
		{
			PresentationMatch.End();
		}

		[Fact]
		public void MarkersFollowTheKickAndTheCarrier()
		{
			Referee referee = PresentationMatch.Start(GameSettings.CameraSettings.SIDE_ON);
			GameObject hud = GameObject.FindGameObjectWithTag("GameHud");
			WindMeter wind = new GameObject("WindMeter").AddComponent<WindMeter>();
			wind.transform.parent = hud.transform;
			wind.windSpeed = new GameObject("Speed").AddComponent<UILabel>();
			wind.windArrow = new GameObject("Arrow").AddComponent<UISprite>();
			Ball ball = referee.Ball;
			Renderer landingSpot = ball.BallLandingIndicator.renderer;

			// The kick-off: the landing spot is marked on the ground where the ball comes down.
			PresentationMatch.RunUntil(() => referee.State == Referee.GameState.OpenPlay);
			Assert.True(landingSpot.enabled);
			Vector3 bounce = ball.GetNextBounce();
			Assert.Equal(new Vector3(bounce.x, 0.01f, bounce.z), ball.BallLandingIndicator.transform.position);

			// Caught: the spot goes, and the carrier's side marks him (grey for the computer),
			// the marker above his head facing the camera.
			PresentationMatch.RunUntil(() => ball.IsHeld);
			EngineHost.Frame();
			Assert.False(landingSpot.enabled);
			PlayerIndicator marker = ball.HoldingPlayer.Team.CpuIndicator;
			Assert.True(marker.enabled);
			Assert.Same(ball.HoldingPlayer.transform, marker.transform.parent);
			Assert.Equal(new Vector3(0f, 2.2f, 0f), marker.transform.localPosition);
			Assert.Equal(new Vector4(0.5f, 0.5f, 0.5f, 1f), marker.model.renderer.material.GetVector("_Color"));
			Transform view = CameraManager.GetInstance().ActiveCamera.transform;
			Assert.True(Vector3.Angle(view.up, marker.transform.up) < 1f);

			// The wind meter reads the match's wind in km/h (a change under 3 km/h is not redrawn).
			int kmh = Mathf.RoundToInt(GameManager.GetInstance().GetGameSettings().WindSpeed * 3.6f);
			Assert.InRange(int.Parse(wind.windSpeed.text), kmh - 3, kmh + 3);
		}
	}
}
