/*
 * Runs one team's side of a ruck: which players fill its three slots, where those slots, the ball
 * and the scrum half stand, how much pushing power the side builds, and how the steal meter
 * resolves into a secure, a turnover or an illegal-rucking call. Before the shared Ruck exists,
 * tackle events and PreRuckUpdate call SetRuckParameters and then fill the minimum slots;
 * SetRuckParameters must come first because it recomputes the slot positions that slot filling
 * measures against. FormRuck, PlayerJoined and RuckUpdate then add power and move the meter, and
 * AttemptSteal acts on it. The Ruck singleton holds shared position, time and outcome, and
 * SecureRuck and EndRuck wind the side down.
 */
using System;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Menu;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// Members used here but not declared, such as Team, Referee, formationIndicator and
	/// ExitFormation, are inherited from FormationTeam.
	/// </summary>
	public class RuckTeam : FormationTeam
	{
		/// <summary>
		/// Starts with no ruck formed and zero counters; the slot array itself comes from its field
		/// initializer.
		/// </summary>
		public RuckTeam()
		{
			this.PlayersInRuck = 0;
			this.TotalRuckPower = 0f;
			this.RuckBallHeldToPreventSteal = false;
			this.RuckFormed = false;
		}

		/// <summary>
		/// RuckFormed is set at the end of SetRuckParameters and cleared by Reset, EndRuck,
		/// OnFumble, OnPass and OnTackleBroken.
		/// </summary>
		public bool HasRuckFormed
		{
			get
			{
				return this.RuckFormed;
			}
		}

		/// <summary>
		/// Zeroed at the start of each RuckUpdate and each human steal update, then set from the
		/// green or yellow band; RuckVibrationPriorFrame keeps the value RuckUpdate found from the
		/// previous frame.
		/// </summary>
		public float RuckVibration { get; private set; }

		public float RuckVibrationPriorFrame { get; private set; }

		/// <summary>
		/// Meter in the range 0 to 100, moved toward RuckingStealPowerTarget at a capped rate in
		/// RuckUpdate; AttemptSteal compares it against the green and yellow bands.
		/// </summary>
		public float RuckingStealPower { get; set; }

		/// <summary>
		/// Kept between RuckStealOpacityMin and RuckStealOpacityMax while a sweet spot or CPU timer
		/// exists, 0 otherwise, and reset to the minimum on frames with no target.
		/// </summary>
		public float NormalizedStealPower { get; private set; }

		/// <summary>
		/// Raised as slots are filled and lowered in RemovePlayerFromRuck; only AddPlayerToRuck
		/// checks it against MaxRuckSize.
		/// </summary>
		public int PlayersInRuck { get; set; }

		/// <summary>
		/// Cleared by Reset and RuckReleaseBall; while the opposing side has it set,
		/// HumanUpdateStealMechanic does nothing.
		/// </summary>
		public bool RuckBallHeldToPreventSteal { get; set; }

		public bool StealAttemptMade { get; set; }

		/// <summary>
		/// Zeroed by SetRuckParameters and EndRuck, raised by FormRuck and PlayerJoined by
		/// momentum-scaled contributions, and raised every undecided RuckUpdate frame for the side
		/// in possession.
		/// </summary>
		public float TotalRuckPower { get; set; }

		/// <summary>
		/// Divided by a difficulty modifier and added to the steal target in each steal mechanic.
		/// </summary>
		public float NormalizedRuckPower { get; set; }

		public Player MainRucker { get; set; }

		/// <summary>
		/// Lets PreRuckUpdate detect the frame on which a tackled carrier loses the ability to
		/// offload.
		/// </summary>
		public bool BallCarrierCouldOffloadLastFrame { get; set; }

		/// <summary>
		/// False after each SetRuckParameters; only RuckUpdate sets it, for a human side that has
		/// secured the ruck.
		/// </summary>
		public bool CanPlayBall { get; private set; }

		/// <summary>
		/// Clears only the two flags; slot assignments, counters and power are left as they are.
		/// </summary>
		public void Reset()
		{
			this.RuckBallHeldToPreventSteal = false;
			this.RuckFormed = false;
		}

		/// <summary>
		/// Listeners are registered before the base Init runs.
		/// </summary>
		public override void Init(Team team)
		{
			this.RegisterEventHandlers();
			base.Init(team);
		}

		/// <summary>
		/// Each slot is emptied and the array dropped, so after this no method that indexes
		/// ruckPlayers may be called on this instance.
		/// </summary>
		public override void ReleaseResources()
		{
			this.RemoveEventHandlers();
			if (this.ruckPlayers != null)
			{
				for (int i = 0; i < this.ruckPlayers.Length; i++)
				{
					if (this.ruckPlayers[i] != null)
					{
						this.ruckPlayers[i].Reset();
						this.ruckPlayers[i] = null;
					}
				}
			}
			this.ruckPlayers = null;
			base.ReleaseResources();
		}

		public void RegisterEventHandlers()
		{
			GameEventManager.Instance.AddEventListener<TackleStart>(new GameEventManager.EventDelegate<TackleStart>(this.OnTackle));
			GameEventManager.Instance.AddEventListener<TackleBroken>(new GameEventManager.EventDelegate<TackleBroken>(this.OnTackleBroken));
		}

		/// <summary>
		/// Skipped when the event manager no longer exists.
		/// </summary>
		public void RemoveEventHandlers()
		{
			if (GameEventManager.Exists())
			{
				GameEventManager.Instance.RemoveEventListener<TackleStart>(new GameEventManager.EventDelegate<TackleStart>(this.OnTackle));
				GameEventManager.Instance.RemoveEventListener<TackleBroken>(new GameEventManager.EventDelegate<TackleBroken>(this.OnTackleBroken));
			}
		}

		/// <summary>
		/// Puts this player into the ruck state and restarts the scrum-half timer.
		/// SetRuckParameters zeroes TotalRuckPower, so the tacklee contribution (possession side)
		/// or tackler contribution (other side), scaled by RuckTeamMomentum, is the first power the
		/// side gets; then the minimum slots are filled.
		/// </summary>
		public void FormRuck(Player player)
		{
			player.State = Player.PlayerState.RuckPlayer;
			player.ShouldJoinRuck = true;
			this.timeWithoutValidScrumHalf = 0f;
			this.SetRuckParameters(true);
			if (this.Team == Ruck.GetInstance().PossessionTeam)
			{
				this.TotalRuckPower += player.Attributes.GetTackleeRuckContribution() * this.RuckTeamMomentum;
			}
			else
			{
				this.TotalRuckPower += player.Attributes.GetTacklerRuckContribution() * this.RuckTeamMomentum;
			}
			this.AddMinPlayersToRuck();
		}

		/// <summary>
		/// Resets the steal meter and its inputs, picks CPU or human timing, sets the momentum
		/// multiplier, optionally reselects the scrum half, clears the scrum half's pending play,
		/// resets the pass line during the Ruck game state, places the indicators and slot
		/// positions, and marks the ruck formed but not secured.
		/// </summary>
		private void SetRuckParameters(bool needValidScrumHalf)
		{
			RuckTunables instance = RuckTunables.GetInstance();
			this.RuckPossesionStealTime = 0f;
			this.RuckUpdateDeltaTime = 0f;
			this.RuckingStealPower = 0f;
			this.RuckingStealPowerTarget = 0f;
			this.RuckingMinStealPower = 0f;
			this.RuckVibration = 0f;
			this.RuckVibrationPriorFrame = 0f;
			// Every ruck starts with the red-band modifier; the human steal updates later switch
			// it to green or yellow.
			this.StealTimeModifier = instance.StealTimeModifierRed;
			this.CanPlayBall = false;
			// CPU sides get a secure time (in possession) or a steal time (not in possession),
			// interpolated between the difficulty min and max; human sides get one fixed steal
			// time.
			if (!this.Team.IsHumanControlled)
			{
				float inverseMomentum = 0f;
				if (this.Referee.IsHomeTeam(this.Team))
				{
					// inverseMomentum is the inverse of this side's momentum, so momentum 70 gives
					// 0.3. Secure and steal times then sit 30% of the way from Min to Max, and higher
					// momentum means shorter times.
					inverseMomentum = (100f - (float)TeamMomentumManager.GetInstance().HomeMomentum) / 100f;
				}
				else
				{
					inverseMomentum = (100f - (float)TeamMomentumManager.GetInstance().AwayMomentum) / 100f;
				}
				// Guards the interpolations below from a NaN momentum value.
				if (float.IsNaN(inverseMomentum))
				{
					inverseMomentum = 0f;
				}
				if (this.Team == this.Referee.PossessionTeam)
				{
					this.CPUSecureTime = (instance.GetDifficultyTunables().CPUSecureTimeMax - instance.GetDifficultyTunables().CPUSecureTimeMin) * inverseMomentum + instance.GetDifficultyTunables().CPUSecureTimeMin;
				}
				else
				{
					this.CPUStealTime = (instance.GetDifficultyTunables().CPUStealTimeMax - instance.GetDifficultyTunables().CPUStealTimeMin) * inverseMomentum + instance.GetDifficultyTunables().CPUStealTimeMin;
				}
			}
			else
			{
				this.HumanStealTime = instance.GetDifficultyTunables().HumanStealTime;
			}
			// The minimum bonus applies unless this side is the one holding momentum. Example:
			// home momentum 75 with HomeTeamHasMomentum gives scale (75 - 50) / 50 = 0.5, so the
			// bonus sits halfway between min and max. The away side uses the formula only when the
			// home team lacks momentum.
			this.RuckTeamMomentum = instance.RuckMomentumMinBonus;
			if (this.Referee.IsHomeTeam(this.Team) && TeamMomentumManager.GetInstance().HomeTeamHasMomentum)
			{
				float momentumScale = ((float)TeamMomentumManager.GetInstance().HomeMomentum - 50f) / 50f;
				this.RuckTeamMomentum = (instance.RuckMomentumMaxBonus - instance.RuckMomentumMinBonus) * momentumScale + instance.RuckMomentumMinBonus;
			}
			else if (!this.Referee.IsHomeTeam(this.Team) && !TeamMomentumManager.GetInstance().HomeTeamHasMomentum)
			{
				float momentumScale = ((float)TeamMomentumManager.GetInstance().AwayMomentum - 50f) / 50f;
				this.RuckTeamMomentum = (instance.RuckMomentumMaxBonus - instance.RuckMomentumMinBonus) * momentumScale + instance.RuckMomentumMinBonus;
			}
			// If the current scrum-half role holder is not a natural scrum half, the original one
			// is swapped back when available and within DistanceThresholdForChoosingScrumHalf.
			// Otherwise an unavailable holder is replaced, trying the true variant first and then
			// the false one, and an available holder who is too far away gets only the true
			// variant.
			if (needValidScrumHalf)
			{
				Player playerByCurrentRole = this.Team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
				bool swappedInOriginal = false;
				if (playerByCurrentRole.Role != PlayerRole.ScrumHalf)
				{
					Player playerByOriginalRole = this.Team.GetPlayerByOriginalRole(PlayerRole.ScrumHalf);
					float originalDistToRuck = Vector3.Distance(playerByOriginalRole.Position, Ruck.GetInstance().RuckPosition);
					if (playerByOriginalRole.IsAvailable && originalDistToRuck <= instance.DistanceThresholdForChoosingScrumHalf)
					{
						this.Team.SwapRole(playerByCurrentRole, playerByOriginalRole);
						swappedInOriginal = true;
					}
				}
				if (!swappedInOriginal)
				{
					if (!playerByCurrentRole.IsAvailable)
					{
						if (!this.Team.FindScrumHalfReplacement(playerByCurrentRole, true))
						{
							this.Team.FindScrumHalfReplacement(playerByCurrentRole, false);
						}
					}
					else
					{
						float currentDistToRuck = Vector3.Distance(playerByCurrentRole.Position, Ruck.GetInstance().RuckPosition);
						if (currentDistToRuck > instance.DistanceThresholdForChoosingScrumHalf)
						{
							this.Team.FindScrumHalfReplacement(playerByCurrentRole, true);
						}
					}
				}
			}
			// Clears the power and any pass, drop goal or off-the-ball plan the scrum half held
			// from an earlier phase.
			this.TotalRuckPower = 0f;
			this.Team.FormationScrumHalfPassType = PassCatchLogic.PassType.Dummy;
			this.Team.FormationScrumHalfDropGoal = false;
			this.Team.FormationScrumHalfOffTheBallInfo = null;
			// Urgency 5 here against 10 in EndRuck; the pass line is only rebuilt while the
			// referee is in the Ruck state.
			if (this.Referee.State == Referee.GameState.Ruck)
			{
				this.Team.Passline.ResetAll();
				this.Team.Passline.Urgency = 5f;
				this.Team.Passline.SetHeadPlayer(this.Team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf));
			}
			if (this.Team.IsHumanControlled)
			{
				this.formationIndicator.SetFormationPosition(Ruck.GetInstance().RuckPosition.x, Ruck.GetInstance().RuckPosition.z);
			}
			else
			{
				this.Team.CpuIndicator.SetEnabled(false);
			}
			// Before the shared ruck exists, as on the OnTackle and PreRuckUpdate paths, the ball
			// position stands in as the ruck centre.
			Vector3 ruckPosition = Ruck.GetInstance().RuckExists ? Ruck.GetInstance().RuckPosition : this.Referee.Ball.Position;
			this.CalculateRuckPositions(ruckPosition);
			this.Team.FormationLocationRig.SetFormationPosition(ruckPosition, this.Team);
			this.RuckFormed = true;
			this.SecuredRuck = false;
			this.ActiveIndicator = false;
			this.Team.WasTapKickTakenThisPhase = false;
		}

		/// <summary>
		/// The winning side gives the ball a velocity proportional to its offset from the
		/// post-secure spot; a human winner also marks the ruck secured, hides its rucker indicator
		/// and shows the formation indicator. A human loser hides it.
		/// </summary>
		public void SecureRuck()
		{
			if (this.Team == Ruck.GetInstance().WinningTeam)
			{
				Vector3 ballTarget = this.RuckBallPostSecurePosition();
				Vector3 releaseVelocity = (ballTarget - this.Referee.Ball.Position) * BallTunables.GetInstance().RuckReleaseSpeed;
				this.Referee.Ball.Velocity = releaseVelocity;
				if (this.Team.IsHumanControlled)
				{
					this.SecuredRuck = true;
					if (this.Team.TeamControllerManager.ActiveRuckController != null)
					{
						this.Team.TeamControllerManager.ActiveRuckController.PlayerIndicator.SetEnabled(false);
					}
					this.formationIndicator.SetActive(true);
				}
			}
			else if (this.Team.IsHumanControlled)
			{
				this.formationIndicator.SetActive(false);
			}
			// Walks down from the last slot to MinRuckSize, so slots beyond the minimum stop
			// joining. With three slots and MinRuckSize 2, only slot 2 is released. Slot entries
			// are not null-checked here.
			for (int i = this.ruckPlayers.Length - 1; i >= RuckTunables.GetInstance().MinRuckSize; i--)
			{
				if (this.ruckPlayers[i].Player != null)
				{
					this.ruckPlayers[i].Player.ShouldJoinRuck = false;
				}
			}
		}

		/// <summary>
		/// Order matters: slots and player flags are cleared and roles reset before ExitFormation,
		/// and RuckFormed is only dropped at the end.
		/// </summary>
		public void EndRuck()
		{
			this.Team.Passline.Urgency = 10f;
			this.formationIndicator.SetEnabled(false);
			for (int i = 0; i < this.ruckPlayers.Length; i++)
			{
				if (this.ruckPlayers[i] != null && this.ruckPlayers[i].Player != null)
				{
					this.ruckPlayers[i].Player.BehaviourLogic.ForceBehaviourSearch = true;
				}
				// Reset runs for every slot; the null check above guards only the behaviour
				// search.
				this.ruckPlayers[i].Reset();
			}
			for (int j = 0; j < Team.NumPlayers; j++)
			{
				Player player = this.Team.Players[j];
				player.ShouldJoinRuck = false;
				player.RuckLogic.HasEnteredRuck = false;
			}
			Ruck.GetInstance().TotalRuckTime = 0f;
			this.PlayersInRuck = 0;
			this.TotalRuckPower = 0f;
			this.Team.ResetRoles();
			for (int k = 0; k < Team.NumPlayers; k++)
			{
				// Animator layer 2 weight and the arm mask are turned off for every player, not
				// only those who rucked.
				this.Team.Players[k].Animator.SetLayerWeight(2, 0f);
				this.Team.Players[k].Animator.SetBool(PlayerAnimator.MaskArms, false);
			}
			this.ExitFormation();
			this.RuckFormed = false;
			this.MainRucker = null;
		}

		/// <summary>
		/// Not run in practice mode. With a 50% roll slot 0 is checked for a card; otherwise, or
		/// when slot 0 is empty, slot 1 is.
		/// </summary>
		public void CheckForCards()
		{
			if (RugbyGame.IsPracticeMode())
			{
				return;
			}
			if (this.PlayersInRuck > 0)
			{
				if (UnityEngine.Random.value < 0.5f && this.ruckPlayers[0].Player != null)
				{
					this.ruckPlayers[0].Player.CheckForCard(CardManager.PenaltyType.RuckIllegalRucking);
				}
				else if (this.ruckPlayers[1].Player != null)
				{
					this.ruckPlayers[1].Player.CheckForCard(CardManager.PenaltyType.RuckIllegalRucking);
				}
			}
		}

		/// <summary>
		/// Reacts only while no ruck is formed and only when the tackled player is the ball
		/// carrier; false skips the scrum-half reselection.
		/// </summary>
		private void OnTackle(TackleStart eventData)
		{
			if (!this.RuckFormed && this.Referee.Ball.IsHeld && this.Referee.Ball.HoldingPlayer.PlayerId == eventData.TackleeId)
			{
				this.SetRuckParameters(false);
				this.AddMinPlayersToRuck();
			}
		}

		/// <summary>
		/// The ruck is cancelled when the breaking player has the ball, or is tackling while the
		/// carrier is still being tackled.
		/// </summary>
		private void OnTackleBroken(TackleBroken eventData)
		{
			if (eventData.BreakingPlayer.HasBall || (eventData.BreakingPlayer.TackleLogic.IsTackling && this.Referee.Ball.HoldingPlayer != null && this.Referee.Ball.HoldingPlayer.TackleLogic.IsBeingTackled))
			{
				this.RuckFormed = false;
			}
		}

		public void OnFumble()
		{
			this.RuckFormed = false;
		}

		/// <summary>
		/// A null pass or any pass that is not a scrum-half action cancels the ruck.
		/// </summary>
		public void OnPass(PassInfo passinfo)
		{
			if (passinfo == null || !passinfo.IsScrumHalfAction)
			{
				this.RuckFormed = false;
			}
		}

		/// <summary>
		/// Each slot is the centre plus its offset times TargetDirection, so x and z both mirror
		/// with direction. The non-possession side is pushed one more unit along z. Example: slot
		/// 0, offset (-0.25, 0, -0.25), TargetDirection 1, defending, gives centre + (-0.25, 0,
		/// 0.75).
		/// </summary>
		private void CalculateRuckPositions(Vector3 ruckPosition)
		{
			for (int i = 0; i < this.ruckPlayers.Length; i++)
			{
				if (!object.ReferenceEquals(this.Team, this.Referee.PossessionTeam))
				{
					this.ruckPlayers[i].RuckPosition = ruckPosition + (new Vector3(0f, 0f, 1f) + this.ruckPlayers[i].PositionOffset) * (float)this.Team.TargetDirection;
				}
				else
				{
					this.ruckPlayers[i].RuckPosition = ruckPosition + this.ruckPlayers[i].PositionOffset * (float)this.Team.TargetDirection;
				}
			}
			this.Team.FormationLocationRig.SetFormationType(FormationType.Ruck);
			this.Team.FormationLocationRig.SetFormationPosition(ruckPosition.Flattened(), this.Team);
		}

		/// <summary>
		/// Returns 0 both for slot 0 and for a player who holds no slot.
		/// </summary>
		public int GetRuckPlayerIndex(Player player)
		{
			for (int i = 0; i < this.ruckPlayers.Length; i++)
			{
				if (object.ReferenceEquals(player, this.ruckPlayers[i].Player))
				{
					return i;
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns null when the player holds no slot; GetRuckPosition then falls back to the
		/// shared ruck centre.
		/// </summary>
		public RuckTeam.RuckPlayer GetRuckPlayer(Player player)
		{
			for (int i = 0; i < this.ruckPlayers.Length; i++)
			{
				if (object.ReferenceEquals(player, this.ruckPlayers[i].Player))
				{
					return this.ruckPlayers[i];
				}
			}
			return null;
		}

		public Vector3 GetRuckPosition(Player player)
		{
			RuckTeam.RuckPlayer ruckPlayer = this.GetRuckPlayer(player);
			if (object.ReferenceEquals(ruckPlayer, null))
			{
				return Ruck.GetInstance().RuckPosition;
			}
			return ruckPlayer.RuckPosition;
		}

		/// <summary>
		/// Swaps the front two players when the first is nearer the second slot than to its own
		/// slot and than the second player is to that slot. Example: first player 2 m from slot 0
		/// and 0.5 m from slot 1, second player 1 m from slot 1, so they swap.
		/// </summary>
		private void VerifyFirstTwoDoNotCross()
		{
			if (RuckTunables.GetInstance().MinRuckSize <= 1)
			{
				return;
			}
			RuckTeam.RuckPlayer firstSlot = this.ruckPlayers[0];
			if (firstSlot == null)
			{
				return;
			}
			Player firstPlayer = firstSlot.Player;
			if (firstPlayer == null)
			{
				return;
			}
			RuckTeam.RuckPlayer secondSlot = this.ruckPlayers[1];
			if (secondSlot == null)
			{
				return;
			}
			Player secondPlayer = secondSlot.Player;
			if (secondPlayer == null)
			{
				return;
			}
			float firstToOwnSlot = (firstPlayer.Position - firstSlot.RuckPosition).magnitude;
			float firstToSecondSlot = (firstPlayer.Position - secondSlot.RuckPosition).magnitude;
			float secondToOwnSlot = (secondPlayer.Position - secondSlot.RuckPosition).magnitude;
			if (firstToSecondSlot < firstToOwnSlot && firstToSecondSlot < secondToOwnSlot)
			{
				Player displacedPlayer = secondSlot.Player;
				secondSlot.Player = firstSlot.Player;
				firstSlot.Player = displacedPlayer;
			}
		}

		/// <summary>
		/// Fills only slots below MinRuckSize; the loop stops at the array length, so a minimum
		/// above three still fills just three.
		/// </summary>
		public void AddMinPlayersToRuck()
		{
			for (int i = 0; i < this.ruckPlayers.Length; i++)
			{
				if (i < RuckTunables.GetInstance().MinRuckSize)
				{
					this.AddPlayerToRuck(i);
				}
			}
			this.VerifyFirstTwoDoNotCross();
		}

		/// <summary>
		/// For each slot the nearest eligible player, wings included, replaces an empty slot or
		/// replaces the occupant when closer in XZ by more than ReassessDistanceThreshold. Example:
		/// threshold 1, occupant 4 m away, candidate 2.5 m; 2.5 &lt; 3, so they swap.
		/// </summary>
		public void ReassessRuckPlayers()
		{
			for (int i = 0; i < this.ruckPlayers.Length; i++)
			{
				int closestIndex = this.FindClosestRuckPlayer(this.ruckPlayers[i].RuckPosition, true);
				if (closestIndex >= 0 && closestIndex < this.Team.Players.Length && this.Team.Players[closestIndex] != null && !this.Team.Players[closestIndex].RuckLogic.HasEnteredRuck)
				{
					if (this.ruckPlayers[i].Player == null)
					{
						this.PlayersInRuck++;
						this.Team.Players[closestIndex].ShouldJoinRuck = true;
						this.Team.Players[closestIndex].BehaviourLogic.ForceBehaviourSearch = true;
						this.ruckPlayers[i].Player = this.Team.Players[closestIndex];
					}
					else if (Extensions.DistXZ(this.Team.Players[closestIndex].Position, this.ruckPlayers[i].RuckPosition) < Extensions.DistXZ(this.ruckPlayers[i].Player.Position, this.ruckPlayers[i].RuckPosition) - RuckTunables.GetInstance().ReassessDistanceThreshold)
					{
						// RemovePlayerFromRuck lowers the count and the next line raises it, so a
						// replacement leaves PlayersInRuck unchanged.
						this.RemovePlayerFromRuck(this.ruckPlayers[i].Player);
						this.PlayersInRuck++;
						this.Team.Players[closestIndex].ShouldJoinRuck = true;
						this.Team.Players[closestIndex].BehaviourLogic.ForceBehaviourSearch = true;
						this.ruckPlayers[i].Player = this.Team.Players[closestIndex];
					}
				}
			}
			this.VerifyFirstTwoDoNotCross();
		}

		/// <summary>
		/// The player stops joining and searches for a new behaviour; each slot holding them is
		/// emptied and counted down.
		/// </summary>
		public void RemovePlayerFromRuck(Player player)
		{
			player.ShouldJoinRuck = false;
			player.BehaviourLogic.ForceBehaviourSearch = true;
			for (int i = 0; i < this.ruckPlayers.Length; i++)
			{
				if (object.ReferenceEquals(player, this.ruckPlayers[i].Player))
				{
					this.ruckPlayers[i].Reset();
					this.PlayersInRuck--;
				}
			}
		}

		/// <summary>
		/// Does nothing when the side is at MaxRuckSize, the slot is taken, or no eligible player
		/// is found (index -1).
		/// </summary>
		public void AddPlayerToRuck(int ruckPlayerIndex)
		{
			if (this.PlayersInRuck >= RuckTunables.GetInstance().MaxRuckSize)
			{
				return;
			}
			if (this.ruckPlayers[ruckPlayerIndex].Player == null)
			{
				int closestIndex = this.FindClosestRuckPlayer(this.ruckPlayers[ruckPlayerIndex].RuckPosition, false);
				if (closestIndex >= 0 && closestIndex < this.Team.Players.Length)
				{
					this.PlayersInRuck++;
					this.Team.Players[closestIndex].ShouldJoinRuck = true;
					this.Team.Players[closestIndex].BehaviourLogic.ForceBehaviourSearch = true;
					this.ruckPlayers[ruckPlayerIndex].Player = this.Team.Players[closestIndex];
				}
			}
		}

		/// <summary>
		/// Returns the index in Team.Players of the nearest eligible player, or -1. Scrum halves,
		/// unavailable, catching, already joining, already rucking and human players are excluded.
		/// Wings are excluded unless includeWideGuards is set or the point is at least 29.82 from
		/// centre in x.
		/// </summary>
		public int FindClosestRuckPlayer(Vector3 position, bool includeWideGuards)
		{
			int result = -1;
			float closestDistance = float.MaxValue;
			for (int i = 0; i < Team.NumPlayers; i++)
			{
				Player player = this.Team.Players[i];
				if (player.CurrentRole != PlayerRole.ScrumHalf && player.Role != PlayerRole.ScrumHalf && player.IsAvailable && !player.PassCatchLogic.IsCatching && !player.ShouldJoinRuck && !player.RuckLogic.HasEnteredRuck && !player.IsHuman && (includeWideGuards || Mathf.Abs(position.x) >= 29.82f || (player.CurrentRole != PlayerRole.LeftWing && player.CurrentRole != PlayerRole.RightWing)))
				{
					float distance = Vector3.Distance(position, player.Position);
					// RuckPreferOffsidePlayer is added to an offside player's 3D distance before
					// comparison.
					if (player.IsOffside)
					{
						distance += RuckTunables.GetInstance().RuckPreferOffsidePlayer;
					}
					// While the carrier heads the pass line, is being tackled and can still
					// offload, the full back and every pass-line player are skipped.
					if (this.Team.Passline.Head != null)
					{
						Player ballCarrier = this.Referee.Ball.HoldingPlayer;
						if (ballCarrier != null && this.Team.Passline.HeadPlayer == ballCarrier && ballCarrier.TackleLogic.IsBeingTackled && ballCarrier.TackleLogic.CanOffloadPass())
						{
							if (player.CurrentRole == PlayerRole.FullBack)
							{
								continue;
							}
							int passlinePlayerIndex = this.Team.Passline.GetPasslinePlayerIndex(player);
							if (passlinePlayerIndex >= 0)
							{
								continue;
							}
						}
					}
					if (distance < closestDistance)
					{
						closestDistance = distance;
						result = i;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Ground point behind this player's slot, or behind the ball before a ruck exists, by
		/// RuckGateOffset against the attacking direction.
		/// </summary>
		public Vector3 RuckGatePosition(Player player)
		{
			Vector3 ruckPosition = this.Referee.Ball.Position;
			if (Ruck.GetInstance().RuckExists)
			{
				ruckPosition = this.GetRuckPosition(player);
			}
			return new Vector3(ruckPosition.x, 0f, ruckPosition.z - RuckTunables.GetInstance().RuckGateOffset * this.Team.TargetDirection);
		}

		/// <summary>
		/// Starts behind the ruck by the offense or defense offset. For each of the four post
		/// obstructions closer than player radius + post radius + 0.5, x is pushed away by the
		/// shortfall plus 0.7 player radii; Mathf.Sign gives 1 at equal x. Example: x 30.5 and
		/// minimum 2 from the 31.82 line give 1.32, so x moves to 29.82.
		/// </summary>
		public Vector3 RuckScrumHalfPreSecurePosition()
		{
			float behindOffset = this.Team.IsOffense ? RuckTunables.GetInstance().ScrumHalfPreSecureOffset : RuckTunables.GetInstance().DefScrumHalfPreSecureOffset;
			Vector3 ruckPosition = Ruck.GetInstance().RuckPosition - new Vector3(0f, 0f, behindOffset * this.Team.TargetDirection);
			for (int i = 0; i < 4; i++)
			{
				float clearanceDistance = PathfindingTunables.GetInstance().PlayerColliderRadius + FieldConstants.Structures.GoalPostObstructions[i].Radius + PostClearanceExtraDistance;
				float distToPost = Extensions.DistXZ(ruckPosition, FieldConstants.Structures.GoalPostObstructions[i].Position);
				if (distToPost < clearanceDistance)
				{
					float awayFromPostDir = Mathf.Sign(ruckPosition.x - FieldConstants.Structures.GoalPostObstructions[i].Position.x);
					ruckPosition.x += awayFromPostDir * (clearanceDistance - distToPost + PathfindingTunables.GetInstance().PlayerColliderRadius * PostClearanceMultiplier);
				}
			}
			float minSidelineDistance = RuckTunables.GetInstance().ScrumHalfMinDistanceFromSideline;
			float sidelineDistance = 31.82f - Mathf.Abs(ruckPosition.x);
			if (sidelineDistance < minSidelineDistance)
			{
				float towardCentreDir = Mathf.Sign(ruckPosition.x) * -1f;
				ruckPosition.x += towardCentreDir * (minSidelineDistance - sidelineDistance);
			}
			return ruckPosition;
		}

		/// <summary>
		/// Same post and sideline adjustments as the pre-secure spot, using the post-secure
		/// offsets.
		/// </summary>
		public Vector3 RuckScrumHalfPostSecurePosition()
		{
			float behindOffset = this.Team.IsOffense ? RuckTunables.GetInstance().ScrumHalfPostSecureOffset : RuckTunables.GetInstance().DefScrumHalfPostSecureOffset;
			Vector3 ruckPosition = Ruck.GetInstance().RuckPosition - new Vector3(0f, 0f, behindOffset * this.Team.TargetDirection);
			for (int i = 0; i < 4; i++)
			{
				float clearanceDistance = PathfindingTunables.GetInstance().PlayerColliderRadius + FieldConstants.Structures.GoalPostObstructions[i].Radius + PostClearanceExtraDistance;
				float distToPost = Extensions.DistXZ(ruckPosition, FieldConstants.Structures.GoalPostObstructions[i].Position);
				if (distToPost < clearanceDistance)
				{
					float awayFromPostDir = Mathf.Sign(ruckPosition.x - FieldConstants.Structures.GoalPostObstructions[i].Position.x);
					ruckPosition.x += awayFromPostDir * (clearanceDistance - distToPost + PathfindingTunables.GetInstance().PlayerColliderRadius * PostClearanceMultiplier);
				}
			}
			float minSidelineDistance = RuckTunables.GetInstance().ScrumHalfMinDistanceFromSideline;
			float sidelineDistance = 31.82f - Mathf.Abs(ruckPosition.x);
			if (sidelineDistance < minSidelineDistance)
			{
				float towardCentreDir = Mathf.Sign(ruckPosition.x) * -1f;
				ruckPosition.x += towardCentreDir * (minSidelineDistance - sidelineDistance);
			}
			return ruckPosition;
		}

		/// <summary>
		/// z comes from BallPostSecureOffset, x from the scrum half's post-secure spot, and y stays
		/// at the ruck centre's height.
		/// </summary>
		public Vector3 RuckBallPostSecurePosition()
		{
			float behindOffset = RuckTunables.GetInstance().BallPostSecureOffset;
			Vector3 ruckPosition = Ruck.GetInstance().RuckPosition - new Vector3(0f, 0f, behindOffset * this.Team.TargetDirection);
			ruckPosition.x = this.RuckScrumHalfPostSecurePosition().x;
			return ruckPosition;
		}

		/// <summary>
		/// True when the scrum half is within its own CloseEnough of the pre-secure spot on the
		/// ground plane.
		/// </summary>
		public bool IsScrumHalfAtRuckPosition()
		{
			Player playerByCurrentRole = this.Team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
			Vector3 position = playerByCurrentRole.Position;
			Vector3 position2 = this.Team.RuckTeam.RuckScrumHalfPreSecurePosition();
			float closeEnough = playerByCurrentRole.MovementLogic.CloseEnough;
			return Extensions.FlatEquals(position, position2, closeEnough);
		}

		/// <summary>
		/// Marks entry, spends energy, fires PlayerEnteredRuck and adds momentum-scaled rucker
		/// power. On the defensive side a BallWinner in index 0 or 1 adds a bonus. While the ball
		/// is unreleased, each arrival extends both the referee's hold-penalty counter and the ruck
		/// timer by the same amount.
		/// </summary>
		public void PlayerJoined(Player player)
		{
			player.RuckLogic.HasEnteredRuck = true;
			player.UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.Rucking);
			GameEventManager.Instance.FireEvent<PlayerEnteredRuck>(new PlayerEnteredRuck
			{
				PlayerId = player.PlayerId,
				PlayerPositionId = player.Role,
				Position = player.Position
			});
			this.TotalRuckPower += player.Attributes.GetRuckerContribution() * this.RuckTeamMomentum;
			if (this.Team == Ruck.GetInstance().DefensiveTeam)
			{
				int ruckPlayerIndex = this.GetRuckPlayerIndex(player);
				if (player.Attributes.DoesPlayerPossesSkill(PlayerData.PlayerSkill.BallWinner) && (ruckPlayerIndex == 0 || ruckPlayerIndex == 1))
				{
					this.TotalRuckPower += RuckTunables.GetInstance().RuckPlayerBallWinnerBonus;
				}
			}
			if (!Ruck.GetInstance().RuckBallReleased)
			{
				this.Referee.FormationReferee.RuckHoldPenaltyCounter += RuckTunables.GetInstance().ReleaseTimeAddPlayerIncrease;
				FormationMeterManager.GetInstance().IncreaseRuckTimer(RuckTunables.GetInstance().ReleaseTimeAddPlayerIncrease);
			}
		}

		/// <summary>
		/// Accuracy is 1 minus the angle between input and sweet spot over 180, so 0° gives target
		/// 100 and 90° gives 50, plus scaled ruck power. With yellow 30, green 10 and target 80,
		/// the band fraction is (80 - 70) / (90 - 70) = 0.5 of the yellow vibration. Either band
		/// can also be reached through RuckingMinStealPower.
		/// </summary>
		public void HumanUpdatePreventStealMechanic(Vector3 direction)
		{
			this.RuckVibration = 0f;
			if (!Ruck.GetInstance().RuckDecided)
			{
				RuckTunables instance = RuckTunables.GetInstance();
				Vector3 ruckSweetSpot = Ruck.GetInstance().GetRuckSweetSpot(this.Team);
				if (ruckSweetSpot.sqrMagnitude > 0f)
				{
					float angleToSweetSpot = Vector3.Angle(direction, ruckSweetSpot);
					float aimAccuracy = 1f - angleToSweetSpot / 180f;
					this.RuckingStealPowerTarget = aimAccuracy * 100f;
					this.NormalizedStealPower = Mathf.Clamp(aimAccuracy, instance.RuckStealOpacityMin, instance.RuckStealOpacityMax);
					this.RuckingStealPowerTarget += this.NormalizedRuckPower / instance.GetDifficultyTunables().RuckPowerModifier;
				}
				else
				{
					this.NormalizedStealPower = 0f;
					this.RuckingStealPowerTarget = 0f;
				}
				if (this.RuckingStealPowerTarget > 100f - instance.RuckStealRangeGreen || this.RuckingMinStealPower > 100f - instance.RuckStealRangeGreen)
				{
					this.RuckVibration = instance.RuckStealGreenVibration;
					this.StealTimeModifier = instance.StealTimeModifierGreen;
				}
				else if (this.RuckingStealPowerTarget > 100f - instance.RuckStealRangeYellow || this.RuckingMinStealPower > 100f - instance.RuckStealRangeYellow)
				{
					float yellowBandFraction = (this.RuckingStealPowerTarget - (100f - instance.RuckStealRangeYellow)) / (100f - instance.RuckStealRangeGreen - (100f - instance.RuckStealRangeYellow));
					this.RuckVibration = yellowBandFraction * instance.RuckStealYellowVibration;
					this.StealTimeModifier = instance.StealTimeModifierYellow;
				}
			}
		}

		/// <summary>
		/// Same mechanic for the stealing side, but it has no effect while the opponents are
		/// holding the ball to prevent a steal.
		/// </summary>
		public void HumanUpdateStealMechanic(Vector3 direction)
		{
			this.RuckVibration = 0f;
			if (!Ruck.GetInstance().RuckDecided && !this.Team.OtherTeam.RuckTeam.RuckBallHeldToPreventSteal)
			{
				RuckTunables instance = RuckTunables.GetInstance();
				Vector3 ruckSweetSpot = Ruck.GetInstance().GetRuckSweetSpot(this.Team);
				if (ruckSweetSpot.sqrMagnitude > 0f)
				{
					float angleToSweetSpot = Vector3.Angle(direction, ruckSweetSpot);
					float aimAccuracy = 1f - angleToSweetSpot / 180f;
					this.RuckingStealPowerTarget = aimAccuracy * 100f;
					this.NormalizedStealPower = Mathf.Clamp(aimAccuracy, instance.RuckStealOpacityMin, instance.RuckStealOpacityMax);
					this.RuckingStealPowerTarget += this.NormalizedRuckPower / instance.GetDifficultyTunables().RuckPowerModifier;
				}
				else
				{
					this.NormalizedStealPower = 0f;
					this.RuckingStealPowerTarget = 0f;
				}
				if (this.RuckingStealPowerTarget > 100f - instance.RuckStealRangeGreen || this.RuckingMinStealPower > 100f - instance.RuckStealRangeGreen)
				{
					this.RuckVibration = instance.RuckStealGreenVibration;
					this.StealTimeModifier = instance.StealTimeModifierGreen;
				}
				else if (this.RuckingStealPowerTarget > 100f - instance.RuckStealRangeYellow || this.RuckingMinStealPower > 100f - instance.RuckStealRangeYellow)
				{
					float yellowBandFraction = (this.RuckingStealPowerTarget - (100f - instance.RuckStealRangeYellow)) / (100f - instance.RuckStealRangeGreen - (100f - instance.RuckStealRangeYellow));
					this.RuckVibration = yellowBandFraction * instance.RuckStealYellowVibration;
					this.StealTimeModifier = instance.StealTimeModifierYellow;
				}
			}
		}

		/// <summary>
		/// In the green band the possession side secures the ruck; the other side releases the ball
		/// if it is still held, marks a turnover and secures it for itself. Below the yellow band
		/// illegal rucking is always called.
		/// </summary>
		public void AttemptSteal()
		{
			if (this.RuckingStealPower > 100f - RuckTunables.GetInstance().RuckStealRangeGreen)
			{
				if (this.Team == this.Team.Referee.PossessionTeam)
				{
					Ruck.GetInstance().SecureRuck(this.Team);
				}
				else
				{
					if (!Ruck.GetInstance().RuckBallReleased)
					{
						this.RuckReleaseBall();
					}
					Ruck.GetInstance().BallTurnedOver = true;
					Ruck.GetInstance().SecureRuck(this.Team);
				}
			}
			else if (this.RuckingStealPower > 100f - RuckTunables.GetInstance().RuckStealRangeYellow)
			{
				// Inside the yellow band a random roll decides the attempt. Below penaltyChance
				// illegal rucking is called; otherwise the ruck is secured or stolen. With Green 10
				// and power 80, penaltyChance = 0.1 + RuckMinPenaltyChance.
				float penaltyChance = (100f - RuckTunables.GetInstance().RuckStealRangeGreen - this.RuckingStealPower) / 100f + RuckTunables.GetInstance().RuckMinPenaltyChance;
				if (UnityEngine.Random.value >= penaltyChance)
				{
					if (this.Team == this.Team.Referee.PossessionTeam)
					{
						Ruck.GetInstance().SecureRuck(this.Team);
					}
					else
					{
						if (!Ruck.GetInstance().RuckBallReleased)
						{
							this.RuckReleaseBall();
						}
						Ruck.GetInstance().BallTurnedOver = true;
						Ruck.GetInstance().SecureRuck(this.Team);
					}
				}
				else
				{
					Ruck.GetInstance().Referee.FormationReferee.IllegalRucking(this.Team);
				}
			}
			else
			{
				Ruck.GetInstance().Referee.FormationReferee.IllegalRucking(this.Team);
			}
		}

		/// <summary>
		/// The target rises linearly with ruck time, so half of CPUSecureTime gives 50 before the
		/// power term. Unlike the human version it leaves StealTimeModifier alone; a zero or
		/// negative time holds the target at 0.
		/// </summary>
		public void CpuUpdatePreventStealMechanic()
		{
			RuckTunables instance = RuckTunables.GetInstance();
			if (this.CPUSecureTime > 0f)
			{
				this.RuckingStealPowerTarget = Ruck.GetInstance().TotalRuckTime / this.CPUSecureTime * 100f;
				this.NormalizedStealPower = Mathf.Clamp(this.RuckingStealPowerTarget / 100f, instance.RuckStealOpacityMin, instance.RuckStealOpacityMax);
				this.RuckingStealPowerTarget += this.NormalizedRuckPower / instance.GetDifficultyTunables().CPURuckPowerModifier;
			}
			else
			{
				this.RuckingStealPowerTarget = 0f;
				this.NormalizedStealPower = 0f;
			}
			if (this.RuckingStealPowerTarget > 100f - instance.RuckStealRangeGreen)
			{
				this.RuckVibration = instance.RuckStealGreenVibration;
			}
			else if (this.RuckingStealPowerTarget > 100f - instance.RuckStealRangeYellow)
			{
				float yellowBandFraction = (this.RuckingStealPowerTarget - (100f - instance.RuckStealRangeYellow)) / (100f - instance.RuckStealRangeGreen - (100f - instance.RuckStealRangeYellow));
				this.RuckVibration = yellowBandFraction * instance.RuckStealYellowVibration;
			}
		}

		/// <summary>
		/// Same as the CPU secure mechanic, timed against CPUStealTime.
		/// </summary>
		public void CpuUpdateStealMechanic()
		{
			RuckTunables instance = RuckTunables.GetInstance();
			if (this.CPUStealTime > 0f)
			{
				this.RuckingStealPowerTarget = Ruck.GetInstance().TotalRuckTime / this.CPUStealTime * 100f;
				this.NormalizedStealPower = Mathf.Clamp(this.RuckingStealPowerTarget / 100f, instance.RuckStealOpacityMin, instance.RuckStealOpacityMax);
				this.RuckingStealPowerTarget += this.NormalizedRuckPower / instance.GetDifficultyTunables().CPURuckPowerModifier;
			}
			else
			{
				this.RuckingStealPowerTarget = 0f;
				this.NormalizedStealPower = 0f;
			}
			if (this.RuckingStealPowerTarget > 100f - instance.RuckStealRangeGreen)
			{
				this.RuckVibration = instance.RuckStealGreenVibration;
			}
			else if (this.RuckingStealPowerTarget > 100f - instance.RuckStealRangeYellow)
			{
				float yellowBandFraction = (this.RuckingStealPowerTarget - (100f - instance.RuckStealRangeYellow)) / (100f - instance.RuckStealRangeGreen - (100f - instance.RuckStealRangeYellow));
				this.RuckVibration = yellowBandFraction * instance.RuckStealYellowVibration;
			}
		}

		/// <summary>
		/// Turns off the ruck clock and prompt, shows this side's meter at full opacity, has any
		/// carrier release the ball, marks it released, shows the meters and clears the hold flag.
		/// </summary>
		public void RuckReleaseBall()
		{
			FormationMeterManager.GetInstance().SetRuckClockEnabled(false);
			FormationMeterManager.GetInstance().FormationPrompt.SetEnabled(false);
			GameSettings.ControllerSettings teamControllerSettingsType = this.Referee.IsHomeTeam(this.Team) ? GameSettings.ControllerSettings.HOME : GameSettings.ControllerSettings.AWAY;
			FormationMeterManager.GetInstance().SetMeterSideOpacity(GameHudViewController.GetInstance().GetTeamGUISide(teamControllerSettingsType), 1f);
			Player holdingPlayer = this.Referee.Ball.HoldingPlayer;
			if (holdingPlayer != null)
			{
				holdingPlayer.ReleaseBall();
			}
			Ruck.GetInstance().RuckBallReleased = true;
			Ruck.GetInstance().DisplayMeters();
			this.RuckBallHeldToPreventSteal = false;
		}

		/// <summary>
		/// slotDistance is reused by reference across the four checks; short and long options on
		/// both sides must each exist and be within MinDistanceToPassLineSlot.
		/// </summary>
		public bool IsPasslineInPosition()
		{
			float slotDistance = float.MaxValue;
			Player passOption = this.Team.Passline.GetPassOption(PassCatchLogic.PassType.RuckShort, PassCatchLogic.PassDirection.Left, ref slotDistance);
			if (passOption == null || slotDistance > RuckTunables.GetInstance().MinDistanceToPassLineSlot)
			{
				return false;
			}
			passOption = this.Team.Passline.GetPassOption(PassCatchLogic.PassType.RuckShort, PassCatchLogic.PassDirection.Right, ref slotDistance);
			if (passOption == null || slotDistance > RuckTunables.GetInstance().MinDistanceToPassLineSlot)
			{
				return false;
			}
			passOption = this.Team.Passline.GetPassOption(PassCatchLogic.PassType.RuckLong, PassCatchLogic.PassDirection.Left, ref slotDistance);
			if (passOption == null || slotDistance > RuckTunables.GetInstance().MinDistanceToPassLineSlot)
			{
				return false;
			}
			passOption = this.Team.Passline.GetPassOption(PassCatchLogic.PassType.RuckLong, PassCatchLogic.PassDirection.Right, ref slotDistance);
			return passOption != null && slotDistance <= RuckTunables.GetInstance().MinDistanceToPassLineSlot;
		}

		/// <summary>
		/// Runs only before the shared ruck exists, moving slots with the ball each frame and
		/// setting parameters once. When a tackled carrier stops being able to offload, slots are
		/// reassessed once on that change, since offload-time exclusions in FindClosestRuckPlayer
		/// no longer apply.
		/// </summary>
		public void PreRuckUpdate(float deltaTime)
		{
			if (Ruck.GetInstance().RuckExists)
			{
				return;
			}
			this.CalculateRuckPositions(this.Referee.Ball.Position);
			if (!this.RuckFormed)
			{
				this.SetRuckParameters(true);
				this.AddMinPlayersToRuck();
			}
			Player holdingPlayer = this.Referee.Ball.HoldingPlayer;
			if (holdingPlayer != null && holdingPlayer.TackleLogic.IsBeingTackled)
			{
				if (holdingPlayer.TackleLogic.CanOffloadPass())
				{
					this.BallCarrierCouldOffloadLastFrame = true;
				}
				else
				{
					if (this.BallCarrierCouldOffloadLastFrame)
					{
						this.ReassessRuckPlayers();
					}
					this.BallCarrierCouldOffloadLastFrame = false;
				}
			}
		}

		public void RuckUpdate(float deltaTime)
		{
			// Nothing in the ruck advances while a replay is shown.
			if (ReplayManager.Exists() && ReplayManager.Instance.IsShowingReplay())
			{
				return;
			}
			Player playerByCurrentRole = this.Team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
			if (playerByCurrentRole.IsAvailable)
			{
				this.timeWithoutValidScrumHalf = 0f;
			}
			else
			{
				// After 2 s without an available scrum half, reselection is tried every frame
				// until one is available; unlike SetRuckParameters there is no distance check.
				if (this.timeWithoutValidScrumHalf > MaxTimeWithoutValidScrumHalf)
				{
					bool swappedInOriginal = false;
					if (playerByCurrentRole.Role != PlayerRole.ScrumHalf)
					{
						Player playerByOriginalRole = this.Team.GetPlayerByOriginalRole(PlayerRole.ScrumHalf);
						if (playerByOriginalRole.IsAvailable)
						{
							this.Team.SwapRole(playerByCurrentRole, playerByOriginalRole);
							swappedInOriginal = true;
						}
					}
					if (!swappedInOriginal && !this.Team.FindScrumHalfReplacement(playerByCurrentRole, true))
					{
						this.Team.FindScrumHalfReplacement(playerByCurrentRole, false);
					}
				}
				this.timeWithoutValidScrumHalf += deltaTime;
			}
			// A secured human side may play the ball once the delay passes, or sooner when there
			// was no turnover and the pass line is in place; the indicator follows the scrum half
			// and is activated only once.
			if (this.Team.IsHumanControlled && this.SecuredRuck && (Ruck.GetInstance().RuckCanPlayBallDelay >= RuckTunables.GetInstance().HumanRuckPlayBallDelay || (!Ruck.GetInstance().BallTurnedOver && this.IsPasslineInPosition())))
			{
				this.CanPlayBall = true;
				Vector3 position = this.Team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf).Position;
				this.formationIndicator.SetFormationPositionNoOffset(position.x, position.z);
				if (!this.ActiveIndicator)
				{
					this.formationIndicator.SetActive(true);
					this.ActiveIndicator = true;
				}
			}
			this.RuckUpdateDeltaTime = deltaTime;
			this.RuckVibrationPriorFrame = this.RuckVibration;
			this.RuckVibration = 0f;
			Ruck instance = Ruck.GetInstance();
			if (!instance.RuckDecided)
			{
				// The CPU meter only runs once the ball is released and loose.
				if (!this.Team.IsHumanControlled && this.RuckFormed && Ruck.GetInstance().RuckBallReleased && !this.Referee.Ball.IsHeld)
				{
					if (instance.PossessionTeam == this.Team)
					{
						this.CpuUpdatePreventStealMechanic();
					}
					else
					{
						this.CpuUpdateStealMechanic();
					}
				}
				// The possession side gains power each second the ruck stays undecided, at a human
				// or CPU rate.
				if (instance.PossessionTeam == this.Team)
				{
					if (instance.PossessionTeam.IsHumanControlled)
					{
						this.TotalRuckPower += deltaTime * RuckTunables.GetInstance().GetDifficultyTunables().RuckPossessionTeamPowerIncrease;
					}
					else
					{
						this.TotalRuckPower += deltaTime * RuckTunables.GetInstance().GetDifficultyTunables().CPURuckPossessionTeamPowerIncrease;
					}
				}
				if (this.RuckingStealPowerTarget == 0f)
				{
					this.NormalizedStealPower = RuckTunables.GetInstance().RuckStealOpacityMin;
				}
				// The meter moves at most RuckStealMeterSpeed per second. Example: speed 50 and a
				// 0.02 s frame give a step of 1, so power 40 with target 90 becomes 41.
				float maxStep = deltaTime * RuckTunables.GetInstance().RuckStealMeterSpeed;
				if (Mathf.Abs(this.RuckingStealPowerTarget - this.RuckingStealPower) > maxStep)
				{
					this.RuckingStealPower += maxStep * Mathf.Sign(this.RuckingStealPowerTarget - this.RuckingStealPower);
				}
				else
				{
					this.RuckingStealPower = this.RuckingStealPowerTarget;
				}
				// A human side has a time floor: ruck time over (HumanStealTime -
				// StealTimeModifier). Example: time 2, steal time 5, modifier 1 gives 50, and the
				// meter is raised to it if lower.
				if (this.Team.IsHumanControlled && this.RuckFormed)
				{
					if (this.RuckingStealPowerTarget < 100f - RuckTunables.GetInstance().RuckStealRangeYellow)
					{
						this.StealTimeModifier = RuckTunables.GetInstance().StealTimeModifierRed;
					}
					this.RuckingMinStealPower = Ruck.GetInstance().TotalRuckTime / (this.HumanStealTime - this.StealTimeModifier) * 100f;
					if (this.RuckingMinStealPower > this.RuckingStealPower)
					{
						this.RuckingStealPower = this.RuckingMinStealPower;
					}
				}
				this.RuckingStealPower = Mathf.Clamp(this.RuckingStealPower, 0f, 100f);
				// A CPU side attempts as soon as the meter reaches 100, which is always inside the
				// green band.
				if (!this.Team.IsHumanControlled && this.RuckingStealPower >= 100f)
				{
					this.AttemptSteal();
				}
				// The target is cleared every frame, so a steal mechanic must rebuild it or the
				// meter drifts back toward 0.
				this.RuckingStealPowerTarget = 0f;
			}
			else if (instance.WinningTeam == this.Team && !this.Referee.Ball.IsHeld && !instance.RuckBallTaken)
			{
				Vector3 position2 = this.RuckBallPostSecurePosition();
				Vector3 a = position2 - this.Referee.Ball.Position;
				this.Referee.Ball.Velocity = a * RuckTunables.GetInstance().BallRollSpeed;
			}
		}

        /// <summary>
        /// A fixed ruck slot with its index, offset, enter and idle animations and blend time; only
        /// Player and RuckPosition change, and Reset clears only Player.
        /// </summary>
        public class RuckPlayer
        {
            public RuckPlayer(int index, Vector3 positionOffset, int ruckEnterAnimation, int ruckIdleAnimation, float idleEnterBlendTime)
            {
                this.Index = index;
                this.PositionOffset = positionOffset;
                this.RuckEnterAnimation = ruckEnterAnimation;
                this.RuckIdleAnimation = ruckIdleAnimation;
                this.Player = null;
                this.RuckPosition = Vector3.zero;
                this.RuckIdleBlendTimeInEnter = idleEnterBlendTime;
            }

            public int Index { get; private set; }

            public float RuckIdleBlendTimeInEnter { get; private set; }

            public int RuckEnterAnimation { get; private set; }

            public int RuckIdleAnimation { get; private set; }

            public Vector3 PositionOffset { get; private set; }

            public Player Player { get; set; }

            public Vector3 RuckPosition { get; set; }

            public void Reset()
            {
                this.Player = null;
            }
        }

        /// <summary>
        /// Two front slots at ±0.25 in x and 0.25 back, and a third centred 0.5 back; each instance
        /// gets its own array.
        /// </summary>
        private RuckTeam.RuckPlayer[] ruckPlayers = new RuckTeam.RuckPlayer[]
        {
            new RuckTeam.RuckPlayer(0, new Vector3(-0.25f, 0f, -0.25f), PlayerAnimator.Ruck01Enter, PlayerAnimator.Ruck01Idle, 0.57f),
            new RuckTeam.RuckPlayer(1, new Vector3(0.25f, 0f, -0.25f), PlayerAnimator.Ruck02Enter, PlayerAnimator.Ruck02Idle, 0.54f),
            new RuckTeam.RuckPlayer(2, new Vector3(0f, 0f, -0.5f), PlayerAnimator.Ruck03Enter, PlayerAnimator.Ruck03Idle, 0.61f)
        };

        /// <summary>
        /// Extra clearance from a post, in player collider radii, beyond the shortfall.
        /// </summary>
        private const float PostClearanceMultiplier = 0.7f;

        private const float PostClearanceExtraDistance = 0.5f;

        /// <summary>
        /// Seconds without an available scrum half before RuckUpdate reselects one.
        /// </summary>
        private const float MaxTimeWithoutValidScrumHalf = 2f;

        /// <summary>
        /// Multiplier on every power contribution, between RuckMomentumMinBonus and
        /// RuckMomentumMaxBonus.
        /// </summary>
        private float RuckTeamMomentum;

        private float RuckPossesionStealTime;

        private float RuckUpdateDeltaTime;

        /// <summary>
        /// Rebuilt by the steal mechanics and cleared at the end of each undecided RuckUpdate.
        /// </summary>
        private float RuckingStealPowerTarget;

        /// <summary>
        /// Elapsed-time floor under the human side's meter; it can also trigger the green or yellow
        /// band.
        /// </summary>
        private float RuckingMinStealPower;

        private float HumanStealTime;

        /// <summary>
        /// Red on setup and whenever the human target is below yellow; green or yellow while aiming
        /// well, shortening the human floor's time.
        /// </summary>
        private float StealTimeModifier;

        private float CPUStealTime;

        private float CPUSecureTime;

        private bool RuckFormed;

        /// <summary>
        /// Set only for a human side that wins the ruck; gates CanPlayBall.
        /// </summary>
        private bool SecuredRuck;

        /// <summary>
        /// Ensures the formation indicator is activated once per ruck.
        /// </summary>
        private bool ActiveIndicator;

        private float timeWithoutValidScrumHalf;
    }
}
