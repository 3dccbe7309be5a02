/*
 * Draws a two-sided energy meter for rucks, scrums and mauls. FormationMeterManager enables it,
 * positions it, sets per-side opacity and the winner, and repeatedly passes energy to
 * SetPercentage. SetPercentage rotates each side's fill sprite according to energy, picks a colour
 * tier from the formation's tunable thresholds, and lights one of three glow sprites. Once a
 * winner is set, it is locked until SetWinningTeam(NONE) or SetEnabled(true) clears it, and
 * SetPercentage then draws that side in WinningColor. Start caches the UIPanel on the same object,
 * and SetEnabled relies on it.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay 
{
	public class FormationMeter : MonoBehaviour 
	{
		public UISprite GlowLeftSmall;
		public UISprite GlowLeftMedium;
		public UISprite GlowLeftLarge;
						
		public UISprite GlowRightSmall;
		public UISprite GlowRightMedium;
		public UISprite GlowRightLarge;
		
		public UISprite FillLeft;
		public UISprite FillRight;
		public UISprite FadeLeft;
		public UISprite FadeRight;
		public UISprite BackingLeft;
		public UISprite BackingRight;

		public UISprite PossesionArrowLeft;
		public UISprite PossesionArrowRight;
		
		public UISprite BallIcon;
		public UISprite BallIconOutline;
		
		/// <summary>
		/// Tier colours in SetPercentage: FirstStep at or below the yellow threshold, SecondStep up
		/// to the green threshold, ThirdStep above it.
		/// </summary>
		public Color FirstStepColor = new Color( 0.54f, 0.01f, 0.01f, 1.0f );
		public Color SecondStepColor = new Color( 0.77f, 0.73f, 0.035f, 1.0f );
		public Color ThirdStepColor = new Color( 0.5f, 0.76f, 0.08f, 1.0f );
		public Color ScrumMaulColor = new Color( 0.03f, 0.89f, 0.78f, 1.0f );
		public Color WinningColor = new Color( 0.22f, 0.85f, 0.03f, 1.0f );

		//How much is the left/right bars' opacities
		private float leftSideAlpha = 1f;
		/// <summary>
		/// Both side alphas become the alpha of that side's backing and tier colours, and take
		/// effect on the next SetPercentage call.
		/// </summary>
		private float rightSideAlpha = 1f;

		private float winningAlpha = 0.25f;

		/// <summary>
		/// The side SetPercentage draws in winning colours; NONE means neither side.
		/// </summary>
		private Menu.GameHudViewController.Side winningSide = Menu.GameHudViewController.Side.NONE;
		
		/// <summary>
		/// Once true, SetWinningTeam ignores any further non-NONE side.
		/// </summary>
		private bool isComplete = false;
		
		/// <summary>
		/// Fill rotation runs from 0 degrees when full to -80 when empty on the left, mirrored to
		/// +80 on the right.
		/// </summary>
		const float rotationDegreeBarFull = 0f;
		const float rotationDegreeBarEmpty = -80f;
		
		/// <summary>
		/// The meter is parked here whenever it is disabled.
		/// </summary>
		Vector3 offScreen = new Vector3(-1000f, -1000f, -1000f);
	
		UIPanel formationMeterPanel;
		
		void Start () 
		{
			this.formationMeterPanel = this.GetComponent<UIPanel>();
			SetEnabled( false );
		}
		
		void OnDestroy()
		{
			GlowLeftSmall = null;
			GlowLeftMedium = null;
			GlowLeftLarge = null;
			
			GlowRightSmall = null;
			GlowRightMedium = null;
			GlowRightLarge = null;
			
			FillLeft = null;
			FillRight = null;
			FadeLeft = null;
			FadeRight = null;
			BackingLeft = null;
			BackingRight = null;
			
			PossesionArrowLeft = null;
			PossesionArrowRight = null;
			
			BallIcon = null;
			BallIconOutline = null;
			
			formationMeterPanel = null;
		}

		public void SetPosition( Vector3 position )
		{
			// Height is always forced to 0.1, whatever the caller passes.
			position.y = 0.1f;
			this.transform.localPosition = position;
		}

		public void SetEnabled( bool enabled )
		{
			// Enabling does not move the meter back from offScreen, so a SetPosition call is still
			// needed. Tier and winning colours stay as they were until the next SetPercentage
			// call.
			if( enabled )
			{
				this.formationMeterPanel.alpha = 1f;
				//Reset state at the start of scrums and ruck
				BallIcon.alpha = 1f;
				isComplete = false;
				winningSide = Menu.GameHudViewController.Side.NONE;
				BallIconOutline.alpha = 0f;//Reset winning icon in red side
				PossesionArrowLeft.alpha = 0f;
				PossesionArrowRight.alpha = 0f;

			}
			else
			{
				this.formationMeterPanel.alpha = 0f;
				this.transform.localPosition = offScreen;
			}			
		}

		public void SetWinningTeam( Menu.GameHudViewController.Side side )
		{ 
			//Reset state at the start of rucks and scrums
			if( side == Menu.GameHudViewController.Side.NONE )
			{
				isComplete = false;
				BallIconOutline.alpha = 0f;
				winningSide = side;
			}
			//Done this way because we shouldn't change once it's been set
			else if( isComplete == false )
			{
                // The winner's arrow gets WinningColor here, but only the opposing arrow's alpha
                // is changed. For example, LEFT followed by RIGHT keeps LEFT, because the second
                // call is ignored.
                if (side == Menu.GameHudViewController.Side.LEFT)
				{
					FillLeft.color = WinningColor;
					GlowLeftLarge.color = WinningColor;
					PossesionArrowLeft.color = WinningColor;
					PossesionArrowRight.alpha = 0f;
				}
                else if (side == Menu.GameHudViewController.Side.RIGHT)
				{
					FillRight.color = WinningColor;
					GlowRightLarge.color = WinningColor;
					PossesionArrowRight.color = WinningColor;
					PossesionArrowLeft.alpha = 0f;
				}

				//Set up a winning ball.
				BallIconOutline.color = WinningColor;
				BallIconOutline.alpha = 1f;
				isComplete = true;
				winningSide = side;
			}
		}
		
		//Set how visible each of the bars should be;
		public void SetMeterSideOpacity( Menu.GameHudViewController.Side side, float alpha )
		{
			// Any other side value, such as NONE, is ignored.
			if(side == Menu.GameHudViewController.Side.LEFT )
			{
				this.leftSideAlpha = alpha;
			}
			else if(side == Menu.GameHudViewController.Side.RIGHT )
			{
				this.rightSideAlpha = alpha;
			}
		}
		
		/// <summary>
		/// Energy is read on a 0–100 scale. With RuckStealRangeYellow 30 and RuckStealRangeGreen 10
		/// the thresholds are 70 and 90, so energy 65 gives FirstStep, 80 gives SecondStep and 95
		/// gives ThirdStep. With status None both thresholds stay at 0, so energy 0 gives FirstStep
		/// and any positive energy gives ThirdStep.
		/// </summary>
		public void SetPercentage( Menu.GameHudViewController.Side side, float energy, float alpha, FormationMeterManager.FormationMeterStatus status )
		{
			// Non-finite energy becomes 0, which keeps the rotation finite and turns the fading
			// bar off.
			if (float.IsInfinity(energy) || float.IsNegativeInfinity(energy) || float.IsNaN(energy))
			{
				energy = 0f;
			}
			
			float yellowStealRange = 0f;
			float greenStealRange = 0f;
			
			switch( status )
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
				
			switch( side )
			{
				case Menu.GameHudViewController.Side.LEFT:
					float rotationDegrees = 0f;
					Vector3 rotationVector = Vector3.zero;
					// In reverse direction
					float percentageLeft = 1f - (float)( energy / 100 );
					rotationDegrees = rotationDegreeBarEmpty * percentageLeft;
					rotationVector.z = rotationDegrees;
					this.FillLeft.transform.localRotation = Quaternion.Euler ( rotationVector );
					
					//Turn off the fading bar if it's on 0
					if( energy.EqualsFloat( 0f ) )
					{
						FadeLeft.alpha = 0f;
					}

					BackingLeft.color = new Color( BackingLeft.color.r, BackingLeft.color.g, BackingLeft.color.b, leftSideAlpha );
					
					// In scrums, the arrow of a side that is not the winner is hidden on every
					// update.
					if( winningSide != Menu.GameHudViewController.Side.LEFT && status == FormationMeterManager.FormationMeterStatus.Scrum )
					{
						PossesionArrowLeft.alpha = 0f;
					}
					
					if( winningSide == Menu.GameHudViewController.Side.LEFT )
					{
						//Show winning colours.
						if( status == FormationMeterManager.FormationMeterStatus.Ruck || energy > greenStealRange ) 
						{	
							// The ball icon is left untouched during mauls.
							if( status != FormationMeterManager.FormationMeterStatus.Maul )
							{
								BallIcon.alpha = alpha;
								BallIconOutline.alpha = alpha;
							}
							FillLeft.color = WinningColor;
							FadeLeft.color = WinningColor;
							// Winning sprites use the caller's alpha directly, not leftSideAlpha.
							FillLeft.alpha = alpha;
							FadeLeft.alpha = alpha;
							
							GlowLeftMedium.alpha = 0f;
							GlowLeftLarge.alpha = 0f;
							
							GlowLeftSmall.alpha = 1f;
							GlowLeftSmall.color = new Color( WinningColor.r, WinningColor.g, WinningColor.b, alpha );
							
							break;
						}
					}
					
					if( energy <= yellowStealRange ) 
					{
						//You can steal this bar
						Color lowEnergy = new Color( FirstStepColor.r, FirstStepColor.g, FirstStepColor.b, leftSideAlpha );
						FillLeft.color = lowEnergy;
						FadeLeft.color = lowEnergy;
						
						GlowLeftMedium.alpha = 0f;
						GlowLeftLarge.alpha = 0f;
		
						GlowLeftSmall.alpha = 1f;
						GlowLeftSmall.color = new Color( lowEnergy.r, lowEnergy.g, lowEnergy.b, ( lowEnergy.a * alpha ) );
					}
					else if( energy <= greenStealRange ) 
					{
						//You can't quite steal this bar
						Color mediumEnergy = new Color( SecondStepColor.r, SecondStepColor.g, SecondStepColor.b, leftSideAlpha );
						FillLeft.color = mediumEnergy;
						FadeLeft.color = mediumEnergy;
		
						GlowLeftSmall.alpha = 0f;
						GlowLeftLarge.alpha = 0f;
		
						GlowLeftMedium.alpha = 1f;
						GlowLeftMedium.color = new Color( mediumEnergy.r, mediumEnergy.g, mediumEnergy.b, ( mediumEnergy.a * alpha ) );
					}
					else
					{
						//Full energy
						Color highEnergy = new Color( ThirdStepColor.r, ThirdStepColor.g, ThirdStepColor.b, leftSideAlpha );
						FillLeft.color = highEnergy;
						FadeLeft.color = highEnergy;

						GlowLeftSmall.alpha = 0f;
						GlowLeftMedium.alpha = 0f;
		
						GlowLeftLarge.alpha = 1f;
						GlowLeftLarge.color = new Color( highEnergy.r, highEnergy.g, highEnergy.b, ( highEnergy.a * alpha ) );
					}
					
					break;

				case Menu.GameHudViewController.Side.RIGHT:
					rotationDegrees = 0f;
					rotationVector = Vector3.zero;
					//In forward direction
					float percentageRight = 1f - (float)( energy / 100 );
					// The -1 mirrors the left side, so energy 25 gives +60 degrees.
					rotationDegrees = rotationDegreeBarEmpty * percentageRight * -1f; 
					rotationVector.z = rotationDegrees;
					this.FillRight.transform.localRotation = Quaternion.Euler ( rotationVector );
					
					//Turn off the fading bar if it's on 0
					if( energy.EqualsFloat( 0f ) )
					{
						FadeRight.alpha = 0f;
					}
					
					BackingRight.color = new Color( BackingRight.color.r, BackingRight.color.g, BackingRight.color.b, rightSideAlpha );

					if( winningSide != Menu.GameHudViewController.Side.RIGHT && status == FormationMeterManager.FormationMeterStatus.Scrum )
					{
						PossesionArrowRight.alpha = 0f;
					}

					if( winningSide == Menu.GameHudViewController.Side.RIGHT )
					{
						//Show winning colours.
						if( status == FormationMeterManager.FormationMeterStatus.Ruck || energy > greenStealRange ) 
						{			
							// Mirrors the left side's winning rules: rucks always, other
							// formations above the green threshold, and no ball icon change in
							// mauls.
							if( status != FormationMeterManager.FormationMeterStatus.Maul )
							{
								BallIcon.alpha = alpha;
								BallIconOutline.alpha = alpha;
							}
							FillRight.color = WinningColor;
							FadeRight.color = WinningColor;
							FillRight.alpha = alpha;
							FadeRight.alpha = alpha;
							
							GlowRightMedium.alpha = 0f;
							GlowRightLarge.alpha = 0f;
							
							GlowRightSmall.alpha = 1f;
							GlowRightSmall.color = new Color( WinningColor.r, WinningColor.g, WinningColor.b, alpha );
							
							break;
						}
					}

					if( energy <= yellowStealRange ) 
					{
						//You can steal this bar
						Color lowEnergy = new Color( FirstStepColor.r, FirstStepColor.g, FirstStepColor.b, rightSideAlpha );
						FillRight.color = lowEnergy;
						FadeRight.color = lowEnergy;
						
						GlowRightMedium.alpha = 0f;
						GlowRightLarge.alpha = 0f;

						GlowRightSmall.alpha = 1f;
						GlowRightSmall.color = new Color( lowEnergy.r, lowEnergy.g, lowEnergy.b, ( lowEnergy.a * alpha ) );
					}
					else if( energy <= greenStealRange ) 
					{

						//You can't quite steal this bar
						Color mediumEnergy = new Color( SecondStepColor.r, SecondStepColor.g, SecondStepColor.b, rightSideAlpha );
						FillRight.color = mediumEnergy;
						FadeRight.color = mediumEnergy;

						GlowRightSmall.alpha = 0f;
						GlowRightLarge.alpha = 0f;
						
						GlowRightMedium.alpha = 1f;
						GlowRightMedium.color = new Color( mediumEnergy.r, mediumEnergy.g, mediumEnergy.b, ( mediumEnergy.a * alpha ) );
					}
					else
					{
						//Full energy
						Color highEnergy = new Color( ThirdStepColor.r, ThirdStepColor.g, ThirdStepColor.b, rightSideAlpha );
						FillRight.color = highEnergy;
						FadeRight.color = highEnergy;

						GlowRightSmall.alpha = 0f;
						GlowRightMedium.alpha = 0f;
						
						GlowRightLarge.alpha = 1f;
						GlowRightLarge.color = new Color( highEnergy.r, highEnergy.g, highEnergy.b, ( highEnergy.a * alpha ) );
					}
					
					break;
			}
		}
	}
}
