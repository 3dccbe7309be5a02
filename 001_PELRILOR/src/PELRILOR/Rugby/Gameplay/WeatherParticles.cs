using System;
using UnityEngine;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// Handles the rendering of the weather particles systems.
	/// </summary>
	public class WeatherParticles : MonoBehaviour
	{
        /// <summary>
        /// The manager that handles the selection and presentation of cameras.
        /// </summary>
        public CameraManager CameraSystem;

        /// <summary>
        /// Override for the camera used in the context of a test scene.
        /// </summary>
        public Camera TestCamera;

        /// <summary>
        /// If true, the material properties are updated every frame.
        /// </summary>
        public bool UpdateContinuous;

        /// <summary>
        /// The initial offset applied to the particles.
        /// </summary>
        public Vector3 SystemOffset = Vector3.zero;

        /// <summary>
        /// A set of data fields that define how these particles should be presented.
        /// </summary>
	    [Serializable]
		public class ParticleSetup
		{

            /// <summary>
            /// Determines where the floor is located on the y-axis.
            /// Particles don't get any closer to the floor than this spot.
            /// </summary>
            public float BoxFloor;

            /// <summary>
            /// Determines the direction and speed of the particles.
            /// </summary>
            public Vector3 ParticleVelocity = Vector3.one;

            /// <summary>
            /// Determines the size of the bounding box (x,y,z) in world space,
            /// used to contains the particles. Particles near the edges of
            /// the box will disappear, the highest density should exist near the center.
            /// </summary>
            public Vector3 BoxDimensions = Vector3.one;

            /// <summary>
            /// How far in front of the camera should the center of the bounding box be located.
            /// </summary>
            public float BoxProjectionDistance = 5.0f;

            /// <summary>
            /// How far from the camera should the particles begin to fade away if
            /// they are too close, to prevent obvious clipping.
            /// </summary>
            public float FadeStart = 1.5f;

            /// <summary>
            /// Determines how fast particles will fade in the area in front of the camera
            /// as they approach the camera.  This gets added to fade start, so a distance
            /// of 0 will result in the particles immediately turning off if they're in front
            /// of the camera.
            /// </summary>
            public float FadeDistance = 1.5f;

            /// <summary>
            /// Determines how wide the particle system is in general.  The value will
            /// fluctuate along with the velocity alignment, but this is the base/minimum size.
            /// </summary>
            public float ParticleWidth = 0.1f;

            /// <summary>
            /// Determines how long the particle system is in general.  The value will
            /// fluctuate along with the velocity alignment, but this is the base/minimum size.
            /// </summary>
            public float ParticleHeight = 1.0f;
        }

        /// <summary>
        /// A unified multiplier to alpha values on all the particle systems.
        /// </summary>
        public float WeatherIntensity = 1.0f;

        /// <summary>
        /// A multiplier to determine how much the game's wind should effect the
        /// particle velocity.  At 1.0f, the particle will move at the same speed
        /// as the wind, with a capping to the velocity defined by the WindMaxSpeed.
        /// </summary>
        public float WindEffect = 0.5f;

        /// <summary>
        /// The maximum wind speed applied to the particles, when checking against
        /// the game settings.
        /// </summary>
        public float WindMaxSpeed = 20f;

        /// <summary>
        /// If true, the particles are stretched along their velocity instead of
        /// the camera's up direction.
        /// </summary>
        public bool VelocityAligned = true;

        /// <summary>
        /// If true, use the shared material, otherwise we'll create a new material
        /// </summary>
        public bool ShareMaterial = true;

        /// <summary>
        /// A configured set of values to define how these particles will
        /// be presented in gameplay.  We have to have multiple setups
        /// to match the different camera presentation options available
        /// throughout the game.
        /// </summary>
        public ParticleSetup[] Setups = new ParticleSetup[2];

        /// <summary>
        /// The renderer that draws the particle mesh.
        /// </summary>
        protected MeshRenderer weatherRenderer;

        /// <summary>
        /// The material whose properties drive the particles.
        /// </summary>
        protected Material weatherMaterial;

        /// <summary>
        /// The setup currently used to present the particles.
        /// </summary>
        protected ParticleSetup activeSetup;

        /// <summary>
        /// Per-frame shader inputs. boxPosition is a world point. particleOffset is a fraction of
        /// the box per axis, kept within (-1, 1). The two stretch vectors are already scaled by the
        /// setup's width and height.
        /// </summary>
        protected Vector3 boxPosition = Vector3.zero;
        protected Vector3 particleOffset = Vector3.zero;
        protected Vector3 particleUp = Vector3.up;
        protected Vector3 particleRight = Vector3.right;

        /// <summary>
        /// Resets the particle positioning values.
        /// </summary>
        public void Fix()
        {
            // The offset restarts at SystemOffset, as in Start, not at zero. The material keeps
            // its old values until the next OnWillRenderObject pushes them.
            boxPosition = Vector3.zero;
            particleOffset = SystemOffset;
            particleUp = Vector3.up;
            particleRight = Vector3.right;
        }

        /// <summary>
        /// Use the current global game wind information to create a velocity
        /// value that we can apply to the particles to make them appear to be
        /// blown around by the weather.
        /// </summary>
        /// <param name="maxWindSpeed">At the maximum, apply this velocity if the wind
        /// speed exceeds it.</param>
        /// <param name="windEffect">How strongly to apply the wind speed to the particles.
        /// A value of 1.0f would result in the wind affecting the particles at the same strength as
        /// it does everything else.</param>
        public static Vector3 GetWindEffectVelocity(float maxWindSpeed, float windEffect)
        {
            // Without a GameManager the wind adds nothing. Example: wind (30, 0, 40) has magnitude
            // 50. With maxWindSpeed 20 it scales by 0.4 to (12, 0, 16), and windEffect 0.5 then
            // gives (6, 0, 8).
            GameManager gameManager = GameManager.GetInstance();
            if (gameManager != null)
            {
                Vector3 wind = gameManager.GetGameSettings().Wind;
                float currentWind = wind.magnitude;

                // Cap the magnitude of the wind to the maximum speed
                if (currentWind > maxWindSpeed)
                {
                    // normalize our current wind and multiply by the max speed
                    wind *= (maxWindSpeed / currentWind);
                }

                // Apply some effect to how it should influence the particles
                wind *= windEffect;
                return wind;
            }
            return Vector3.zero;
        }

        //for updating material property blocks when needed
        public void UpdateMaterialProperties()
        {
            // Pushes only the setup-dependent values. activeSetup must be set whenever the
            // material is, and Start and OnDestroy keep the two together. Before Start the
            // material is null and this does nothing. With ShareMaterial, the writes reach every
            // renderer using that material.
            if (weatherMaterial)
            {
                weatherMaterial.SetFloat("_MaxIntensity", WeatherIntensity);
                weatherMaterial.SetFloat("_FadeCameraStart", activeSetup.FadeStart);
                weatherMaterial.SetFloat("_FadeCameraDistance", activeSetup.FadeDistance);
                weatherMaterial.SetVector("_BoxDimensions", activeSetup.BoxDimensions);
                
            }
        }

        //for updating material property blocks when needed
        public void UpdateCameraProperties()
        {
            // Camera-dependent values, refreshed from OnWillRenderObject on each render.
            if (weatherMaterial)
            {
                weatherMaterial.SetVector("_StretchUp", particleUp);
				weatherMaterial.SetVector("_ParticleOffset", particleOffset);
                weatherMaterial.SetVector("_StretchRight", particleRight);
                weatherMaterial.SetVector("_BoxPosition", boxPosition);
            }
        }

        /// <summary>
        /// Uses the camera's position, theoretical width, and some constants for
        /// configuration to position the bounding box so we only have to render
        /// things near the camera instead of the entire world.
        /// </summary>
        private void SetBoxForCamera(Camera activeCamera)
        {
            Transform cameraTransform = activeCamera.transform;

            // particleUp is taken from the camera only when not velocity aligned; otherwise
            // DeltaUpdate sets it.
            particleRight = activeSetup.ParticleWidth * cameraTransform.right;
            if (!VelocityAligned)
            {
                particleUp = activeSetup.ParticleHeight * cameraTransform.up;
            }

            // Example: a camera at y 2 facing (0, -0.6, 0.8) with distance 5 puts the center at y
            // -1, and a BoxFloor of 0 lifts it to 0.
            boxPosition = cameraTransform.position + cameraTransform.forward * activeSetup.BoxProjectionDistance;

            // Clamp it to the floor
            if (boxPosition.y < activeSetup.BoxFloor)
            {
                boxPosition.y = activeSetup.BoxFloor;
            }
        }


		void Start()
		{
            // With no setups nothing is registered and activeSetup stays null, so the update and
            // render callbacks return at once.
            if( object.ReferenceEquals( Setups, null ) || Setups.Length == 0 )
            {
                return;
            }

            // We're doing this here since test scenes
            // won't have it already assigned.
            if (CameraSystem == null)
            {
                // If this finds none, OnWillRenderObject falls back to TestCamera, then
                // Camera.current.
                CameraSystem = Util.FindCameraManager();
            }

            // Assign our first configuration as the default
            activeSetup = Setups[0];

            particleOffset = SystemOffset;

            weatherRenderer = GetComponent<MeshRenderer>();
            if (ShareMaterial)
            {
                // sharedMaterial writes reach every renderer using that material; material gives
                // this renderer its own instance.
                weatherMaterial = weatherRenderer.sharedMaterial;
            }
            else
            {
                weatherMaterial = weatherRenderer.material;
            }

            // Make the mesh really big just to be sure it doesn't get culled
            // by Unity
            MeshFilter mf = GetComponent<MeshFilter>();
            // The box moves only through material properties, never the transform, so the mesh's
            // real bounds would not follow the camera.
            mf.mesh.bounds = new Bounds(Vector3.zero, Vector3.one * float.MaxValue);

            // These arguments must match the RemoveLateUpdate call in OnDestroy exactly.
            FrameUpdateManager.AddLateUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, DeltaUpdate, 0);
            GameEventManager.Instance.AddEventListener<CameraTransition>(OnCameraTransition);

            // Camera-dependent values are pushed later, on the first render.
            UpdateMaterialProperties();
        }

        private void OnDestroy()
        {   
            // The event manager may already be gone during teardown; Exists avoids dereferencing a
            // null Instance.
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<CameraTransition>(OnCameraTransition);
            }

            FrameUpdateManager.RemoveLateUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, DeltaUpdate, 0);

            CameraSystem = null;
            TestCamera = null;
            weatherRenderer = null;
            weatherMaterial = null;
            activeSetup = null;
        }

        /// <summary>
        /// The offset is measured in box lengths, since velocity is divided by box size. Example:
        /// velocity.y -4, BoxDimensions.y 8 and deltaTime 0.5 move y by -0.25. C# % keeps the
        /// dividend's sign, so offsets stay within (-1, 1). Every BoxDimensions component must be
        /// non-zero.
        /// </summary>
        private void DeltaUpdate( float deltaTime )
        {
            // If we don't have a setup, we shouldn't update this thing
            if( object.ReferenceEquals( activeSetup, null ) )
            {
                return;
            }

            // Update our velocity before applying our wind effect to the
            // particle position.
            Vector3 velocity = activeSetup.ParticleVelocity + 
                WeatherParticles.GetWindEffectVelocity(WindMaxSpeed, WindEffect);

            // Move the particle offset along with the particle velocity
            particleOffset.x = (particleOffset.x + (velocity.x / activeSetup.BoxDimensions.x) * deltaTime) % 1;
            particleOffset.y = (particleOffset.y + (velocity.y / activeSetup.BoxDimensions.y) * deltaTime) % 1;
            particleOffset.z = (particleOffset.z + (velocity.z / activeSetup.BoxDimensions.z) * deltaTime) % 1;
            
            if (VelocityAligned)
            {
                // Normalizing a near-zero vector gives zero and would collapse the particle
                // height, so world up is used instead.
                if (velocity.sqrMagnitude > Mathf.Epsilon)
                {
                    particleUp = activeSetup.ParticleHeight * velocity.normalized;
                }
                else
                {
                    particleUp = activeSetup.ParticleHeight * Vector3.up;
                }
            }

            // Only update this each frame if we're not using a static setup
            if (UpdateContinuous)
            {
                // Otherwise setup values reach the material only in Start and on camera
                // transitions, so WeatherIntensity edits would not show.
                UpdateMaterialProperties();
            }
        }

        /// <summary>
        /// Event - Called when object is about to be rendered. Can be used in
        /// listener to setup some material properties.
        /// </summary>
        private void OnWillRenderObject()
        {
            // If we don't have a setup, we shouldn't update this thing
            if (object.ReferenceEquals(activeSetup, null))
            {
                return;
            }

            // Unity calls this once per camera that renders the object. A CameraSystem always
            // takes priority, even when its ActiveCamera is null, and then nothing updates this
            // render.
            Camera activeCamera = null;
            if( !object.ReferenceEquals( CameraSystem, null ) )
            {
                activeCamera = CameraSystem.ActiveCamera;
            }
            else if( TestCamera != null )
            {
                activeCamera = TestCamera;
            }
            else
            {
                // Handle using Unity's current camera, which will either be an in-game
                // camera or a rendered texture camera
                activeCamera = Camera.current;
            }

            if( !object.ReferenceEquals( activeCamera, null ) )
            {
                SetBoxForCamera( activeCamera );
                UpdateCameraProperties();
            }
        }

        /// <summary>
        /// With fewer than two setups, or in low detail, the particles keep their current setup;
        /// Start sets it to Setups[0].
        /// </summary>
        private void OnCameraTransition( CameraTransition eventData )
        {
            // If we don't have at least 2 setups, or we're
            // in low quality mode, get out of here.
            if( object.ReferenceEquals( Setups, null ) ||
                Setups.Length < 2 ||
                GraphicsSettings.UseLowDetailEnvironments() )
            {
                return;
            }

            // Use the first settings for the goal kicking camera moves.
            // For all other camera moves revert back to the second settings.
            switch( eventData.Type )
            {
                // Only these three goal-kick transitions select Setups[0]. Every other type falls
                // to Setups[1], including any type added later.
                case CameraTransition.TransitionType.TransitionToConversionSetup:
                    activeSetup = Setups[0];
                    break;
                case CameraTransition.TransitionType.TransitionToGoalKick:
                    activeSetup = Setups[0];
                    break;
                case CameraTransition.TransitionType.TransitionToBallKickedAtGoal:
                    activeSetup = Setups[0];
                    break;
                default:
                    activeSetup = Setups[1];
                    break;
            }

            // Make sure the material has been updated with the new setup configuration
            UpdateMaterialProperties();
        }

    }
}
