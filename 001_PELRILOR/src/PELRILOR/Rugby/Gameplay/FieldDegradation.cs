/*
 * Builds a dirt texture for the pitch by rendering pooled shape objects through an orthographic
 * DirtCamera into an offscreen RenderTexture, which is bound to each pitch material that has a
 * _DegradationTex property. Footstep, tackle and ruck events are accepted only while the referee
 * state is scrum, ruck, maul or open play. Each accepted event rolls against its chance and places
 * the next free pooled shape with a random size and intensity. Each Update shows the queued shapes
 * on the visible layer, hides the rest and resets the count. The camera clears once after
 * ClearDegradation and then stops clearing, so marks build up over time. The event rates come from
 * a single-time and a doubled set, scaled by the current half-length setting in
 * UpdateMaterialProperties.
 */
using System;
using UnityEngine;
using PELRILOR.Rugby.GameEvents;
using Random = UnityEngine.Random;

namespace PELRILOR.Rugby.Gameplay {
    public class FieldDegradation : MonoBehaviour {
        /// <summary>
        /// Random size and intensity ranges, sharpness and trigger chance for one kind of event.
        /// </summary>
        [Serializable]
        public class DegrationEventRate
        {
            public float MinSize        = 0.2f;
            public float MaxSize        = 0.3f;

            public float MinIntensity   = 0.2f;
            public float MaxIntensity   = 1.8f;
            public float Sharpness      = 1.0f;

            public float Chance         = 1.0f;

            /// <summary>
            /// Starts from singleTime and multiplies each value by its doubleTime/singleTime ratio
            /// timePower times, so the result equals the single value times the ratio raised to
            /// that power. A ratio is 1 when either input is at or below 0.0001. For example,
            /// Chance 1.0 single and 0.5 double with timePower 3 gives 0.125; a timePower of 0 or
            /// less keeps the singleTime values.
            /// </summary>
            public DegrationEventRate(DegrationEventRate singleTime, DegrationEventRate doubleTime, int timePower)
            {
                float clampMinSize          = 1.0f;
                float clampMaxSize          = 1.0f;
                float clampMinIntensity     = 1.0f;
                float clampMaxIntensity     = 1.0f;
                float clampSharpness        = 1.0f;
                float clampChance           = 1.0f;

                this.MinSize                = singleTime.MinSize;
                this.MaxSize                = singleTime.MaxSize;
                this.MinIntensity           = singleTime.MinIntensity;
                this.MaxIntensity           = singleTime.MaxIntensity;
                this.Sharpness              = singleTime.Sharpness;
                this.Chance                 = singleTime.Chance;

                // Calculate difference for scaling constraint.
                if (doubleTime.MinSize > 0.0001f && singleTime.MinSize > 0.0001f)
                    clampMinSize            = doubleTime.MinSize / singleTime.MinSize;

                if (doubleTime.MaxSize > 0.0001f && singleTime.MaxSize > 0.0001f)
                    clampMaxSize            = doubleTime.MaxSize / singleTime.MaxSize;

                if (doubleTime.MinIntensity > 0.0001f && singleTime.MinIntensity > 0.0001f)
                    clampMinIntensity       = doubleTime.MinIntensity / singleTime.MinIntensity;

                if (doubleTime.MaxIntensity > 0.0001f && singleTime.MaxIntensity > 0.0001f)
                    clampMaxIntensity       = doubleTime.MaxIntensity / singleTime.MaxIntensity;

                if (doubleTime.Sharpness > 0.0001f && singleTime.Sharpness > 0.0001f)
                    clampSharpness          = doubleTime.Sharpness / singleTime.Sharpness;

                if (doubleTime.Chance > 0.0001f && singleTime.Chance > 0.0001f)
                    clampChance             = doubleTime.Chance / singleTime.Chance;

                // Force less than or equal to one for increasing probability.
                if (clampMinSize > 1.0001f || clampMaxSize > 1.0001f || clampMinIntensity > 1.0001f || clampMaxIntensity > 1.0001f || clampSharpness > 1.0001f || clampChance > 1.0001f) {
                    clampMinSize            = Mathf.Clamp01(clampMinSize);
                    clampMaxSize            = Mathf.Clamp01(clampMaxSize);
                    clampMinIntensity       = Mathf.Clamp01(clampMinIntensity);
                    clampMaxIntensity       = Mathf.Clamp01(clampMaxIntensity);
                    clampSharpness          = Mathf.Clamp01(clampSharpness);
                    clampChance             = Mathf.Clamp01(clampChance);
                }

                // Double conversion to a single time.
                for (int i = 0; i < timePower; ++i) {
                    this.MinSize            *= clampMinSize;
                    this.MaxSize            *= clampMaxSize;
                    this.MinIntensity       *= clampMinIntensity;
                    this.MaxIntensity       *= clampMaxIntensity;
                    this.Sharpness          *= clampSharpness;
                    this.Chance             *= clampChance;
                }
            }
        }

        [Serializable]
        public class DegradationRate
        {
            public DegrationEventRate   Footprint;
            public DegrationEventRate   Ruck;
            public DegrationEventRate   Tackle;

            /// <summary>
            /// Applies the same scaling to each of the three event kinds.
            /// </summary>
            public DegradationRate(DegradationRate singleTime, DegradationRate doubleTime, int timePower)
            {
                this.Footprint              = new DegrationEventRate(singleTime.Footprint, doubleTime.Footprint, timePower);
                this.Ruck                   = new DegrationEventRate(singleTime.Ruck, doubleTime.Ruck, timePower);
                this.Tackle                 = new DegrationEventRate(singleTime.Tackle, doubleTime.Tackle, timePower);
            }
        }

        /// <summary>
        /// Sequence run by Update: Clear clears the target in one frame, Change turns clearing off
        /// in the next, and Normal only enables the camera in frames with queued shapes.
        /// </summary>
        protected enum DegradationCameraState
        {
            Normal = 0,

            Change = 1,
            Clear  = 2
        }

        public GameObject   MeshRoot;
        public GameObject   DegradationShape;
        public Camera       DirtCamera;
        /// <summary>
        /// Pool size, and so the most events that can be queued between two Updates; any extra
        /// events are dropped.
        /// </summary>
        public int          MaxSimultaneousEvents   = 30;
        /// <summary>
        /// Half-widths of the orthographic window around OffsetX/OffsetY; with the defaults it
        /// spans -60 to 60 on both axes.
        /// </summary>
        public float        LimitX                  = 60;
        public float        LimitY                  = 60;

        public float        OffsetX;
        public float        OffsetY;

        public int          TextureWidth            = 1024;
        public int          TextureHeight           = 1024;
        public bool         GenerateOffscreenTarget = false;

        /// <summary>
        /// Weather pairs chosen by UpdateMaterialProperties; the second of each pair is the
        /// doubleTime input to the scaling.
        /// </summary>
        public DegradationRate  WetDegradation;
        public DegradationRate  WetDegradation10;
        public DegradationRate  DryDegradation;
        public DegradationRate  DryDegradation10;

        /// <summary>
        /// Rates the event handlers read. Start sets it to DryDegradation unscaled, and
        /// UpdateMaterialProperties replaces it with a scaled copy.
        /// </summary>
        [SerializeField]
        protected DegradationRate activeDegradation;

        protected DegradationCameraState   cameraState = DegradationCameraState.Clear;

        // Multiple generation.
        protected GameObject[]      dirtRenderObjects;
        protected MeshRenderer[]    dirtMeshRenderers;
        /// <summary>
        /// Per slot, x is the _Scale value and y the _Sharpness value pushed to that slot's
        /// material in Update.
        /// </summary>
        protected Vector2[]         dirtIntensities;
        /// <summary>
        /// Count of slots queued since the last Update; slots below this index are drawn.
        /// </summary>
        protected int               objectsToDraw;

        protected RenderTexture     offscreenTarget;

        /// <summary>
        /// Set by OnChangeState; the event handlers do nothing while it is false.
        /// </summary>
        protected bool autoUpdate;

        protected bool degradationEnabled = true;

        /// <summary>
        /// Orthographic projection built from the offset and half-widths with near 0.1 and far 10.
        /// It is called in each frame where the camera is enabled, so changed limits take effect
        /// without a restart.
        /// </summary>
        public void UpdateProjectionMatrix()
        {
            this.DirtCamera.projectionMatrix = Matrix4x4.Ortho(
                this.OffsetX - this.LimitX, this.OffsetX + this.LimitX,
                this.OffsetY - this.LimitY, this.OffsetY + this.LimitY, 0.1f, 10.0f);
        }

        /// <summary>
        /// Does nothing without a pitch root or a render texture, which covers the cases where
        /// degradation is disabled or GenerateOffscreenTarget is off. Otherwise it picks the wet
        /// rates in rain and the dry rates in any other weather, both scaled by the half length. It
        /// binds the texture through sharedMaterial, so every renderer sharing that material sees
        /// it.
        /// </summary>
        public void UpdateMaterialProperties()
        {
            if (this.MeshRoot == null || this.offscreenTarget == null) {
                return;
            }

            // Check we have the right constrains set.
            GameManager gameManager = GameManager.GetInstance();
            if (gameManager != null) {
                GameSettings gameSettings = gameManager.GetGameSettings();
                GameSettings.WeatherType weather = gameSettings.CurrentWeather;
                if (weather == GameSettings.WeatherType.CONDITIONS_RAIN) {
                    this.activeDegradation = new DegradationRate(this.WetDegradation, this.WetDegradation10, (int)gameSettings.CurrentHalfLength);
                }
                else {
                    this.activeDegradation = new DegradationRate(this.DryDegradation, this.DryDegradation10, (int)gameSettings.CurrentHalfLength);
                }
            }

            // Get only mesh renderers and ignore particle systems, use material.
            MeshRenderer[] renderers = this.MeshRoot.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer renderer in renderers) {
                if (renderer && renderer.sharedMaterial && renderer.sharedMaterial.HasProperty("_DegradationTex")) {
                    renderer.sharedMaterial.SetTexture("_DegradationTex", this.offscreenTarget);
                }
            }
        }

        /// <summary>
        /// The next Update clears the texture, and any shapes queued before this call are
        /// discarded.
        /// </summary>
        public void ClearDegradation()
        {
            this.cameraState            = DegradationCameraState.Clear;
            this.objectsToDraw          = 0;
        }

        public void OnPlayerStep(PlayerFootstep eventData)
        {
            if (this.autoUpdate) {
                // A Chance of 0 never triggers, since the random value is never below 0.
                if (Random.Range(0.0f, 1.0f) < this.activeDegradation.Footprint.Chance) {
                    float intensityFactor = 1.0f;
                    // Speed maps linearly between the two thresholds: with thresholds 2 and 6,
                    // speed 4 gives 0.5, and any speed at or below 2 gives an intensity of 0.
                    // Without Tunables the factor stays 1.
                    if (Tunables.GetInstance() != null)
                        intensityFactor = Mathf.Clamp01((eventData.PlayerSpeed - Tunables.GetInstance().FootprintSpeedLowerThreshold) / (Tunables.GetInstance().FootprintSpeedUpperThreshold - Tunables.GetInstance().FootprintSpeedLowerThreshold));

                    // The foot's world x and z become the mark's ground-plane coordinates.
                    TriggerDegradationEvent(
                        eventData.FootPosition.x,
                        eventData.FootPosition.z,
                        eventData.FootAngle,
                        Random.Range(this.activeDegradation.Footprint.MinSize, this.activeDegradation.Footprint.MaxSize),
                        Random.Range(this.activeDegradation.Footprint.MinIntensity, this.activeDegradation.Footprint.MaxIntensity) * intensityFactor,
                        this.activeDegradation.Footprint.Sharpness);
                }
            }
        }

        public void OnPlayerTackled(TackleStart eventData)
        {
            if (this.autoUpdate) {
                if (Random.Range(0.0f, 1.0f) < this.activeDegradation.Tackle.Chance) {
                    // Tackle and ruck marks use no rotation and no speed factor.
                    TriggerDegradationEvent(
                        eventData.Position.x,
                        eventData.Position.z,
                        0.0f,
                        Random.Range(this.activeDegradation.Tackle.MinSize, this.activeDegradation.Tackle.MaxSize),
                        Random.Range(this.activeDegradation.Tackle.MinIntensity, this.activeDegradation.Tackle.MaxIntensity),
                        this.activeDegradation.Tackle.Sharpness);
                }
            }
        }

        public void OnPlayerEnteredRuck(PlayerEnteredRuck eventData)
        {
            if (this.autoUpdate) {
                if (Random.Range(0.0f, 1.0f) < this.activeDegradation.Ruck.Chance) {
                    TriggerDegradationEvent(
                        eventData.Position.x,
                        eventData.Position.z,
                        0.0f,
                        Random.Range(this.activeDegradation.Ruck.MinSize, this.activeDegradation.Ruck.MaxSize),
                        Random.Range(this.activeDegradation.Ruck.MinIntensity, this.activeDegradation.Ruck.MaxIntensity),
                        this.activeDegradation.Ruck.Sharpness);
                }
            }
        }

        /// <summary>
        /// Takes the next pool slot, or drops the event when every slot is already queued or the
        /// pool was never built. A null slot object leaves the count unchanged. Sharpness is
        /// floored at 0.01 before being stored for Update.
        /// </summary>
        public void TriggerDegradationEvent(float x, float y, float rotation, float size, float intensity, float sharpness)
        {
            if (this.dirtRenderObjects != null && this.objectsToDraw < this.dirtRenderObjects.GetLength(0)) {
                GameObject obj  = this.dirtRenderObjects[this.objectsToDraw];
                if (obj != null) {
                    Vector3 localPosition   = obj.transform.localPosition;
                    // Keeps the slot's own local height; x goes to local x and y goes to local z.
                    obj.transform.localPosition = new Vector3(x, localPosition.y, y);
                    obj.transform.localScale    = new Vector3(size, size, size);
                    obj.transform.localRotation = Quaternion.Euler(90, rotation, 0);

                    this.dirtIntensities[this.objectsToDraw].x = intensity;
                    this.dirtIntensities[this.objectsToDraw].y = Mathf.Max(sharpness, 0.01f);

                    this.objectsToDraw++;
                }
            }
        }

        private void Start() {
            // When degradation is off, Start returns before creating the texture, the pool or any
            // event listener, and OnDestroy and Update return at once to match.
            this.degradationEnabled = GraphicsSettings.IsDegradationEnabled();

            int textureWidth = GraphicsSettings.GetDegradationTextureSize(this.TextureWidth);
            int textureHeight = GraphicsSettings.GetDegradationTextureSize(this.TextureHeight);
            if (!degradationEnabled) {
                return;
            }

            if (this.MeshRoot == null) {
                // Falls back to the first object tagged RugbyPitch when no root is assigned.
                GameObject[] rugbyPitches = GameObject.FindGameObjectsWithTag("RugbyPitch");
                if (rugbyPitches.Length > 0)
                    this.MeshRoot = rugbyPitches[0];
            }

            // Setup RenderTexture.
            if (this.GenerateOffscreenTarget) {
                if (textureWidth > 0 && textureHeight > 0) {
                    // Tries ARGBHalf, then ARGBFloat, then ARGB32, always without a depth buffer.
                    if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf)) {
                        this.offscreenTarget = new RenderTexture(textureWidth, textureHeight, 0, RenderTextureFormat.ARGBHalf);
                    }
                    else if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBFloat)) {
                        this.offscreenTarget = new RenderTexture(textureWidth, textureHeight, 0, RenderTextureFormat.ARGBFloat);
                    }
                    else {
                        this.offscreenTarget = new RenderTexture(textureWidth, textureHeight, 0, RenderTextureFormat.ARGB32);
                    }

                    // The instance id keeps texture names distinct between components.
                    this.offscreenTarget.name = "__FieldDegradation" + GetInstanceID();
                    this.DirtCamera.targetTexture = this.offscreenTarget;
                }
            }

            if (this.DegradationShape != null) {
                dirtRenderObjects    = new GameObject[MaxSimultaneousEvents];
                dirtMeshRenderers    = new MeshRenderer[MaxSimultaneousEvents];
                dirtIntensities      = new Vector2[MaxSimultaneousEvents];

                for (int i = 0; i < this.MaxSimultaneousEvents; i++)
                {
                    dirtRenderObjects[i] = (GameObject)Instantiate(DegradationShape);

                    Vector3 pos = dirtRenderObjects[i].transform.localPosition;
                    // Assigning the parent keeps the world position, so the prefab's local
                    // position is restored afterwards to apply relative to this object.
                    dirtRenderObjects[i].transform.parent = this.transform;
                    dirtRenderObjects[i].transform.localPosition = pos;

                    dirtMeshRenderers[i] = dirtRenderObjects[i].GetComponent<MeshRenderer>();
                }
            }

            UpdateProjectionMatrix();
            // Unscaled dry rates, used until UpdateMaterialProperties is called.
            this.activeDegradation = this.DryDegradation;

            // Starts the clear sequence so the first Update clears the new texture.
            ClearDegradation();

            // Handlers are registered only here. Without a DegradationShape the pool stays null
            // and TriggerDegradationEvent drops every event.
            GameEventManager.Instance.AddEventListener<GameStateChange>(OnChangeState);
            GameEventManager.Instance.AddEventListener<PlayerFootstep>(OnPlayerStep);
            GameEventManager.Instance.AddEventListener<TackleStart>(OnPlayerTackled);
            GameEventManager.Instance.AddEventListener<PlayerEnteredRuck>(OnPlayerEnteredRuck);
        }

        private void OnDestroy() {
            if (!degradationEnabled) {
                return;
            }

            // Cleanup additional Game Objects.
            if (dirtRenderObjects != null) {
                for (int i = 0; i < this.MaxSimultaneousEvents; i++) {
                    UnityEngine.Object.Destroy(this.dirtRenderObjects[i]);

                    this.dirtRenderObjects[i]   = null;
                    this.dirtMeshRenderers[i]   = null;
                }

                this.dirtRenderObjects = null;
                this.dirtMeshRenderers = null;
                this.dirtIntensities   = null;
            }

            // Unbinds the texture from the shared materials before the texture is destroyed below.
            if (this.MeshRoot != null) {
                // Clearup material references.
                MeshRenderer[] renderers = this.MeshRoot.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer renderer in renderers) {
                    if (renderer && renderer.sharedMaterial && renderer.sharedMaterial.HasProperty("_DegradationTex")) {
                        renderer.sharedMaterial.SetTexture("_DegradationTex", null);
                    }
                }
            }

            if (this.offscreenTarget != null) {
                this.offscreenTarget.Release();
                UnityEngine.Object.Destroy(this.offscreenTarget);
            }
            this.offscreenTarget = null;
            this.activeDegradation = null;
            this.MeshRoot = null;
            this.DegradationShape = null;

            // Get a direct handle on the component to cleanup it.
            if (this.DirtCamera != null) {
                this.DirtCamera.targetTexture = null;
                this.DirtCamera.enabled = false;
            }

            this.DirtCamera = null;

            // Listeners are only removed when GameEventManager.Exists() reports true.
            if (GameEventManager.Exists()) {
                GameEventManager.Instance.RemoveEventListener<GameStateChange>(OnChangeState);
                GameEventManager.Instance.RemoveEventListener<PlayerFootstep>(OnPlayerStep);
                GameEventManager.Instance.RemoveEventListener<TackleStart>(OnPlayerTackled);
                GameEventManager.Instance.RemoveEventListener<PlayerEnteredRuck>(OnPlayerEnteredRuck);
            }
        }

        private void Update() {
            if (!degradationEnabled) {
                return;
            }

            // fix, clear before rendering objects, but only once (current state to clear).
            if (this.DirtCamera != null) {
                // Clear frame: render with a solid-color clear. Change frame: switch to not
                // clearing, so later frames draw over what is already in the texture.
                if (this.cameraState == DegradationCameraState.Clear) {
                    this.DirtCamera.enabled      = true;
                    this.DirtCamera.clearFlags   = CameraClearFlags.SolidColor;
                    this.cameraState             = DegradationCameraState.Change;
                    this.UpdateProjectionMatrix();
                }
                else if (this.cameraState == DegradationCameraState.Change) {
                    this.DirtCamera.enabled      = true;
                    this.DirtCamera.clearFlags   = CameraClearFlags.Nothing;
                    this.cameraState             = DegradationCameraState.Normal;
                    this.UpdateProjectionMatrix();
                }
                else if (this.objectsToDraw > 0) {
                    this.DirtCamera.enabled      = true;
                    this.UpdateProjectionMatrix();
                }
                else {
                    this.DirtCamera.enabled      = false;
                }
            }

            if (this.dirtRenderObjects != null) {
                for (int i = 0; i < this.dirtRenderObjects.GetLength(0); i++) {
                    if (this.dirtRenderObjects[i] != null) {
                        if (i < this.objectsToDraw) {
                            // Queued slots move to the OffscreenVisible layer with their scale and
                            // sharpness; renderer.material gives each slot its own material copy,
                            // so the values do not overwrite each other. All other slots go to
                            // OffscreenHidden.
                            this.dirtRenderObjects[i].layer = LayerMask.NameToLayer("OffscreenVisible");
                            this.dirtMeshRenderers[i].material.SetFloat("_Scale", this.dirtIntensities[i].x);
                            this.dirtMeshRenderers[i].material.SetFloat("_Sharpness", this.dirtIntensities[i].y);
                        }
                        else {
                            this.dirtRenderObjects[i].layer = LayerMask.NameToLayer("OffscreenHidden");
                        }
                    }
                }
            }

            // Each queued shape is shown for this frame only, while what was rendered stays in the
            // texture as long as clearFlags is Nothing.
            this.objectsToDraw = 0;
        }

        /// <summary>
        /// Events only leave marks in scrum, ruck, maul and open play; every other state turns them
        /// off.
        /// </summary>
        private void OnChangeState(GameStateChange eventData) {
            Referee.GameState newState = eventData.NewState;

            switch (newState) {
                case Referee.GameState.Scrum:
                case Referee.GameState.Ruck:
                case Referee.GameState.Maul:
                case Referee.GameState.OpenPlay: {
                    this.autoUpdate = true;
                    break;
                }

                default: {
                    this.autoUpdate = false;
                    break;
                }
            }
        }
    }
}
