/*
 * On Awake, sets the lightmap mode, installs any assigned light probes, and builds one
 * LightmapData per index from paired near and far textures. OnDestroy clears the probes and
 * lightmaps from LightmapSettings.
 */
using UnityEngine;
using System;

[AddComponentMenu("Field/Lightprobe Swap")]
public class LightProbeSwap : MonoBehaviour
{
    public LightmapsMode BakedMapMode = LightmapsMode.SeparateDirectional;
    public LightProbes Probes;

    public Texture2D[] TexturesNear;
    public Texture2D[] TexturesFar;

    private LightmapData[] lightMaps;

    protected void Awake()
    {
        LightmapSettings.lightmapsMode = BakedMapMode;

        // Assign our probes if necessary:
        if (Probes != null)
        {
            LightmapSettings.lightProbes = Probes;
        }

        // Create our textures if necessary:
        if ((TexturesNear != null && TexturesNear.Length > 0) || 
            (TexturesFar != null && TexturesFar.Length > 0))
        {
            // The array is as long as the longer list. Three near textures and one far texture
            // give three entries, with a far map only in the first.
            int lightmapDataCount = 0;

            if (TexturesNear != null)
                lightmapDataCount = Math.Max(lightmapDataCount, TexturesNear.Length);

            if (TexturesFar != null)
                lightmapDataCount = Math.Max(lightmapDataCount, TexturesFar.Length);

            lightMaps = new LightmapData[lightmapDataCount];

            for (int i = 0; i < lightMaps.Length; ++i)
            {
                lightMaps[i] = new LightmapData();

                if (TexturesNear != null && i < TexturesNear.Length)
                    lightMaps[i].lightmapNear = TexturesNear[i];
            
                if (TexturesFar != null && i < TexturesFar.Length)
                    lightMaps[i].lightmapFar = TexturesFar[i];
            }

            LightmapSettings.lightmaps = lightMaps;
        }
    }

    protected void OnDestroy()
    {
        if (Probes != null)
        {
            // Cleared to null rather than restored to any earlier probes.
            LightmapSettings.lightProbes = null;
        }

        // Remove our textures if necessary:
        if (lightMaps != null)
        {
            // Drops each entry's reference before releasing the array itself.
            for (int i = 0; i < lightMaps.Length; ++i)
                lightMaps[i] = null;

            lightMaps = null;
        }

        if (TexturesNear != null || TexturesFar != null)
        {
            LightmapSettings.lightmaps = null;
        }
    }
}
