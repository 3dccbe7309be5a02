using UnityEngine;

namespace PELRILOR.Rugby.Gameplay {
    // Shadow projector computes the render constants and applies them to the
    // correct shader's material to create projected shadows that can modify
    // or decouple a scene's static light rendering, to emulate light changes
    // and shadow positions, as well as allowing alternate lighting for effects.
    public class ShadowProjector : MonoBehaviour {
        // Default value to disable use based on range
        // Set to 0 or less to allow automatic created values to control
        // disabling, to ensure we don't run out of projectors in use.
        public float ProjectionNear;
        // Plane for the shadows to project onto
        public float ProjectionPlane;
        // Determine whether to attenuate the shadow with distance, in a 
        // directional light-based manner, or distance from source-based
        [Range(0, 1)]
        public float AttenuationLinearity;
        // Whether the shadow projector should be directional lights,
        // or spot lights.
        public bool Directional;

        /// <summary>
        /// When ShadowMaterials is null, the values go to global shader properties instead of
        /// per-material ones.
        /// </summary>
        public Shader ShadowShader;
        public Material[] ShadowMaterials;
        // Color for the light coming from the source
        public Color ProjectionColor = Color.black;
        // Source composed with plane height and attenuation properties for graph
        public Vector3 ProjectionSource = Vector3.zero;
        // Default value to disable use based on range
        // Set to 0 or less to allow automatic created values to control
        // disabling, to ensure we don't run out of projectors in use.
        public float ProjectionFar = 1000.0f;
        public bool UpdateEachFrame = true;

        private const int InvalidReferenceId = -1;
        /// <summary>
        /// Shadow number -1 selects the unnumbered property names, such as _ShadowSource; numbers 0
        /// and up add a suffix, such as _ShadowSource2.
        /// </summary>
        public const int DirectionalShadowNumber = -1;
        private int referenceId = InvalidReferenceId;
        private int shadowNumber = DirectionalShadowNumber;
        private string sourceString = "_ShadowSource";
        private string colorString = "_ShadowColor";
        private string nearString = "_ShadowNear";
        private string farString = "_ShadowFar";
        private string planeString = "_ShadowPlane";
        private string attenuationString = "_AttenuationLinearity";

        public void ResetReferenceId() {
            referenceId = InvalidReferenceId;
        }

        /// <summary>
        /// The array is new but holds the same Material references. Setting the shader here
        /// therefore changes those materials wherever they are used.
        /// </summary>
        public void CopyMaterials(Material[] materials) {
            if (materials == null) {
                ShadowMaterials = null;
                return;
            }

            ShadowMaterials = new Material[materials.Length];
            for (int i = 0; i < ShadowMaterials.Length; ++i) {
                ShadowMaterials[i] = materials[i];
                // Reset the shader of copied materials
                if (ShadowShader != null && ShadowMaterials[i] != null) {
                    ShadowMaterials[i].shader = ShadowShader;
                }
            }
        }

        /// <summary>
        /// Renames the target properties. With UpdateEachFrame off this is one of only two places
        /// that push values, so later field changes are not sent.
        /// </summary>
        public void SetShadowNumber(int number) {
            shadowNumber = number;
            if (number < 0) {
                sourceString = "_ShadowSource";
                colorString = "_ShadowColor";
                nearString = "_ShadowNear";
                farString = "_ShadowFar";
                planeString = "_ShadowPlane";
                attenuationString = "_AttenuationLinearity";
            }
            else {
                sourceString = "_ShadowSource" + shadowNumber;
                colorString = "_ShadowColor" + shadowNumber;
                nearString = "_ShadowNear" + shadowNumber;
                farString = "_ShadowFar" + shadowNumber;
                planeString = "_ShadowPlane" + shadowNumber;
                attenuationString = "_AttenuationLinearity" + shadowNumber;
            }

            // With per-frame updates on, LateUpdate picks up the new names on its next run.
            if (UpdateEachFrame == false) {
                UpdateShadowMaterials();
            }
        }

        /// <summary> On scene start, apply the properties specified. </summary>
        protected void Start() {
            if (SceneRenderManager.Exists()) {
                // The id returned here is what OnDestroy hands back to unregister this projector.
                referenceId = SceneRenderManager.GetInstance().AddShadowProjector(this);
            }

            // Static projectors push their values once here; after that only SetShadowNumber
            // pushes them again.
            if (UpdateEachFrame == false) {
                UpdateShadowMaterials();
            }
        }

        private void OnDestroy() {
            if (SceneRenderManager.Exists()) {
                // Unregisters and invalidates the id, so this projector is not released twice.
                SceneRenderManager.GetInstance().RemoveShadowProjector(referenceId);
                referenceId = InvalidReferenceId;
            }

            ShadowShader = null;
            if (ShadowMaterials != null) {
                for (int i = 0; i < ShadowMaterials.Length; ++i) {
                    ShadowMaterials[i] = null;
                }
            }
            ShadowMaterials = null;
        }

        /// <summary> Update runs every frame. </summary>
        protected void LateUpdate() {
            // Runs in LateUpdate, so fields changed during Update reach the shader in the same
            // frame.
            if (UpdateEachFrame) {
                UpdateShadowMaterials();
            }
        }

        protected void UpdateShadowMaterials() {
            if (ShadowMaterials == null) {
                Shader.SetGlobalVector(sourceString, ProjectionSource);
                Shader.SetGlobalColor(colorString, ProjectionColor);
                Shader.SetGlobalFloat(nearString, ProjectionNear);
                Shader.SetGlobalFloat(farString, ProjectionFar);
                Shader.SetGlobalFloat(planeString, ProjectionPlane);
                Shader.SetGlobalFloat(attenuationString, AttenuationLinearity);
            }
            else {
                for (int i = 0; i < ShadowMaterials.Length; ++i) {
                    Material mat = ShadowMaterials[i];
                    // Null entries are skipped, so gaps in the array are allowed.
                    if (mat != null) {
                        mat.SetVector(sourceString, ProjectionSource);
                        mat.SetColor(colorString, ProjectionColor);
                        mat.SetFloat(nearString, ProjectionNear);
                        mat.SetFloat(farString, ProjectionFar);
                        mat.SetFloat(planeString, ProjectionPlane);
                        mat.SetFloat(attenuationString, AttenuationLinearity);
                    }
                }
            }
        }
    }
}
