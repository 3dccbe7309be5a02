using UnityEngine;

namespace PELRILOR.Rugby.Gameplay {
    // Shadow source allows for the properties of the shadow to be controlled
    // A shadow can be either a directional light, or a spot light shadow.
    public class ShadowSource : MonoBehaviour {
        // Default value to disable use based on range
        // Set to 0 or less to allow automatic created values to control
        // disabling, to ensure we don't run out of projectors in use.
        public float NearDistance;
        // Determine whether to attenuate the shadow with distance, in a 
        // directional light-based manner, or distance from source-based
        [Range(0, 1)]
        public float Linearity;
        // Whether the shadow projector should be directional lights,
        // or spot lights.
        public bool Directional;

        // Color for the light coming from the source
        public Color FullColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
        // Default value to disable use based on range
        // Set to 0 or less to allow automatic created values to control
        // disabling, to ensure we don't run out of projectors in use.
        public float FarDistance = 1000.0f;

        /// <summary>
        /// Stays -1 when no SceneRenderManager existed at Start.
        /// </summary>
        private const int InvalidReferenceId = -1;
        private int referenceId = InvalidReferenceId;

        void Start() {
            if (SceneRenderManager.Exists()) {
                // Holds no shader logic itself; what the manager does with these values decides
                // the shadow it produces.
                referenceId = SceneRenderManager.GetInstance().AddShadowSource(this);
            }
        }

        private void OnDestroy() {
            if (SceneRenderManager.Exists()) {
                // Removes by the id from Start and then invalidates it, so a second removal cannot
                // pass a live id.
                SceneRenderManager.GetInstance().RemoveShadowSource(referenceId);
                referenceId = InvalidReferenceId;
            }
        }
    }
}
