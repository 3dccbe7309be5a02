/*
 * Decides whether the ball, or the player carrying it, has left the field, and turns that into a
 * referee stoppage. Update checks the ball position first, then the carrier's feet, then a loose
 * ball stuck above or below the ground. Each check stops once BallOutOfBounds is set, and nothing
 * in this class sets it back to false. Side exits are snapped onto the sideline and clamped to
 * ScrumLimit, stored in OutOfBoundsPosition and referee.NextActionPosition, and then lead to a
 * lineout, a scrum or advantage. Exits at either end go through HandleOutOfGoalBounds, which a
 * subclass can override, and which picks a scrum or a 22 drop-out.
 */
using UnityEngine;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.Menu;

namespace PELRILOR.Rugby.Gameplay
{
	public class OutOfBoundsHelper
	{
		/// <summary>
		/// The bounds are compared with absolute coordinates, so each one applies to both halves: z
		/// runs from end to end, with its sign picking the ToLeft or ToRight end, and x runs across
		/// the field. An |z| beyond this value is past the end in either direction.
		/// </summary>
		private const float BallDeadGoalLine = 64.15f;
		/// <summary>
		/// Beyond this |z|, a sideline exit counts as an exit at that end rather than a lineout.
		/// </summary>
		private const float GeneralPlayLine = 49.82f;
		/// <summary>
		/// Beyond this |x| a point is in touch; the stored lineout and touch positions are set to
		/// exactly plus or minus this value.
		/// </summary>
		private const float SideLine = 31.82f;
		/// <summary>
		/// Clamp for the z of a lineout or touch mark, and the distance from z = 0 of a scrum set
		/// after the ball goes dead at an end.
		/// </summary>
		private const float ScrumLimit = 44.82f;
		/// <summary>
		/// Clamp for the x of a scrum set after the ball goes dead at an end.
		/// </summary>
		private const float ClosePlayLine = 26.82f;

		/// <summary>
		/// Seconds a loose ball has stayed nearly still outside its normal height range; it is
		/// reset whenever that condition breaks or while the ball is out.
		/// </summary>
		private float bizarreCounter;

		/// <summary>
		/// Looked up from the game singleton on every access, so this helper keeps no referee
		/// reference of its own.
		/// </summary>
		private Referee referee
		{
			get { return RugbyGame.GetInstance ().Referee; }
		}

		/// <summary>
		/// Latched flag: every check below returns early or is skipped once it is true.
		/// </summary>
		public bool BallOutOfBounds { get; set; }

		/// <summary>
		/// Ground-level (y = 0) spot of the exit; the scrum closure in HandleOutOfGoalBounds reads
		/// it when that closure runs.
		/// </summary>
		public Vector3 OutOfBoundsPosition { get; set; }

		public OutOfBoundsHelper ()
		{
		}

		/// <summary>
		/// Per-frame driver. The ball itself is tested before the carrier's feet, so a ball that is
		/// out decides the stoppage.
		/// </summary>
		public void Update ()
		{
			if (!BallOutOfBounds) {
				Vector3 ballPosition = referee.Ball.Position;
				CheckOutOfBounds (ballPosition);

				if (!BallOutOfBounds) {
					CheckBallCarrierFeet (true);
				}

				if (!BallOutOfBounds && !referee.Ball.IsHeld) {
					// We don't check the bizarre situations when the ball is held, so let's do that here.
					CheckBizarreSituations (ballPosition, referee.Ball.Velocity);
				}
			}
			else {
				// Stops the stuck-ball timer from carrying over into the next spell of play.
				bizarreCounter = 0.0f;
			}
		}

		/// <summary>
		/// Treats a body point as a circle of the given radius and counts it out as soon as any
		/// part of the circle passes a line. Past the end line it goes to the handling for that
		/// end. In the band beyond GeneralPlayLine, a side exit is also handled as an exit at that
		/// end. Otherwise a side exit gives a lineout to the carrier's opponents, unless advantage
		/// is being played.
		/// </summary>
		public void CheckForPlayerLimbOutOfBounds (Vector3 position, float radius)
		{
			// Example: z = 63 with radius 1.5 gives 64.5 > 64.15, so play is dead at the ToRight
			// end because z is positive.
			if (Mathf.Abs (position.z) + radius > BallDeadGoalLine) {
				BallOutOfBounds = true;

				if (position.z > 0) {
					// The stored spot is pushed out by the radius, so it lies at the outer edge of
					// the circle.
					OutOfBoundsPosition = new Vector3 (position.x, 0f, position.z + radius);
					HandleOutOfGoalBounds (Team.GoalDirection.ToRight);
				} else {
					OutOfBoundsPosition = new Vector3 (position.x, 0f, position.z - radius);
					HandleOutOfGoalBounds (Team.GoalDirection.ToLeft);
				}
			} else if (Mathf.Abs (position.z) + radius > GeneralPlayLine) {
				if (Mathf.Abs (position.x) + radius > SideLine) {
					BallOutOfBounds = true;

					// x is pushed out by the radius toward the nearer sideline, while z is kept
					// unchanged.
					float x = position.x > 0 ? position.x + radius : position.x - radius;

					if (position.z > 0) {
						OutOfBoundsPosition = new Vector3 (x, 0f, position.z);
						HandleOutOfGoalBounds (Team.GoalDirection.ToRight);
					} else {
						OutOfBoundsPosition = new Vector3 (x, 0f, position.z);
						HandleOutOfGoalBounds (Team.GoalDirection.ToLeft);
					}
				}
			} else if (Mathf.Abs (position.x) + radius > SideLine) {
				// Each caller in this class reaches this branch only while the ball is held, and
				// the HoldingPlayer access below depends on that.
				BallOutOfBounds = true;

				//sets x-position at the sideline around where player stepped out
				//sets z-position based on where the ball was lined out (in the case z is within scrum limit, which is accurate)

				Vector3 boundsPos = position.Flattened ();

				if (boundsPos.x >= 0) {
					boundsPos.x = SideLine;
				} else if (boundsPos.x < 0) {
					boundsPos.x = -SideLine;
				}

				// Example: a step out at z = 47 is marked at z = 44.82, and one at z = -46 is
				// marked at -44.82.
				if (boundsPos.z > ScrumLimit) {
					boundsPos.z = ScrumLimit;
				}
				else if (boundsPos.z < -ScrumLimit) {
					boundsPos.z = -ScrumLimit;
				}

				OutOfBoundsPosition = boundsPos;
				referee.NextActionPosition = OutOfBoundsPosition;
				GameEventManager.Instance.FireEvent (new RefereeStoppage () { StoppageType = Referee.StoppageTypes.OutOfBounds });
				// The throw goes to the team that did not carry the ball into touch.
				referee.PossessionTeam = referee.Ball.HoldingPlayer.Team.OtherTeam;

				// When rules and advantage are enabled, an earlier infringement takes precedence
				// over the lineout.
				if (referee.RulesManager.InfringementCommitted && RulesTunables.GetInstance ().EnableRules && RulesTunables.GetInstance().AwardAdvantage) {
					referee.RulesManager.DetermineAdvantage ();
				} 

				else {
                    // The team named in the HUD message is the opponent of the new possession
                    // team, which is the team that carried the ball out.
                    if (!RugbyGame.IsPracticeMode())
                    {
                        float upTime = Tunables.GetInstance().DefaultRefereeMessageDisplaytime;
                        PELRILOR.Rugby.Menu.GameHudViewController.Side side = PELRILOR.Rugby.Menu.GameHudViewController.GetInstance().GetPossessionTeamGUISide();
                        PELRILOR.Rugby.Menu.GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_LINEOUT"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_BALL_IN_TOUCH", referee.PossessionTeam.OtherTeam.Data.Name), upTime, Menu.RefereeMessage.MessageColor.DEFAULT, false);
                    }
					// Only normal match time records LineoutTeam. Practice mode and extra time
					// hand over to the referee directly, and extra time passes true.
					if (RugbyGame.IsPracticeMode ()) {
						referee.HandleBallOutOfBounds (false);
					} else if (referee.MatchClock.InExtraTime) {
						referee.HandleBallOutOfBounds (true);
					} else {
						referee.LineoutTeam = referee.PossessionTeam;
						referee.HandleBallOutOfBounds (false);
					}
				}
			} 
		}

		/// <summary>
		/// Tests one point against the field. A side exit with |z| under GeneralPlayLine gives a
		/// lineout or a scrum. A point past the end line, or beside the field beyond
		/// GeneralPlayLine, goes to HandleOutOfGoalBounds, with the end chosen from the sign of z.
		/// </summary>
		public void CheckOutOfBounds (Vector3 position)
		{
			// The comparisons are strict, so a point exactly on SideLine stays in play, and so
			// does a point exactly on GeneralPlayLine.
			if ((position.x > SideLine && position.z < GeneralPlayLine && position.z > -GeneralPlayLine)
				|| (position.x < -SideLine && position.z < GeneralPlayLine && position.z > -GeneralPlayLine)) {
				Vector3 oobPosition = new Vector3 ();

				BallOutOfBounds = true;

				// Going into touch cancels any pending mark for both teams.
				referee.RulesManager.MarkHelper.CanDeclareMark = false;
				referee.HomeTeam.CanCallForMark = false;
				referee.AwayTeam.CanCallForMark = false;
				referee.RulesManager.MarkHelper.ClearMark ();

				// Picks where along the touchline the lineout is taken. Normally that is where the
				// ball crossed the line. For a kick that went out without bouncing, z comes from
				// the kick and x from the crossing point, with some kinds of kick as exceptions.
				if (referee.Ball.HasBounced) {
					oobPosition = position;
				}
				// mis-hit kick _and_ knock-on happens
				else if (referee.Ball.LastHoldingPlayer != null && referee.Ball.LastHoldingPlayer == referee.Ball.KickedBy) {
					// last kick taken by player who did not leave 22 yet -> cannot count the kick as knock on
					if (referee.Ball.LastHoldingPlayer.Team.NeverLeftOwn22 && referee.BallKickedPosition.z * referee.PossessionTeam.TargetDirection <= -28f) {
						// Example: with TargetDirection 1, a kick from z = -35 gives -35 <= -28,
						// so the crossing point is used rather than the kick position.
						oobPosition = position;
					} else if (referee.BallKickedFromPenalty || referee.BallKickedFromFreeKick) {
						oobPosition = position;
					} else {
						// Example: a kick from z = 10 that crosses at x = 33, z = 40 gives (33,
						// 10), which the code below snaps to x = 31.82.
						oobPosition = referee.BallKickedPosition;
						oobPosition.x = position.x;
					}
				} else {
					oobPosition = position;
				}

				// The point is flattened onto the ground, then snapped to the sideline and clamped
				// in z, as in the carrier path.
				oobPosition = oobPosition.Flattened ();

				if (oobPosition.x >= 0) {
					oobPosition.x = SideLine;
				} else if (oobPosition.x < 0) {
					oobPosition.x = -SideLine;
				}

				if (oobPosition.z > ScrumLimit) {
					oobPosition.z = ScrumLimit;
				} else if (oobPosition.z < -ScrumLimit) {
					oobPosition.z = -ScrumLimit;
				}

				OutOfBoundsPosition = oobPosition;
				referee.NextActionPosition = OutOfBoundsPosition;

				GameEventManager.Instance.FireEvent (new RefereeStoppage () { StoppageType = Referee.StoppageTypes.OutOfBounds });

				// After a penalty kick, possession is left as it is. Otherwise it passes to the
				// opponents of the current holder, or of the last holder if the ball is loose. If
				// neither holder is known, PossessionTeam stays unchanged.
				if (!referee.BallKickedFromPenalty) {
					if (referee.Ball.IsHeld) {
						referee.PossessionTeam = referee.Ball.HoldingPlayer.Team.OtherTeam;
					}
					// Last ball carrier already reset, e.g. when set piece restart returns the ball back into the 22
					else if (referee.Ball.LastHoldingTeam != null) {
						referee.PossessionTeam = referee.Ball.LastHoldingTeam.OtherTeam;
					}
				}

				// Kick for touch shouldn't do scrum, unless directly out and it's not a Conversion.
				if (referee.BallKickedFromStoppage && referee.LastKickType != Kicking.KickType.Conversion && !referee.Ball.HasBounced) {
					float upTime = Tunables.GetInstance ().DefaultRefereeMessageDisplaytime;
					PELRILOR.Rugby.Menu.GameHudViewController.Side side = PELRILOR.Rugby.Menu.GameHudViewController.GetInstance ().GetPossessionTeamGUISide ();
					PELRILOR.Rugby.Menu.GameHudViewController.GetInstance ().SendRefereeMessage (side, LocalizedTextObject.GetLocalizedText ("STR_REF_TITLE_SCRUM"), LocalizedTextObject.GetLocalizedText ("STR_REF_MSG_KICK_INTO_TOUCH", referee.Ball.LastHoldingTeam.Data.Name), upTime, Menu.RefereeMessage.MessageColor.DEFAULT, false);

					if (referee.MatchClock.InExtraTime) {
						referee.HandleBallOutOfBounds (true);
					} else {
						GameEventManager.Instance.FireEvent (new AudioStoppage () {StoppageType = AudioStoppageType.Scrum, StoppageReason = AudioStoppageReason.KickOOB, Team = referee.PossessionTeam});
						// The scrum is placed at BallKickedPosition, not at the clamped
						// OutOfBoundsPosition.
						Scrum.GetInstance ().SetupScrum (referee.BallKickedPosition, referee.PossessionTeam);
					}
				} else if (referee.RulesManager.InfringementCommitted && RulesTunables.GetInstance ().EnableRules && RulesTunables.GetInstance().AwardAdvantage) {
					referee.RulesManager.DetermineAdvantage ();
				} else {
                    if (!RugbyGame.IsPracticeMode())
                    {
                        float upTime = Tunables.GetInstance().DefaultRefereeMessageDisplaytime;
                        PELRILOR.Rugby.Menu.GameHudViewController.Side side = PELRILOR.Rugby.Menu.GameHudViewController.GetInstance().GetPossessionTeamGUISide();

                        //if it is a penalty kick that went out, the referee message should indicate that the penalty that kicked team caused the ball to go out in the 22 and quote the same team.
                        if (referee.BallKickedFromPenalty)
                        {
                            PELRILOR.Rugby.Menu.GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_LINEOUT"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_BALL_IN_TOUCH", referee.PossessionTeam.Data.Name), upTime, Menu.RefereeMessage.MessageColor.DEFAULT, false);
                        }
                        else
                        {
                            // Otherwise the team named is the opponent of the new possession team,
                            // that is, the team that put the ball out.
                            PELRILOR.Rugby.Menu.GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_LINEOUT"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_BALL_IN_TOUCH", referee.PossessionTeam.OtherTeam.Data.Name), upTime, Menu.RefereeMessage.MessageColor.DEFAULT, false);
                        }
                    }
					if (RugbyGame.IsPracticeMode ()) {
						referee.HandleBallOutOfBounds (false);
					} else if (referee.MatchClock.InExtraTime) {
						referee.HandleBallOutOfBounds (true);
					} else {
						referee.LineoutTeam = referee.PossessionTeam;
						referee.HandleBallOutOfBounds (false);
					}
				}
			} else if (position.z < -BallDeadGoalLine || (position.x > SideLine && position.z < -GeneralPlayLine) || (position.x < -SideLine && position.z < -GeneralPlayLine)) {//ball had been kicked right into dead goal line zone or into goal zone
				BallOutOfBounds = true;
				// The exact point is kept without clamping; the scrum closure in
				// HandleOutOfGoalBounds clamps x later.
				OutOfBoundsPosition = new Vector3 (position.x, 0, position.z);
				HandleOutOfGoalBounds (Team.GoalDirection.ToLeft);
			} else if (position.z > BallDeadGoalLine || (position.x > SideLine && position.z > GeneralPlayLine) || (position.x < -SideLine && position.z > GeneralPlayLine)) {
				BallOutOfBounds = true;
				OutOfBoundsPosition = new Vector3 (position.x, 0, position.z);
				HandleOutOfGoalBounds (Team.GoalDirection.ToRight);
			}
		}
		/// <summary>
		/// Catches a loose ball held above a height of 2 or below -1 while almost still: its
		/// squared speed is under 0.1, a speed under about 0.32. After more than 2 seconds of this,
		/// play is declared dead at the end of the half where the ball lies. Any frame in which the
		/// ball is back in range or moving resets the timer.
		/// </summary>
		protected void CheckBizarreSituations (Vector3 position, Vector3 velocity)
		{
			//check if ball is not held and somehow got into the air or started sinking into the ground
			if (position.y > 2f || position.y < -1f) {
				//if it's stationary
				if (velocity.sqrMagnitude < 0.1f) {
					//add time
					bizarreCounter += Time.deltaTime;

					//2 second limit to act on situation
					if (bizarreCounter > 2f) {
						bizarreCounter = 0.0f;
						BallOutOfBounds = true;
						OutOfBoundsPosition = new Vector3 (position.x, 0f, position.z);
						// z = 0 counts as the ToRight end.
						if (position.z < 0) {
							HandleOutOfGoalBounds (Team.GoalDirection.ToLeft);
						} else {
							HandleOutOfGoalBounds (Team.GoalDirection.ToRight);
						}
					}
					// Returning here skips the reset below, so the count keeps building across
					// frames.
					return;
				}
			}
			//otherwise reset counter
			bizarreCounter = 0.0f;
		}
	
		/// <summary>
		/// Chooses the restart when play dies at the end named by goalDirection. Advantage comes
		/// first. If the possessing team's TargetDirection equals invertedGoalDirection, that team
		/// gets a 22 drop-out when NeverLeftOwnEndzone is true, and a scrum goes to its opponents
		/// when it is false. Otherwise a kick decides the outcome. In extra time each case calls
		/// HandleBallOutOfBounds(true) at once. In normal time the restart is placed in the
		/// referee.FinalizeInjuryProcessing closure, which is assigned before
		/// ProcessInjuriesIfNeeded is called.
		/// </summary>
		protected virtual void HandleOutOfGoalBounds (Team.GoalDirection goalDirection)
		{
			// This is 1 for ToLeft and -1 for any other direction.
			Team.GoalDirection invertedGoalDirection = (Team.GoalDirection)(goalDirection == Team.GoalDirection.ToLeft ? 1 : -1);

			if (referee.RulesManager.InfringementCommitted && RulesTunables.GetInstance ().EnableRules && RulesTunables.GetInstance().AwardAdvantage) {
				referee.RulesManager.DetermineAdvantage ();
			} else if (referee.PossessionTeam.TargetDirection == (int)invertedGoalDirection && !referee.PossessionTeam.NeverLeftOwnEndzone) {
				float upTime = Tunables.GetInstance ().DefaultRefereeMessageDisplaytime;
				PELRILOR.Rugby.Menu.GameHudViewController.Side side = PELRILOR.Rugby.Menu.GameHudViewController.GetInstance ().GetPossessionTeamGUISide ();
				PELRILOR.Rugby.Menu.GameHudViewController.GetInstance ().SendRefereeMessage (side, LocalizedTextObject.GetLocalizedText ("STR_REF_TITLE_SCRUM"), LocalizedTextObject.GetLocalizedText ("STR_REF_MSG_BALL_DEAD", referee.PossessionTeam.Data.Name), upTime, Menu.RefereeMessage.MessageColor.DEFAULT, false);
				
				if (referee.MatchClock.InExtraTime) {
					referee.HandleBallOutOfBounds (true);
				} else {
					// The closure reads OutOfBoundsPosition and PossessionTeam when it runs, not
					// when it is created.
					referee.FinalizeInjuryProcessing = delegate {
						// Example: z is ScrumLimit carrying the sign of (int)goalDirection. An
						// exit at x = 30 is clamped to a scrum at x = 26.82, while one at x = 10
						// keeps x = 10.
						float z = (int)goalDirection * ScrumLimit;

						if (OutOfBoundsPosition.x < -ClosePlayLine)
						{
							Scrum.GetInstance().SetupScrum(new Vector3(-ClosePlayLine, 0f, z), referee.PossessionTeam.OtherTeam);
						}
						else if (OutOfBoundsPosition.x > ClosePlayLine)
						{
							Scrum.GetInstance ().SetupScrum(new Vector3(ClosePlayLine, 0f, z), referee.PossessionTeam.OtherTeam);
						}
						else
						{
							Scrum.GetInstance().SetupScrum(new Vector3(OutOfBoundsPosition.x, 0f, z), referee.PossessionTeam.OtherTeam);
						}
						GameEventManager.Instance.FireEvent (new AudioStoppage () {StoppageType = AudioStoppageType.Scrum, StoppageReason = AudioStoppageReason.Generic, Team = referee.PossessionTeam.OtherTeam});
					};

					referee.ProcessInjuriesIfNeeded();
				}
			} else if (referee.PossessionTeam.TargetDirection == (int)invertedGoalDirection && referee.PossessionTeam.NeverLeftOwnEndzone) {
				float upTime = Tunables.GetInstance ().DefaultRefereeMessageDisplaytime;
				PELRILOR.Rugby.Menu.GameHudViewController.Side side = PELRILOR.Rugby.Menu.GameHudViewController.GetInstance ().GetPossessionTeamGUISide ();
				PELRILOR.Rugby.Menu.GameHudViewController.GetInstance ().SendRefereeMessage (side, LocalizedTextObject.GetLocalizedText ("STR_REF_TITLE_DROP_OUT"), LocalizedTextObject.GetLocalizedText ("STR_REF_MSG_BALL_DEAD", referee.PossessionTeam.Data.Name), upTime, Menu.RefereeMessage.MessageColor.DEFAULT, false);

				if (referee.MatchClock.InExtraTime) {
					referee.HandleBallOutOfBounds (true);
				} else {
					// PrepareForDropout runs at once; the drop-out spot and the kicking team are
					// set in the closure.
					referee.PrepareForDropout ();
					referee.FinalizeInjuryProcessing = () => {
						GameEventManager.Instance.FireEvent (new AudioStoppage () {StoppageType = AudioStoppageType.DropOut, StoppageReason = AudioStoppageReason.Generic, Team = referee.PossessionTeam});
						// The drop-out spot is at x = 0, with z = 28 carrying the sign of
						// (int)goalDirection.
						referee.DropOutPosition = new Vector3(0f, 0f, (int)goalDirection * 28f);
						referee.ResetTo22DropOut(referee.PossessionTeam);
					};

					referee.ProcessInjuriesIfNeeded();
				}
			} else {
				// Checks whether the kick was taken on the far side of, or within 10 of, z = 0
				// relative to the dead end. Example: for the ToLeft end, a kick from z = -5 gives
				// -5 > -10 and a scrum at the kick spot, while a kick from z = -20 gives a
				// drop-out to the opponents.
				bool limit = goalDirection == Team.GoalDirection.ToLeft ? referee.BallKickedPosition.z > -10.0f : referee.BallKickedPosition.z < 10.0f;

				// Conversions never get this scrum and fall through to the drop-out.
				if (limit && referee.BallKickedPosition != Vector3.down && referee.LastKickType != Kicking.KickType.Conversion) {
					float upTime = Tunables.GetInstance ().DefaultRefereeMessageDisplaytime;
					PELRILOR.Rugby.Menu.GameHudViewController.Side side = PELRILOR.Rugby.Menu.GameHudViewController.GetInstance ().GetPossessionTeamGUISide ();
					PELRILOR.Rugby.Menu.GameHudViewController.GetInstance ().SendRefereeMessage (side, LocalizedTextObject.GetLocalizedText ("STR_REF_TITLE_SCRUM"), LocalizedTextObject.GetLocalizedText ("STR_REF_MSG_BALL_DEAD", referee.PossessionTeam.Data.Name), upTime, Menu.RefereeMessage.MessageColor.DEFAULT, false);
					
					if (referee.MatchClock.InExtraTime) {
						referee.HandleBallOutOfBounds (true);
					} else {
						referee.FinalizeInjuryProcessing = () => {
							GameEventManager.Instance.FireEvent (new AudioStoppage () {StoppageType = AudioStoppageType.Scrum, StoppageReason = AudioStoppageReason.Generic, Team = referee.PossessionTeam.OtherTeam});
							// The scrum goes to the opponents of the possessing team, at the kick
							// position.
							Scrum.GetInstance().SetupScrum (referee.BallKickedPosition, referee.PossessionTeam.OtherTeam);
						};

						referee.ProcessInjuriesIfNeeded();
					}
				} else {
					float upTime = Tunables.GetInstance ().DefaultRefereeMessageDisplaytime;
					PELRILOR.Rugby.Menu.GameHudViewController.Side side = PELRILOR.Rugby.Menu.GameHudViewController.GetInstance ().GetPossessionTeamGUISide ();
					PELRILOR.Rugby.Menu.GameHudViewController.GetInstance ().SendRefereeMessage (side, LocalizedTextObject.GetLocalizedText ("STR_REF_TITLE_DROP_OUT"), LocalizedTextObject.GetLocalizedText ("STR_REF_MSG_BALL_DEAD", referee.PossessionTeam.Data.Name), upTime, Menu.RefereeMessage.MessageColor.DEFAULT, false);
					
					if (referee.MatchClock.InExtraTime) {
						referee.HandleBallOutOfBounds (true);
					} else {
						referee.PrepareForDropout ();
						referee.FinalizeInjuryProcessing = () => {
							GameEventManager.Instance.FireEvent (new AudioStoppage () {StoppageType = AudioStoppageType.DropOut, StoppageReason = AudioStoppageReason.Generic, Team = referee.PossessionTeam.OtherTeam});
							referee.DropOutPosition = new Vector3(0f, 0f, (int)goalDirection * 28f);
							// In this branch the drop-out goes to the opponents of the possessing
							// team, unlike the NeverLeftOwnEndzone branch above.
							referee.ResetTo22DropOut(referee.PossessionTeam.OtherTeam);
						};

						referee.ProcessInjuriesIfNeeded();
					}
				}
			}
		}

		/// <summary>
		/// Tests four points on the carrier, each as a circle of FootOutOfBoundsRadius: both feet
		/// and a toe point ahead of each one. It stops after the first point that is out. With
		/// checkHeight true, a point above FootOutOfBoundsHeight is skipped, so a raised foot does
		/// not count; the pre-ruck check passes false to test every point.
		/// </summary>
		public void CheckBallCarrierFeet (bool checkHeight)
		{
			if (!referee.Ball.IsHeld) {
				return;
			}

			Player ballCarrier = referee.Ball.HoldingPlayer;

			// Make sure foot objects exist before accessing them.
			if (ballCarrier.LeftFoot == null || ballCarrier.RightFoot == null) {
				return;
			}

			Vector3 leftFootPosition = ballCarrier.LeftFootPosition;
			Vector3 rightFootPosition = ballCarrier.RightFootPosition;
			float leftFootYRotation = ballCarrier.LeftFoot.rotation.eulerAngles.y;
			float rightFootYRotation = ballCarrier.RightFoot.rotation.eulerAngles.y;
			float footOutOfBoundsRadius = RulesTunables.GetInstance().FootOutOfBoundsRadius;

			// Account for toes so the feet cannot wobble without being out of bounds.
			float toeOffset = RulesTunables.GetInstance().FootOutOfBoundsToeOffset;
			// The toe offset runs along -x and is turned by each foot's world yaw, so it follows
			// the direction the foot faces.
			Vector3 leftFootToeOffsetVector = new Vector3(-toeOffset, 0f, 0f);
			Vector3 rightFootToeOffsetVector = new Vector3(-toeOffset, 0f, 0f);
			
			Vector3 leftToePosition = leftFootPosition + Util.RotateVectorAroundY(leftFootToeOffsetVector, leftFootYRotation);
			Vector3 rightToePosition = rightFootPosition + Util.RotateVectorAroundY(rightFootToeOffsetVector, rightFootYRotation);

			// Each test is guarded by the flag because CheckForPlayerLimbOutOfBounds acts on a
			// stoppage every time it finds an exit.
			if (!BallOutOfBounds) {
				if (!checkHeight || (leftFootPosition.y <= RulesTunables.GetInstance().FootOutOfBoundsHeight)) {
					CheckForPlayerLimbOutOfBounds (leftFootPosition, footOutOfBoundsRadius);
				}
			}
			if (!BallOutOfBounds) {
				if (!checkHeight || (rightFootPosition.y <= RulesTunables.GetInstance().FootOutOfBoundsHeight)) {
					CheckForPlayerLimbOutOfBounds (rightFootPosition, footOutOfBoundsRadius);
				}
			}
			if (!BallOutOfBounds) {
				if (!checkHeight || (leftToePosition.y <= RulesTunables.GetInstance().FootOutOfBoundsHeight)) {
					CheckForPlayerLimbOutOfBounds (leftToePosition, footOutOfBoundsRadius);
				}
			}
			if (!BallOutOfBounds) {
				if (!checkHeight || (rightToePosition.y <= RulesTunables.GetInstance().FootOutOfBoundsHeight)) {
					CheckForPlayerLimbOutOfBounds (rightToePosition, footOutOfBoundsRadius);
				}
			}
		}

		/*
		 * called before ruck contest to see if the ball carrier is in touch/touch in goal
		 * this can happen after a set-piece restart and ruck contest happens before the 
		 * game loop "HandleDeadball" process can handle acting on it
		 */
		public bool CheckBallCarrierForTouchBeforeRuck ()
		{
			// Tests the ball first, then the carrier's body position, then both feet with no
			// height limit, and then the head as a circle of HeadOutOfBoundsRadius. The first test
			// that finds an exit ends the chain.
			CheckOutOfBounds (referee.Ball.Position);
			if (!BallOutOfBounds && referee.Ball.IsHeld) {
				CheckOutOfBounds (referee.Ball.HoldingPlayer.Position);
				if(!BallOutOfBounds){
					CheckBallCarrierFeet(false);
					if(!BallOutOfBounds && referee.Ball.HoldingPlayer.Head != null){
						Vector3 headPosition = referee.Ball.HoldingPlayer.Head.position;
						CheckForPlayerLimbOutOfBounds (headPosition, RulesTunables.GetInstance().HeadOutOfBoundsRadius);
					}
				}
			}
			return BallOutOfBounds;
		}

		
	}
}
