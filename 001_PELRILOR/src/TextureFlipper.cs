/*
 * Cycles a material's main texture through FlipTextures by elapsed time, optionally back and
 * forth. It also sets a matching _SecondaryTex when one exists at that index.
 */
using UnityEngine;

public class TextureFlipper : MonoBehaviour {
    public Texture[] FlipTextures;
    public Texture[] FlipTexturesSecondary;
    public int FrameOffset;
    public bool RandomOffset;
    public float FrameDuration = 1.0f;
    public bool PingPong = true;
    public Material FlipMaterial;
    protected void Start() {
        if (RandomOffset) {
            if (FlipTextures != null) {
                // Picks a start frame from 0 up to one less than the texture count.
                FrameOffset = Random.Range(0, FlipTextures.Length);
            }
        }
    }

    protected void OnDestroy() {
        if (FlipMaterial != null) {
            FlipMaterial.mainTexture = null;
        }
    }
    protected void Update() {
        float realtimeFrame = Time.time / FrameDuration;

        int length = FlipTextures.Length;
        int cycleLength = length;
        // Ping-pong adds the return leg without repeating the ends. Example: 4 textures give a
        // cycle of 6 and the order 0, 1, 2, 3, 2, 1.
        if (PingPong && cycleLength > 2) {
            cycleLength += cycleLength - 2;
        }

        int index = ((int)realtimeFrame + FrameOffset) % cycleLength;
        if (PingPong && index >= length) {
            index = cycleLength - index;
        }

        FlipMaterial.mainTexture = FlipTextures[index];
        if (FlipTexturesSecondary != null && index < FlipTexturesSecondary.Length) {
            FlipMaterial.SetTexture("_SecondaryTex", FlipTexturesSecondary[index]);
        }
    }
}
