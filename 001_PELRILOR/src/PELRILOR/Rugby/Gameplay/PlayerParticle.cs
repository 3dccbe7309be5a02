using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// The base class for most particles.  Please call base.Start() and base.OnDestroy() when overriding these two methods.
    /// </summary>
    public class PlayerParticle : MonoBehaviour
    {
        /// <summary>
        /// To use a different transform for matching particle position, set this variable.
        /// </summary>
        public Transform EmitterTransform;
        protected ParticleSystem playerParticles;
        protected ParticleSystem.Particle[] tempParticles;

        public float WindEffect = 0.1f;
        public float WindMaxSpeed = 20.0f;
        public float WindAccelerationConstant = 0.01f;
        public float WindAccelerationLinear = 0.1f;
        public Vector3 NeutralAirVelocity = Vector3.zero;

        protected bool particlesEnabled;

        /// <summary>
        /// True only if this instance was enabled and particles are allowed globally.
        /// </summary>
        public bool ParticlesEnabled
        {
            get
            {
                return particlesEnabled && GloballyEnabled();
            }
        }

        public virtual void DisableParticles()
        {
            if (playerParticles != null)
            {
                playerParticles.Stop(true);
            }

            particlesEnabled = false;
        }

        /// <summary>
        /// Plays only when going from disabled to enabled. The flag is set even with no system or
        /// when globally disabled, and a later call will not play.
        /// </summary>
        public virtual void EnableParticles()
        {
            if (!particlesEnabled && playerParticles != null && GloballyEnabled())
            {
                playerParticles.Play(true);
            }

            particlesEnabled = true;
        }

        public virtual bool GloballyEnabled()
        {
            return DebugFlags.GetInstance().ShowPlayerParticles && GraphicsSettings.AreParticlesEnabled();
        }

        /// <summary>
        /// Driven by FrameUpdateManager instead of Unity's Update. Nothing runs while particles are
        /// disabled globally.
        /// </summary>
        public virtual void DeltaUpdate(float deltaTime)
        {
            if(!GloballyEnabled())
            {
                return;
            }

            ApplyWind(deltaTime);

            if (EmitterTransform != null)
            {
                transform.localPosition = EmitterTransform.position;
            }
        }

        /// <summary>
        /// Clears live particles so nothing from before the transition is still showing after it.
        /// </summary>
        public void OnTransitionMidpoint(PELRILOR.Rugby.GameEvents.GameplayTransitionMidpoint eventData)
        {
            if(playerParticles)
            {
                playerParticles.Clear(true);
            }
        }

        /// <summary>
        /// Subclasses must call this first, because playerParticles and the buffer are set up here.
        /// </summary>
        protected virtual void Start()
        {
            playerParticles = GetComponent<ParticleSystem>();

            if(playerParticles == null)
            {
                playerParticles = GetComponentInChildren<ParticleSystem>();
            }

            if(playerParticles != null)
            {
                // The buffer is sized once, so a later rise in maxParticles is not seen.
                tempParticles = new ParticleSystem.Particle[playerParticles.maxParticles];
            }

            GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.GameplayTransitionMidpoint>(OnTransitionMidpoint);

            FrameUpdateManager.AddUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, DeltaUpdate, 0);
        }

        protected virtual void OnDestroy()
        {
            FrameUpdateManager.RemoveUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, DeltaUpdate, 0);

            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.GameplayTransitionMidpoint>(OnTransitionMidpoint);
            }

            EmitterTransform = null;
            playerParticles = null;
            tempParticles = null;
        }

        #region Private member functions

        /// <summary>
        /// Moves each particle's velocity toward the wind velocity. Each step is deltaTime *
        /// (linear * gap + constant) along the gap. Example: gap 10, deltaTime 0.02 gives 0.02 *
        /// (0.1 * 10 + 0.01) = 0.0202.
        /// </summary>
        protected void ApplyWind(float deltaTime)
        {
            if (playerParticles == null)
            {
                return;
            }

            Vector3 windVelocity = WeatherParticles.GetWindEffectVelocity(WindMaxSpeed, WindEffect) + NeutralAirVelocity;

            // Retrieve our current set of particles so we can apply some wind movement to them.
            int count = playerParticles.GetParticles(tempParticles);

            for (int i = 0; i < count; i++)
            {
                // imagine a flag in the wind.  So.  We are accelerating the particle velocities *toward* the wind speed.
                Vector3 fromVector = windVelocity - tempParticles[i].velocity;
                float fromVectorMagnitude = fromVector.magnitude;

                // If we are at or near zero, don't accelerate.
                if (fromVectorMagnitude <= float.Epsilon)
                {
                    continue;
                }

                // We want to accelerate fast at first, slowing down as we approach the vector end velocity.
                // we have now created "drag."
                float accelerateValue = (WindAccelerationLinear * fromVectorMagnitude) + WindAccelerationConstant;
                Vector3 addVelocity = fromVector * (deltaTime * accelerateValue / fromVectorMagnitude);
                tempParticles[i].velocity += addVelocity;
            }

            // Only the particles read above are written back.
            playerParticles.SetParticles(tempParticles, count);
        }

        #endregion
    }
}
