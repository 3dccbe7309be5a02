using UnityEngine;

using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Gameplay {
    /// <summary>
    /// Start and OnDestroy also run in the editor, so these values show in the edit-mode scene view
    /// and are reverted when the object goes away.
    /// </summary>
    [ExecuteInEditMode]
    public class SceneRenderSettings : MonoBehaviour {
        #region Editor

        /// <summary>
        /// Editor values. The fog ones go only to the custom shader globals set in ApplyToScene;
        /// Unity's built-in RenderSettings fog is never set from here.
        /// </summary>
        public Color AmbientLight = Color.black;
        public bool FogEnabled = false;
        public Color FogColor = Color.grey;
        public FogMode FogFalloff = FogMode.Linear;
        [Range(0, 1)]
        public float FogDensityFar = 0.5f;
        [Range(0, 1)]
        public float FogDensityNear = 0f;
        [Range(0, 1000)]
        public float FogPlaneFar = 300.0f;
        [Range(0, 1000)]
        public float FogPlaneNear = 0.0f;
        public FogPlaneSetting FogPlane = FogPlaneSetting.Camera;
        [Range(0, 1)]
        public float FogLinearity = 0.0f;
        [Range(-100, 100)]
        public float FogCeiling = 0.0f;
        public ForwardShadowPreference ForwardShadowMode = ForwardShadowPreference.UnityDefault;

        // Stadium Elements
        public bool StadiumHasFlags = true;

        #endregion Editor

        #region ScriptProperties

        protected Color previousAmbientLight = Color.black;
        protected bool previousFogEnabled = false;
        protected Color previousFogColor = Color.grey;
        protected FogMode previousFogMode = FogMode.Linear;
        protected float previousFogDensity = 0.5f;
        protected float previousLinearFogStart = 0.0f;
        protected float previousLinearFogEnd = 300.0f;

        #endregion ScriptProperties

        #region Functions

        /// <summary>
        /// At scene start, make our changes.
        /// </summary>
        protected void Start() {
            // When a SceneRenderManager exists it decides what to apply, and nothing is recorded
            // or applied here directly.
            if (SceneRenderManager.Exists()) {
                SceneRenderManager.GetInstance().SetEnvironmentRenderSettings(this);
            }
            else {
                // Store previous setting, so we can reset them on level exit
                RecordPrevious();
                // Enable the selected settings
                ApplyToScene();
            }
        }

        /// <summary>
        /// Mirrors Start: the manager clears the settings when present, otherwise this object
        /// restores them itself.
        /// </summary>
        private void OnDestroy() {
            if (SceneRenderManager.Exists()) {
                SceneRenderManager.GetInstance().ClearEnvironmentRenderSettings();
            }
            else {
                // Restore previous RenderSettings on level exit
                RestorePrevious();
            }
        } //end OnDestroy

        /// <summary>
        /// Save the scene rendering settings we've modified, so we can easily
        /// revert now that we've changed it and no longer need it.
        /// </summary>
        public void RecordPrevious() {
            previousAmbientLight = RenderSettings.ambientLight;
        } // end RecordPrevious

        /// <summary>
        /// Restore the scene's render settings to what they were before
        /// this object applied its changes, so we have no lingering trails
        /// as the next scene loads.
        /// </summary>
        public void RestorePrevious() {
            // A zero _FogProperties and a zero alpha on _FogColor leave both fog densities at zero
            // for the custom shaders.
            RenderSettings.ambientLight = previousAmbientLight;
            Shader.SetGlobalVector("_FogProperties", Vector4.zero);
            Shader.SetGlobalColor("_FogColor", new Color(FogColor.r, FogColor.g, FogColor.b, 0.0f));
        } // end RestorePrevious

        /// <summary>
        /// Pushes the editor values to the shader globals and the ambient light, and can be called
        /// again after values change.
        /// </summary>
        public void ApplyToScene() {
            // Set the density of the fog
            float shaderFogDensityNear = 0.0f;
            float shaderFogDensityFar = 0.0f;
            // With fog off, only the densities are zeroed; the plane, linearity and color are
            // still sent.
            if (FogEnabled) {
                shaderFogDensityNear = FogDensityNear;
                shaderFogDensityFar = FogDensityFar;
            }

            float fogPlane = 0.0f;
            float shaderFogPlaneNear = FogPlaneNear;
            float shaderFogPlaneFar = FogPlaneFar;
            // Ground mode shifts both planes by FogCeiling. With near 0, far 300 and ceiling 10,
            // the shader gets near 10 and a range of 300.
            if (FogPlane == FogPlaneSetting.Ground) {
                fogPlane = 1.0f;
                shaderFogPlaneNear = shaderFogPlaneNear + FogCeiling;
                shaderFogPlaneFar = shaderFogPlaneFar + FogCeiling;
            }
            else if (FogPlane == FogPlaneSetting.Ceiling) {
                // In Ceiling mode _FogPlane carries the ceiling height itself, not a mode flag.
                fogPlane = FogCeiling;
            }

            // Set the Fog shader.
            Shader.SetGlobalVector("_FogProperties",
                                       new Vector4(shaderFogPlaneNear,
                                                   shaderFogPlaneFar - shaderFogPlaneNear,
                                                   shaderFogDensityNear,
                                                   FogLinearity));

            Shader.SetGlobalFloat("_FogPlane", fogPlane);
            // The far density rides in the fog color's alpha, because _FogProperties has no free
            // component left.
            Shader.SetGlobalColor("_FogColor", new Color(FogColor.r, FogColor.g, FogColor.b, shaderFogDensityFar));

            RenderSettings.ambientLight = AmbientLight;
        } // end ApplyToScene

        public enum FogPlaneSetting {
            Camera,
            Ground,
            Ceiling
        }

        /// <summary>
        /// Lets us pick a specialized shadow rendering pass for rendering shadows from the rugby ball.
        /// Where Unity's forward renderer, by default, uses four lights to render shadows,
        /// in some cases, we can use fewer lights for this, so we can reduce processing overhead,
        /// especially on mobile and tablet devices where fill rate is limited.
        /// </summary>
        public enum ForwardShadowPreference {
            UnityDefault,
            Additive4x,
            Additive1x,
            Blob
        } // end ForwardShadowPreference
        #endregion
    }
}
