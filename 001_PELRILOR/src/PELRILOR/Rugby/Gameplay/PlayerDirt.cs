/*
 * Tracks a 0-to-1 dirt level for one player and feeds it to the dirt shader properties of the
 * player's skinned-mesh materials. Start picks wet or dry from the weather, collects the materials
 * and subscribes to tackle and ruck events. Each event that names this player adds a wet or dry
 * amount from GraphicsTunables, and Update writes to the materials only when the level has
 * changed.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class PlayerDirt : MonoBehaviour
    {
        public GameObject MeshRoot;
        public Player DirtPlayer;
        public float DirtMultiplier = 1.0f;
        public float DirtFloor;
        /// <summary>
        /// Current dirt amount, kept within 0 to 1 by AddDirt.
        /// </summary>
        private float dirtLevel;
        /// <summary>
        /// Level last written by Update; compared each frame to detect a change.
        /// </summary>
        private float previousDirtLevel;
        private bool isWet;
        /// <summary>
        /// Per-renderer materials that have both dirt properties, packed at the front; trailing
        /// slots stay null.
        /// </summary>
        private Material[] dirtMaterials;

        public void UpdateMaterialProperties()
        {
            // Nothing to write before UpdateMeshTargets has built the array.
            if (object.ReferenceEquals(dirtMaterials, null))
            {
                return;
            }

            // When a Tunables instance exists, the inspector values of DirtMultiplier and
            // DirtFloor are replaced by the wet or dry pair from GraphicsTunables.
            if (!object.ReferenceEquals(Tunables.GetInstance(), null))
            {
                if (isWet)
                {
                    DirtMultiplier = GraphicsTunables.GetInstance().DirtWetMultiplier;
                    DirtFloor = GraphicsTunables.GetInstance().DirtWetFloor;
                }
                else
                {
                    DirtMultiplier = GraphicsTunables.GetInstance().DirtDryMultiplier;
                    DirtFloor = GraphicsTunables.GetInstance().DirtDryFloor;
                }
            }

            // Both values scale with the level: level 0.5, multiplier 2 and floor 0.4 give 1.0 and
            // 0.2.
            float multiplier = (dirtLevel * DirtMultiplier);
            float floor = (dirtLevel * DirtFloor);

            for (int index = 0; index < dirtMaterials.Length; ++index)
            {
                Material dirtMaterial = dirtMaterials[index];

                if (!object.ReferenceEquals(dirtMaterial, null))
                {
                    dirtMaterial.SetFloat("_DirtMultiplier", multiplier);
                    dirtMaterial.SetFloat("_DirtFloor", floor);
                }
            }
        }

        private void UpdateMeshTargets()
        {
            if (object.ReferenceEquals(MeshRoot, null))
            {
                return;
            }

            SkinnedMeshRenderer[] renderers = MeshRoot.GetComponentsInChildren<SkinnedMeshRenderer>();

            // Sized for every renderer, but only those that qualify are stored, so the array may
            // have null slots at its end.
            dirtMaterials = new Material[renderers.Length];

            int targetIndex = 0;

            for (int i = 0; i < renderers.Length; ++i)
            {
                SkinnedMeshRenderer renderer = renderers[i];

                // Renderers on objects named ShadowModel get no dirt.
                if (renderer == null || renderer.gameObject.name.Equals("ShadowModel"))
                {
                    continue;
                }

                // Reading Renderer.material gives this renderer its own material instance, so dirt
                // on one player does not change other players sharing the asset.
                if (renderer.material && renderer.material.HasProperty("_DirtMultiplier") && renderer.material.HasProperty("_DirtFloor"))
                {
                    dirtMaterials[targetIndex] = renderer.material;
                    ++targetIndex;
                }
            }

            for (int i = targetIndex; i < dirtMaterials.Length; ++i)
            {
                dirtMaterials[i] = null;
            }
        }

        public void AddDirt(float amount)
        {
            // Clamps to 0..1: 0.9 + 0.3 gives 1.0, and 0.2 - 0.5 gives 0; the materials are
            // updated later by Update.
            float newLevel = System.Math.Min(System.Math.Max((dirtLevel + amount), 0.0f), 1.0f);

            dirtLevel = newLevel;
        }

        private void Start()
        {
            if(MeshRoot != null && 
               DirtPlayer == null)
            {
                // Falls back to a Player on MeshRoot only when none was assigned.
                DirtPlayer = MeshRoot.GetComponent<Player>();
            }

            // Without a GameManager, isWet keeps its default of false.
            GameManager instance = GameManager.GetInstance();

            if(instance != null)
            {
                GameSettings settings = instance.GetGameSettings();
                GameSettings.WeatherType weatherType = settings.CurrentWeather;

                if (weatherType == GameSettings.WeatherType.CONDITIONS_RAIN)
                {
                    isWet = true;
                }
                else
                {
                    isWet = false;
                }
            }

            // Materials must be collected before UpdateMaterialProperties, which returns early
            // while the array is null.
            UpdateMeshTargets();

            UpdateMaterialProperties();

            GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.TackleStart>(OnPlayerTackled);
            GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.PlayerEnteredRuck>(OnPlayerEnteredRuck);
        }

        void OnDestroy()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.PlayerEnteredRuck>(OnPlayerEnteredRuck);
                GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.TackleStart>(OnPlayerTackled);
            }

            if (!object.ReferenceEquals(dirtMaterials, null))
            {
                for (int i = 0; i < dirtMaterials.Length; ++i)
                {
                    dirtMaterials[i] = null;
                }
            }

            dirtMaterials = null;
            MeshRoot = null;
            DirtPlayer = null;
        }

        protected void OnPlayerTackled(PELRILOR.Rugby.GameEvents.TackleStart eventData)
        {
            if (object.ReferenceEquals(DirtPlayer, null))
            {
                return;
            }

            // Both the tackled player and the tackler gain dirt.
            if (DirtPlayer.PlayerId == eventData.TackleeId ||
                DirtPlayer.PlayerId == eventData.TacklerId)
            {
                if (isWet)
                {
                    AddDirt(GraphicsTunables.GetInstance().DirtAddedForTackleWet);
                }
                else
                {
                    AddDirt(GraphicsTunables.GetInstance().DirtAddedForTackleDry);
                }
            }
        }

        protected void OnPlayerEnteredRuck(PELRILOR.Rugby.GameEvents.PlayerEnteredRuck eventData)
        {
            if (object.ReferenceEquals(DirtPlayer, null))
            {
                return;
            }
            
            if (DirtPlayer.PlayerId == eventData.PlayerId)
            {
                if (isWet)
                {
                    AddDirt(GraphicsTunables.GetInstance().DirtAddedForRuckWet);
                }
                else
                {
                    AddDirt(GraphicsTunables.GetInstance().DirtAddedForRuckDry);
                }
            }
        }

        private void Update()
        {
            // Since previousDirtLevel starts at 0, nothing is written until the level moves away
            // from 0.
            if(!Extensions.EqualsFloat(previousDirtLevel, dirtLevel))
            {
                UpdateMaterialProperties();

                previousDirtLevel = dirtLevel;
            }
        }
    }
}
