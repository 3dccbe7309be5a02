using UnityEngine;

/// <summary>
/// Sets a mip-map bias on the textures of this object's renderer, for surfaces such as the pitch
/// that are seen at a grazing angle. GraphicsSettings.ConvertTextureBias scales the bias to the
/// shader quality, so below Medium no bias is applied.
/// </summary>
public class MipMapBias : MonoBehaviour
{
	/// <summary>
	/// Negative values pick sharper mip levels, positive values blurrier ones.
	/// </summary>
	public float Bias = -0.5f;

	/// <summary>
	/// Texture properties, besides the main texture, that take the bias (for example a detail
	/// map).
	/// </summary>
	public string[] TextureProperties = new string[0];

	/// <summary>
	/// Applies the bias to the main texture and/or the listed textures of every material on the
	/// renderer. Call it again after a material is swapped.
	/// </summary>
	public void ApplyBias(bool mainTexture, bool otherTextures)
	{
		Renderer target = this.renderer;
		if (target == null)
		{
			return;
		}

		float bias = GraphicsSettings.ConvertTextureBias(Bias);
		foreach (Material material in target.sharedMaterials)
		{
			if (material == null)
			{
				continue;
			}
			if (mainTexture && material.mainTexture != null)
			{
				material.mainTexture.mipMapBias = bias;
			}
			if (otherTextures)
			{
				for (int i = 0; i < TextureProperties.Length; i++)
				{
					Texture texture = material.GetTexture(TextureProperties[i]);
					if (texture != null)
					{
						texture.mipMapBias = bias;
					}
				}
			}
		}
	}
}
