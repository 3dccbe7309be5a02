/*
 * Drives a player model in the screenshot tool. It caches its own local position, rotation and
 * forward vector and writes every change straight to the Transform. It also sets up the
 * level-of-detail group and shadow model and wraps the required Animator in a PlayerAnimator.
 * Initialize must run before the cached pose is read, because the caches start at zero and are
 * filled from the Transform only there; it also adds a new LODGroup. Unity's Start later caches
 * the hand bones, and the foot bones only when graphics degradation is enabled.
 */
using PELRILOR.Rugby.Gameplay;
using UnityEngine;

namespace PELRILOR.Rugby.ScreenshotTool
{
    [RequireComponent(typeof(Animator))]
    public class ScreenshotToolPlayer : MonoBehaviour 
    {
        /// <summary>
        /// Injury categories for the player.
        /// </summary>
        public enum PlayerInjuryTypes
        {
            None,
            Temporary,
            Permanent
        }

        /// <summary>
        /// Total is not a particle kind. It is the count of the kinds before it and sizes
        /// PlayerParticles in Initialize.
        /// </summary>
        public enum PlayerParticleTypes
        {
            Breath,
            Steam,

            Total
        }

        /// <summary>
        /// Stored already normalized by the TargetFacingDirectionRadians setter.
        /// </summary>
        private float targetFacingDirectionRadians = 0.0f;      // world space
        private PlayerAnimator playerAnimator;
        /// <summary>
        /// The cached pose below must stay in step with the Transform; every setter and Translate
        /// write both.
        /// </summary>
        private Vector3 localPosition;
        private Quaternion localRotation;
        private Vector3 localForward;

        public PlayerParticle[] PlayerParticles;

        private ScreenshotToolPlayer()
        {
        }

        public PlayerAnimator Animator
        {
            get { return playerAnimator; }
            set { playerAnimator = value; }
        }

        public int PlayerId
        {
            get;
            set;
        }

        public float FacingDirectionRadians 
        {
            // Reads the yaw of the cached rotation, which Unity gives in degrees, and scales it to
            // radians: a yaw of 90 gives about 1.5708.
            get { return 0.0174532922f * Rotation.eulerAngles.y; }
            // Goes through Forward, so the rotation, forward vector and Transform are all updated
            // together.
            set { Forward = Util.GetUnitVectorAtAngle( Util.NormalizeAngleRadians( value ) );  }
        }

        public float TargetFacingDirectionRadians
        {
            get { return targetFacingDirectionRadians; }
            set { targetFacingDirectionRadians = Util.NormalizeAngleRadians( value ); }
        }

        public string Name
        {
            get;
            set;
        }

        public Vector3 Position
        {
            get { return localPosition; }
            set 
            { 
                localPosition = value; 
                // Writes the local position, not the world position, so the value is relative to
                // the parent.
                transform.localPosition = localPosition;
            }
        }

        public Quaternion Rotation
        {
            get { return localRotation; }
            set 
            { 
                localRotation = value;
                // Recomputes the forward vector from the new rotation so the Forward getter stays
                // consistent with it.
                localForward = localRotation * Vector3.forward;
                this.transform.localRotation = localRotation; 
            }
        }

        public Vector3 Forward
        {
            get { return localForward; }
            set 
            {
                // Normalized first, so a non-unit vector gives the same rotation as its direction.
                // LookRotation builds the rotation with world up.
                localForward = value.normalized;
                localRotation = Quaternion.LookRotation( localForward );
                transform.localRotation = localRotation;
            }
        }

        public void Translate( Vector3 displacement )
        {
            // Transform.Translate moves in the object's own space by default. Reading
            // localPosition back afterwards keeps the cache in step with the result.
            transform.Translate( displacement );
            this.localPosition = transform.localPosition;
        }

        private Transform rightFoot;
        private Transform leftFoot;

        private float lastRightPosY;
        private float lastLeftPosY;
        private float lastRightVelocityY;
        private float lastLeftVelocityY;

        private bool lastBallState;

        private float lastDistanceWithBall;

        private float lastDistanceWithBallGained;
        public float LastDistanceWithBallGained
        {
            get { return lastDistanceWithBallGained; }
        }

        /// <summary>
        /// Builds the LODGroup's levels from the LOD range reported by Player. When the first and
        /// last LOD are the same, the shadow model child is hidden and the method returns before
        /// any LODGroup is added or fetched. When createGroup is false, the existing LODGroup on
        /// this object is reused.
        /// </summary>
        public void ComputeLodLayout(bool createGroup)
        {
            int nNumLODs = 0;
            int iFirstLOD = Player.GetFirstLOD();
            int iLastLOD = Player.GetLastLOD();
            if( iFirstLOD == iLastLOD ) 
            {
                Transform transShadowModel = transform.FindChild( "ShadowModel" );
                if( transShadowModel != null ) 
                {
                    transShadowModel.gameObject.SetActive( false );
                }
                return;
            }
            
            LOD[] aLODList = null;
            LODGroup group = null;
            if( createGroup ) 
            {
                group = gameObject.AddComponent<LODGroup>();
            } 
            else 
            {
                group = gameObject.GetComponent<LODGroup>();
            }

            // Optimized meshes are matched by child name suffix. Otherwise each LOD's renderers
            // are found under a LOD root inside the deform root.
            if( GraphicsSettings.IsMeshOptimized() ) 
            {
                // optimized meshes, likely on PS4
                for( int nLOD = iFirstLOD; nLOD <= iLastLOD; ++nLOD ) 
                {
                    // First pass: counts the LOD numbers that have at least one direct child whose
                    // name ends with this suffix, which sizes the LOD array.
                    string szLOD = "_Lod" + nLOD;
                    for( int nChild = 0; nChild < transform.childCount; ++nChild ) 
                    {
                        Transform transChild = transform.GetChild( nChild );
                        if( transChild.name.EndsWith( szLOD ) ) 
                        {
                            ++nNumLODs;
                            break;
                        }
                    }
                }
                
                aLODList = new LOD[nNumLODs];
                int nLODIdx = 0;
                for( int nLOD = iFirstLOD; nLOD <= iLastLOD; ++nLOD ) 
                {
                    // Second pass: counts this LOD's matching children, then fills a renderer
                    // array of exactly that size. LOD numbers with no match are skipped, so the
                    // slots stay packed.
                    int numRenderers = 0;
                    string szLOD = "_Lod" + nLOD;
                    for( int nChild = 0; nChild < transform.childCount; ++nChild ) 
                    {
                        Transform transChild = transform.GetChild( nChild );
                        if( transChild.name.EndsWith( szLOD ) ) 
                        {
                            ++numRenderers;
                        }
                    }

                    if( numRenderers > 0 ) 
                    {
                        int nRenderIndex = 0;
                        Renderer[] aRenderers = new Renderer[numRenderers];
                        for( int nChild = 0; nChild < transform.childCount; ++nChild ) 
                        {
                            Transform transChild = transform.GetChild( nChild );
                            if( transChild.name.EndsWith( szLOD ) ) 
                            {
                                aRenderers[nRenderIndex] = transChild.GetComponent<Renderer>();
                                ++nRenderIndex;
                            }
                        }
                        // Transition heights step down evenly by slot. With 3 LODs the thresholds
                        // are 1 - 1/3 ≈ 0.667, then ≈ 0.333, then 0, so the last level stays until
                        // the object leaves the screen.
                        aLODList[nLODIdx] = new LOD( 1.0f - ( (float)( nLODIdx + 1 ) * ( 1.0f / nNumLODs ) ), aRenderers );
                        ++nLODIdx;
                    }
                }
                
                // don't want to see the shadow model 
                Transform transShadowModel = transform.FindChild( "ShadowModel" );
                if( transShadowModel != null ) 
                {
                    transShadowModel.gameObject.SetActive( false );
                }
                
            } 
            else 
            {   // we aren't optimizing meshes ie PC, so we need to do some searching
                // Here the LOD roots and the shadow model are looked up under the deform root, not
                // among direct children.
                Transform deformRoot = Util.GetDeformRoot( gameObject );
                if( deformRoot != null ) 
                {
                    for( int nLOD = iFirstLOD; nLOD <= iLastLOD; ++nLOD ) 
                    {
                        // Counts only the LOD numbers that have a root, so the array below has no
                        // empty slots.
                        Transform lodRoot = Util.GetLODRoot( deformRoot, nLOD );
                        if( lodRoot != null ) 
                        {
                            ++nNumLODs;
                        }
                    }
                    
                    aLODList = new LOD[nNumLODs];
                    int nLODIdx = 0;
                    for( int nLOD = iFirstLOD; nLOD <= iLastLOD; ++nLOD ) 
                    {
                        Transform lodRoot = Util.GetLODRoot( deformRoot, nLOD );
                        if( lodRoot != null ) 
                        {
                            // Takes every renderer below the LOD root, including nested ones.
                            Renderer[] aRenderers = lodRoot.GetComponentsInChildren<Renderer>();
                            aLODList[nLODIdx] = new LOD( 1.0f - ( (float)( nLODIdx + 1 ) * ( 1.0f / nNumLODs ) ), aRenderers );
                            ++nLODIdx;
                        }
                    }
                    
                    // don't want to see the shadow model 
                    Transform transShadowModel = deformRoot.FindChild( "ShadowModel" );
                    if( transShadowModel != null ) 
                    {
                        transShadowModel.gameObject.SetActive( false );
                    }
                }
            }
            // Replaces whatever levels the group had and refits its bounds to the new renderers.
            group.SetLODS( aLODList );
            group.RecalculateBounds();
        }
        
        /// <summary>
        /// Looks for the shadow model under the deform root. Before turning it on, it is moved into
        /// the shadow layer; turning it off only deactivates it.
        /// </summary>
        public void SetShadowModelActive( bool active )
        {
            Transform deformRoot = Util.GetDeformRoot( this.gameObject );
            if( ( deformRoot != null ) )
            {
                Transform shadowModel = deformRoot.FindChild( "ShadowModel" );
                if (shadowModel != null)
                {
                    if (active)
                        Util.AddToShadowLayer( shadowModel.gameObject );
                        
                    shadowModel.gameObject.SetActive(active);
                }
            }
        }
        
        public void Initialize()
        {
            // Copies the current Transform into the caches; before this, the pose properties
            // return zeros.
            localPosition = transform.localPosition;
            localRotation = transform.localRotation;
            localForward = transform.forward;
            // Passes true, so a new LODGroup component is added on each call.
            ComputeLodLayout(true);

            Animator animator = GetComponent<Animator>();
            // Keeps the Animator updating even when the renderers are culled off screen.
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

            playerAnimator = new PlayerAnimator( animator );

            // set up our VFX
            PlayerParticles = new PlayerParticle[(int)PlayerParticleTypes.Total];
            for ( int i=0; i<PlayerParticles.Length; ++i)
            {
                PlayerParticles[i]=null;
            }
        }

        private void OnDestroy()
        {
            // Drops the wrapper so the Animator it holds is no longer referenced from here.
            playerAnimator = null;
        }
        
        private void Start() 
        {
            // GetBoneTransform returns null for bones the avatar lacks, so these fields can be
            // null.
            Animator animator = GetComponent<Animator>();

            RightHand = animator.GetBoneTransform( HumanBodyBones.RightHand );
            LeftHand = animator.GetBoneTransform( HumanBodyBones.LeftHand );

            // The foot bones are cached only when degradation is enabled; otherwise RightFoot and
            // LeftFoot keep whatever they held.
            if (GraphicsSettings.IsDegradationEnabled())
            {
                RightFoot = animator.GetBoneTransform(HumanBodyBones.RightFoot);
                LeftFoot = animator.GetBoneTransform(HumanBodyBones.LeftFoot);
            }
        }

        public Transform RightHand;
        public Transform LeftHand;
        public Transform RightFoot;
        public Transform LeftFoot;

        private GameEvents.PlayerFootstep footEventData = new GameEvents.PlayerFootstep();
    } // end of class ScreenshotToolPlayer
} // end of namespace PELRILOR.Rugby.ScreenshotTool
