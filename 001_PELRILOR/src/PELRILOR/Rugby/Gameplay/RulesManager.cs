/*
 * Runs the match's rule checks each frame and keeps one shared record of the current infringement.
 * Update ticks the helper objects and then calls CheckForInfringements. A pending infringement,
 * recorded through SetInfringement or the maul-ended listener, is committed on a later pass and
 * puts play under advantage. DetermineAdvantage then either clears the record once enough ground
 * is gained or hands it back to CheckForInfringements. EnforceInfringement then announces the
 * decision, fires audio and player events, gives possession to the advantage team and stops play.
 * InfringementUpdate runs the quick-penalty and menu countdowns that lead to the choice pop-up.
 * Initialize must run before Update, and Vector3.down marks any position that is not set.
 */
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Menu;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// All methods below share one infringement record: the pending state and its position, the
	/// infringing and advantage teams, and the flags that say whether play is under advantage or
	/// waiting to be enforced.
	/// </summary>
	public class RulesManager
	{
		/// <summary>
		/// Each member name before MAX is also a localisation key, read through ToString in the
		/// illegal-rucking case. MAX is the exclusive upper bound for Random.Range, and the index
		/// switch there assumes this order.
		/// </summary>
		public enum ILLEGAL_RUCK_MESSAGES
		{
			STR_REF_MSG_RUCK_HANDLE,
			STR_REF_MSG_RUCK_FOUL_PLAY,
			STR_REF_MSG_RUCK_LEAVING_FEET,
			MAX
		}

		/// <summary>
		/// Order matters: CompareInfringments keeps the state with the higher ordinal. For example,
		/// Offside (5) replaces a pending KnockOn (4), but a KnockOn reported while Offside is
		/// pending is ignored.
		/// </summary>
		public enum InfringementState
		{
			None,
			ForwardPass,
			ForwardPassIntercepted,
			ForwardPassGrounded,
			KnockOn,
			Offside,
			RuckNotReleasingBall,
			RuckIllegalRucking,
			RuckNotPlayingBall,
			MaulBallUnplayable,
			MaulCollapsePenalty,
			ScrumCollapsePenalty,
			ScrumCollapseIncidental,
			ScrumNotPlayingBall
		}

		/// <summary>
		/// Read from the RugbyGame singleton on every access rather than stored, so it always
		/// reflects the current game's referee.
		/// </summary>
		private Referee referee
		{
			get
			{
				return RugbyGame.GetInstance().Referee;
			}
		}

		public OffsideHelper OffsideHelper { get; protected set; }

		public KnockOnHelper KnockOnHelper { get; protected set; }

		public ForwardPassHelper ForwardPassHelper { get; protected set; }

		public OutOfBoundsHelper OutOfBoundsHelper { get; protected set; }

		public MarkHelper MarkHelper { get; protected set; }

		public IllegalKickoffHelper IllegalKickoffHelper { get; protected set; }

		private bool checkForIllegalKickOff = true;

		private bool infringementCommitted;

		public bool InfringementCommitted
		{
			get
			{
				return infringementCommitted;
			}
			private set
			{
				infringementCommitted = value;
			}
		}

		public bool HasShownInfringementPopUp { get; set; }

		public bool DenyQuickPenalties { get; set; }

		public bool PenaltyFromRuck { get; set; }

		/// <summary>
		/// True while an infringement is committed and the other team plays on. When false with
		/// infringementCommitted still true, the next CheckForInfringements pass enforces the
		/// infringement.
		/// </summary>
		private bool infringementAdvantage;

		/// <summary>
		/// Set by penalty-type enforcement and by marks, then consumed by InfringementUpdate once
		/// both countdowns have run out.
		/// </summary>
		private bool showInfringementPopUp;

		private bool initializeCalled;

		/// <summary>
		/// Seconds left for a quick-penalty decision. It is set to -1 when not in use, and
		/// InfringementUpdate keeps lowering it below zero.
		/// </summary>
		private float quickPenaltyDecisionWindow = -1f;

		/// <summary>
		/// Seconds before the decision menu may appear. It is -1 when the quick-penalty window is
		/// used instead, so only one of the two countdowns is ever positive.
		/// </summary>
		private float infringementMenuDelay = -1f;

		private InfringementState pendingInfringement;

		private int pendingInfringementPlayerId = -1;

		/// <summary>
		/// Vector3.down, meaning (0, -1, 0), is the "unset" marker for these positions, and
		/// ClearInfringements restores it.
		/// </summary>
		private Vector3 pendingInfringementPosition = Vector3.down;

		private Vector3 infringementPosition = Vector3.down;

		private Vector3 advantagePosition = Vector3.down;

		public InfringementState PendingInfringement
		{
			get
			{
				return pendingInfringement;
			}
			set
			{
				pendingInfringement = value;
			}
		}

		public int PendingInfringementPlayerID
		{
			get
			{
				return pendingInfringementPlayerId;
			}
			set
			{
				pendingInfringementPlayerId = value;
			}
		}

		public Vector3 PendingInfringementPosition
		{
			get
			{
				return pendingInfringementPosition;
			}
			set
			{
				pendingInfringementPosition = value;
			}
		}

		/// <summary>
		/// Only the exact marker value counts as unset, so the zero vector or any other point reads
		/// as a real position.
		/// </summary>
		public bool IsPendingInfringementPositionSet
		{
			get
			{
				return pendingInfringementPosition != Vector3.down;
			}
		}

		public Vector3 InfringementPosition
		{
			get
			{
				return infringementPosition;
			}
			set
			{
				infringementPosition = value;
			}
		}

		public Team InfringingTeam { get; set; }

		private Team advantageTeam;

		public Team AdvantageTeam
		{
			get
			{
				return advantageTeam;
			}
			set
			{
				advantageTeam = value;
			}
		}

		/// <summary>
		/// Set by AllowQuickPenalty and cleared by InfringementUpdate or OnQuickPenaltyTaken. While
		/// true, Update keeps the button prompt on the quick-penalty taker.
		/// </summary>
		public bool EligibleForQuickPenalty { get; set; }

		public bool DelayScrumEnd { get; set; }

		public bool DelayMaulEnd { get; set; }

		/// <summary>
		/// The initializeCalled guard stops repeated calls from creating the helpers twice or
		/// adding the event listeners twice. Destroy resets the guard so a later call rebuilds
		/// everything.
		/// </summary>
		public virtual void Initialize()
		{
			if (!initializeCalled)
			{
				OffsideHelper = new OffsideHelper();
				KnockOnHelper = new KnockOnHelper();
				ForwardPassHelper = new ForwardPassHelper();
				OutOfBoundsHelper = new OutOfBoundsHelper();
				MarkHelper = new MarkHelper();
				IllegalKickoffHelper = new IllegalKickoffHelper();
				GameEventManager.Instance.AddEventListener<MaulEnded>(OnMaulEnded);
				GameEventManager.Instance.AddEventListener<QuickPenaltyTaken>(OnQuickPenaltyTaken);
				initializeCalled = true;
			}
		}

		/// <summary>
		/// Only OffsideHelper gets its own Destroy call; the other helpers are just dropped.
		/// Listeners are removed only while the event manager still exists. Update must not run
		/// again before Initialize, because it uses the helpers without null checks.
		/// </summary>
		public void Destroy()
		{
			if (OffsideHelper != null)
			{
				OffsideHelper.Destroy();
			}
			OffsideHelper = null;
			KnockOnHelper = null;
			ForwardPassHelper = null;
			OutOfBoundsHelper = null;
			MarkHelper = null;
			IllegalKickoffHelper = null;
			InfringingTeam = null;
			AdvantageTeam = null;
			if (GameEventManager.Exists())
			{
				GameEventManager.Instance.RemoveEventListener<MaulEnded>(OnMaulEnded);
				GameEventManager.Instance.RemoveEventListener<QuickPenaltyTaken>(OnQuickPenaltyTaken);
			}
			initializeCalled = false;
		}

		/// <summary>
		/// The helpers are updated before the infringement check in the same call, so
		/// CheckForInfringements reads offside, mark and out-of-bounds state from this frame.
		/// </summary>
		public virtual void Update()
		{
			OffsideHelper.Update();
			IllegalKickoffHelper.DetermineIllegalKickOff();
			MarkHelper.Update();
			OutOfBoundsHelper.Update();
			if (RulesTunables.GetInstance().EnableRules)
			{
				CheckForInfringements();
			}
			// The prompt is moved every frame only for a human-controlled team with a chosen
			// taker, so it follows the taker as they move.
			if (EligibleForQuickPenalty && referee.PossessionTeam.QuickPenaltyTaker != null && referee.PossessionTeam.IsHumanControlled)
			{
				ButtonPromptManager.GetInstance().GenericPrompt.SetPositionPlayer(referee.PossessionTeam.QuickPenaltyTaker.Position);
			}
		}

		/// <summary>
		/// Both countdowns drop by deltaTime on every call. The block runs once both are at or
		/// below zero. For example, with a 3-second window and the delay at -1, it first runs after
		/// 3 seconds of calls. After that it runs on every call, and the pop-up part is gated by
		/// its flags.
		/// </summary>
		public void InfringementUpdate(float deltaTime)
		{
			quickPenaltyDecisionWindow -= deltaTime;
			infringementMenuDelay -= deltaTime;
			if (quickPenaltyDecisionWindow <= 0f && infringementMenuDelay <= 0f)
			{
				EligibleForQuickPenalty = false;
				DenyQuickPenalties = false;
				// Removes the A-button prompt. The flag passed is true when the possession team is
				// not the home team.
				GameHudViewController.GetInstance().controlPromptManager.RemoveControlPrompt(ControlPromptManager.ButtonsPrompt.Button_A, referee.PossessionTeam != referee.HomeTeam);
				// This reduces to showInfringementPopUp or not HasShownInfringementPopUp. Once the
				// pop-up has been shown, it does not repeat until ClearInfringements resets the
				// flag or a new enforcement sets showInfringementPopUp.
				if (showInfringementPopUp || (!showInfringementPopUp && !HasShownInfringementPopUp))
				{
					GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
					showInfringementPopUp = false;
					HasShownInfringementPopUp = true;
					if (referee.State == Referee.GameState.Penalty)
					{
						if (referee.PossessionTeam.IsHumanControlled)
						{
							Vector3 position = InfringementPosition;
							// Multiplying z by the team's TargetDirection lets one range test
							// serve both directions. With direction 1, z = -5 gives -5, which is
							// in range. With direction -1, z = 20 gives -20, which fails the -10
							// test.
							float forwardDistance = position.z * referee.PossessionTeam.TargetDirection;
							GameEventManager.Instance.FireEvent(new ShowPenaltyChoicePopUp
							{
								AwardedTeam = referee.PossessionTeam,
								IsInRangeForPenaltyKick = (-10f < forwardDistance)
							});
						}
					}
					else
					{
						// Any referee state other than Penalty is handled as a free kick. The mark
						// helper is flagged even for AI teams, but the pop-up is only fired for a
						// human team.
						MarkHelper.FreeKickInfringement = true;
						if (referee.PossessionTeam.IsHumanControlled)
						{
							GameEventManager.Instance.FireEvent(new ShowPenaltyChoicePopUp
							{
								PopUpType = PenaltyChoiceViewController.PenaltyPopUpType.FreeKick,
								AwardedTeam = referee.PossessionTeam
							});
						}
					}
				}
			}
		}

		/// <summary>
		/// Works in three phases. With nothing committed, it watches for knock-ons and forward
		/// passes, and commits any pending infringement into advantage. While under advantage, it
		/// checks whether the advantage has ended. Once committed but no longer under advantage, it
		/// enforces. The offside check runs after every phase.
		/// </summary>
		private void CheckForInfringements()
		{
			if (infringementCommitted)
			{
				if (!infringementAdvantage)
				{
					if (RulesTunables.GetInstance().EnforceInfringements)
					{
						EnforceInfringement();
					}
				}
				else
				{
					// Each pass under advantage resets the denial, so a denial only holds until
					// the next pass that finds play under advantage.
					DenyQuickPenalties = false;
					if (AdvantageTeam != null && RulesTunables.GetInstance().AwardAdvantage)
					{
						DetermineAdvantage();
					}
					// DetermineAdvantage or another caller may have cleared the pending state, so
					// the whole record is reset to match.
					if (pendingInfringement == InfringementState.None)
					{
						ClearInfringements();
					}
					// Knock-ons are still detected during advantage. Unlike the check below, this
					// one does not skip lineout throws.
					if (!referee.Ball.IsHeld && referee.State == Referee.GameState.OpenPlay && RulesTunables.GetInstance().KnockOns)
					{
						KnockOnHelper.CheckForKnockOn();
					}
				}
				// Reset on every committed pass so that a catch made during advantage or
				// enforcement does not leave the flag set for the forward-pass check once the
				// record clears.
				referee.Ball.IsBeingCaught = false;
			}
			else
			{
				// No knock-on check while a lineout throw is in the air or being thrown to the
				// scrum half.
				if (!referee.Ball.IsHeld && referee.State == Referee.GameState.OpenPlay && RulesTunables.GetInstance().KnockOns && Lineout.GetInstance().State != LineoutState.HasBeenThrown && Lineout.GetInstance().State != LineoutState.HasBeenThrownToScrumHalf)
				{
					KnockOnHelper.CheckForKnockOn();
				}
				// A pass is only judged on the frame the ball is caught. Clearing the flag
				// afterwards makes each catch checked once.
				if (referee.Ball.IsHeld && referee.Ball.IsBeingCaught && referee.State == Referee.GameState.OpenPlay && RulesTunables.GetInstance().ForwardPass)
				{
					ForwardPassHelper.CheckForForwardPass();
					referee.Ball.IsBeingCaught = false;
				}
				// A state recorded through SetInfringement or the PendingInfringement setter is
				// committed here, on a pass after it was recorded, unless the caller asked for
				// immediate enforcement.
				if (pendingInfringement != InfringementState.None && !InfringementCommitted)
				{
					InfringementCommitted = true;
					infringementAdvantage = true;
					GameHudViewController.Side side = GameHudViewController.Side.NONE;
					// The advantage banner goes on the HUD side of the team in possession, except
					// for a knock-on, where it goes on the other team's side.
					if (referee.PossessionTeam == referee.HomeTeam)
					{
						if (pendingInfringement == InfringementState.KnockOn)
						{
							side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
						}
						else
						{
							side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME);
						}
					}
					else if (referee.PossessionTeam == referee.AwayTeam)
					{
						if (pendingInfringement == InfringementState.KnockOn)
						{
							side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME);
						}
						else
						{
							side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
						}
					}
					GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_ADVANTAGE"), string.Empty, -1f, Menu.RefereeMessage.MessageColor.ADVANTAGE);
					GameEventManager.Instance.FireEvent(new AdvantageBegin
					{
						AdvantageTeam = AdvantageTeam
					});
				}
			}
			// Runs in every phase, and is skipped only during the same lineout-throw states as the
			// knock-on check.
			if (RulesTunables.GetInstance().CheckForOffsides && Lineout.GetInstance().State != LineoutState.HasBeenThrown && Lineout.GetInstance().State != LineoutState.HasBeenThrownToScrumHalf)
			{
				OffsideHelper.CheckForOffside();
			}
		}

		/// <summary>
		/// Called from CheckForInfringements, SetInfringement and OnMaulEnded. Most cases read
		/// AdvantageTeam.OtherTeam, so AdvantageTeam must be set first. After the per-state
		/// handling it stops play through the referee, then clears the record unless the referee
		/// has moved to ProcessInjuries.
		/// </summary>
		public void EnforceInfringement()
		{
			// Stops any ball carrier before possession changes hands.
			if (referee.Ball.HoldingPlayer != null)
			{
				referee.Ball.HoldingPlayer.StopDead();
			}
			// The position is clamped before it is copied. An unset marker (0, -1, 0) has x and z
			// in range, so it passes through unchanged and the IsPendingInfringementPositionSet
			// checks below still see it as unset.
			ConfirmInfringementPositionBounds();
			InfringementPosition = PendingInfringementPosition;
			// Possession goes to the non-infringing team, and the banner side below is chosen for
			// that team.
			referee.PossessionTeam = AdvantageTeam;
			GameHudViewController.Side side = GameHudViewController.Side.NONE;
			if (referee.PossessionTeam == referee.HomeTeam)
			{
				side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME);
			}
			else if (referee.PossessionTeam == referee.AwayTeam)
			{
				side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
			}
			switch (pendingInfringement)
			{
			case InfringementState.Offside:
				GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_PENALTY"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_OFFSIDE", AdvantageTeam.OtherTeam.Data.Name), Tunables.GetInstance().PenaltyRefereeMessageDisplaytime);
				GameEventManager.Instance.FireEvent(new AudioStoppage
				{
					StoppageType = AudioStoppageType.Penalty,
					StoppageReason = AudioStoppageReason.Offside,
					Team = InfringingTeam
				});
				// With no recorded position, offside falls back to the infringing team's
				// InitialOffsidePosition, which is clamped the same way.
				if (!IsPendingInfringementPositionSet)
				{
					PendingInfringementPosition = InfringingTeam.InitialOffsidePosition;
					ConfirmInfringementPositionBounds();
					InfringementPosition = pendingInfringementPosition;
				}
				// AllowQuickPenalty picks the path. One countdown gets a positive time and the
				// other is set to -1, so InfringementUpdate waits only for the positive one.
				if (AllowQuickPenalty())
				{
					quickPenaltyDecisionWindow = RulesTunables.GetInstance().QuickPenaltyDecisionWindow;
					infringementMenuDelay = -1f;
				}
				else
				{
					infringementMenuDelay = Tunables.GetInstance().HumanPenaltyDecisionDelay;
					quickPenaltyDecisionWindow = -1f;
				}
				showInfringementPopUp = true;
				// One PlayerInfringement event is fired for each player flagged offside on either
				// team, not only on the infringing team.
				for (int j = 0; j < referee.AwayTeam.Players.Length; j++)
				{
					if (referee.AwayTeam.Players[j].IsOffside)
					{
						GameEventManager.Instance.FireEvent(new PlayerInfringement
						{
							PlayerID = referee.AwayTeam.Players[j].PlayerId,
							Infringement = pendingInfringement
						});
					}
				}
				for (int k = 0; k < referee.HomeTeam.Players.Length; k++)
				{
					if (referee.HomeTeam.Players[k].IsOffside)
					{
						GameEventManager.Instance.FireEvent(new PlayerInfringement
						{
							PlayerID = referee.HomeTeam.Players[k].PlayerId,
							Infringement = pendingInfringement
						});
					}
				}
				break;
			case InfringementState.KnockOn:
				GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_SCRUM"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_KNOCKON", AdvantageTeam.OtherTeam.Data.Name), Tunables.GetInstance().DefaultRefereeMessageDisplaytime);
				GameEventManager.Instance.FireEvent(new AudioStoppage
				{
					StoppageType = AudioStoppageType.Scrum,
					StoppageReason = AudioStoppageReason.KnockOn,
					Team = AdvantageTeam
				});
				GameEventManager.Instance.FireEvent(new PlayerInfringement
				{
					PlayerID = pendingInfringementPlayerId,
					Infringement = pendingInfringement
				});
				break;
			case InfringementState.ForwardPass:
			case InfringementState.ForwardPassIntercepted:
			case InfringementState.ForwardPassGrounded:
				GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_SCRUM"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_THROW_FORWARD", AdvantageTeam.OtherTeam.Data.Name), Tunables.GetInstance().DefaultRefereeMessageDisplaytime);
				GameEventManager.Instance.FireEvent(new AudioStoppage
				{
					StoppageType = AudioStoppageType.Scrum,
					StoppageReason = AudioStoppageReason.ForwardPass,
					Team = AdvantageTeam
				});
				GameEventManager.Instance.FireEvent(new PlayerInfringement
				{
					PlayerID = pendingInfringementPlayerId,
					Infringement = pendingInfringement
				});
				break;
			case InfringementState.RuckNotReleasingBall:
				GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_PENALTY"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_NO_RELEASE_BALL", AdvantageTeam.OtherTeam.Data.Name), Tunables.GetInstance().PenaltyRefereeMessageDisplaytime);
				GameEventManager.Instance.FireEvent(new AudioStoppage
				{
					StoppageType = AudioStoppageType.Penalty,
					StoppageReason = AudioStoppageReason.NotReleasingBall,
					Team = InfringingTeam
				});
				GameEventManager.Instance.FireEvent(new PlayerInfringement
				{
					PlayerID = pendingInfringementPlayerId,
					Infringement = pendingInfringement
				});
				showInfringementPopUp = true;
				break;
			case InfringementState.RuckIllegalRucking:
			{
				// Random.Range with int bounds excludes the upper bound, so the index is 0, 1 or
				// 2. The same index picks the message key and, in the switch below, the matching
				// audio reason.
				int messageIndex = Random.Range(0, (int)ILLEGAL_RUCK_MESSAGES.MAX);
				string text = LocalizedTextObject.GetLocalizedText(((ILLEGAL_RUCK_MESSAGES)messageIndex).ToString(), AdvantageTeam.OtherTeam.Data.Name);
				GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_PENALTY"), text, Tunables.GetInstance().PenaltyRefereeMessageDisplaytime);
				GameEventManager.Instance.FireEvent(new PlayerInfringement
				{
					PlayerID = pendingInfringementPlayerId,
					Infringement = pendingInfringement
				});
				AudioStoppageReason audioStoppageReason = AudioStoppageReason.Generic;
				switch (messageIndex)
				{
				case 0:
					audioStoppageReason = AudioStoppageReason.HandlingBallInRuck;
					break;
				case 1:
					audioStoppageReason = AudioStoppageReason.FoulPlayInRuck;
					break;
				case 2:
					audioStoppageReason = AudioStoppageReason.LeavingFeetInRuck;
					break;
				default:
					audioStoppageReason = AudioStoppageReason.Generic;
					break;
				}
				GameEventManager.Instance.FireEvent(new AudioStoppage
				{
					StoppageType = AudioStoppageType.Penalty,
					StoppageReason = audioStoppageReason,
					Team = InfringingTeam
				});
				showInfringementPopUp = true;
				break;
			}
			case InfringementState.RuckNotPlayingBall:
				GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_SCRUM"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_RUCK_TOO_LONG", AdvantageTeam.OtherTeam.Data.Name), Tunables.GetInstance().DefaultRefereeMessageDisplaytime);
				GameEventManager.Instance.FireEvent(new AudioStoppage
				{
					StoppageType = AudioStoppageType.Scrum,
					StoppageReason = AudioStoppageReason.Generic,
					Team = AdvantageTeam
				});
				GameEventManager.Instance.FireEvent(new PlayerInfringement
				{
					PlayerID = pendingInfringementPlayerId,
					Infringement = pendingInfringement
				});
				break;
			// This message takes no team name, and no PlayerInfringement event is fired for this
			// state.
			case InfringementState.MaulBallUnplayable:
				GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_SCRUM"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_UNPLAYABLE_MAUL"), Tunables.GetInstance().DefaultRefereeMessageDisplaytime);
				GameEventManager.Instance.FireEvent(new AudioStoppage
				{
					StoppageType = AudioStoppageType.Scrum,
					StoppageReason = AudioStoppageReason.Generic,
					Team = AdvantageTeam
				});
				DelayMaulEnd = true;
				break;
			case InfringementState.MaulCollapsePenalty:
				GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_PENALTY"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_COLLAPSE_MAUL", AdvantageTeam.OtherTeam.Data.Name), Tunables.GetInstance().PenaltyRefereeMessageDisplaytime);
				GameEventManager.Instance.FireEvent(new AudioStoppage
				{
					StoppageType = AudioStoppageType.Penalty,
					StoppageReason = AudioStoppageReason.Generic,
					Team = InfringingTeam
				});
				showInfringementPopUp = true;
				break;
			case InfringementState.ScrumCollapsePenalty:
				GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_PENALTY"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_COLLAPSE_SCRUM", AdvantageTeam.OtherTeam.Data.Name), Tunables.GetInstance().PenaltyRefereeMessageDisplaytime);
				GameEventManager.Instance.FireEvent(new AudioStoppage
				{
					StoppageType = AudioStoppageType.Penalty,
					StoppageReason = AudioStoppageReason.Generic,
					Team = InfringingTeam
				});
				// The scrum cases fall back to the scrum's position when no infringement position
				// was recorded.
				if (!IsPendingInfringementPositionSet)
				{
					PendingInfringementPosition = Scrum.GetInstance().ScrumPosition;
					ConfirmInfringementPositionBounds();
					InfringementPosition = PendingInfringementPosition;
				}
				showInfringementPopUp = true;
				break;
			case InfringementState.ScrumCollapseIncidental:
				GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_SCRUM"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_NEW_SCRUM"), Tunables.GetInstance().DefaultRefereeMessageDisplaytime);
				GameEventManager.Instance.FireEvent(new AudioStoppage
				{
					StoppageType = AudioStoppageType.Scrum,
					StoppageReason = AudioStoppageReason.ScrumCollapse,
					Team = AdvantageTeam
				});
				if (!IsPendingInfringementPositionSet)
				{
					PendingInfringementPosition = Scrum.GetInstance().ScrumPosition;
					ConfirmInfringementPositionBounds();
					InfringementPosition = PendingInfringementPosition;
				}
				DelayScrumEnd = true;
				break;
			case InfringementState.ScrumNotPlayingBall:
				GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_SCRUM"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_NEW_SCRUM"), Tunables.GetInstance().DefaultRefereeMessageDisplaytime);
				GameEventManager.Instance.FireEvent(new AudioStoppage
				{
					StoppageType = AudioStoppageType.Scrum,
					StoppageReason = AudioStoppageReason.ScrumCollapse,
					Team = AdvantageTeam
				});
				if (!IsPendingInfringementPositionSet)
				{
					PendingInfringementPosition = Scrum.GetInstance().ScrumPosition;
					ConfirmInfringementPositionBounds();
					InfringementPosition = PendingInfringementPosition;
				}
				DelayScrumEnd = true;
				break;
			}
			// The referee is told only after all messages and events for this state have been
			// fired.
			referee.InfringementStoppage(pendingInfringement);
			// In the ProcessInjuries state the record is kept, so the infringement data is still
			// available after the referee handles injuries.
			if (referee.State != Referee.GameState.ProcessInjuries)
			{
				ClearInfringements();
			}
		}

		/// <summary>
		/// Treats a mark as a free kick at the given position, using the same clamping, countdown
		/// and pop-up set-up as a penalty. It turns off mark calls for both teams and leaves the
		/// pending state and teams unchanged.
		/// </summary>
		public void FreeKickFromMark(Vector3 position)
		{
			PendingInfringementPosition = position;
			ConfirmInfringementPositionBounds();
			InfringementPosition = PendingInfringementPosition;
			MarkHelper.CanDeclareMark = false;
			referee.HomeTeam.CanCallForMark = false;
			referee.AwayTeam.CanCallForMark = false;
			if (AllowQuickPenalty())
			{
				quickPenaltyDecisionWindow = RulesTunables.GetInstance().QuickPenaltyDecisionWindow;
				infringementMenuDelay = -1f;
			}
			else
			{
				infringementMenuDelay = Tunables.GetInstance().HumanPenaltyDecisionDelay;
				quickPenaltyDecisionWindow = -1f;
			}
			showInfringementPopUp = true;
			referee.MarkCalled();
		}

		/// <summary>
		/// Resets all shared infringement state. Each helper and the referee are null-checked, so
		/// this can run after Destroy or before Initialize.
		/// </summary>
		public void ClearInfringements()
		{
			InfringementCommitted = false;
			infringementAdvantage = false;
			PendingInfringementPosition = Vector3.down;
			advantagePosition = Vector3.down;
			InfringingTeam = null;
			AdvantageTeam = null;
			PendingInfringement = InfringementState.None;
			if (OffsideHelper != null)
			{
				OffsideHelper.PlayersOffside = false;
				OffsideHelper.UseTenMeterLaw = false;
			}
			if (referee != null)
			{
				referee.HomeTeam.PlayersOffside = 0;
				referee.AwayTeam.PlayersOffside = 0;
				referee.HomeTeam.HasPlayersOffside = false;
				referee.AwayTeam.HasPlayersOffside = false;
				referee.HomeTeam.InitialOffsidePosition = Vector3.down;
				referee.AwayTeam.InitialOffsidePosition = Vector3.down;
				// (0f - x) is just -x. A team with TargetDirection 1 gets an offside line of
				// -64.15, and one with -1 gets 64.15.
				referee.HomeTeam.OffsideLine = 64.15f * (0f - referee.HomeTeam.TargetDirection);
				referee.AwayTeam.OffsideLine = 64.15f * (0f - referee.AwayTeam.TargetDirection);
				// Both teams are indexed up to Team.NumPlayers. Players are stopped in place only
				// when the referee state is Penalty or FreeKick.
				for (int i = 0; i < Team.NumPlayers; i++)
				{
					referee.HomeTeam.Players[i].IsOffside = false;
					referee.AwayTeam.Players[i].IsOffside = false;
					if (referee.State == Referee.GameState.Penalty || referee.State == Referee.GameState.FreeKick)
					{
						referee.HomeTeam.Players[i].StopDead();
						referee.AwayTeam.Players[i].StopDead();
					}
				}
				referee.HomeTeam.CanCallForMark = false;
				referee.AwayTeam.CanCallForMark = false;
			}
			if (OutOfBoundsHelper != null)
			{
				OutOfBoundsHelper.BallOutOfBounds = false;
			}
			if (MarkHelper != null)
			{
				MarkHelper.ClearMark();
				MarkHelper.CanDeclareMark = false;
			}
			// Reset so the next enforcement's pop-up can show in InfringementUpdate.
			HasShownInfringementPopUp = false;
			if (InGameHUDManager.Exists())
			{
				InGameHUDManager.GetInstance().HideAllControlUI();
			}
			if (GameEventManager.Exists())
			{
				GameEventManager.Instance.FireEvent(new HideRefereeMessage
				{
					LetTimerFinish = true,
					Side = GameHudViewController.Side.NONE
				});
			}
		}

		/// <summary>
		/// Eligible when the possession team holds the ball or has players within
		/// QuickPenaltyPlayerRange of it, denial is off, the state is OpenPlay, and the ball is
		/// within QuickPenaltyValidRange of infringementPosition. If these fail, it returns
		/// whatever EligibleForQuickPenalty already holds.
		/// </summary>
		private bool AllowQuickPenalty()
		{
			// In EnforceInfringement this runs before referee.InfringementStoppage, and it uses
			// the infringementPosition already copied there.
			if (((referee.Ball.IsHeld && referee.Ball.HoldingPlayer.Team == referee.PossessionTeam) || referee.PossessionTeam.ArePlayersInRange(referee.Ball.Position, RulesTunables.GetInstance().QuickPenaltyPlayerRange)) && !DenyQuickPenalties && referee.State == Referee.GameState.OpenPlay && Vector3.Distance(referee.Ball.Position, infringementPosition) <= RulesTunables.GetInstance().QuickPenaltyValidRange)
			{
				EligibleForQuickPenalty = true;
				if (referee.Ball.IsHeld)
				{
					// If the opponent holds the ball, it is taken off them through
					// SetHeldOverride(null), and a taker is chosen only if none is set yet.
					if (referee.Ball.HoldingPlayer.Team != referee.PossessionTeam)
					{
						referee.Ball.SetHeldOverride(null);
						if (referee.PossessionTeam.QuickPenaltyTaker == null)
						{
							referee.PossessionTeam.DetermineQuickPenaltyTaker();
						}
					}
					else
					{
						// The team's own ball carrier becomes the taker.
						referee.PossessionTeam.QuickPenaltyTaker = referee.Ball.HoldingPlayer;
					}
				}
				else if (referee.PossessionTeam.QuickPenaltyTaker == null)
				{
					referee.PossessionTeam.DetermineQuickPenaltyTaker();
				}
				// Quick-penalty controls are placed on the HUD side of the possession team,
				// derived from which side the home team is drawn on.
				bool homeOnLeft = true;
				if (GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME) == GameHudViewController.Side.RIGHT)
				{
					homeOnLeft = false;
				}
				if (referee.PossessionTeam.IsHumanControlled)
				{
					ButtonPromptManager.GetInstance().GenericPrompt.SetEnabled(true);
					ButtonPromptManager.GetInstance().GenericPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_A);
					ButtonPromptManager.GetInstance().GenericPrompt.SetPositionPlayer(referee.PossessionTeam.QuickPenaltyTaker.Position);
					if (referee.PossessionTeam == referee.HomeTeam)
					{
						GameHudViewController.GetInstance().controlPromptManager.AddQuickPenaltyControls(homeOnLeft);
					}
					else
					{
						GameHudViewController.GetInstance().controlPromptManager.AddQuickPenaltyControls(!homeOnLeft);
					}
				}
			}
			return EligibleForQuickPenalty;
		}

		/// <summary>
		/// Clamps x to [-26.82, 26.82] and z to [-44.82, 44.82]. When a clamp happens y is set to
		/// 0, and in-range positions keep their y. For example, (30, 1, -50) becomes (26.82, 0,
		/// -44.82) and (10, 1, 50) becomes (10, 0, 44.82).
		/// </summary>
		private void ConfirmInfringementPositionBounds()
		{
			if (PendingInfringementPosition.x > 26.82f)
			{
				if (PendingInfringementPosition.z < -44.82f)
				{
					PendingInfringementPosition = new Vector3(26.82f, 0f, -44.82f);
				}
				else if (PendingInfringementPosition.z > 44.82f)
				{
					PendingInfringementPosition = new Vector3(26.82f, 0f, 44.82f);
				}
				else
				{
					PendingInfringementPosition = new Vector3(26.82f, 0f, PendingInfringementPosition.z);
				}
			}
			else if (PendingInfringementPosition.x < -26.82f)
			{
				if (PendingInfringementPosition.z < -44.82f)
				{
					PendingInfringementPosition = new Vector3(-26.82f, 0f, -44.82f);
				}
				else if (PendingInfringementPosition.z > 44.82f)
				{
					PendingInfringementPosition = new Vector3(-26.82f, 0f, 44.82f);
				}
				else
				{
					PendingInfringementPosition = new Vector3(-26.82f, 0f, PendingInfringementPosition.z);
				}
			}
			else if (PendingInfringementPosition.z < -44.82f)
			{
				PendingInfringementPosition = new Vector3(PendingInfringementPosition.x, 0f, -44.82f);
			}
			else if (PendingInfringementPosition.z > 44.82f)
			{
				PendingInfringementPosition = new Vector3(PendingInfringementPosition.x, 0f, 44.82f);
			}
		}

		/// <summary>
		/// None clears everything, and offside is dropped when offsides are not enforced. Otherwise
		/// the higher-ordinal state is kept, a ruck infringement takes the ruck's position, and the
		/// teams are set only by the first infringement.
		/// </summary>
		public void SetInfringement(InfringementState infringement, Team team, bool enforceInfringmentImmediately, bool ruckInfringement)
		{
			if (infringement == InfringementState.None)
			{
				ClearInfringements();
			}
			else
			{
				if (!RulesTunables.GetInstance().EnforceOffsides && infringement == InfringementState.Offside)
				{
					return;
				}
				// A report against the team already holding advantage does not record the new
				// state; it enforces the existing one straight away.
				if (pendingInfringement != InfringementState.None && team == AdvantageTeam)
				{
					if (InfringingTeam == null)
					{
						InfringingTeam = team.OtherTeam;
					}
					EnforceInfringement();
					return;
				}
				CompareInfringments(infringement);
				// The ruck position is written only when this infringement is the one kept. Other
				// kinds rely on the caller setting PendingInfringementPosition.
				if (infringement == PendingInfringement && ruckInfringement)
				{
					PendingInfringementPosition = Ruck.GetInstance().RuckPosition;
				}
				// The first infringing team stays. A later, higher-ordinal state by the same team
				// changes only the state, because a report by the other team takes the branch
				// above.
				if (infringement == pendingInfringement && InfringingTeam == null)
				{
					InfringingTeam = team;
					AdvantageTeam = InfringingTeam.OtherTeam;
				}
				if (enforceInfringmentImmediately)
				{
					EnforceInfringement();
				}
			}
		}

		private void CompareInfringments(InfringementState infringement)
		{
			if (infringement > PendingInfringement)
			{
				PendingInfringement = infringement;
			}
		}

		/// <summary>
		/// Ends advantage in one of three ways. If the infringing team holds the ball, play goes
		/// back to enforcement. If the ball or its carrier gets AdvantageDistance past the
		/// infringement point in AdvantageTeam's direction, the record is cleared. Out-of-bounds
		/// cases are handled by the last branch.
		/// </summary>
		public void DetermineAdvantage()
		{
			if (pendingInfringement == InfringementState.None)
			{
				return;
			}
			if (referee.PossessionTeam == InfringingTeam && referee.Ball.IsHeld)
			{
				infringementAdvantage = false;
				GameEventManager.Instance.FireEvent(new HideRefereeMessage
				{
					Side = GameHudViewController.Side.NONE
				});
				return;
			}
			float advantageDistance = RulesTunables.GetInstance().AdvantageDistance;
			if (referee.Ball.IsHeld && !OutOfBoundsHelper.BallOutOfBounds)
			{
				// For example, with TargetDirection 1, infringement z = 10 and distance 10, a
				// carrier at z = 21 clears the record while one at z = 19 does not. With direction
				// -1 the line is z < 0.
				if ((AdvantageTeam.TargetDirection == 1 && referee.Ball.HoldingPlayer.Position.z > pendingInfringementPosition.z + advantageDistance) || (AdvantageTeam.TargetDirection == -1 && referee.Ball.HoldingPlayer.Position.z < pendingInfringementPosition.z - advantageDistance))
				{
					ClearInfringements();
					GameHudViewController.Side side = GameHudViewController.Side.NONE;
					if (AdvantageTeam == referee.HomeTeam)
					{
						side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME);
					}
					else if (AdvantageTeam == referee.AwayTeam)
					{
						side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
					}
					GameEventManager.Instance.FireEvent(new HideRefereeMessage
					{
						Side = side
					});
					GameEventManager.Instance.FireEvent(new AdvantageEnd());
				}
			}
			else if (!referee.Ball.IsHeld && !OutOfBoundsHelper.BallOutOfBounds)
			{
				// A loose ball past the same line also clears the record. No AdvantageEnd event is
				// fired here, but ClearInfringements still fires its own HideRefereeMessage.
				if ((AdvantageTeam.TargetDirection == 1 && referee.Ball.Position.z > pendingInfringementPosition.z + advantageDistance) || (AdvantageTeam.TargetDirection == -1 && referee.Ball.Position.z < pendingInfringementPosition.z - advantageDistance))
				{
					ClearInfringements();
				}
			}
			else if (OutOfBoundsHelper.BallOutOfBounds)
			{
				// The original infringement is enforced when the ball went out short of the
				// advantage line (with direction 1, z = 10 and distance 10, out at z = 15), or
				// when its kicker was outside their own 22 and own end zone. Otherwise the record
				// is cleared and out-of-bounds is checked again at the ball's position.
				if ((AdvantageTeam.TargetDirection == 1 && OutOfBoundsHelper.OutOfBoundsPosition.z < pendingInfringementPosition.z + advantageDistance) || (AdvantageTeam.TargetDirection == -1 && OutOfBoundsHelper.OutOfBoundsPosition.z > pendingInfringementPosition.z - advantageDistance) || (referee.Ball.KickedBy != null && !referee.Ball.KickedBy.IsInOwn22() && !referee.Ball.KickedBy.IsInOwnEndZone()))
				{
					infringementAdvantage = false;
					GameEventManager.Instance.FireEvent(new HideRefereeMessage
					{
						Side = GameHudViewController.Side.NONE
					});
				}
				else
				{
					ClearInfringements();
					OutOfBoundsHelper.CheckOutOfBounds(referee.Ball.Position);
				}
			}
		}

		/// <summary>
		/// Maul endings become infringements that are enforced at once at the maul's position,
		/// skipping advantage. Stalled, over-rotated and unplayable mauls count against the
		/// possession team, a collapse counts against the collapsing team, and other reasons are
		/// ignored.
		/// </summary>
		public void OnMaulEnded(MaulEnded eventData)
		{
			switch (eventData.EndReason)
			{
			case Maul.EndMaulReason.Stalled:
			case Maul.EndMaulReason.MaxiumRotationExceeded:
			case Maul.EndMaulReason.BallUnplayable:
				PendingInfringement = InfringementState.MaulBallUnplayable;
				PendingInfringementPosition = Maul.GetInstance().MaulPosition;
				InfringingTeam = referee.PossessionTeam;
				AdvantageTeam = InfringingTeam.OtherTeam;
				EnforceInfringement();
				break;
			case Maul.EndMaulReason.MaulCollapsed:
				PendingInfringement = InfringementState.MaulCollapsePenalty;
				PendingInfringementPosition = Maul.GetInstance().MaulPosition;
				InfringingTeam = Maul.GetInstance().CollapsingTeam;
				AdvantageTeam = InfringingTeam.OtherTeam;
				EnforceInfringement();
				break;
			}
		}

		/// <summary>
		/// Closes the quick-penalty window and leaves infringementMenuDelay as it was.
		/// </summary>
		public void OnQuickPenaltyTaken(QuickPenaltyTaken eventData)
		{
			EligibleForQuickPenalty = false;
			quickPenaltyDecisionWindow = -1f;
		}
	}
}
