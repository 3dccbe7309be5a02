/*
 * Runs a contested ruck through one shared object. SetupRuck records the two teams, resets the
 * per-ruck state, picks the first sweet spots and prepares the HUD meters and prompts. RuckUpdate
 * is then called each frame: it drifts each team's sweet spot, recomputes normalized ruck power
 * until the ruck is decided, and redraws the meters. SecureRuck decides the ruck once and swaps
 * possession when the defending team wins; after that the loser's meter drains and the UI fades
 * out. EndRuck clears the teams and hides the UI, so SetupRuck must run again before the next
 * RuckUpdate.
 */
using UnityEngine;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Menu;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// Ruck - handles the decision 'ruck game' when playing the ball is contested!
	/// </summary>
	public class Ruck
	{
		#region Instance

		/// <summary>
		/// The single shared instance. It is null until CreateInstance runs and becomes null again
		/// after DestroyInstance.
		/// </summary>
		private static Ruck instance = null;

		public static bool Exists()
		{
			return instance != null;
		}

		public static Ruck GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// Repeated calls keep the existing instance instead of replacing it, so state set up by
		/// SetupRuck survives.
		/// </summary>
		public static void CreateInstance()
		{
			if(instance == null)
			{
				instance = new Ruck();
			}
		}

		/// <summary>
		/// Clears the ruck's team references before dropping the instance. With no instance this
		/// only leaves it null.
		/// </summary>
		public static void DestroyInstance()
		{
			if(instance != null)
			{
				instance.ReleaseReferences();
			}

			instance = null;
		}

		#endregion
		#region Constants

		/// <summary>
		/// UpdateRuckMeter fakes a CPU team's meter only while its value is below MAX_FAKE_POWER.
		/// FakeCPURucking picks targets between the larger of MIN_FAKE_POWER and the real value,
		/// and MAX_FAKE_POWER.
		/// </summary>
		private const float MIN_FAKE_POWER = 40.0f;
		private const float MAX_FAKE_POWER = 95.0f;

		#endregion // Constants
		#region Properties

		public bool RuckExists { get; set; }
		public bool RuckDecided { get; set; }
		/// <summary>
		/// Seconds since the ruck was decided. SecureRuck sets it to 0, and RuckUpdate adds to it
		/// only while RuckDecided is true.
		/// </summary>
		public float RuckCanPlayBallDelay { get; set; }
		public bool RuckBallTaken { get; set; }

		public Team PossessionTeam { get; set; }
		public Team DefensiveTeam { get; set; }
		public Team WinningTeam { get; set; }
		public Referee Referee { get { return RugbyGame.GetInstance().Referee; } }

		public Vector3 RuckPosition { get; set; }
		public float TotalRuckTime { get; set; }

		public bool RuckBallReleased { get; set; }

		public bool BallTurnedOver { get; set; }

		#endregion // Properties
		#region Private Fields

		private float fakeCPUPower;         // The actual power felt out there
		private float newFakeCPUPower;      // The new power the cpu will fake towards
		private float fakePowerTimer;       // The timer when the fake power will try and pick the new power

		/// <summary>
		/// Seconds left before RuckUpdate picks a new target sweet spot for this team. The rate
		/// scales the per-frame lerp toward that target.
		/// </summary>
		private float sweetSpotChangeTimerPossessionTeam;
		private float sweetSpotChangeRatePossessionTeam = 1.0f;

		private float sweetSpotChangeTimerDefensiveTeam;
		private float sweetSpotChangeRateDefensiveTeam = 1.0f;

		/// <summary>
		/// Post-decision fade state: the time counted toward the meter fade delay, and the current
		/// meter and sweet spot opacities. SetupRuck resets them.
		/// </summary>
		private float ruckDecideFadeMeterDelayTimer;
		private float ruckDecidedMeterOpacity = 1.0f;
		private float ruckDecidedSweetSpotOpacity = 1.0f;

		// Sweetspots
		private Vector3 ruckSweetSpotPossessionTeam = Vector3.zero;
		public Vector3 RuckSweetSpotPossessionTeam { get { return ruckSweetSpotPossessionTeam; } }
		private Vector3 newRuckSweetSpotPossessionTeam = Vector3.zero;

		private Vector3 ruckSweetSpotDefensiveTeam = Vector3.zero;
		public Vector3 RuckSweetSpotDefensiveTeam { get { return ruckSweetSpotDefensiveTeam; } }
		private Vector3 newRuckSweetSpotDefensiveTeam = Vector3.zero;

		/// <summary>
		/// True only while SetupRuck picks the first sweet spots, so those get a 0.1 s timer and
		/// are replaced almost at once by power-based picks.
		/// </summary>
		private bool firstSweetSpot;

		#endregion // Private Fields
		#region Public Methods

		/// <summary>
		/// Gets the team's ruck sweet spot, flipping it to suit the camera and the team's direction
		/// </summary>
		/// <returns>The ruck sweet spot.</returns>
		/// <param name="team">Team.</param>
		public Vector3 GetRuckSweetSpot(Team team)
		{
			Vector3 result = Vector3.zero;

			// Any team other than PossessionTeam gets the defensive sweet spot.
			if (team == PossessionTeam)
			{
				result = ruckSweetSpotPossessionTeam;
			}
			else
			{
				result = ruckSweetSpotDefensiveTeam;
			}

			// In the END_ON camera the defensive team's z is mirrored, whatever its direction.
			// Otherwise x is mirrored for a team whose TargetDirection is -1, whether or not it
			// has possession. Example: stored (0.5, 0, -0.3) becomes (0.5, 0, 0.3) for the
			// defender in END_ON, or (-0.5, 0, -0.3) for a -1 team in another camera.
			if (GameManager.GetInstance().GetGameOptions().CurrentCameraSettings == GameSettings.CameraSettings.END_ON)
			{
				if(team != PossessionTeam)
				{
					result.z *= -1;
				}
			}
			else if(team.TargetDirection == -1)
			{
				result.x *= -1;
			}

			return result;
		}

		#endregion Public Methods
		#region Main Methods

		/// <summary>
		/// Sets up the ruck for both teams.
		/// </summary>
		/// <param name="ruckPos">The world position of the ruck.</param>
		public void SetupRuck(Vector3 ruckPos, Team possessionTeam)
		{
			// Resets per-ruck state so a previous ruck's winner, delay, timers and fades don't
			// carry over. The current sweet spot vectors themselves are not reset here.
			RuckExists = true;

			PossessionTeam = possessionTeam;
			DefensiveTeam = possessionTeam.OtherTeam;

			WinningTeam = null;
			TotalRuckTime = 0.0f;
			RuckBallReleased = false;
			RuckPosition = ruckPos;
			RuckDecided = false;
			RuckCanPlayBallDelay = 0.0f;
			RuckBallTaken = false;
			sweetSpotChangeTimerPossessionTeam = 0.0f;
			sweetSpotChangeTimerDefensiveTeam = 0.0f;
			ruckDecideFadeMeterDelayTimer = 0.0f;
			ruckDecidedMeterOpacity = 1.0f;
			ruckDecidedSweetSpotOpacity = 1.0f;
			firstSweetSpot = true;
			fakePowerTimer = 0;
			BallTurnedOver = false;

			// Calculate the momentum of the teams
			TeamMomentumManager.GetInstance().CalculateTeamsMomentum();

			// With firstSweetSpot set, both timers are 0.1 s, so RuckUpdate replaces these targets
			// almost at once. Clearing the flag makes later picks use power-scaled timers.
			CalculateNewSweetSpotPossessionTeam();
			CalculateNewSweetSpotDefensiveTeam();
			firstSweetSpot = false;

			Referee.SetupRuck();

			//Display the ruck meters for this team
		    if (PossessionTeam.IsHumanControlled)
			{
				FormationMeterManager.GetInstance().SetRuckClockEnabled(true);
				FormationMeterManager.GetInstance().SetRuckPosition(RuckPosition);

				FormationMeterManager.GetInstance().FormationPrompt.SetEnabled(true);
				FormationMeterManager.GetInstance().FormationPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_A);
				FormationMeterManager.GetInstance().FormationPrompt.SetPositionFormation(RuckPosition);
			}

			// homeIsSideOne is false when the HUD puts the home team on the right. Each team's
			// controls are added on its own HUD side.
			bool homeIsSideOne = true;
			if(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME) == GameHudViewController.Side.RIGHT)
			{
				homeIsSideOne = false;
			}


			//Update the team control prompts that will now be updating... ie. the colour
			if( Referee.PossessionTeam.IsHumanControlled ) 
			{
				if(Referee.PossessionTeam == Referee.HomeTeam)
				{		
					GameHudViewController.GetInstance().controlPromptManager.AddRuckReleaseControls(homeIsSideOne);
				}
				else
				{
					GameHudViewController.GetInstance().controlPromptManager.AddRuckReleaseControls(!homeIsSideOne);
				}
			}
		    
			//Set up the ruck meters for the steal meter
			float stealOpacity = RuckTunables.GetInstance().RuckStealOpacityBeforeBallRelase;

			//determine which score to put on which side
			if (GameHudViewController.Exists())
			{
				GameHudViewController hud = GameHudViewController.GetInstance();
				
				if( Referee.HomeTeam == PossessionTeam )
				{
					// Prep for possession team
					FormationMeterManager.GetInstance().SetMeterSideOpacity(hud.GetTeamGUISide(GameSettings.ControllerSettings.HOME), stealOpacity);

					// Prep for defensive team
					FormationMeterManager.GetInstance().SetMeterSideOpacity(hud.GetTeamGUISide(GameSettings.ControllerSettings.AWAY), 1.0f);
				}
				else
				{
					// Prep for possession team
					FormationMeterManager.GetInstance().SetMeterSideOpacity(hud.GetTeamGUISide(GameSettings.ControllerSettings.AWAY), stealOpacity);

					// Prep for defensive team
					FormationMeterManager.GetInstance().SetMeterSideOpacity(hud.GetTeamGUISide(GameSettings.ControllerSettings.HOME), 1.0f);
				}
			}
			
			// Both rucking groups enter the ruck formation, anchored at the ruck position for
			// their own side.
			PossessionTeam.RuckTeam.EnterFormation(FormationType.Ruck);
			DefensiveTeam.RuckTeam.EnterFormation(FormationType.Ruck);

			PossessionTeam.FormationLocationRig.SetFormationPosition(RuckPosition, PossessionTeam);
			DefensiveTeam.FormationLocationRig.SetFormationPosition(RuckPosition, DefensiveTeam);
		}

		/// <summary>
		/// Releases the references to the objects this instance uses.
		/// </summary>
		public void ReleaseReferences()
		{
			ReleaseEndRuckRefences();
		}

		/// <summary>
		/// Releases the end ruck refences.
		/// </summary>
		public void ReleaseEndRuckRefences()
		{
			// Clears the decision flags and team references only. After this, RuckUpdate and
			// UpdateRuckMeter would dereference null teams, so they must not run until the next
			// SetupRuck.
			RuckExists = false;
			PossessionTeam = null;
			DefensiveTeam = null;
			WinningTeam = null;
			TotalRuckTime = 0.0f;
			RuckBallReleased = false;
			RuckDecided = false;
		}

		/// <summary>
		/// Displays the meters.
		/// </summary>
		public void DisplayMeters()
		{
			// For each human-controlled team, shows its sweet spot and right-stick prompt at full
			// opacity, placed by that team's direction. It also adds offense or defense controls
			// on that team's HUD side. CPU teams get no sweet spot UI.
			FormationMeterManager.GetInstance().SetFormationTeamEnabled(FormationMeterManager.FormationMeterStatus.Ruck);
			FormationMeterManager.GetInstance().SetFormationMeterPosition(RuckPosition);

			bool homeIsSideOne = true;
			if(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME) == GameHudViewController.Side.RIGHT)
			{
				homeIsSideOne = false;
			}

			// Home team
			if( Referee.HomeTeam.IsHumanControlled ) {
				FormationMeterManager.GetInstance().HomeSweetSpot.SetEnabled(true);
				FormationMeterManager.GetInstance().HomeSweetSpot.SetPosition(RuckPosition, Referee.HomeTeam.TargetDirection);
				FormationMeterManager.GetInstance().HomeSweetSpot.SetOpacity(1.0f);

				FormationMeterManager.GetInstance().HomeFormationPrompt.SetEnabled(true);
				FormationMeterManager.GetInstance().HomeFormationPrompt.SetPositionFormationTeam(RuckPosition, Referee.HomeTeam.TargetDirection);
				FormationMeterManager.GetInstance().HomeFormationPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_RStick);
				FormationMeterManager.GetInstance().HomeFormationPrompt.SetOpacity(1.0f);

				if( Referee.PossessionTeam == Referee.HomeTeam ) {
					GameHudViewController.GetInstance().controlPromptManager.AddRuckOffenseControls(homeIsSideOne);
				}
				else {
					GameHudViewController.GetInstance().controlPromptManager.AddRuckDefenseControls(homeIsSideOne);
				}
			}

			// Away team
			if( Referee.AwayTeam.IsHumanControlled ) {

				FormationMeterManager.GetInstance().AwaySweetSpot.SetEnabled(true);
				FormationMeterManager.GetInstance().AwaySweetSpot.SetPosition(RuckPosition, Referee.AwayTeam.TargetDirection);
				FormationMeterManager.GetInstance().AwaySweetSpot.SetOpacity(1.0f);

				FormationMeterManager.GetInstance().AwayFormationPrompt.SetEnabled(true);
				FormationMeterManager.GetInstance().AwayFormationPrompt.SetPositionFormationTeam(RuckPosition, Referee.AwayTeam.TargetDirection);
				FormationMeterManager.GetInstance().AwayFormationPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_RStick);
				FormationMeterManager.GetInstance().AwayFormationPrompt.SetOpacity(1.0f);

				if( Referee.PossessionTeam == Referee.AwayTeam ) {
					GameHudViewController.GetInstance().controlPromptManager.AddRuckOffenseControls(!homeIsSideOne);
				}
				else {
					GameHudViewController.GetInstance().controlPromptManager.AddRuckDefenseControls(!homeIsSideOne);
				}
			}
		
		}

		/// <summary>
		/// Ends the ruck.
		/// </summary>
		public void EndRuck()
		{
			// State is cleared first. Then the meters and control UI are hidden and both inner
			// bars are reset to 0 before RuckEnd is fired.
			ReleaseEndRuckRefences();
			
			FormationMeterManager.GetInstance().SetFormationTeamEnabled(FormationMeterManager.FormationMeterStatus.None);
			FormationMeterManager.GetInstance().SetRuckClockEnabled(false);

			InGameHUDManager.GetInstance().HideAllControlUI();

			FormationMeterManager.GetInstance().SetInnerBarPercentage(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME), 0.0f, 1.0f);
			FormationMeterManager.GetInstance().SetInnerBarPercentage(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY), 0.0f, 1.0f);
			
			GameEventManager.Instance.FireEvent<RuckEnd>(new RuckEnd());
		}
		
		#endregion // Main Methods

		#region Private Methods

		/// <summary>
		/// Progress the ruck.
		/// </summary>
		public void RuckUpdate(float deltaTime)
		{
			// Order each frame: count down the timers and pick new targets when they expire, ease
			// the sweet spots toward their targets, and rotate the human teams' markers. Then
			// either recompute power (undecided) or count the play-ball delay (decided), and
			// finally redraw the meters.
			TotalRuckTime += deltaTime;

			sweetSpotChangeTimerPossessionTeam -= deltaTime;
			sweetSpotChangeTimerDefensiveTeam -= deltaTime;

			if(sweetSpotChangeTimerPossessionTeam <= 0)
			{
				CalculateNewSweetSpotPossessionTeam();
			}

			if(sweetSpotChangeTimerDefensiveTeam <= 0)
			{
				CalculateNewSweetSpotDefensiveTeam();
			}

			// A zero-length current spot snaps straight to its target instead of easing.
			// Vector3.Lerp clamps t to 1. Example: rate 2 at 60 fps gives t = 1/30, so the spot
			// covers about 3% of the remaining distance per frame.
			if(ruckSweetSpotPossessionTeam.sqrMagnitude > 0)
			{
				ruckSweetSpotPossessionTeam = Vector3.Lerp(ruckSweetSpotPossessionTeam, newRuckSweetSpotPossessionTeam, deltaTime * sweetSpotChangeRatePossessionTeam);
			}
			else
			{
				ruckSweetSpotPossessionTeam = newRuckSweetSpotPossessionTeam;
			}

			if(ruckSweetSpotDefensiveTeam.sqrMagnitude > 0)
			{
				ruckSweetSpotDefensiveTeam = Vector3.Lerp(ruckSweetSpotDefensiveTeam, newRuckSweetSpotDefensiveTeam, deltaTime * sweetSpotChangeRateDefensiveTeam);
			}
			else
			{
				ruckSweetSpotDefensiveTeam = newRuckSweetSpotDefensiveTeam;
			}

			// Each human team's marker turns to match the sweet spot of whichever side that team
			// is currently on.
			if(Referee.HomeTeam.IsHumanControlled)
			{
				if(Referee.HomeTeam == DefensiveTeam)
				{
					FormationMeterManager.GetInstance().HomeSweetSpot.SetRotation(ruckSweetSpotDefensiveTeam, Referee.HomeTeam.TargetDirection);
				}
				else
				{
					FormationMeterManager.GetInstance().HomeSweetSpot.SetRotation(ruckSweetSpotPossessionTeam, Referee.HomeTeam.TargetDirection);
				}
			}

			if(Referee.AwayTeam.IsHumanControlled)
			{
				if(Referee.AwayTeam == DefensiveTeam)
				{
					FormationMeterManager.GetInstance().AwaySweetSpot.SetRotation(ruckSweetSpotDefensiveTeam, Referee.AwayTeam.TargetDirection);
				}
				else
				{
					FormationMeterManager.GetInstance().AwaySweetSpot.SetRotation(ruckSweetSpotPossessionTeam, Referee.AwayTeam.TargetDirection);
				}
			}

			// The ruck steal isn't decided yet
			if(!RuckDecided )
			{
				// Only normalizes power while undecided. Deciding the ruck is left to SecureRuck.
				CalculateRuckWinner();
			}
			else
			{
				RuckCanPlayBallDelay += deltaTime;
			}

			UpdateRuckMeter(deltaTime);
		}


		/// <summary>
		/// Calculates the new sweet spot.
		/// </summary>
		public void CalculateNewSweetSpotPossessionTeam()
		{
			// The END_ON target has x in [-1, 1] and z in [0, 1]; other cameras use x in [0, 1]
			// and z in [-1, 1]. y is always 0. GetRuckSweetSpot later mirrors these per team.
			if (GameManager.GetInstance().GetGameOptions().CurrentCameraSettings == GameSettings.CameraSettings.END_ON)
			{
				newRuckSweetSpotPossessionTeam = new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(0.0f, 1.0f));		
			}
			else
			{
				newRuckSweetSpotPossessionTeam = new Vector3(Random.Range(0.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f));
			}

			if (firstSweetSpot)
			{
				sweetSpotChangeTimerPossessionTeam = 0.1f;
			}
			else
			{
				// Timer = min + (max - min) * power / 100, so a stronger team keeps its target
				// longer. Example: min 1, max 3 and NormalizedRuckPower 75 give 1 + 2 * 0.75 = 2.5
				// s.
				sweetSpotChangeTimerPossessionTeam = (RuckTunables.GetInstance().GetDifficultyTunables().RuckSweetSpotChangeTimerMax - RuckTunables.GetInstance().GetDifficultyTunables().RuckSweetSpotChangeTimerMin) * (PossessionTeam.RuckTeam.NormalizedRuckPower / 100.0f) + RuckTunables.GetInstance().GetDifficultyTunables().RuckSweetSpotChangeTimerMin;
			}

			//The greater the steal power is the slower it will move
			sweetSpotChangeRatePossessionTeam = (RuckTunables.GetInstance().GetDifficultyTunables().RuckSweetSpotChangeRateMax - RuckTunables.GetInstance().GetDifficultyTunables().RuckSweetSpotChangeRateMin)  * (1.0f - PossessionTeam.RuckTeam.NormalizedRuckPower / 100.0f ) +  RuckTunables.GetInstance().GetDifficultyTunables().RuckSweetSpotChangeRateMin;

			if(RuckTunables.GetInstance().DisplayRuckPowerInformation)
			{
				Debug.Log("NEW Off Timer: " + sweetSpotChangeTimerPossessionTeam + " Rate: " + sweetSpotChangeRatePossessionTeam );
			}
		}

		/// <summary>
		/// Calculates the new sweet spot Defensive TeaM.
		/// </summary>
		public void CalculateNewSweetSpotDefensiveTeam()
		{
			if (GameManager.GetInstance().GetGameOptions().CurrentCameraSettings == GameSettings.CameraSettings.END_ON)
			{
				newRuckSweetSpotDefensiveTeam = new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(0.0f, 1.0f));		
			}
			else
			{
				newRuckSweetSpotDefensiveTeam = new Vector3(Random.Range(0.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f));
			}

			if (firstSweetSpot)
			{
				sweetSpotChangeTimerDefensiveTeam = 0.1f;
			}
			else
			{
				// Same formula as the possession team's, but driven by DefensiveTeam's normalized
				// power.
				sweetSpotChangeTimerDefensiveTeam = (RuckTunables.GetInstance().GetDifficultyTunables().RuckSweetSpotChangeTimerMax - RuckTunables.GetInstance().GetDifficultyTunables().RuckSweetSpotChangeTimerMin) * (DefensiveTeam.RuckTeam.NormalizedRuckPower / 100.0f) + RuckTunables.GetInstance().GetDifficultyTunables().RuckSweetSpotChangeTimerMin;
			}

			//The greater the steal power is the slower it will move
			sweetSpotChangeRateDefensiveTeam = (RuckTunables.GetInstance().GetDifficultyTunables().RuckSweetSpotChangeRateMax - RuckTunables.GetInstance().GetDifficultyTunables().RuckSweetSpotChangeRateMin)  * (1.0f - DefensiveTeam.RuckTeam.NormalizedRuckPower / 100.0f ) +  RuckTunables.GetInstance().GetDifficultyTunables().RuckSweetSpotChangeRateMin;

			if(RuckTunables.GetInstance().DisplayRuckPowerInformation)
			{
				Debug.Log("NEW Def Timer: " + sweetSpotChangeTimerDefensiveTeam + " Rate: " + sweetSpotChangeRateDefensiveTeam );
			}
		}

		/// <summary>
		/// Secures the ruck.
		/// </summary>
		public void SecureRuck( Team winningTeam )
		{
			// Only the first call after SetupRuck has effect. Later calls are ignored until
			// SetupRuck clears RuckDecided.
			if( !RuckDecided )
			{
				WinningTeam = winningTeam;

				// When the defending team wins, the teams swap and the referee's possession is
				// updated. The winner's passline is reset with urgency 5 and headed by its
				// scrum-half, and RuckTurnover fires. A no-infringement state is recorded for the
				// winner unless an infringement is already committed.
				if( WinningTeam != Referee.PossessionTeam )
				{
					PossessionTeam = winningTeam;
					DefensiveTeam = winningTeam.OtherTeam;
					Referee.PossessionTeam = WinningTeam;

					// If no tactic play is chosen, a CPU team falls back to ChooseTactic. A human
					// team is left without one.
					if (!PossessionTeam.TacticLogic.ChooseTacticPlay())
					{
						if(!PossessionTeam.IsHumanControlled)
						{
							PossessionTeam.ChooseTactic();
						}
					}
					DefensiveTeam.ChooseTactic();

					winningTeam.Passline.ResetAll();
				    winningTeam.Passline.Urgency = 5.0f;
					winningTeam.Passline.SetHeadPlayer(winningTeam.GetPlayerByCurrentRole(PlayerRole.ScrumHalf));

					GameEventManager.Instance.FireEvent<RuckTurnover>(new RuckTurnover());

					if(!Referee.RulesManager.InfringementCommitted)
					{
						Referee.RulesManager.SetInfringement(RulesManager.InfringementState.None, WinningTeam, false, false);
					}
				}
				else if(!PossessionTeam.IsHumanControlled)
				{
					PossessionTeam.TacticLogic.ChooseTacticPlay();
				}

				//Update the team control prompts that will now be updating... ie. the colour
				if( Referee.PossessionTeam.IsHumanControlled ) 
				{
					bool homeIsSideOne = true;
					if(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME) == GameHudViewController.Side.RIGHT)
					{
						homeIsSideOne = false;
					}
					if(Referee.PossessionTeam == Referee.HomeTeam)
					{		
						GameHudViewController.GetInstance().controlPromptManager.AddRuckPostSecureControls(homeIsSideOne);
					}
					else
					{
						GameHudViewController.GetInstance().controlPromptManager.AddRuckPostSecureControls(!homeIsSideOne);
					}
				}

				// After any swap, PossessionTeam is the winner, so its meter is pinned at 100
				// while UpdateRuckMeter drains the loser's.
				PossessionTeam.RuckTeam.RuckingStealPower = 100;

				//determine which score to put on which side
				if( Referee.HomeTeam == WinningTeam )
				{
					FormationMeterManager.GetInstance().SetWinner(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME));

					if( Referee.HomeTeam.IsHumanControlled )
					{
						FormationMeterManager.GetInstance().HomeSweetSpot.IsWinning = true;
					}
				}
				else
				{
					FormationMeterManager.GetInstance().SetWinner(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY));

					if( Referee.AwayTeam.IsHumanControlled )
					{
						FormationMeterManager.GetInstance().AwaySweetSpot.IsWinning = true;
					}
				}


				// In the END_ON camera all button prompts are hidden once the ruck is decided.
				GameManager manager = GameManager.GetInstance();
				if(manager != null)
				{
					GameOptions options = manager.GetGameOptions();
					if(options != null && options.CurrentCameraSettings == GameSettings.CameraSettings.END_ON)
					{
						InGameHUDManager.GetInstance().HideAllButtonPrompts();
					}
				}
			
				// From here, RuckUpdate counts RuckCanPlayBallDelay instead of normalizing power,
				// and UpdateRuckMeter starts fading the UI.
				RuckDecided = true;
				RuckCanPlayBallDelay = 0.0f;
				
				// Both rucking groups are told the ruck is secured only after the teams have been
				// swapped, so each is in its final role.
				PossessionTeam.RuckTeam.SecureRuck();
				DefensiveTeam.RuckTeam.SecureRuck();

			}
		}

		/// <summary>
		/// Calculates the ruck winner.
		/// </summary>
		public void CalculateRuckWinner()
		{
			// Converts each team's TotalRuckPower into a percentage of the combined total.
			// Example: 30 and 10 give 75 and 25. A team whose power is not positive keeps its
			// previous value, and when both are zero the 0/0 division is never reached.
			float totalDiff = PossessionTeam.RuckTeam.TotalRuckPower + DefensiveTeam.RuckTeam.TotalRuckPower;
			
			if(PossessionTeam.RuckTeam.TotalRuckPower > 0)
			{
				PossessionTeam.RuckTeam.NormalizedRuckPower = PossessionTeam.RuckTeam.TotalRuckPower / totalDiff * 100;
			}

			if(DefensiveTeam.RuckTeam.TotalRuckPower > 0)
			{
				DefensiveTeam.RuckTeam.NormalizedRuckPower = DefensiveTeam.RuckTeam.TotalRuckPower / totalDiff * 100;
			}
		}

		/// <summary>
		/// Fake's the C.P.U. team rucking.
		/// </summary> 
		float FakeCPURucking(float deltaTime, float power)
		{
			// Every FakeRuckingTimer seconds, picks a new target between the larger of 40 and the
			// real value, and 95. It then eases the shown value toward that target. Example: a
			// real value of 60 draws a target in [60, 95]. The fields are shared, so there is one
			// faked value per ruck.
			fakePowerTimer -= deltaTime; 
			
			if(fakePowerTimer <= 0)
			{
				fakePowerTimer = RuckTunables.GetInstance().FakeRuckingTimer;
				// we want to fake the cpu team having high power, but making the player
				// believe it is a much worse team to display the mechanic
				newFakeCPUPower = Random.Range(Mathf.Max(MIN_FAKE_POWER, power), MAX_FAKE_POWER);
			}
			
			fakeCPUPower = Mathf.Lerp(fakeCPUPower, newFakeCPUPower, deltaTime * RuckTunables.GetInstance().FakeRuckingLerpRate);

			return fakeCPUPower;
		}

		/// <summary>
		/// Updates the ruck meter.
		/// </summary>
		public void UpdateRuckMeter(float deltaTime)
		{
			// After the decision, the loser's steal power drops by a fixed amount per call, not
			// scaled by deltaTime, and is clamped at 0.
			if(RuckDecided && DefensiveTeam.RuckTeam.RuckingStealPower > 0 )
			{
				DefensiveTeam.RuckTeam.RuckingStealPower -= RuckTunables.GetInstance().RuckLoserMeterDecaySpeed;
				if(DefensiveTeam.RuckTeam.RuckingStealPower < 0)
				{
					DefensiveTeam.RuckTeam.RuckingStealPower = 0;
				}
			}
			
			float possessionMeter = PossessionTeam.RuckTeam.RuckingStealPower;
			float defenseMeter = DefensiveTeam.RuckTeam.RuckingStealPower;
			
			// At most one side is faked per frame: the possession team if it is CPU and below 95,
			// otherwise the defending team under the same test. Only the displayed value changes;
			// the team's real steal power does not.
			if(!PossessionTeam.IsHumanControlled && possessionMeter < MAX_FAKE_POWER)
			{
				possessionMeter = FakeCPURucking(deltaTime, possessionMeter);
			}
			// Added as well so both teams will always appear to have power
			else if(!DefensiveTeam.IsHumanControlled && defenseMeter < MAX_FAKE_POWER)
			{
				defenseMeter = FakeCPURucking(deltaTime, defenseMeter);
			}
			
			// Sweet spots start fading at once. The meters wait RuckDecideFadeMeterDelay seconds,
			// and the early return also skips the bar and colour updates during that wait.
			if ( RuckDecided )
			{
				ruckDecidedSweetSpotOpacity -= deltaTime*RuckTunables.GetInstance().RuckDecidedFadeSweetSpotRate;

				if( Referee.HomeTeam.IsHumanControlled )
				{
					FormationMeterManager.GetInstance().HomeSweetSpot.SetOpacity(ruckDecidedSweetSpotOpacity);
					FormationMeterManager.GetInstance().HomeFormationPrompt.SetOpacity(ruckDecidedSweetSpotOpacity);
				}

				if( Referee.AwayTeam.IsHumanControlled )
				{
					FormationMeterManager.GetInstance().AwaySweetSpot.SetOpacity(ruckDecidedSweetSpotOpacity);
					FormationMeterManager.GetInstance().AwayFormationPrompt.SetOpacity(ruckDecidedSweetSpotOpacity);
				}


				ruckDecideFadeMeterDelayTimer += deltaTime;
				if(ruckDecideFadeMeterDelayTimer < RuckTunables.GetInstance().RuckDecideFadeMeterDelay)
				{
					return;
				}
			
				ruckDecidedMeterOpacity -= deltaTime*RuckTunables.GetInstance().RuckDecidedFadeMeterRate;

				FormationMeterManager.GetInstance().SetMeterSideOpacity(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME), ruckDecidedMeterOpacity);
				FormationMeterManager.GetInstance().SetMeterSideOpacity(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY), ruckDecidedMeterOpacity);


				// After the delay, the possession side's bar takes the fading meter opacity as its
				// last argument, while the defending side keeps its NormalizedStealPower.
				if( Referee.HomeTeam == DefensiveTeam )
				{
					FormationMeterManager.GetInstance().SetInnerBarPercentage(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME), defenseMeter, DefensiveTeam.RuckTeam.NormalizedStealPower);
					FormationMeterManager.GetInstance().SetInnerBarPercentage(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY), possessionMeter, ruckDecidedMeterOpacity);
				}
				else
				{
					FormationMeterManager.GetInstance().SetInnerBarPercentage(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME), possessionMeter, ruckDecidedMeterOpacity);
					FormationMeterManager.GetInstance().SetInnerBarPercentage(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY), defenseMeter, DefensiveTeam.RuckTeam.NormalizedStealPower);
				}
			}
			else
			{
				// determine which score to put on which side
				// Possession team
				if( Referee.HomeTeam == DefensiveTeam )
				{
					// Away is possession
					FormationMeterManager.GetInstance().SetInnerBarPercentage(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME), defenseMeter, DefensiveTeam.RuckTeam.NormalizedStealPower);
					FormationMeterManager.GetInstance().SetInnerBarPercentage(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY), possessionMeter, PossessionTeam.RuckTeam.NormalizedStealPower);						
				}
				else
				{
					// Home is possession
					FormationMeterManager.GetInstance().SetInnerBarPercentage(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME), possessionMeter, PossessionTeam.RuckTeam.NormalizedStealPower);
					FormationMeterManager.GetInstance().SetInnerBarPercentage(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY), defenseMeter, DefensiveTeam.RuckTeam.NormalizedStealPower);
				}
			}


			// Each human team's sweet spot colour follows its own team's displayed meter value.
			if( Referee.HomeTeam.IsHumanControlled )
			{
				if( Referee.HomeTeam == DefensiveTeam )
				{
					FormationMeterManager.GetInstance().HomeSweetSpot.SetColour(defenseMeter);
				}
				else
				{
					FormationMeterManager.GetInstance().HomeSweetSpot.SetColour(possessionMeter);
				}
			}

			if( Referee.AwayTeam.IsHumanControlled )
			{
				if( Referee.AwayTeam == DefensiveTeam )
				{
					FormationMeterManager.GetInstance().AwaySweetSpot.SetColour(defenseMeter);
				}
				else
				{
					FormationMeterManager.GetInstance().AwaySweetSpot.SetColour(possessionMeter);
				}
			}

		}

		#endregion // Private Methods
	}
}
