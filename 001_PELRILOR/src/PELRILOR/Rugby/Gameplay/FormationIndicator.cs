/*
 * A coloured marker floated above a player's formation spot, tinted with the controlling user's
 * indicator colour and dimmed when inactive. SetupFormationIndicator shows the marker and picks
 * the colour, and SetActive later changes only the alpha. Update turns it each frame to follow the
 * main camera while the component is enabled.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class FormationIndicator : MonoBehaviour
    {
        public GameObject model;
        
        private Camera gameplayCamera; //location for the camera that the arrow will be working with.
        
        private const float ACTIVE_ALPHA = 1.0f;
        private const float INACTIVE_ALPHA = 0.4f;
        
        /// <summary>
        /// Last colour applied, kept so that SetActive can reapply it with a new alpha.
        /// </summary>
        private Color Color;

        public PlayerIndicator.UserIdType UserID
        {
            get;
            set;
        }
        
        public Team Team 
        {
            get;
            set;
        }
        
        public void Awake()
        {
            SetEnabled (false);
        }

        private void Start()
        {
            GameObject broadcastCameraRef = GameObject.Find("BroadcastCamera");
            if (broadcastCameraRef != null)
            {
                gameplayCamera = broadcastCameraRef.GetComponent<Camera>();
            }
        }

        public void OnDestroy()
        {
            Team = null;
            model = null;
            gameplayCamera = null;
        }
        
        public void Update()
        {
            if(enabled)
            {
                transform.up = Camera.main.transform.up;
                transform.forward = Camera.main.transform.right;
            }
        }
        
        public void SetFormationPosition (float x, float z)
        {
            // Sits at height 2.2 and is shifted half a unit against the team's TargetDirection, so
            // with direction 1 a z of 10 becomes 9.5. Team must be set before this is called.
            transform.localPosition = new Vector3(x, 2.2f, z - (0.5f * Team.TargetDirection));
        }
		
		public void SetFormationPositionNoOffset (float x, float z)
		{
			transform.localPosition = new Vector3(x, 2.2f, z);
		}
        
        public void SetEnabled(bool enabled)
        {
            model.renderer.enabled = enabled;
        }

        public void SetupFormationIndicator(PlayerIndicator.UserIdType idType, bool isActive)
        {
            SetEnabled(true);
            UserID = idType;
            Color color = PlayerIndicator.GetIndicatorColour(idType);
            // Black is treated as no colour, and in that case the previous colour and alpha are
            // kept.
            if (color != Color.black)
            {
                SetColor(color, isActive);
            }
        }
        
        public void SetActive(bool isActive)
        {
            SetColor (Color, isActive);
        }

        private void SetColor(Color color, bool isActive)
        {
            Color = color;
            // Alpha is written into the stored copy as well, so a later SetActive starts from this
            // colour with alpha 1 or 0.4.
            if (isActive)
            {
                Color.a = ACTIVE_ALPHA;
            }
            else
            {
                Color.a = INACTIVE_ALPHA;
            }
            model.renderer.material.SetVector("_Color", Color);
        }
    }
}
