using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Provides a simple way to capture the screen at runtime.
/// </summary>
public class ScreenshotCreator : MonoBehaviour
{
	public delegate bool OnPostScreenshotCallback(string fileName, byte[] img);

	public enum EncodeFormat
	{
		JPG,
		PNG
	}

	/// <summary>
	/// Holds the last screenshot that was taken, as a texture.
	/// </summary>
	public Texture2D screenshot;

	/// <summary>
	/// Called once a screenshot has been encoded; returning true saves the file to disk.
	/// </summary>
	public OnPostScreenshotCallback onPostScreenshotCallback;

	#region JPG Members

	/// <summary>
	/// The quality of the JPG, between 0 and 100 (the higher the quality, the bigger the file size).
	/// </summary>
	public float jpgQuality = 80;

	#endregion

	#region GUI Members

	bool showGUI = true;

	#endregion

	#region Camera Members

	/// <summary>
	/// The amount of supersampling to use when taking a screenshot (2 is generally enough).
	/// </summary>
	int overSampling = 2;

	[SerializeField]
	bool prevCameraMode;

	#endregion

	Dictionary<EncodeFormat, OnEncodeCallback> encoder = new Dictionary<EncodeFormat, OnEncodeCallback>();
	delegate void OnEncodeCallback(Camera cam, int w, int h);
	/// <summary>
	/// The table maps each format to its encode routine; TakeScreenshot ignores any format that has
	/// no entry here.
	/// </summary>
	public ScreenshotCreator()
	{
		encoder[EncodeFormat.JPG] = OnEncodeJpg;
		encoder[EncodeFormat.PNG] = OnEncodePng;
	}

	public void TakeScreenshot(Camera cam, int w = 0, int h = 0, EncodeFormat format = EncodeFormat.JPG)
	{
		if (encoder.ContainsKey(format))
		{
			// A size of zero means the screen size, so w = 0, h = 720 on a 1920x1080 screen gives
			// a 1920x720 shot.
			int shotWidth = w == 0 ? Screen.width : w;
			int shotHeight = h == 0 ? Screen.height : h;

			encoder[format](cam, shotWidth, shotHeight);
		}
	}

	void OnEncodeJpg(Camera shotCam, int shotWidth, int shotHeight)
	{
		screenshot = GetScreenshot(shotCam, shotWidth, shotHeight);
		// JPG encoding runs as a coroutine, so the file name and timestamp are taken only when
		// encoding finishes, some frames later.
		StartCoroutine(EncodeToJPG(screenshot, img => {
			// Save to disk
			string filename = GenerateFileName() + ".jpg";
			if(onPostScreenshotCallback != null)
			{
				// A callback that returns false stops the save. With no callback, the file is
				// always written.
				if(onPostScreenshotCallback(filename, img))
				{
					SaveToFile(filename, img);
				}
			}
			else
			{
				SaveToFile(filename, img);
			}
		}));
	}

	void OnEncodePng(Camera shotCam, int shotWidth, int shotHeight)
	{
		screenshot = GetScreenshot(shotCam, shotWidth, shotHeight);
		byte[] img = screenshot.EncodeToPNG();
		// Save to disk
		string filename = GenerateFileName() + ".png";
		if (onPostScreenshotCallback != null)
		{
			if (onPostScreenshotCallback(filename, img))
			{
				SaveToFile(filename, img);
			}
		}
		else
		{
			SaveToFile(filename, img);
		}
	}

	public void TakeScreenCapture(bool includeScreenLayer)
	{
		// Application.CaptureScreenshot grabs the whole screen as shown. The other branch renders
		// only the active camera through GetScreenshot.
		if (includeScreenLayer || Camera.main == null) {
			Application.CaptureScreenshot (GenerateFileName () + ".png");
		} else {
			if (encoder.ContainsKey (EncodeFormat.PNG)) {
				Camera cam = CameraManager.GetInstance ().ActiveCamera;
				encoder [EncodeFormat.PNG] (cam, (int)cam.pixelWidth, (int)cam.pixelHeight);
			}
		}
	}

	public void SaveToFile(string fileName, byte[] data)
	{
		// Null or empty data writes nothing and creates no file.
		if (data != null && data.Length > 0) {
			Stream s = File.Create (fileName);
			BinaryWriter w = new BinaryWriter (s);
			w.Write (data);
			s.Close ();
		}
	}

	IEnumerator EncodeToJPG(Texture2D image, System.Action<byte[]> onComplete)
	{
		JPGEncoder encoder = new JPGEncoder(image, jpgQuality);
		// Polls the encoder once per frame until it reports done.
		while(encoder.isDone == false)
		{
			yield return null;
		}

		onComplete(encoder.GetBytes());
	}

	/// <summary>
	/// Generates a quasi-unique filename.
	/// </summary>
	/// <returns>The filename.</returns>
	static string GenerateFileName()
	{
		// This is a relative path, so it resolves against the process working directory.
		string folderPath = "Screenshots\\";
		DirectoryInfo folderCheck = new DirectoryInfo(folderPath);

		if(folderCheck.Exists == false)
		{
			folderCheck.Create();
		}

		// The stamp has 18 digits, down to ten-thousandths of a second. Two shots in the same tick
		// get the same name, and File.Create overwrites the first.
		return folderPath + "Screenshot-" + DateTime.Now.ToString("yyyyMMddHHmmssffff");
	}

	/// <summary>
	/// Takes a screenshot.
	/// </summary>
	/// <returns>The screenshot.</returns>
	Texture2D GetScreenshot(Camera camera, int width, int height, int additionalCulls = -1)
	{
		Texture2D result = null;

		int shotWidth = width;
		int shotHeight = height;
		
		// Renders at overSampling times the target size. With 2 and 1920x1080 that is 3840x2160;
		// the Blit below shrinks it back with bilinear filtering.
		int reWidth = shotWidth * overSampling;
		int reHeight = shotHeight * overSampling;

		int qualityLevel = QualitySettings.GetQualityLevel ();
		int culls = camera.cullingMask;
		float aspect = camera.aspect;

		RenderTexture prevCamTexture = camera.targetTexture;
		// We'll now render the camera into a RenderTexture.
		RenderTexture renderTex = RenderTexture.GetTemporary(reWidth, reHeight, 24, RenderTextureFormat.DefaultHDR, RenderTextureReadWrite.Linear);
		renderTex.filterMode = FilterMode.Bilinear;
		// Forces the highest quality level for this one render. It is restored after Render.
		QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1);

		camera.targetTexture = renderTex;
		// Matches the aspect to the requested size, so a shot whose ratio differs from the screen
		// is not stretched.
		camera.aspect = (float)width / (float)height;
		camera.cullingMask = culls & ~(1 << LayerMask.NameToLayer ("Screen"));
		// The default of -1 hides no extra layer.
		if (additionalCulls >= 0) {
			camera.cullingMask = camera.camera.cullingMask & ~(1 << additionalCulls);
		}
		// Renders once into renderTex. Target, mask, aspect and quality are put back right after,
		// so normal frames are not affected.
		camera.Render();
		
		// "Cleanup" so we don't do anything weird while the shot is being taken
		camera.targetTexture = prevCamTexture;
		camera.cullingMask = culls;
		camera.aspect = aspect;
		QualitySettings.SetQualityLevel (qualityLevel);

		// This is the buffer that we copy into
		RenderTexture bufferTex = RenderTexture.GetTemporary (width, height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);


		// We'll use GL to do a very fast render-to-texture (faster than ReadPixels())
		GL.PushMatrix ();
		GL.LoadPixelMatrix ();
		GL.Clear (true, true, Color.red);
		Graphics.Blit (renderTex, bufferTex);
		Graphics.SetRenderTarget (null);
		GL.PopMatrix ();

		// Every GetTemporary must be paired with a ReleaseTemporary, or the pooled textures are
		// never returned.
		RenderTexture.ReleaseTemporary (renderTex);

		RenderTexture prevRenderTex = RenderTexture.active;
		// ReadPixels reads from RenderTexture.active, so bufferTex is made active here and the
		// previous target is restored afterwards.
		RenderTexture.active = bufferTex;
		result = new Texture2D(width, height, TextureFormat.ARGB32, false, false);
		result.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
		result.Apply();

		RenderTexture.active = prevRenderTex;
		RenderTexture.ReleaseTemporary(bufferTex);
		
		return result;
	}
}
