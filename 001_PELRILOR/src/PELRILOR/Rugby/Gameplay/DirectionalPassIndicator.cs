/*
 * A marker that shows a pass target's player number. It is coloured from PassTunables according to
 * its selection state and turned each frame to follow the main camera. SetEnabled toggles the
 * component itself as well as both renderers, so the per-frame turning runs only while the marker
 * is shown.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class DirectionalPassIndicator : MonoBehaviour
    {
        public TextMesh playerNumber;
        public Color numberColor = Color.white;
        public GameObject model;
        private Camera gameplayCamera; //location for the camera that the arrow will be working with.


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


        
        public void Update()
        {
            if(enabled)
            {
                // Reads Camera.main every frame, so a camera tagged as main must exist while the
                // marker is enabled.
                transform.up = Camera.main.transform.up;
                transform.forward = Camera.main.transform.right;
            }
        }
        
        public void SetPosition (float x, float z)
        {
            // Height is fixed at 0.2; x and z come from the caller.
            transform.localPosition = new Vector3(x, 0.2f, z);
        }

        public void SetEnabled(bool enable)
        {
            this.enabled = enable;
            model.renderer.enabled = enable;
            playerNumber.renderer.enabled = enable;
        }
        public void SetupPassIndicator()
        {
            SetColor(PassTunables.GetInstance().DirectionalPassDefaultColour);
            transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            
        }

        /// <summary>
        /// Confirmed counts only when selected: selected and confirmed uses the confirmed colour,
        /// selected alone uses the selection colour, and anything else uses the default.
        /// </summary>
        public void SetSelected(bool selected, bool confirmed)
        {
            if (selected && confirmed)
            {
                SetColor(PassTunables.GetInstance().DirectionalPassConfirmedColour);
            }
            else if (selected)
            {
                SetColor(PassTunables.GetInstance().DirectionalPassSelectionColour);
            }
            else 
            {
                SetColor(PassTunables.GetInstance().DirectionalPassDefaultColour);
            }
        }

        public void SetPlayerNumber(string number)
        {
            playerNumber.text = number;
        }

        private void SetColor(Color color)
        {
            // The number text always uses numberColor, whatever colour the model is given.
            model.renderer.material.SetVector("_Color", color);
            playerNumber.renderer.material.SetColor("_Color", numberColor);
        }
    }
    
}
