/*
 * Keeps a camera's rendering path, depth texture mode and post-process components in line with the
 * current graphics settings, and registers the camera with the scene render manager. Start caches
 * the Camera, applies the settings and then registers. UpdateCameraForSettings can be called again
 * later to reapply them, reloading, adding or destroying the anti-alias and depth-of-field
 * components. Pre- and post-render callbacks are forwarded to the manager while it exists, and
 * OnDestroy deregisters.
 */
using System;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	public class SceneRenderCamera : MonoBehaviour
	{
		public void UpdateCameraForSettings()
		{
			// Returns without change before Start has cached the camera, or when the object has no
			// Camera component.
			if (this.attachedCamera == null)
			{
				return;
			}
			bool useDeferred = GraphicsSettings.UseDeferredRendering();
			if (useDeferred && this.attachedCamera.renderingPath != RenderingPath.DeferredLighting)
			{
				this.attachedCamera.renderingPath = RenderingPath.DeferredLighting;
			}
			else if (!useDeferred && this.attachedCamera.renderingPath == RenderingPath.DeferredLighting)
			{
				// Leaving deferred falls back to the player settings path, not to whatever path
				// the camera used before.
				this.attachedCamera.renderingPath = RenderingPath.UsePlayerSettings;
			}
			bool useDepthTexture = GraphicsSettings.PostUsesDepthTexture();
			if (useDepthTexture && this.attachedCamera.depthTextureMode == DepthTextureMode.None)
			{
				this.attachedCamera.depthTextureMode = DepthTextureMode.Depth;
				// The flag marks that this script turned the depth texture on, so later it turns
				// off only a depth mode it set itself.
				this.alterDepthTextureMode = true;
			}
			else if (!useDepthTexture && this.alterDepthTextureMode)
			{
				this.attachedCamera.depthTextureMode = DepthTextureMode.None;
				this.alterDepthTextureMode = false;
			}
			if (GraphicsSettings.IsUsingFXAA())
			{
				if (this.antiAlias == null)
				{
					this.antiAlias = base.gameObject.AddComponent<PostCameraEffect>();
					this.antiAlias.PostEffectType = PostCameraEffect.PostType.AntiAlias;
				}
				else
				{
					// An existing effect is reloaded so it picks the material for the current
					// quality level.
					this.antiAlias.Reload();
				}
			}
			else if (this.antiAlias != null)
			{
				UnityEngine.Object.Destroy(this.antiAlias);
				this.antiAlias = null;
			}
			// Depth of field is set up only on the camera flagged as primary; on other cameras
			// these components are destroyed.
			if (GraphicsSettings.IsUsingPostDof() && this.IsPrimaryCamera)
			{
				if (this.focusController == null)
				{
					this.focusController = base.gameObject.AddComponent<EyeFocusController>();
				}
				else
				{
					// The existing focus controller releases its resources before the
					// depth-of-field effect is reloaded.
					this.focusController.ReleaseResouces();
				}
				if (this.depthOfField == null)
				{
					this.depthOfField = base.gameObject.AddComponent<PostCameraEffect>();
					this.depthOfField.PostEffectType = PostCameraEffect.PostType.DepthOfField;
				}
				else
				{
					this.depthOfField.Reload();
				}
				if (this.focusController != null && this.depthOfField != null)
				{
					// Hands the depth-of-field effect to the focus controller, so that reloads and
					// new components stay linked.
					this.focusController.CameraEffect = this.depthOfField;
				}
			}
			else
			{
				if (this.focusController != null)
				{
					UnityEngine.Object.Destroy(this.focusController);
					this.focusController = null;
				}
				if (this.depthOfField != null)
				{
					UnityEngine.Object.Destroy(this.depthOfField);
					this.depthOfField = null;
				}
			}
		}

		public void AddCameraToManager()
		{
			// A referenceId of -1 means not registered, so repeated calls register the camera only
			// once.
			if (SceneRenderManager.Exists() && this.referenceId == -1)
			{
				this.referenceId = SceneRenderManager.GetInstance().AddCamera(this);
			}
		}

		public void RemoveCameraFromManager()
		{
			if (SceneRenderManager.Exists() && this.referenceId != -1)
			{
				SceneRenderManager.GetInstance().RemoveCamera(this.referenceId);
				this.referenceId = -1;
			}
		}

		private void Start()
		{
			this.attachedCamera = base.GetComponent<Camera>();
			this.UpdateCameraForSettings();
			this.AddCameraToManager();
		}

		private void OnDestroy()
		{
			this.RemoveCameraFromManager();
			this.antiAlias = null;
			this.depthOfField = null;
		}

		private void OnPreRender()
		{
			if (SceneRenderManager.Exists())
			{
				SceneRenderManager.GetInstance().CameraPreRender();
			}
		}

		private void OnPostRender()
		{
			if (SceneRenderManager.Exists())
			{
				SceneRenderManager.GetInstance().CameraPostRender();
			}
		}

		private const int InvalidReferenceId = -1;

		public bool IsPrimaryCamera;

		private Camera attachedCamera;

		private PostCameraEffect antiAlias;

		private PostCameraEffect depthOfField;

		private EyeFocusController focusController;

		private bool alterDepthTextureMode;

		private int referenceId = -1;
	}
}
