/*
 * Positions a lineout marker relative to its parent and keeps it turned toward the main camera,
 * coloured from PlayerIndicator's user palette.
 */
using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.Gameplay
{
	public class LineoutIndicator : MonoBehaviour 
	{
		public GameObject model;
		private UnityEngine.Camera gameplayCamera;
		
		public void Awake()
		{
			SetEnabled(false);
		}
			
		void Start()
		{
			GameObject cam = GameObject.Find("BroadcastCamera");
			if(cam != null)
				gameplayCamera = cam.GetComponent<UnityEngine.Camera>();
		}
		
		public void Update()
		{
			// SetEnabled toggles only the renderer, so this runs whenever the component is
			// enabled; the forward assignment comes last and sets the final facing.
			if(this.enabled)
			{
				// Let my up be your up, your right be my right
		        this.transform.up = Camera.main.transform.up;
		        this.transform.forward = Camera.main.transform.right;
			}
		}

		
		public void SetPosition(float x, float z)
		{
			// The height above the parent is fixed at 0.2.
			this.transform.localPosition = new Vector3(x, 0.2f, z);
		}
	
		public void SetEnabled(bool enable)
		{
			model.renderer.enabled = enable;
		}
		

		public void SetupFormationIndicator(PlayerIndicator.UserIdType idType)
		{
			Color indicatorColor = PlayerIndicator.GetIndicatorColour(idType);
			// Black marks an unknown user, so the current colour is kept.
			if(indicatorColor != Color.black)
				SetColor(indicatorColor);
		}
		
		private void SetColor(Color color)
		{
			model.renderer.material.SetVector("_Color", color);
		}
		
	}
}
