/*
 * An image effect that blits the camera image through a blur material. If no material is assigned,
 * one is loaded asynchronously from Resources according to the post-processing quality level.
 * Update waits for the load to finish, then OnLoaded sets screen orientation compensation on the
 * material. Until then frames are copied unchanged. Reload runs OnDestroy then Start to pick a
 * material for new settings.
 */
using UnityEngine;

public class PostBoundaryBlur : MonoBehaviour
{
	public void Reload()
	{
		this.OnDestroy();
		this.Start();
	}

	private void OnLoaded()
	{
		if (GraphicsSettings.ShouldForceInverted())
		{
			this.Algorithm.SetFloat("_ScreenOrientationCompensationAdd", 1f);
			this.Algorithm.SetFloat("_ScreenOrientationCompensationMult", -1f);
		}
		else
		{
			this.Algorithm.SetFloat("_ScreenOrientationCompensationAdd", 0f);
			this.Algorithm.SetFloat("_ScreenOrientationCompensationMult", 1f);
		}
		// Marks the material as loaded here, so OnDestroy unloads only such a material and never
		// one assigned in the Inspector.
		this.loadedAlgorithm = true;
	}

	private void Start()
	{
		if (this.Algorithm == null)
		{
			string path;
			if (GraphicsSettings.UseHighPostProcessing())
			{
				path = "Artwork/Effects/PostFX/AlphaBlurHigh";
			}
			else if (GraphicsSettings.UseMediumPostProcessing())
			{
				path = "Artwork/Effects/PostFX/AlphaBlurMid";
			}
			else
			{
				path = "Artwork/Effects/PostFX/AlphaBlur";
			}
			this.algorithmAsync = Resources.LoadAsync(path, typeof(Material));
			this.asyncLoading = true;
		}
		else
		{
			this.loadedAlgorithm = false;
		}
		if (this.BlurBox != null)
		{
			// Bounds of maximum float size around the origin keep frustum culling from hiding the
			// blur mesh.
			this.BlurBox.mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 3.40282347E+38f);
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
	}

	private void Update()
	{
		// If OnDestroy cleared the request during loading, loading ends without assigning a
		// material or calling OnLoaded.
		if (this.asyncLoading && (this.algorithmAsync == null || this.algorithmAsync.isDone))
		{
			if (this.algorithmAsync != null)
			{
				this.Algorithm = (this.algorithmAsync.asset as Material);
				this.OnLoaded();
				this.algorithmAsync = null;
			}
			this.asyncLoading = false;
		}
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

	public Material Algorithm;

	public MeshFilter BlurBox;

	private ResourceRequest algorithmAsync;

	private bool asyncLoading;

	private bool loadedAlgorithm;
}
