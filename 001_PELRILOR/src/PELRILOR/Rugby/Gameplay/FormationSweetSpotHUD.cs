using UnityEngine;
using System.Diagnostics;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// A camera-facing marker whose backing colour follows the same energy thresholds as
	/// FormationMeter.
	/// </summary>
	public class FormationSweetSpotHUD : MonoBehaviour 
	{
		const float yPosition = 2f;
		const float zPositionOffset = 1.5f;
		const float maxBackingAlpha = 0.3f;
		const float maxSweetSpotAlpha = 1.0f;

		private bool updateTransforms = false;
		private bool isEnabled;
		private float currentAlpha = 1.0f;
		private Vector3 initialScale;

		public float objectScalar = 0.03f;
		public bool IsWinning{get;set;}
		public UISprite SweetSpotBacking;
		public UISprite SweetSpot;
		public Color NeutralColor = new Color( 0.1f, 0.1f, 0.1f, 1.0f );
		public Color FirstStepColor = new Color( 0.54f, 0.01f, 0.01f, 1.0f );
		public Color SecondStepColor = new Color( 0.77f, 0.73f, 0.035f, 1.0f );
		public Color ThirdStepColor = new Color( 0.5f, 0.76f, 0.08f, 1.0f );
		public Color WinningColor = new Color( 0.22f, 0.85f, 0.03f, 1.0f );
		
		/// <summary>
		/// The Conditional attribute drops calls to this unless DEBUGBUILD is defined.
		/// </summary>
		[Conditional("DEBUGBUILD")]
		public void Log(string logMessage)
		{
		}
		
		// Use this for initialization
		void Start () 
		{	
			updateTransforms = false;
			// isEnabled starts true so that SetEnabled(false) passes its equality check and
			// actually zeroes the alphas.
			isEnabled = true;
			IsWinning = false;
			SetEnabled(false);
			// Captured once as the base for distance scaling in SetScale.
			initialScale = transform.localScale;
			GameEventManager.Instance.AddEventListener<SettingsChanged>(OnSettingsChanged);
			GameEventManager.Instance.AddEventListener<GamePauseChange>(OnPauseChange);
		}

		private void OnDestroy()
		{
			this.SweetSpotBacking = null;
			this.SweetSpot = null;
			if (GameEventManager.Exists())
			{
				GameEventManager.Instance.RemoveEventListener<SettingsChanged>(OnSettingsChanged);
				GameEventManager.Instance.RemoveEventListener<GamePauseChange>(OnPauseChange);
			}
		}

		//Disables UI and if playon resumes, turns it back on
		public void SetEnabled( bool enabled )
		{
			// IsWinning is cleared on every call, even when the state does not change.
			IsWinning = false;
            // already enabled
			if(enabled == isEnabled)
			{
				return;
			}

            isEnabled = enabled;
			if(enabled)
			{
          		//This will keep it facing the camera always.
				transform.up = Camera.main.transform.up;
				transform.forward = Camera.main.transform.forward;
				SweetSpotBacking.color = this.NeutralColor;
				SweetSpotBacking.alpha = maxBackingAlpha;
				SweetSpot.alpha = maxSweetSpotAlpha;
			}
            // disable
			else
			{
				// Zeroing currentAlpha keeps SetColour from making the marker visible while
				// disabled.
				currentAlpha = 0f;
				SweetSpotBacking.alpha = currentAlpha;
				SweetSpot.alpha = currentAlpha;
			}
		}
		
		//Position it so it's closer to the ball
		public void SetPosition( Vector3 position, int targetDirection )
		{
			position.y = yPosition;
			// targetDirection is used as a sign. Example: with direction 1, z 10 becomes 8.5; with
			// -1 it becomes 11.5.
			position.z -= zPositionOffset * targetDirection;
			transform.localPosition = position;
			SetScale();
		}
		
		//Angle the widget for the attacking team facing they're scoring direction
		public void SetRotation( Vector3 direction , int targetDirection )
		{
			//We have to change the z to be in the lateral plane.
			direction.y = direction.z;
			direction.z = 0f;
			Vector3 rotationVector = transform.localRotation.eulerAngles;
			
			GameManager gm = GameManager.GetInstance();
			if( gm != null && gm.GetGameOptions() != null )
			{
				/*
				 * If it's an end on camera, 
				 * it has to point towards the lateral direction of the other team. 
				 * We can tell which direction the other team wants to score by whether 
				 * the z-component of the camera's forward vector is positive or negative.
				 * If so then we multiply the angle it calculates by -1, so the angle points in the 
				 * for the opposite direction.
				 */
				if( gm.GetGameOptions().CurrentCameraSettings == GameSettings.CameraSettings.END_ON )
				{
					rotationVector.z = Quaternion.FromToRotation( Vector3.up, direction ).eulerAngles.z;
					//This determines the direction the camera is facing and if it's different the one we established, 
					//we switch the angle from what it would be.
					if( Mathf.Sign(Camera.main.transform.forward.z) != targetDirection ) 
					{
						// Mirrors the angle across the lateral axis. Example: 30 becomes 150.
						rotationVector.z = ( 180 - Mathf.Abs( rotationVector.z ) ) * Mathf.Sign( rotationVector.z );
					}
				}
				else
				{
					// A targetDirection of -1 negates the angle for the other team.
					rotationVector.z = Quaternion.FromToRotation( Vector3.up, direction ).eulerAngles.z * targetDirection;
				}
			}
			transform.localRotation = Quaternion.Euler( rotationVector );
		}
		
		private void SetScale()
		{
			// Only the side-on camera scales by distance. Example: 20 units from the camera plane
			// gives 0.6 times the initial scale.
			if( GameManager.Exists() && GameManager.GetInstance().GetGameOptions().CurrentCameraSettings == GameSettings.CameraSettings.SIDE_ON )
			{
				Plane plane = new Plane( Camera.main.transform.forward, Camera.main.transform.position );
				float d = plane.GetDistanceToPoint( transform.localPosition );
				transform.localScale = initialScale * d * objectScalar;
			}
		}
		
		public void SetOpacity( float alpha )
		{
			if (isEnabled)
			{
				// Capped at maxBackingAlpha, 0.3.
				currentAlpha = Mathf.Min( alpha, maxBackingAlpha );
			}
			else
			{
				currentAlpha = 0f;
			}
		}
		
		public void SetColour(float energy)
		{
			if (float.IsInfinity(energy) || float.IsNegativeInfinity(energy) || float.IsNaN(energy))
			{
				energy = 0f;
			}
			
			float yellowStealRange = 0f;
			float greenStealRange = 0f;
			
			switch( FormationMeterManager.GetInstance().ActiveStatus )
			{
			case FormationMeterManager.FormationMeterStatus.Ruck:
				yellowStealRange = 100f - RuckTunables.GetInstance().RuckStealRangeYellow;
				greenStealRange = 100f - RuckTunables.GetInstance().RuckStealRangeGreen;
				break;
				
			case FormationMeterManager.FormationMeterStatus.Scrum:
				yellowStealRange = 100f - ScrumTunables.GetInstance().ScrumEnergyRangeYellow;
				greenStealRange = 100f - ScrumTunables.GetInstance().ScrumEnergyRangeGreen;
				break;
				
			case FormationMeterManager.FormationMeterStatus.Maul:
				yellowStealRange = 100f - MaulTunables.GetInstance().MaulEnergyRangeYellow;
				greenStealRange = 100f - MaulTunables.GetInstance().MaulEnergyRangeGreen;
				break;
			}
			
			// Zero energy shows the neutral backing whatever the winner.
			if( energy.EqualsFloat( 0f ) )
			{
				SweetSpotBacking.color = new Color( NeutralColor.r, NeutralColor.g, NeutralColor.b, currentAlpha ); 
			}
			else
			{
				if( IsWinning && ( FormationMeterManager.GetInstance().ActiveStatus == FormationMeterManager.FormationMeterStatus.Ruck || energy > greenStealRange ) )
				{
					SweetSpotBacking.color = new Color( WinningColor.r, WinningColor.g, WinningColor.b, currentAlpha );
				}
				else if( energy <= yellowStealRange ) 
				{
					//You can steal this bar
					SweetSpotBacking.color = new Color( FirstStepColor.r, FirstStepColor.g, FirstStepColor.b, currentAlpha );
				}
				else if( energy <= greenStealRange ) 
				{	
					//You can't quite steal this bar
					SweetSpotBacking.color = new Color( SecondStepColor.r, SecondStepColor.g, SecondStepColor.b, currentAlpha );
				}
				else
				{
					//Full energy
					SweetSpotBacking.color = new Color( ThirdStepColor.r, ThirdStepColor.g, ThirdStepColor.b, currentAlpha );
				}	
			}
			
			// The spot takes currentAlpha while it is below the 0.3 cap and jumps to full opacity
			// once it reaches it. Example: 0.2 stays 0.2, and 0.3 becomes 1.
			SweetSpot.alpha = currentAlpha < maxBackingAlpha ? currentAlpha : maxSweetSpotAlpha;
		}
		
		public void OnSettingsChanged(SettingsChanged eventData)
		{
			// Re-orientation is deferred until the game is unpaused; see OnPauseChange.
			updateTransforms = true;
		}
		
		private void OnPauseChange( GamePauseChange eventData )
		{
			if( eventData.Paused == false && updateTransforms == true)
			{
				ForceTransformUpdate();
				updateTransforms = false;
			}
		}
		
		public void ForceTransformUpdate()
		{
			transform.up = Camera.main.transform.up;
			transform.forward = Camera.main.transform.forward;
		}
	}
}
