/*
 * Scene-wide access point that HUD code uses to drive the formation widgets: the meter, the ruck
 * clock, the button prompts and the sweet-spot markers. Most methods forward directly to a single
 * widget. The one addition is ActiveStatus, which SetFormationTeamEnabled records and
 * SetInnerBarPercentage passes on so the meter picks thresholds for the current formation. The
 * static instance is set in Start and cleared in OnDestroy, so GetInstance returns null before
 * Start runs and after destruction.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay 
{
	public class FormationMeterManager : MonoBehaviour 
	{
		public enum FormationMeterStatus
		{
			Maul, Ruck, Scrum, None
		};

		public FormationMeter FormationMeter;
		public RuckClock RuckClock;
		public ButtonPrompt FormationPrompt;
		public ButtonPrompt HomeFormationPrompt;
		public ButtonPrompt HomePlayerPrompt;
		public ButtonPrompt AwayFormationPrompt;
		public ButtonPrompt AwayPlayerPrompt;
		public FormationSweetSpotHUD HomeSweetSpot;
		public FormationSweetSpotHUD AwaySweetSpot;

		/// <summary>
		/// Until SetFormationTeamEnabled is called this holds the enum default, Maul, so maul
		/// thresholds would apply.
		/// </summary>
		public FormationMeterStatus ActiveStatus {get; private set;}

		private static FormationMeterManager instance = null;
		public static FormationMeterManager GetInstance()
		{
			return FormationMeterManager.instance;
		}

		public void Start()
		{
			// A second manager that starts later replaces this reference.
			instance = this;
			HideButtonPrompts();
			HideSweetSpots();
		}
		
		private void OnDestroy()
		{
			// Cleared without checking that this object is the current instance.
			instance = null;
		}

		public void SetRuckClockEnabled( bool enabled )
		{
			this.RuckClock.SetEnabled( enabled );
		}

		//The main UI Element for which team is winning
		public void SetFormationTeamEnabled( FormationMeterStatus status )
		{
			// Stored before the switch so later percentage updates use the new formation's
			// thresholds even when the meter is turned off.
			ActiveStatus = status;
			switch( ActiveStatus ) 
			{
                case FormationMeterStatus.Maul:
                case FormationMeterStatus.Ruck:
                case FormationMeterStatus.Scrum:
                    this.FormationMeter.SetEnabled(true);
                    break;

				case FormationMeterStatus.None:
					this.FormationMeter.SetEnabled(false);
					break;
			}
		}

		//Access from Menu.GameHudViewController.cs
		public void SetFormationMeterPosition( Vector3 position )
		{
			this.FormationMeter.SetPosition( position );
		}
		
		//Access from Menu.GameHudViewController.cs
		public void SetMeterSideOpacity( Menu.GameHudViewController.Side side, float alpha )
		{
			this.FormationMeter.SetMeterSideOpacity( side, alpha );
		}

		public void SetWinner( Menu.GameHudViewController.Side side )
		{
			this.FormationMeter.SetWinningTeam( side );
		}

		//Access from Menu.GameHudViewController.cs
		public void SetInnerBarPercentage( Menu.GameHudViewController.Side side, float energy, float alpha )
		{
			// Colours depend on ActiveStatus, so SetFormationTeamEnabled should be called first.
			this.FormationMeter.SetPercentage( side, energy, alpha, this.ActiveStatus );
		}
		
		public void SetRuckRemainingTime( float time )
		{
			this.RuckClock.SetRuckRemainingTime( time );
		}

		public void IncreaseRuckTimer( float time )
		{
			this.RuckClock.IncreaseRuckTimer( time );
		}

		public void SetRuckPosition( Vector3 position )
		{
			this.RuckClock.SetPosition( position );
		}
		
		/// <summary>
		/// Start calls this and HideSweetSpots, so every prompt and both markers begin hidden.
		/// </summary>
		public void HideButtonPrompts()
		{
			FormationPrompt.SetEnabled(false);
			HomeFormationPrompt.SetEnabled(false);
			HomePlayerPrompt.SetEnabled(false);
			AwayFormationPrompt.SetEnabled(false);
			AwayPlayerPrompt.SetEnabled(false);
		}

		public void HideSweetSpots()
		{
			HomeSweetSpot.SetEnabled(false);
			AwaySweetSpot.SetEnabled(false);
		}

		/// <summary>
		/// Re-aligns every prompt, both sweet spots and the ruck clock in one call.
		/// </summary>
		public void ForceTransformUpdate()
		{
			FormationPrompt.ForceTransformUpdate();
			HomeFormationPrompt.ForceTransformUpdate();
			HomePlayerPrompt.ForceTransformUpdate();
			AwayFormationPrompt.ForceTransformUpdate();
			AwayPlayerPrompt.ForceTransformUpdate();

			// Sweet Spots
			HomeSweetSpot.ForceTransformUpdate();
			AwaySweetSpot.ForceTransformUpdate();

			// Ruck Clock
			this.RuckClock.ForceTransformUpdate();
		}
	}
}
