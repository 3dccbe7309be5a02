using System;
using UnityEngine;
using Xunit;

namespace Tests.Presentation
{
	// GraphicsSettings as the scene holds it: on this (desktop) platform its Awake picks the PC
	// preset from the quality level the player chose (QualitySettings: six levels in the stand-in),
	// unless the scene overrides the platform defaults; the game reads the result from its statics.
	public class GraphicsPresetTests : IDisposable
	{
		readonly GraphicsStatics statics = new GraphicsStatics();

		public GraphicsPresetTests()
		{
			EngineHost.Reset();
		}

		public void Dispose()
		{
			EngineHost.Reset();
			statics.Restore();
		}

		[Fact]
		public void PcPresetFollowsTheChosenQualityLevel()
		{
			QualitySettings.antiAliasing = 4;
			GraphicsStatics.Apply(0);
			Assert.Equal(GraphicsSettings.ShaderQualityLODMinimum, Shader.globalMaximumLOD);
			Assert.Equal(GraphicsSettings.ShadowQualityLevel.Off, GraphicsSettings.GetShadowQuality());
			Assert.False(GraphicsSettings.IsWeatherEnabled());
			Assert.True(GraphicsSettings.UseLowQualityPlayerModel());
			// The project's own MSAA is kept.
			Assert.Equal(GraphicsSettings.AntiAliasingQualityLevel.MSAAx4, GraphicsSettings.GetAntiAliasingQualityLevel());
			Assert.Equal(4, QualitySettings.antiAliasing);

			// The middle level: medium shaders, weather but no reflections, no field wear, low post effects.
			GraphicsStatics.Apply(3);
			Assert.Equal(GraphicsSettings.ShaderQualityLODMedium, Shader.globalMaximumLOD);
			Assert.True(GraphicsSettings.IsWeatherEnabled());
			Assert.True(GraphicsSettings.UseLowSpecWeather());
			Assert.False(GraphicsSettings.UsingReflectionTextures());
			Assert.False(GraphicsSettings.IsDegradationEnabled());
			Assert.Equal(GraphicsSettings.PostProcessingQualityLevel.Low, GraphicsSettings.GetPostProcessingQualityLevel());

			// The top level: everything on, reflections at full size (within the screen).
			GraphicsStatics.Apply(5);
			Assert.Equal(GraphicsSettings.ShaderQualityLODHigh, Shader.globalMaximumLOD);
			Assert.True(GraphicsSettings.UsingReflectionTextures());
			Assert.Equal(Mathf.Min(512, Mathf.Min(Screen.width, Screen.height)), GraphicsSettings.GetReflectionTextureSize(512));
			Assert.True(GraphicsSettings.IsDegradationEnabled());
			Assert.Equal(512, GraphicsSettings.GetDegradationTextureSize(512));
			Assert.True(GraphicsSettings.AreParticlesEnabled());
			Assert.True(GraphicsSettings.UseHighPostProcessing());
		}

		[Fact]
		public void OverriddenPlatformDefaultsKeepTheInspectorLevels()
		{
			GraphicsStatics.Apply(5, settings =>
			{
				settings.OverridePlatformDefaults = true;
				settings.ShaderLevel = GraphicsSettings.ShaderQualityLevel.Low;
				settings.ReflectionLevel = GraphicsSettings.ReflectionQualityLevel.HalfResolution;
				settings.AntiAliasingLevel = GraphicsSettings.AntiAliasingQualityLevel.FXAA_Depth;
			});
			Assert.Equal(GraphicsSettings.ShaderQualityLODLow, Shader.globalMaximumLOD);
			// Reflections need High shaders as well.
			Assert.False(GraphicsSettings.UsingReflectionTextures());
			// FXAA turns the engine's MSAA off and needs the depth texture.
			Assert.Equal(0, QualitySettings.antiAliasing);
			Assert.True(GraphicsSettings.PostUsesDepthTexture());
		}
	}
}
