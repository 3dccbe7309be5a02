/*
 * An image effect for anti-aliasing or depth of field that blits the camera image through a
 * material chosen by PostEffectType and the current quality levels. When no material is assigned,
 * Start requests one asynchronously from Resources and Update assigns it once the load is done.
 * Until then frames pass through unchanged. Reload unloads a loaded material and starts over, so
 * changed settings take effect.
 */
using UnityEngine;

public class PostCameraEffect : MonoBehaviour
{
	public void Reload()
	{
		this.OnDestroy();
		this.Start();
	}

	private void Start()
	{
		if (this.Algorithm == null)
		{
			string text = string.Empty;
			if (this.PostEffectType == PostCameraEffect.PostType.AntiAlias)
			{
				if (GraphicsSettings.GetAntiAliasingQualityLevel() == GraphicsSettings.AntiAliasingQualityLevel.FXAA_Depth)
				{
					text = "Artwork/Effects/PostFX/FXAADepth";
				}
				else
				{
					text = "Artwork/Effects/PostFX/FXAAColor";
				}
			}
			else if (this.PostEffectType == PostCameraEffect.PostType.DepthOfField)
			{
				switch (GraphicsSettings.GetPostProcessingQualityLevel())
				{
				case GraphicsSettings.PostProcessingQualityLevel.High:
					text = "Artwork/Effects/PostFX/DepthOfField";
					break;
				case GraphicsSettings.PostProcessingQualityLevel.Medium:
					text = "Artwork/Effects/PostFX/DepthOfFieldMedium";
					break;
				default:
					// Any post-processing level other than High and Medium falls back to this
					// variant.
					text = "Artwork/Effects/PostFX/DepthOfFieldFar";
					break;
				}
			}
			if (text != string.Empty)
			{
				this.algorithmAsync = Resources.LoadAsync(text, typeof(Material));
				this.asyncLoading = true;
				// Set at request time, so OnDestroy unloads the material once it is assigned,
				// while a material given in the Inspector is left alone.
				this.loadedAlgorithm = true;
			}
			else
			{
				// PostType.None requests no material, so frames keep being copied unchanged.
				this.loadedAlgorithm = false;
			}
		}
		else
		{
			this.loadedAlgorithm = false;
		}
	}

	private void Update()
	{
		if (this.asyncLoading && (this.algorithmAsync == null || this.algorithmAsync.isDone))
		{
			if (this.algorithmAsync != null)
			{
				this.Algorithm = (this.algorithmAsync.asset as Material);
				this.algorithmAsync = null;
			}
			this.asyncLoading = false;
		}
	}

	private void OnDestroy()
	{
		if (this.Algorithm != null && this.loadedAlgorithm)
		{
			Resources.UnloadAsset(this.Algorithm);
			this.Algorithm = null;
		}
		this.algorithmAsync = null;
		// Clearing asyncLoading keeps Update from waiting on a dropped request. Reload's Start
		// sets it again if it issues a new one.
		this.asyncLoading = false;
	}

	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		if (this.Algorithm == null)
		{
			Graphics.Blit(source, destination);
		}
		else
		{
			Graphics.Blit(source, destination, this.Algorithm);
		}
	}

	public PostCameraEffect.PostType PostEffectType = PostCameraEffect.PostType.None;

	public Material Algorithm;

	private bool loadedAlgorithm;

	private ResourceRequest algorithmAsync;

	private bool asyncLoading;

	public enum PostType
	{
		AntiAlias,
		DepthOfField,
		None
	}
}
