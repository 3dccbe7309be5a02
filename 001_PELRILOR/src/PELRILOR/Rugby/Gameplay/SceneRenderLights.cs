/*
 * Applies graphics settings to every Light under this object. Their culling mask switches between
 * the forward and deferred masks. Their shadows are turned off, or restored to the values captured
 * in Start, depending on whether the scene render manager forces shadows off. Start captures the
 * lights and their original shadow types, registers with the manager, then applies the settings.
 * It runs in edit mode too.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	[ExecuteInEditMode]
	public class SceneRenderLights : MonoBehaviour
	{
		public void UpdateForSettings()
		{
			// pixelLights is null before Start and after OnDestroy, so the call then does nothing.
			if (this.pixelLights == null)
			{
				return;
			}
			bool managerExists = SceneRenderManager.Exists();
			bool forceShadowsOff = SceneRenderManager.IsForcingOffShadowsPerLight();
			LayerMask cullingMask = this.ForwardMask;
			if (this.ShouldUseDeferredRendering())
			{
				cullingMask = this.DeferredMask;
			}
			for (int i = 0; i < this.pixelLights.Length; i++)
			{
				if (this.pixelLights[i] != null)
				{
					if (this.AllowMaskOverride)
					{
						this.pixelLights[i].cullingMask = cullingMask;
					}
					// Shadows are left untouched when no manager exists.
					if (managerExists)
					{
						if (forceShadowsOff)
						{
							this.pixelLights[i].shadows = LightShadows.None;
						}
						else
						{
							// originalShadowSettings is indexed in parallel with pixelLights,
							// since both come from the same array in Start.
							this.pixelLights[i].shadows = this.originalShadowSettings[i];
						}
					}
				}
			}
		}

		private bool ShouldUseDeferredRendering()
		{
			return GraphicsSettings.UseDeferredRendering();
		}

		private void Start()
		{
			this.pixelLights = base.GetComponentsInChildren<Light>();
			if (this.pixelLights != null)
			{
				this.originalShadowSettings = new LightShadows[this.pixelLights.Length];
				for (int i = 0; i < this.pixelLights.Length; i++)
				{
					this.originalShadowSettings[i] = this.pixelLights[i].shadows;
				}
			}
			if (SceneRenderManager.Exists())
			{
				this.referenceId = SceneRenderManager.GetInstance().AddSceneRenderLight(this);
			}
			this.UpdateForSettings();
		}

		private void OnDestroy()
		{
			if (SceneRenderManager.Exists())
			{
				SceneRenderManager.GetInstance().RemoveSceneRenderLight(this.referenceId);
			}
			this.pixelLights = null;
		}

		private const int InvalidReferenceId = -1;

		public LayerMask DeferredMask;

		public LayerMask ForwardMask;

		public bool AllowMaskOverride;

		private Light[] pixelLights;

		private LightShadows[] originalShadowSettings;

		private int referenceId = -1;
	}
}
