/*
 * Gives goal-post flags and pads their texture, loading each kind from Resources once and sharing
 * it with the rest. In Start, the first instance of each kind becomes primary and starts an
 * asynchronous load; the kind is told apart by whether the object name contains "flag". Later
 * instances of the same kind only mark themselves as loading. Update then polls: the primary takes
 * the loaded asset, and the others copy the primary's texture once it appears. UpdateMaterial then
 * applies the texture, and the primaries live in static fields shared by all instances.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class BoundaryFlag : MonoBehaviour
    {
        public Material FlagMaterial;
        public Texture2D FlagTexture;
        private Vector3 displacement = Vector3.zero;

        MeshRenderer effectMesh = null;

        bool flagLoaded = false;

        bool loadingInProgress = false;
        /// <summary>
        /// Set once in Start, and only a primary issues a Resources request.
        /// </summary>
        bool isPrimary = false;
        bool isFlag = false;

        ResourceRequest flagAsync = null;

        /// <summary>
        /// There is at most one primary per kind across all instances, and OnDestroy clears both of
        /// these fields.
        /// </summary>
        static BoundaryFlag primaryPad = null;
        static BoundaryFlag primaryFlag = null;

        public void UpdateMaterial()
        {
            if (effectMesh == null)
            {
                return;
            }

            if (FlagMaterial != null && FlagTexture != null)
            {
                // The material usually comes from sharedMaterials, so changing its texture changes
                // every renderer that shares that material.
                FlagMaterial.SetTexture("_MainTex", FlagTexture);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (loadingInProgress)
            {
                if (isPrimary)
                {
                    if (flagAsync.isDone)
                    {
                        if (flagAsync != null)
                        {
                            FlagTexture = flagAsync.asset as Texture2D;
                        }

                        flagAsync = null;
                        loadingInProgress = false;
                        UpdateMaterial();
                    }
                }
                else
                {
                    // Non-primaries keep polling each frame until their primary's texture is
                    // non-null; if no primary of their kind exists, they stay in the loading
                    // state.
                    if (isFlag && primaryFlag != null)
                    {
                        if (primaryFlag.FlagTexture != null)
                        {
                            FlagTexture = primaryFlag.FlagTexture;
                            loadingInProgress = false;
                            UpdateMaterial();
                        }
                    }
                    else if (!isFlag && primaryPad != null)
                    {
                        if (primaryPad.FlagTexture != null)
                        {
                            FlagTexture = primaryPad.FlagTexture;
                            loadingInProgress = false;
                            UpdateMaterial();
                        }
                    }
                }
            }
        }

        void Start()
        {
            // The match is case-sensitive: a name containing "Flag" but not "flag" is treated as a
            // pad.
            if (gameObject.name.Contains("flag"))
            {
                isFlag = true;
            }
            else
            {
                isFlag = false;
            }

            // Depends on Start order: whichever instance starts first claims the primary slot for
            // its kind.
            if (isFlag && primaryFlag == null)
            {
                primaryFlag = this;
                isPrimary = true;
            }
            else if (!isFlag && primaryPad == null)
            {
                primaryPad = this;
                isPrimary = true;
            }
            else
            {
                isPrimary = false;
            }

            effectMesh = GetComponent<MeshRenderer>();

            StadiumData stadium = null;
            if (RugbyGame.Exists())
            {
                stadium = RugbyGame.GetInstance().Referee.Stadium;
            }

            if (effectMesh != null && FlagMaterial == null)
            {
                if (effectMesh.sharedMaterials.Length > 0)
                {
                    FlagMaterial = effectMesh.sharedMaterials[0];
                }
            }

            // An already assigned texture skips loading entirely, leaving loadingInProgress false
            // so that Update does nothing.
            if (FlagTexture == null)
            {

                // Without a running game, the id stays 0, which loads Flag00 or Pad00.
                int goalPostPadId = 0;
                if (stadium != null)
                {
                    goalPostPadId = stadium.GoalPostPadId;
                }

                loadingInProgress = true;
                if(isPrimary)
                {
                    if (isFlag)
                    {
                        // D2 pads the id to two digits; for example, id 3 gives
                        // Artwork/Environments/Goalposts/Flag03.
                        flagAsync = Resources.LoadAsync(
                            string.Format("Artwork/Environments/Goalposts/Flag{0:D2}", goalPostPadId),
                            typeof(Texture2D));
                    }
                    else
                    {
                        flagAsync = Resources.LoadAsync(
                            string.Format("Artwork/Environments/Goalposts/Pad{0:D2}", goalPostPadId),
                            typeof(Texture2D));
                    }
                    flagLoaded = true;
                }
            }
        }

        private void OnDestroy()
        {
            if(flagLoaded && FlagTexture != null)
            {
                flagLoaded = false;
            }
            FlagTexture = null;
            FlagMaterial = null;
            effectMesh = null;
            flagAsync = null;
            primaryFlag = null;
            primaryPad = null;
        }
    }
}
