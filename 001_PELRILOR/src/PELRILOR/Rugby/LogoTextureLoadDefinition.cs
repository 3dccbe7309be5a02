/*
 * Two records for logo textures: a loaded texture with the GameObjects that reference it, and a
 * pending unload carrying the texture, asset name and an integer timer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby
{
    public class LogoTextureDefinition
    {
        public Texture mainTexture = null;
        public string AssetName;

        public List<GameObject> references = new List<GameObject>();
    }

    public class LogoTextureUnload
    {
        public LogoTextureUnload(Texture tex, string asset, int time)
        {
            mainTexture = tex;
            AssetName = asset;
            timer = time;
        }

        public Texture mainTexture;
        public string AssetName;
        public int timer;
    }
}
