/*
 * A ground marker for a directional pass that is hidden on Awake and tinted through its model's
 * _Color shader property with colours from PassTunables.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class DirectionIndicator : MonoBehaviour
    {
        public GameObject model;
        private Camera gameplayCamera; //location for the camera that the arrow will be working with.
        
        
        public void Awake()
        {
            SetEnabled (false);
        }
        
        private void Start()
        {
            // The broadcast camera is found by object name; if the scene has no such object the
            // field stays null.
            GameObject broadcastCameraRef = GameObject.Find("BroadcastCamera");
            if (broadcastCameraRef != null)
            {
                gameplayCamera = broadcastCameraRef.GetComponent<Camera>();
            }
            SetColor(PassTunables.GetInstance().DirectionalPassDefaultColour);
        }
        
        public void SetPosition (float x, float z)
        {
            // Height is fixed at 0.2 in the parent's space; only x and z come from the caller.
            transform.localPosition = new Vector3(x, 0.2f, z);
        }
        
        public void SetEnabled(bool enable)
        {
            model.renderer.enabled = enable;
        }
        /// <summary>
        /// A locked-on indicator takes the selection colour and any other takes the default; the
        /// scale becomes a uniform 0.7 in both cases.
        /// </summary>
        public void SetupFormationIndicator(bool lockedOn)
        {
            if (lockedOn)
            {
                SetColor(PassTunables.GetInstance().DirectionalPassSelectionColour);
            }
            else
            {
                SetColor(PassTunables.GetInstance().DirectionalPassDefaultColour);
            }
            transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            
        }

        private void SetColor(Color color)
        {
            model.renderer.material.SetVector("_Color", color);
        }
    }
}
