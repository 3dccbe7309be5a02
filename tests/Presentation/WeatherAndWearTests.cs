using System;
using System.Runtime.CompilerServices;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using Tests.Match;
using UnityEngine;
using Xunit;

namespace Tests.Presentation
{
	// A stadium's weather and pitch wear at the top quality level, driven by the match's events:
	// the rain box switches set-up with the camera moves, and the pitch is marked where tackles
	// happen in play (not at a stoppage).
	public class WeatherAndWearTests : IDisposable
	{
		readonly GraphicsStatics statics = new GraphicsStatics();

		public WeatherAndWearTests()
		{
			EngineHost.Reset();
		}

		public void Dispose()
		{
			EngineHost.Reset();
			GameEventManager.DestroyInstance();
			statics.Restore();
		}

		// A rate as the prefab's inspector holds it.
		static FieldDegradation.DegradationRate Rate(float chance)
		{
			FieldDegradation.DegradationRate rate = (FieldDegradation.DegradationRate)RuntimeHelpers.GetUninitializedObject(typeof(FieldDegradation.DegradationRate));
			rate.Footprint = EventRate(chance);
			rate.Ruck = EventRate(chance);
			rate.Tackle = EventRate(chance);
			return rate;
		}

		static FieldDegradation.DegrationEventRate EventRate(float chance)
		{
			FieldDegradation.DegrationEventRate rate = (FieldDegradation.DegrationEventRate)RuntimeHelpers.GetUninitializedObject(typeof(FieldDegradation.DegrationEventRate));
			rate.MinSize = 0.2f;
			rate.MaxSize = 0.3f;
			rate.MinIntensity = 0.5f;
			rate.MaxIntensity = 1f;
			rate.Sharpness = 1f;
			rate.Chance = chance;
			return rate;
		}

		[Fact]
		public void RainFollowsTheCameraMovesAndThePitchWearsWhereTacklesAreMade()
		{
			GraphicsStatics.Apply(5);
			GameEventManager.CreateInstance();
			GameObject managers = new GameObject("Managers");
			managers.AddComponent<FrameUpdateManager>();
			managers.AddComponent<GameManager>();
			new GameObject("TunablesManager").AddComponent<TunablesManager>();
			GameManager.GetInstance().GetGameSettings().GenerateWeather(GameSettings.WeatherType.CONDITIONS_RAIN);

			// The rain box: one set-up for the goal-kick camera, one for the rest.
			GameObject rain = MatchWorld.Model(new GameObject("Rain"));
			rain.SetActive(false);
			rain.AddComponent<MeshFilter>();
			WeatherParticles weather = rain.AddComponent<WeatherParticles>();
			weather.Setups = new[] { new WeatherParticles.ParticleSetup { BoxDimensions = new Vector3(10f, 10f, 10f) }, new WeatherParticles.ParticleSetup { BoxDimensions = new Vector3(40f, 20f, 40f) } };
			rain.SetActive(true);

			// The pitch and its wear: a dirt camera drawing stamps into the pitch's wear texture.
			GameObject pitch = MatchWorld.Model(new GameObject("Pitch"));
			pitch.tag = "RugbyPitch";
			GameObject wearObject = new GameObject("FieldDegradation");
			wearObject.SetActive(false);
			FieldDegradation wear = wearObject.AddComponent<FieldDegradation>();
			wear.DirtCamera = new GameObject("DirtCamera").AddComponent<Camera>();
			wear.DegradationShape = MatchWorld.Model(new GameObject("Stamp"));
			wear.GenerateOffscreenTarget = true;
			wear.DryDegradation = wear.DryDegradation10 = Rate(1f);
			wear.WetDegradation = wear.WetDegradation10 = Rate(1f);
			wearObject.SetActive(true);

			EngineHost.Frame();
			Material rainMaterial = rain.renderer.sharedMaterial;
			Assert.Equal(new Vector4(10f, 10f, 10f, 0f), rainMaterial.GetVector("_BoxDimensions"));
			GameEventManager.Instance.FireEvent(new CameraTransition { Type = CameraTransition.TransitionType.TransitionToKickoff });
			Assert.Equal(new Vector4(40f, 20f, 40f, 0f), rainMaterial.GetVector("_BoxDimensions"));
			GameEventManager.Instance.FireEvent(new CameraTransition { Type = CameraTransition.TransitionType.TransitionToGoalKick });
			Assert.Equal(new Vector4(10f, 10f, 10f, 0f), rainMaterial.GetVector("_BoxDimensions"));

			// The scene render manager hands the pitch its wear texture when the environment is set.
			wear.UpdateMaterialProperties();
			Assert.NotNull(pitch.renderer.sharedMaterial.GetTexture("_DegradationTex"));

			Transform stamp = wearObject.transform.GetChild(0);
			GameEventManager.Instance.FireEvent(new GameStateChange { NewState = Referee.GameState.Kickoff });
			GameEventManager.Instance.FireEvent(new TackleStart { Position = new Vector3(5f, 0f, 10f) });
			EngineHost.Frame();
			Assert.Equal(LayerMask.NameToLayer("OffscreenHidden"), stamp.gameObject.layer);

			GameEventManager.Instance.FireEvent(new GameStateChange { NewState = Referee.GameState.OpenPlay });
			GameEventManager.Instance.FireEvent(new TackleStart { Position = new Vector3(5f, 0f, 10f) });
			EngineHost.Frame();
			Assert.Equal(LayerMask.NameToLayer("OffscreenVisible"), stamp.gameObject.layer);
			Assert.Equal(5f, stamp.localPosition.x);
			Assert.Equal(10f, stamp.localPosition.z);
			Assert.InRange(stamp.localScale.x, 0.2f, 0.3f);
			Assert.InRange(stamp.GetComponent<MeshRenderer>().material.GetFloat("_Scale"), 0.5f, 1f);
			Assert.True(wear.DirtCamera.enabled);
		}
	}
}
