using UnityEngine;

/// <summary>
/// Builds a team kit texture on the graphics card: a template whose red, green and blue channels
/// mark the kit's colour areas is drawn through a colour-map material into a render target, then
/// each decal (badge, sponsor) is drawn over it through a decal material. The result can be copied
/// into an ordinary texture. TeamJersey uses one instance per kit part:
/// CreateBegin, the colour map, the decals, CreateEndWithTexture, CopyCompositeToTexture,
/// OnDestroy.
/// </summary>
public class CompositeTexture
{
	private Texture2D source;
	private Material colorMap;
	private Material decalTemplate;
	private Material[] decals;
	private Texture2D[] decalTextures;
	private RenderTexture target;

	/// <summary>
	/// The render target for a composite of source, divisor times smaller on each side. A target
	/// that will be copied out is temporary; otherwise it becomes the kit texture itself.
	/// </summary>
	public static RenderTexture PreCreateCompositeTexture(Texture2D source, bool sRGB, int divisor, bool temporary)
	{
		int width = source.width / divisor;
		int height = source.height / divisor;
		RenderTextureReadWrite readWrite = sRGB ? RenderTextureReadWrite.sRGB : RenderTextureReadWrite.Linear;
		if (temporary)
		{
			return RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.ARGB32, readWrite);
		}
		return new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
	}

	public static void ReleasePreCreateTexture(RenderTexture texture, bool temporary)
	{
		if (texture == null)
		{
			return;
		}
		if (temporary)
		{
			RenderTexture.ReleaseTemporary(texture);
		}
		else
		{
			Object.Destroy(texture);
		}
	}

	public void CreateBegin(Texture2D template, Material colorMapMaterial, Material decalMaterial, int decalCount)
	{
		source = template;
		colorMap = new Material(colorMapMaterial);
		colorMap.SetTexture("_MainTex", template);
		decalTemplate = decalMaterial;
		decals = new Material[decalCount];
		decalTextures = new Texture2D[decalCount];
	}

	/// <summary>
	/// How far, in template texels, the colour map samples around each texel to smooth the edges
	/// between colour areas.
	/// </summary>
	public void CreateTextureSampleOffset(float texels)
	{
		colorMap.SetVector("_SampleOffset", new Vector4(texels / source.width, texels / source.height, 0f, 0f));
	}

	/// <summary>
	/// The twelve-colour map: the template's red channel at a quarter, half, three quarters and
	/// full strength becomes these four colours.
	/// </summary>
	public void CreateColorMapRed(Color red64, Color red128, Color red192, Color red256)
	{
		SetRamp("Red", red64, red128, red192, red256);
	}

	public void CreateColorMapGreen(Color green64, Color green128, Color green192, Color green256)
	{
		SetRamp("Green", green64, green128, green192, green256);
	}

	public void CreateColorMapBlue(Color blue64, Color blue128, Color blue192, Color blue256)
	{
		SetRamp("Blue", blue64, blue128, blue192, blue256);
	}

	/// <summary>
	/// The colour where the template has none of the three channels.
	/// </summary>
	public void CreateColorMapAlpha(Color alpha)
	{
		colorMap.SetColor("_ColorAlpha", alpha);
	}

	/// <summary>
	/// The four-colour map: the full red, green and blue areas and the rest.
	/// </summary>
	public void CreateColorMap4(Color red, Color green, Color blue, Color alpha)
	{
		colorMap.SetColor("_ColorRed256", red);
		colorMap.SetColor("_ColorGreen256", green);
		colorMap.SetColor("_ColorBlue256", blue);
		colorMap.SetColor("_ColorAlpha", alpha);
	}

	/// <summary>
	/// The twelve-colour map that leaves the template's colours as they are.
	/// </summary>
	public void CreateColorMapDefaultColors()
	{
		SetRamp("Red", new Color(0.25f, 0f, 0f), new Color(0.5f, 0f, 0f), new Color(0.75f, 0f, 0f), Color.red);
		SetRamp("Green", new Color(0f, 0.25f, 0f), new Color(0f, 0.5f, 0f), new Color(0f, 0.75f, 0f), Color.green);
		SetRamp("Blue", new Color(0f, 0f, 0.25f), new Color(0f, 0f, 0.5f), new Color(0f, 0f, 0.75f), Color.blue);
		CreateColorMapAlpha(Color.black);
	}

	/// <summary>
	/// The four-colour map that leaves the template's colours as they are.
	/// </summary>
	public void CreateColorMapDefaultColors4()
	{
		CreateColorMap4(Color.red, Color.green, Color.blue, Color.black);
	}

	/// <summary>
	/// One decal in slot index: position and scale in texture space (0 to 1), rotation in degrees,
	/// and the decal's width over height so it is not stretched.
	/// </summary>
	public void CreateSubComponentDecal(int index, Texture2D texture, Vector2 position, Vector2 scale, float rotation, float aspectRatio)
	{
		Material decal = new Material(decalTemplate);
		decal.SetTexture("_MainTex", texture);
		decal.SetVector("_DecalPosition", new Vector4(position.x, position.y, 0f, 0f));
		decal.SetVector("_DecalScale", new Vector4(scale.x, scale.y / aspectRatio, 0f, 0f));
		decal.SetFloat("_DecalRotation", rotation);
		decals[index] = decal;
		decalTextures[index] = texture;
	}

	/// <summary>
	/// Draws the coloured template and then the decals, in slot order, into renderTarget.
	/// </summary>
	public void CreateEndWithTexture(RenderTexture renderTarget, bool clear)
	{
		target = renderTarget;
		if (clear)
		{
			RenderTexture previous = RenderTexture.active;
			RenderTexture.active = target;
			GL.Clear(true, true, new Color(0f, 0f, 0f, 0f));
			RenderTexture.active = previous;
		}

		Graphics.Blit(source, target, colorMap);
		for (int i = 0; i < decals.Length; i++)
		{
			if (decals[i] != null)
			{
				Graphics.Blit(decalTextures[i], target, decals[i]);
			}
		}
	}

	/// <summary>
	/// Reads the finished composite back into texture (sized as the render target), optionally
	/// compressed.
	/// </summary>
	public void CopyCompositeToTexture(Texture2D texture, bool compress, bool recalculateMipMaps)
	{
		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = target;
		texture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0, recalculateMipMaps);
		texture.Apply();
		RenderTexture.active = previous;
		if (compress)
		{
			texture.Compress(true);
		}
	}

	/// <summary>
	/// Frees the materials made for this composite. The render target belongs to the caller.
	/// </summary>
	public void OnDestroy()
	{
		if (colorMap != null)
		{
			Object.Destroy(colorMap);
			colorMap = null;
		}
		if (decals != null)
		{
			for (int i = 0; i < decals.Length; i++)
			{
				if (decals[i] != null)
				{
					Object.Destroy(decals[i]);
				}
			}
			decals = null;
		}
		decalTextures = null;
		decalTemplate = null;
		source = null;
		target = null;
	}

	private void SetRamp(string channel, Color quarter, Color half, Color threeQuarters, Color full)
	{
		colorMap.SetColor("_Color" + channel + "64", quarter);
		colorMap.SetColor("_Color" + channel + "128", half);
		colorMap.SetColor("_Color" + channel + "192", threeQuarters);
		colorMap.SetColor("_Color" + channel + "256", full);
	}
}
