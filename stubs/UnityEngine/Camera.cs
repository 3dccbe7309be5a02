// A plain stand-in for the Unity engine, not the real one: a perspective camera whose projections are worked out from its transform; it draws nothing.
using System;

namespace UnityEngine
{
	public enum RenderingPath
	{
		UsePlayerSettings = -1,
		DeferredLighting = 2,
	}

	[Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1,
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Nothing = 4,
	}

	public class Camera : Behaviour
	{
		// Distance from the camera to its near clipping plane, where screen rays start.
		const float NearClip = 0.3f;

		float? aspectSet;

		public float fieldOfView { get; set; } = 60f;
		public float orthographicSize { get; set; } = 5f;
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
		public DepthTextureMode depthTextureMode { get; set; }
		public RenderTexture targetTexture { get; set; }
		public Matrix4x4 projectionMatrix { get; set; }

		/// <summary>The first enabled camera tagged "MainCamera" on an active object, or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineHost.gameObjects)
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					foreach (Component component in go.components)
					{
						Camera camera = component as Camera;
						if (camera != null && camera.enabled) return camera;
					}
				}
				return null;
			}
		}

		/// <summary>The camera now rendering: none, as nothing is rendered.</summary>
		public static Camera current { get { return null; } }

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		/// <summary>Width over height: as set, else that of the screen or target texture.</summary>
		public float aspect
		{
			get { return aspectSet ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { aspectSet = value; }
		}

		public void Render() { }

		/// <summary>Takes on the other camera's settings and its place and orientation.</summary>
		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView;
			orthographicSize = other.orthographicSize;
			cullingMask = other.cullingMask;
			clearFlags = other.clearFlags;
			renderingPath = other.renderingPath;
			depthTextureMode = other.depthTextureMode;
			targetTexture = other.targetTexture;
			projectionMatrix = other.projectionMatrix;
			aspectSet = other.aspectSet;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		/// <summary>Where point appears: x and y from 0 to 1 across the view, z its depth in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
			return new Vector3(0.5f + 0.5f * local.x / (halfHeight * aspect), 0.5f + 0.5f * local.y / halfHeight, local.z);
		}

		/// <summary>The ray from the near plane through the screen point (pixels from the bottom-left corner).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float halfHeight = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float x = (position.x / pixelWidth * 2f - 1f) * halfHeight * aspect;
			float y = (position.y / pixelHeight * 2f - 1f) * halfHeight;
			Vector3 towards = new Vector3(x, y, 1f);
			Vector3 start = transform.position + transform.rotation * (towards * NearClip);
			return new Ray(start, transform.rotation * towards);
		}
	}
}
