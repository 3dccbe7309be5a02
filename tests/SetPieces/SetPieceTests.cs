using System.Linq;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.AnimationTagging;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using Tests.AI;
using Tests.Match;
using UnityEngine;
using Xunit;

namespace Tests.SetPieces
{
	// The four set pieces as the referee starts them in a match. Where a step waits on an
	// animation event (the feed, the release of a throw, a catch), the test makes the call the
	// event or the behaviour tree makes.
	public class SetPieceTests : System.IDisposable
	{
		public void Dispose()
		{
			MatchControlTests.Unplug();
		}

		[Fact]
		public void ScrumPacksEngagePushAndTheBallComesOutToTheWinnerTurnedOver()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				world.KickOff();
				Team home = referee.HomeTeam, away = referee.AwayTeam;
				Scrum scrum = Scrum.GetInstance();
				ScrumTunables.GetInstance().ChanceForIncidentalCollapse = 0f;
				scrum.SetupScrum(new Vector3(0f, 0f, 10f), home);
				world.RunUntil(() => referee.State == Referee.GameState.Scrum);
				world.Frame();

				// Both packs bind (their players' actions start), eight a side, the home side putting in.
				Assert.Equal(8, home.Players.Count(p => p.State == Player.PlayerState.ScrumPlayer));
				Assert.Equal(8, away.Players.Count(p => p.State == Player.PlayerState.ScrumPlayer));
				Assert.Same(home, referee.PossessionTeam);

				// The scrum half's clips play their part: the one that readies the feed ends in his
				// idle, the feed lets the ball go. The feed engages the packs and they push on their
				// stamina while the ball rolls in to the hookers.
				Player feeder = home.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
				world.RunUntil(() => scrum.AllowScrumHook, 600, () =>
				{
					if (feeder.Animator.IsInAnimState(PlayerAnimator.ScrumPrepareToFeedBall))
					{
						feeder.Animator.Play(PlayerAnimator.ScrumHalfIdle);
					}
					if (feeder.Animator.IsInAnimState(PlayerAnimator.ScrumHalfFeedBall))
					{
						feeder.BallReleasedEvent();
					}
				});
				Assert.True(scrum.ScrumBallFed);
				Assert.Equal(Scrum.ScrumState.Pushing, scrum.State);

				// The away hooker strikes against the head; the ball comes out at the back of the
				// pack on top and is turned over if that is the away pack.
				away.ScrumTeam.HookBall();
				world.RunUntil(() => scrum.AllowScrumEnd);
				Assert.True(home.ScrumTeam.Stamina < 100f && away.ScrumTeam.Stamina < 100f);
				Team winner = scrum.ClearWinningTeam;
				Assert.Same(winner, referee.PossessionTeam);
				Assert.Same(winner, scrum.LastScrumTeamPossession);
				Assert.True(scrum.AllowScrumHalfPickUp);

				// The winning scrum half plays the ball and the scrum ends in open play. He is put
				// where the ball comes out (the clips give no running); his pass clip takes the ball
				// and lets it go.
				Player scrumHalf = winner.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
				world.RunUntil(() => referee.State == Referee.GameState.OpenPlay, 600, () =>
				{
					if (scrumHalf.ScrumLogic.ScrumCanGatherBall)
					{
						scrumHalf.Position = winner.ScrumTeam.GetScrumHalfPosition();
					}
					ScrumHalfPassClip(scrumHalf);
				});
				Assert.Same(winner, world.Ball.HoldingPlayer.Team);
				Assert.Equal(Scrum.ScrumState.NotInScrum, scrum.State);
			}
		}

		[Fact]
		public void ScrumCollapsedByNoSideIsSetAgainWithTheSamePutIn()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				Team away = referee.AwayTeam;
				Scrum scrum = Scrum.GetInstance();
				scrum.SetupScrum(new Vector3(5f, 0f, -20f), away);
				world.RunUntil(() => referee.State == Referee.GameState.Scrum);

				// An incidental collapse is nobody's penalty: the referee waits in
				// ScrumInfringement, then the same side puts in at the same spot.
				scrum.CollapseScrum(null);
				Assert.Equal(Scrum.ScrumState.ScrumCollapsed, scrum.State);
				world.RunUntil(() => referee.State == Referee.GameState.ScrumInfringement);
				world.RunUntil(() => referee.State == Referee.GameState.Scrum);
				Assert.Same(away, referee.PossessionTeam);
				Assert.Equal(new Vector3(5f, 0f, -20f), scrum.ScrumPosition);
				Assert.Equal(Scrum.ScrumState.NotInScrum, scrum.State);
			}
		}

		[Fact]
		public void RuckPlayersJoinTheClockCountsAndAStealTurnsItOverUntilTheBallIsPickedUp()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				world.KickOff();
				Team home = referee.HomeTeam, away = referee.AwayTeam;
				Player tacklee = home.GetPlayerByCurrentRole(PlayerRole.NumberEight);
				referee.Ball.SetHeldOverride(tacklee);
				tacklee.RuckLogic.TackleeFormRuck();

				Assert.Equal(Referee.GameState.Ruck, referee.State);
				Assert.Equal(RuckTunables.GetInstance().MinRuckSize, home.RuckTeam.PlayersInRuck);
				float clock = referee.FormationReferee.RuckHoldPenaltyCounter;
				world.RunUntil(() => Ruck.GetInstance().TotalRuckTime > 0.5f);
				Assert.True(referee.FormationReferee.RuckHoldPenaltyCounter < clock);

				// A full steal meter wins the ball against the head.
				away.RuckTeam.RuckingStealPower = 100f;
				away.RuckTeam.AttemptSteal();
				Assert.Same(away, Ruck.GetInstance().WinningTeam);
				Assert.True(Ruck.GetInstance().BallTurnedOver);
				Assert.Same(away, referee.PossessionTeam);

				// Picking the ball up ends the ruck; the packs leave it.
				away.GetPlayerByCurrentRole(PlayerRole.ScrumHalf).HoldBall(false);
				Assert.Equal(Referee.GameState.OpenPlay, referee.State);
				Assert.False(Ruck.GetInstance().RuckExists);
				Assert.Equal(0, home.RuckTeam.PlayersInRuck);
				Assert.Equal(0, away.RuckTeam.PlayersInRuck);
			}
		}

		// The scrum half box-kicks from the base of a secured ruck once the ball is released; his
		// clip takes the ball, drops it and meets it.
		[Fact]
		public void ScrumHalfBoxKicksTheBallOutOfARuck()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				world.KickOff();
				Team home = referee.HomeTeam;
				var kicks = world.Record<BallKicked>();
				Player tacklee = home.GetPlayerByCurrentRole(PlayerRole.NumberEight);
				referee.Ball.SetHeldOverride(tacklee);
				tacklee.RuckLogic.TackleeFormRuck();
				home.RuckTeam.RuckingStealPower = 100f;
				home.RuckTeam.AttemptSteal();
				world.RunUntil(() => !world.Ball.IsHeld);

				Player scrumHalf = home.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
				scrumHalf.SetAction(scrumHalf.ScrumHalfLogic.ScrumHalfAIBoxKick(FormationType.Ruck, KickLogic.KickIntention.DownField));
				world.Frames(3, scrumHalf);
				scrumHalf.HoldBallEvent();
				world.Frames(3, scrumHalf);
				scrumHalf.KickDropBallEvent();
				world.Frames(3, scrumHalf);
				scrumHalf.KickBallContactEvent();
				world.Frames(3, scrumHalf);

				Assert.Single(kicks);
				Assert.Equal(Kicking.KickType.ScrumHalfBox, kicks[0].KickType);
				Assert.Same(scrumHalf, kicks[0].KickingPlayer);
			}
		}

		// The scrum half's pass clip: it takes the ball and lets it go.
		static void ScrumHalfPassClip(Player scrumHalf)
		{
			if (scrumHalf.Animator.GetBool(PlayerAnimator.ScrumHalfPass))
			{
				scrumHalf.Animator.ResetTrigger(PlayerAnimator.ScrumHalfPass);
				scrumHalf.HoldBallEvent();
			}
			else if (scrumHalf.HasBall)
			{
				scrumHalf.ReleaseBallEvent();
			}
		}

		// The animator controller's part in a maul: a player given a slot goes through the slot's
		// enter clip into its idle; the front of the side in possession comes straight from its catch.
		static void MaulClips(Referee referee)
		{
			foreach (Team team in new[] { referee.HomeTeam, referee.AwayTeam })
			{
				foreach (Player player in team.Players)
				{
					FormationPlayer slot = team.MaulTeam.GetPlayerInFormation(player);
					if (slot != null && player.State == Player.PlayerState.MaulPlayer && !player.Animator.IsInMaulingState() &&
						(player.Animator.IsInEnteringMaulState() || team.HasPossession && slot.Index <= MaulPlayer.RightBindIndex))
					{
						player.Animator.Play(slot.IdleAnimation);
					}
				}
			}
		}

		[Fact]
		public void MaulFormsFromACaughtBallPushesAndEndsAsItsReasonSays()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				world.KickOff();
				Team home = referee.HomeTeam;
				Maul.EndMaulReason reason = Maul.EndMaulReason.None;
				GameEventManager.Instance.AddEventListener<MaulEnded>(e => reason = e.EndReason);
				home.LineoutTeam.UpdateLineoutPlayerIndicies();
				home.OtherTeam.LineoutTeam.UpdateLineoutPlayerIndicies();

				Player catcher = home.LineoutTeam.GetPlayerAtFormationIndex(LineoutLogic.BackLineoutIndex);
				referee.PossessionTeam = home;
				catcher.HoldBall(false);
				Maul.GetInstance().TriggerMaul(catcher, null);

				// The maul forms round the catcher: both sides send their first players in.
				Assert.Equal(Referee.GameState.Maul, referee.State);
				Assert.Same(catcher, home.MaulTeam.CoreMauler);
				Assert.True(home.MaulTeam.IsMauling && home.OtherTeam.MaulTeam.IsMauling);
				Assert.True(home.MaulTeam.PlayersInMaul >= 2);

				world.RunUntil(() => Maul.GetInstance().AllowMaulPush, 600, () => MaulClips(referee));
				world.RunUntil(() => Maul.GetInstance().TotalMaulTime > 0.5f, 600, () => MaulClips(referee));
				Assert.True(home.MaulTeam.Stamina < MaulTunables.GetInstance().MaxiumEnergy);

				// An incidental collapse, charged to no side, leaves the ball unplayable.
				Maul.GetInstance().CollapseMaul(null);
				Assert.Equal(Maul.EndMaulReason.BallUnplayable, reason);
			}
		}

		// Pad 1 on the home side, whose number eight is held up with the ball; the right stick
		// pushes. Once the maul lets the ball out, RT (the pad's 10th axis) let go passes it: the
		// scrum half is put at the ball (the clips give no running), his pass clip takes the ball
		// and lets it go, the maul ends with the ball played and play is open.
		[Fact]
		public void HumanSidePlaysTheBallOutOfItsMaulWithRT()
		{
			using (MatchWorld world = MatchControlTests.Start(GameSettings.ControllerSettings.HOME))
			{
				Referee referee = world.Referee;
				world.KickOff();
				Team home = referee.HomeTeam;
				var ends = world.Record<MaulEnded>();
				home.LineoutTeam.UpdateLineoutPlayerIndicies();
				home.OtherTeam.LineoutTeam.UpdateLineoutPlayerIndicies();
				Player carrier = home.GetPlayerByCurrentRole(PlayerRole.NumberEight);
				referee.PossessionTeam = home;
				carrier.HoldBall(false);
				Maul.GetInstance().TriggerMaul(carrier, null);
				EngineHost.SetAxis("5th axis_1", -1f);
				world.RunUntil(() => Maul.GetInstance().CanPlayBallOut, 600, () => MaulClips(referee));
				EngineHost.SetAxis("5th axis_1", 0f);

				Player scrumHalf = home.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
				EngineHost.SetAxis("10th axis_1", 1f);
				world.Frames(3);
				EngineHost.SetAxis("10th axis_1", 0f);
				world.RunUntil(() => ends.Count > 0, 300, () =>
				{
					MaulClips(referee);
					if (Maul.GetInstance().ShouldPlayBallOut)
					{
						scrumHalf.Position = scrumHalf.MaulLogic.MaulScrumHalfTakeBallPosition();
					}
					ScrumHalfPassClip(scrumHalf);
				});
				Assert.Equal(Maul.EndMaulReason.BallPlayed, ends[0].EndReason);
				Assert.Equal(scrumHalf.PlayerId, ends[0].PlayerId);
				Assert.Equal(Referee.GameState.OpenPlay, referee.State);
			}
		}

		[Fact]
		public void LineoutThrowToTheCalledJumperIsStolenTappedDownAndEnds()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				Team home = referee.HomeTeam, away = referee.AwayTeam;
				LineoutCatch caught = null;
				GameEventManager.Instance.AddEventListener<LineoutCatch>(e => caught = e);
				referee.LineoutTeam = home;
				referee.RulesManager.OutOfBoundsHelper.OutOfBoundsPosition = new Vector3(31.82f, 0f, 0f);
				referee.HandleBallOutOfBounds(false);
				world.RunUntil(() => referee.State == Referee.GameState.Lineout);
				world.Frames(5);
				Assert.Equal(LineoutState.WaitingForThrow, Lineout.GetInstance().State);
				Assert.Same(home, referee.PossessionTeam);

				// The thrower calls the back and lets go, as its throw animation does.
				Player hooker = home.GetPlayerByCurrentRole(PlayerRole.Hooker);
				home.LineoutTeam.TargetBackThrow();
				hooker.SetAction(hooker.LineoutLogic.AILineOutThrow(LineoutTeam.LineoutThrowTarget.Back));
				world.RunUntil(() => Lineout.GetInstance().HasStartedThrow);
				hooker.ShouldReleaseBall = true;
				world.RunUntil(() => Lineout.GetInstance().State == LineoutState.HasBeenThrown);

				// The away back jumper steals it and taps it down to the home scrum half.
				away.LineoutTeam.TargetBackThrow();
				Player jumper = away.LineoutTeam.GetPlayerAtFormationIndex(LineoutLogic.BackLineoutIndex);
				jumper.LineoutLogic.DoLineoutCatch();
				world.Frame();
				Assert.True(caught.IsSteal);
				Assert.Equal(LineoutState.HasBeenCaughtByFrontPod, Lineout.GetInstance().State);
				jumper.LineoutCatchPassEvent();
				world.Frame();
				Assert.Equal(LineoutState.HasBeenThrownToScrumHalf, Lineout.GetInstance().State);

				away.GetPlayerByCurrentRole(PlayerRole.ScrumHalf).LineoutLogic.DoLineoutCatch();
				world.RunUntil(() => referee.State == Referee.GameState.OpenPlay);
				Assert.Equal(LineoutState.Finished, Lineout.GetInstance().State);
			}
		}

		[Fact]
		public void QuickLineoutCaughtByATeamMateGoesStraightToOpenPlay()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				Team home = referee.HomeTeam;
				Player taker = home.GetPlayerByCurrentRole(PlayerRole.LeftWing);
				home.QuickLineoutTaker = taker;
				taker.HoldBall(false);
				Lineout.GetInstance().SetupLineout();
				referee.SetupQuickLineout();
				Assert.Equal(Referee.GameState.QuickLineout, referee.State);

				// Any pass reports the throw; only the quick throw-in counts, once the ball is away.
				Lineout.GetInstance().StartThrow();
				taker.ReleaseBall();
				world.Frame();
				Assert.Equal(LineoutState.HasBeenThrown, Lineout.GetInstance().State);

				// A quick lineout has no jumpers: the first catch ends it.
				home.GetPlayerByCurrentRole(PlayerRole.RightWing).HoldBall(false);
				world.RunUntil(() => referee.State == Referee.GameState.OpenPlay);
				Assert.Equal(LineoutState.Finished, Lineout.GetInstance().State);
			}
		}

		// The scene's tags with the two of the quick throw to self, in the order of their stamps
		// (0.6 s apart); the second, the grab, marks the hands 1.5 m ahead at 1.2 m.
		static void SelfPassTags(MatchWorld world)
		{
			AnimationTag[] tags = AnimationTagCollection.instance.GetComponentsInChildren<AnimationTag>();
			MatchWorld.Add<AnimationTagCollection>("AnimationTags", collection =>
			{
				foreach (AnimationTag tag in tags)
				{
					tag.transform.parent = collection.transform;
				}
				for (int i = 0; i < 2; i++)
				{
					GameObject go = new GameObject("SelfPass" + i);
					go.transform.parent = collection.transform;
					go.transform.position = i == 1 ? new Vector3(0f, 1.2f, 1.5f) : Vector3.zero;
					AnimationTag tag = go.AddComponent<AnimationTag>();
					tag.Category = "Lineout";
					tag.State = "Lineout.SelfPassNoPickUp";
					tag.ClipLength = 1.5f;
					tag.TimeStamp = i == 0 ? 0.2f : 0.6f;
				}
			});
		}

		// A quick lineout taken to self: the clip lets the ball go and it flies to where his
		// hands take it again.
		[Fact]
		public void QuickLineoutToSelfThrowsTheBallToWhereHeCatchesIt()
		{
			using (MatchWorld world = MatchWorld.Start(scene: SelfPassTags))
			{
				Referee referee = world.Referee;
				Player taker = referee.HomeTeam.GetPlayerByCurrentRole(PlayerRole.LeftWing);
				referee.HomeTeam.QuickLineoutTaker = taker;
				taker.HoldBall(false);
				Lineout.GetInstance().SetupLineout();
				referee.SetupQuickLineout();
				taker.SetAction(taker.LineoutLogic.QuickLineoutToSelf());
				world.Frames(2, taker);
				Vector3 grab = taker.Position + taker.Forward * 1.5f + Vector3.up * 1.2f;
				taker.ShouldReleaseBall = true;
				float closest = float.MaxValue;
				for (int i = 0; i < 30; i++)
				{
					world.Frames(1, taker);
					closest = Mathf.Min(closest, world.Ball.Position.DistXZ(grab));
				}
				Assert.True(closest < 0.3f, "the ball came within " + closest + " m of his hands");
			}
		}
	}
}
