using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Menu;
using Tests.Match;
using UnityEngine;
using Xunit;

namespace Tests.Presentation
{
	// The in-match markers of a match the referee runs (CPU against CPU): the ball's landing spot,
	// the marker over the side in possession's ball carrier, and the HUD's wind meter.
	public class IndicatorTests
	{
		[Fact]
		public void MarkersFollowTheKickAndTheCarrier()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Ball ball = world.Ball;
				Renderer landingSpot = ball.BallLandingIndicator.renderer;

				// The kick-off: the landing spot is marked on the ground where the ball comes down.
				Player kicker = world.KickOff();
				Assert.True(landingSpot.enabled);
				Vector3 bounce = ball.GetNextBounce();
				Assert.Equal(new Vector3(bounce.x, 0.01f, bounce.z), ball.BallLandingIndicator.transform.position);

				// Caught: the spot goes, and the carrier's side marks him (grey for the computer),
				// the marker above his head facing the camera.
				Player carrier = world.Gather(kicker.Team.OtherTeam);
				world.Frame();
				Assert.False(landingSpot.enabled);
				PlayerIndicator marker = carrier.Team.CpuIndicator;
				Assert.True(marker.enabled);
				Assert.Same(carrier.transform, marker.transform.parent);
				Assert.Equal(new Vector3(0f, 2.2f, 0f), marker.transform.localPosition);
				Assert.Equal(new Vector4(0.5f, 0.5f, 0.5f, 1f), marker.model.renderer.material.GetVector("_Color"));
				Transform view = CameraManager.GetInstance().ActiveCamera.transform;
				Assert.True(Vector3.Angle(view.up, marker.transform.up) < 1f);

				// The HUD's wind meter reads the match's wind in km/h (a change under 3 km/h is not redrawn).
				WindMeter wind = Object.FindObjectOfType<GameHudViewController>().WindMeterPrefab;
				int kmh = Mathf.RoundToInt(GameManager.GetInstance().GetGameSettings().WindSpeed * 3.6f);
				Assert.InRange(int.Parse(wind.windSpeed.text), kmh - 3, kmh + 3);
			}
		}
	}
}
