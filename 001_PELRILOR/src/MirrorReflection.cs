using UnityEngine;

/// <summary>
/// Planar reflection for a flat surface such as a wet pitch: while the surface is being drawn, a
/// hidden camera mirrors the drawing camera in the surface's plane (its local up through its
/// position) and renders into a texture that the surface's materials read as _ReflectionTex.
/// Nothing is set up unless GraphicsSettings says reflection textures are in use; the texture
/// size follows GraphicsSettings.GetReflectionTextureSize. UVAnimation looks for this component
/// to animate the ripples on the same surface.
/// </summary>
public class MirrorReflection : MonoBehaviour
{
	public int TextureSize = 256;
	public LayerMask ReflectLayers = -1;

	private Camera reflectionCamera;
	private RenderTexture reflectionTexture;
	private static bool insideRendering = false;

	private void OnWillRenderObject()
	{
		Camera current = Camera.current;
		// The reflection camera draws the scene too, so it must not start another reflection.
		if (current == null || insideRendering || !GraphicsSettings.UsingReflectionTextures())
		{
			return;
		}

		int size = GraphicsSettings.GetReflectionTextureSize(TextureSize);
		if (size <= 0 || this.renderer == null)
		{
			return;
		}
		insideRendering = true;

		if (reflectionTexture == null || reflectionTexture.width != size)
		{
			if (reflectionTexture != null)
			{
				DestroyImmediate(reflectionTexture);
			}
			reflectionTexture = new RenderTexture(size, size, 16, RenderTextureFormat.ARGB32);
		}
		if (reflectionCamera == null)
		{
			GameObject cameraObject = new GameObject("MirrorReflectionCamera" + GetInstanceID(), typeof(Camera));
			reflectionCamera = cameraObject.camera;
			reflectionCamera.enabled = false;
		}

		reflectionCamera.CopyFrom(current);
		reflectionCamera.cullingMask = ReflectLayers;
		reflectionCamera.targetTexture = reflectionTexture;

		// Mirror the drawing camera's position and view in the plane.
		Vector3 planePoint = transform.position;
		Vector3 planeNormal = transform.up;
		Vector3 cameraPosition = current.transform.position;
		Vector3 mirroredPosition = cameraPosition - 2f * Vector3.Dot(cameraPosition - planePoint, planeNormal) * planeNormal;
		Vector3 forward = current.transform.forward;
		Vector3 up = current.transform.up;
		reflectionCamera.transform.position = mirroredPosition;
		reflectionCamera.transform.rotation = Quaternion.LookRotation(
			forward - 2f * Vector3.Dot(forward, planeNormal) * planeNormal,
			up - 2f * Vector3.Dot(up, planeNormal) * planeNormal);
		reflectionCamera.Render();

		foreach (Material material in this.renderer.sharedMaterials)
		{
			if (material != null && material.HasProperty("_ReflectionTex"))
			{
				material.SetTexture("_ReflectionTex", reflectionTexture);
			}
		}

		insideRendering = false;
	}

	private void OnDisable()
	{
		if (reflectionTexture != null)
		{
			DestroyImmediate(reflectionTexture);
			reflectionTexture = null;
		}
		if (reflectionCamera != null)
		{
			DestroyImmediate(reflectionCamera.gameObject);
			reflectionCamera = null;
		}
	}
}
