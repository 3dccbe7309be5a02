/*
 * Steps a horizontal UV offset through NumberOfFrames equal fractions on the renderer's shared
 * material, one step each time FrameDuration seconds build up. It runs only on objects with a
 * MirrorReflection, and only when reflection textures are in use. In that case Start registers
 * DeltaUpdate with FrameUpdateManager and OnDestroy removes it.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay {
    public class UVAnimation : MonoBehaviour {
        public int NumberOfFrames = 8;
        float timer = 0.0f;
        int frameIndex = 0;
        public string UniformName = "_BumpMapAltOffset";
        public float FrameDuration = 0.1f;
        Vector2 framePosition = Vector2.zero;
        MeshRenderer materialMesh;
        bool updateEnabled = false;

        public void UpdateMaterialProperties() {
            if (materialMesh == null) {
                return;
            }

            // Example: with 8 frames, index 3 gives an x offset of 0.375; y stays 0.
            // NumberOfFrames must be positive for this integer modulo.
            frameIndex = (frameIndex + 1) % NumberOfFrames;

            framePosition.x = (float)frameIndex / (float)NumberOfFrames;
            if (materialMesh && materialMesh.sharedMaterial
                && materialMesh.sharedMaterial.HasProperty(UniformName)) {
                materialMesh.sharedMaterial.SetVector(UniformName, framePosition);
            }
        }

        public void DeltaUpdate( float deltaTime ) {
            timer += deltaTime;
            if ( timer > FrameDuration && float.IsNaN( FrameDuration ) == false ) {
                // At most one frame is advanced per call and the remainder is kept, so 0.25 s with
                // a 0.1 s duration leaves 0.05. A near-zero duration resets the timer instead,
                // since a float modulo by zero gives NaN.
                if ( FrameDuration > float.Epsilon ) {
                    timer %= FrameDuration;
                }
                else {
                    timer = 0.0f;
                }
                UpdateMaterialProperties();
            }
        }

        protected void Start() {
            if (!GraphicsSettings.UsingReflectionTextures()) {
                return;
            }

            MirrorReflection reflector = GetComponent<MirrorReflection>();
            if (reflector != null) {
                materialMesh = GetComponent<MeshRenderer>();
                updateEnabled = true;
                FrameUpdateManager.AddUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, DeltaUpdate);
            }
        }

        protected void OnDestroy() {
            if ( updateEnabled ) {
                materialMesh = null;
                FrameUpdateManager.RemoveUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, DeltaUpdate);
                updateEnabled = false;
            }
        }
    }
}
