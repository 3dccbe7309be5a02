using System.Linq;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using Tests.Match;
using UnityEngine;
using Xunit;

namespace Tests.MatchFlow
{
	// A friendly run by the Referee from kick-off to full time.
	public class MatchFlowTests
	{
		// The ball is grounded by a player of the team in possession in the opponents' in-goal.
		internal static Player GroundTheBall(MatchWorld world)
		{
			Team team = world.Referee.PossessionTeam;
			Player scorer = team.Players[10];
			scorer.Position = new Vector3(0, 0, (FieldConstants.GoalLineZ + 3) * team.TargetDirection);
			world.Ball.SetHeldOverride(scorer);
			world.Ball.Position = scorer.Position + Vector3.up;
			GameEventManager.Instance.FireEvent(new BallTouchedDown { Player = scorer, Position = scorer.Position });
			return scorer;
		}

		// The place kicker goes through his steps and the ball flies over the bar (or wide).
		internal static void KickAtGoal(MatchWorld world, bool between)
		{
			Referee referee = world.Referee;
			world.RunUntil(() => referee.ConversionKickState == Referee.ConversionState.PlaceBall ||
				referee.ConversionKickState == Referee.ConversionState.Setup);
			Player kicker = referee.PossessionTeam.PlaceKickTaker;
			GameEventManager.Instance.FireEvent(new PlaceKickPlayerMessage { PlaceKickStep = PlaceKicks.PlaceKickSignal.PositionBall, KickingPlayer = kicker });
			GameEventManager.Instance.FireEvent(new PlaceKickPlayerMessage { PlaceKickStep = PlaceKicks.PlaceKickSignal.ReadyToKick, KickingPlayer = kicker });
			world.Ball.KickedBy = kicker;
			GameEventManager.Instance.FireEvent(new PlaceKickPlayerMessage { PlaceKickStep = PlaceKicks.PlaceKickSignal.Kicked, KickingPlayer = kicker });
			float end = FieldConstants.GoalLineZ * referee.PossessionTeam.TargetDirection;
			float x = between ? 0 : 10;
			world.Ball.Position = new Vector3(x, 6, end - referee.PossessionTeam.TargetDirection);
			world.Frames(1);
			world.Ball.Position = new Vector3(x, 6, end + referee.PossessionTeam.TargetDirection);
			world.Frames(1);
		}

		// Pad 1's place kicker kicks at goal: the left stick pulled back to full power, then pushed
		// forward, across by aim (1: full right); the kick clip meets the ball, and the kick flies
		// until it is decided.
		internal static void PadKickAtGoal(MatchWorld world, float aim)
		{
			Referee referee = world.Referee;
			world.RunUntil(() => referee.ConversionKickState == Referee.ConversionState.ReadyToKickBall);
			EngineHost.SetAxis("Y axis_1", 1f);
			world.Frames(3);
			EngineHost.SetAxis("Y axis_1", -1f);
			EngineHost.SetAxis("X axis_1", aim);
			Player kicker = referee.PossessionTeam.PlaceKickTaker;
			world.RunUntil(() => world.Ball.KickedBy == kicker && world.Ball.IsBeingKicked, 5);
			EngineHost.SetAxis("Y axis_1", 0f);
			EngineHost.SetAxis("X axis_1", 0f);
			kicker.KickBallContactEvent();
			world.RunUntil(() => referee.ConversionKickState == Referee.ConversionState.ResetToKickOff ||
				referee.ConversionKickState == Referee.ConversionState.ReturnToOpenPlay, 300);
		}

		static int Score(Referee referee, Team team)
		{
			return team == referee.HomeTeam ? referee.HomeTeamScore : referee.AwayTeamScore;
		}

		// The period's kick-off is gathered and play goes on until the clock has run out; then the
		// carrier steps into touch, and that stoppage ends the period. Gives the carrier.
		internal static Player PlayOutThePeriod(MatchWorld world)
		{
			Referee referee = world.Referee;
			world.KickOff();
			Player carrier = world.Gather(referee.PossessionTeam.OtherTeam);
			world.RunUntil(() => referee.MatchClock.InExtraTime, 1200);
			MatchWorld.Place(carrier, new Vector3(33f, 0f, carrier.Position.z));
			world.RunUntil(() => referee.MatchClock.HalfSignaled, 120);
			return carrier;
		}

		[Fact]
		public void KickOffScoresHalvesAndFullTime()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				var halftimes = world.Record<Halftime>();
				var completes = world.Record<MatchComplete>();
				world.KickOff();
				Team attackers = referee.PossessionTeam;
				int attackingDirection = attackers.TargetDirection;

				GroundTheBall(world);
				Assert.Equal(Referee.TRY_VALUE, Score(referee, attackers));
				Assert.Equal(Referee.GameState.PostTry, referee.State);

				world.RunUntil(() => referee.State == Referee.GameState.Conversion);
				KickAtGoal(world, true);
				Assert.Equal(7, Score(referee, attackers));
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff);
				Assert.Same(attackers.OtherTeam, referee.PossessionTeam);

				referee.DropGoalDetected(attackers.Players[9], 30);
				Assert.Equal(10, Score(referee, attackers));
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff);

				referee.RulesManager.InfringementPosition = new Vector3(0, 0, 25 * attackingDirection);
				referee.ResetToKickAtGoal(attackers);
				world.RunUntil(() => referee.State == Referee.GameState.PenaltyKickForGoal);
				KickAtGoal(world, true);
				Assert.Equal(13, Score(referee, attackers));

				PlayOutThePeriod(world);
				world.RunUntil(() => referee.State == Referee.GameState.Halftime);
				Assert.Single(halftimes);
				Assert.Equal(-attackingDirection, attackers.TargetDirection);

				referee.ResumeFromHalftime();
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff);
				Assert.False(referee.MatchClock.IsFirstHalf);
				PlayOutThePeriod(world);
				world.RunUntil(() => referee.State == Referee.GameState.Fulltime);
				Assert.True(referee.IsGameOver());
				Assert.Single(completes);
			}
		}

		// A level cup tie with extra time and sudden death plays on after full time, and the
		// first score in sudden death ends it.
		[Fact]
		public void LevelCupTieGoesToExtraTimeThenSuddenDeath()
		{
			GameSettings settings = new GameSettings { CurrentTieBreakSetting = GameSettings.TieBreakSettings.TIEBREAK_SETTINGS_EXTRA_TIME_PLUS_SUDDEN_DEATH };
			using (MatchWorld world = MatchWorld.Start(settings))
			{
				Referee referee = world.Referee;
				var extraTimes = world.Record<ExtraTime>();
				var completes = world.Record<MatchComplete>();
				PlayOutThePeriod(world);
				world.RunUntil(() => referee.State == Referee.GameState.Halftime);
				referee.ResumeFromHalftime();
				PlayOutThePeriod(world);
				world.RunUntil(() => referee.State == Referee.GameState.Fulltime);
				Assert.False(referee.IsGameOver());

				referee.ResumeFromFulltime();
				Assert.Equal(MatchClock.MatchState.ExtraTime1, referee.MatchClock.matchState);
				Assert.Equal(80, referee.MatchClock.TotalMinutes, 1);
				PlayOutThePeriod(world);
				world.RunUntil(() => referee.State == Referee.GameState.ExtraTime1);
				referee.ResumeFromFirstExtraTime();
				PlayOutThePeriod(world);
				world.RunUntil(() => referee.State == Referee.GameState.ExtraTime2);
				Assert.Equal(new[] { 1, 2 }, extraTimes.ConvertAll(e => e.ExtraTimeCount));
				Assert.False(referee.IsGameOver());

				referee.ResumeFromSecondExtraTime();
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff);
				Assert.Equal(MatchClock.MatchState.SuddenDeath, referee.MatchClock.matchState);
				Team scorers = referee.PossessionTeam;
				referee.DropGoalDetected(scorers.Players[9], 25);
				world.RunUntil(() => referee.State == Referee.GameState.SuddenDeath);
				Assert.True(referee.IsGameOver());
				Assert.Single(completes);
			}
		}

		// Advantage is played after a knock-on: the other side gains ground and play goes on; when
		// the side that knocked on has the ball again, the scrum is given.
		[Fact]
		public void AdvantageThenPlayOnOrTheInfringement()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				world.KickOff();
				Assert.Equal(Referee.GameState.OpenPlay, referee.State);
				Team knockedOn = referee.PossessionTeam;
				Team advantaged = knockedOn.OtherTeam;
				RulesManager rules = referee.RulesManager;

				rules.PendingInfringementPosition = Vector3.zero;
				rules.SetInfringement(RulesManager.InfringementState.KnockOn, knockedOn, false, false);
				Assert.Same(advantaged, rules.AdvantageTeam);
				Player runner = advantaged.Players[12];
				runner.Position = new Vector3(0, 0, (RulesTunables.GetInstance().AdvantageDistance + 2) * advantaged.TargetDirection);
				referee.Ball.SetHeldOverride(runner);
				referee.PossessionTeam = advantaged;
				world.Frames(2);
				Assert.Equal(RulesManager.InfringementState.None, rules.PendingInfringement);
				Assert.Equal(Referee.GameState.OpenPlay, referee.State);

				rules.SetInfringement(RulesManager.InfringementState.KnockOn, knockedOn, false, false);
				world.Frames(1);
				referee.Ball.SetHeldOverride(knockedOn.Players[5]);
				referee.PossessionTeam = knockedOn;
				world.RunUntil(() => referee.State == Referee.GameState.ScrumInfringement);
			}
		}

		// A human passer standing still is allowed 1 m and his 0.5 m bonus, both measured toward
		// the goal he attacks: a pass caught 1.2 m ahead is not forward for either side.
		[Fact]
		public void ForwardPassAllowanceFollowsTheAttackingDirection()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				world.KickOff();
				RulesManager rules = referee.RulesManager;
				foreach (Team team in new[] { referee.HomeTeam, referee.AwayTeam })
				{
					rules.ClearInfringements();
					referee.PossessionTeam = team;
					Player passer = team.Players[9];
					Player catcher = team.Players[11];
					passer.Position = Vector3.zero;
					referee.Ball.SetHeldOverride(passer);
					referee.Ball.SetHeldOverride(null);
					catcher.Position = new Vector3(5, 0, 1.2f * team.TargetDirection);
					referee.Ball.Position = catcher.Position;
					referee.Ball.SetHeldOverride(catcher);
					referee.Ball.WasHumanAtHoldTime = true;
					rules.ForwardPassHelper.CheckForForwardPass();
					Assert.Equal(RulesManager.InfringementState.None, rules.PendingInfringement);
				}
			}
		}

		// A ball kicked out on the full from outside the 22 comes back to where it was kicked,
		// and the lineout goes to the other side.
		[Fact]
		public void OutOfBoundsGivesTheOtherSideTheLineout()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				world.KickOff();
				// The kick-off is gathered; the full back kicks for touch from 25 m out of his line.
				Team kickers = referee.PossessionTeam.OtherTeam;
				Player kicker = kickers.GetPlayerByCurrentRole(PlayerRole.FullBack);
				float kickedFrom = -25f * kickers.TargetDirection;
				MatchWorld.Place(kicker, new Vector3(20f, 0f, kickedFrom));
				kicker.HoldBall(false);
				kicker.SetAction(kicker.KickLogic.KickBall(Kicking.KickType.ForTouch));
				world.Kick(kicker);
				world.RunUntil(() => referee.State == Referee.GameState.Lineout && referee.Ball.IsHeld, 300);
				Assert.Same(kickers.OtherTeam, referee.LineoutTeam);
				Assert.Same(kickers.OtherTeam, referee.Ball.HoldingPlayer.Team);
				Assert.InRange(referee.Ball.Position.z, kickedFrom - 1.5f, kickedFrom + 1.5f);
			}
		}

		// A player in front of the carrier is offside: gathering the ball the carrier lets go gives
		// the other side a penalty where he was put offside.
		[Fact]
		public void OffsidePlayerGatheringTheBallGivesAPenalty()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				world.KickOff();
				Player carrier = world.Gather(referee.PossessionTeam.OtherTeam);
				Team offenders = carrier.Team;
				Player offside = offenders.Players[12];
				MatchWorld.Place(offside, carrier.Position + new Vector3(0, 0, 4 * offenders.TargetDirection));
				world.Frames(1, carrier, offside);
				Assert.True(offside.IsOffside);
				Vector3 line = carrier.Position;
				carrier.ReleaseBall(false);
				offside.HoldBall(false);
				world.RunUntil(() => referee.State == Referee.GameState.Penalty);
				Assert.Same(offenders.OtherTeam, referee.PossessionTeam);
				Assert.Equal(line, referee.RulesManager.InfringementPosition);
			}
		}

		// A CPU side awarded a penalty makes its own choice: a kick at goal, a kick to touch, a tap
		// or a scrum. A human side's choice comes from the menu.
		[Fact]
		public void PenaltyChoiceForTheCpuAndForAHuman()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				world.KickOff();
				Team offenders = referee.PossessionTeam.OtherTeam;
				referee.RulesManager.PendingInfringementPosition = new Vector3(0, 0, 20 * offenders.OtherTeam.TargetDirection);
				referee.RulesManager.SetInfringement(RulesManager.InfringementState.Offside, offenders, true, false);
				world.RunUntil(() => referee.State == Referee.GameState.Penalty);
				world.RunUntil(() => referee.State != Referee.GameState.Penalty && referee.State != Referee.GameState.ProcessInjuries &&
					referee.State != Referee.GameState.DoneProcessingInjuries, 900);
				Assert.Contains(referee.State, new[] { Referee.GameState.PenaltyKickForGoal, Referee.GameState.PenaltyPunt, Referee.GameState.PenaltyRun,
					Referee.GameState.QuickPenalty, Referee.GameState.Scrum });

				referee.ResetToPunt(offenders.OtherTeam);
				world.RunUntil(() => referee.State == Referee.GameState.PenaltyPunt);
			}
		}

		// Repeated infringements earn a yellow card (the first is let off); the player sits out ten
		// match minutes. A hard tackle's serious injury takes the player off for a substitute.
		[Fact]
		public void CardSinBinAndInjurySubstitution()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				var cards = world.Record<CardGiven>();
				world.KickOff();
				CardTunables.GetInstance().ForceYellowCard = true;
				Player offender = referee.AwayTeam.Players[5];
				offender.CheckForCard(CardManager.PenaltyType.RuckIllegalRucking);
				Assert.False(offender.IsSuspended);
				offender.CheckForCard(CardManager.PenaltyType.RuckIllegalRucking);
				Assert.True(offender.IsSuspended);
				Assert.Equal(CardManager.CardType.Yellow, cards[0].CardType);

				world.RunUntil(() => referee.MatchClock.TotalMinutes - offender.CardTime > 10, 1000);
				referee.CheckInjuriesAndCards();
				Assert.False(offender.IsSuspended);

				Tunables.GetInstance().ChanceOfInjury = 1;
				Tunables.GetInstance().ChanceOfSeriousInjury = 1;
				Player injured = referee.HomeTeam.Players[3];
				int injuredId = injured.PlayerId;
				Assert.Equal(Player.PlayerInjuryTypes.Permanent, InjuryManager.GetInstance.CheckForInjury(injured));
				injured.ApplyInjury(Player.PlayerInjuryTypes.Permanent);
				referee.CheckInjuriesAndCards();
				referee.CheckSubstitutions();
				Assert.NotEqual(injuredId, referee.HomeTeam.Players[3].PlayerId);
			}
		}

		// When the half ends the players (but the carrier the test put in touch) walk off to their
		// end-of-half spots.
		[Fact]
		public void PlayersHeadForTheirEndOfHalfSpotsWhenTheHalfEnds()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Player carrier = PlayOutThePeriod(world);
				world.RunUntil(() => world.Referee.State == Referee.GameState.Halftime);
				world.Frames(30);
				foreach (Player player in world.Home.Players.Concat(world.Away.Players).Where(p => p != carrier))
				{
					Assert.True(player.MovementLogic.Target.FlatEquals(player.EndOfHalfLogic.EndOfHalfPosition, 0.01f), player.name + " heads for " + player.MovementLogic.Target);
				}
			}
		}

		// The fly half has stood in for the full back, who has since joined the support line:
		// free again in open play, the full back takes his role back and leaves that line.
		[Fact]
		public void OriginalFullbackTakesHisRoleBackAndLeavesTheSupportLine()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Team team = world.KickOff().Team;
				Player fullBack = team.GetPlayerByOriginalRole(PlayerRole.FullBack);
				team.SwapRole(fullBack, team.GetPlayerByOriginalRole(PlayerRole.FlyHalf));
				team.Passline.AddSupportPlayerToEnd(fullBack, 1);
				world.Frame();
				Assert.Equal(PlayerRole.FullBack, fullBack.CurrentRole);
				Assert.False(team.Passline.IsIncluded(fullBack));
			}
		}

		// The full back is tackled into a ruck and the fly half beside him joins it: the outside
		// centre, in the support line, takes the full back's role and leaves that line.
		[Fact]
		public void OutsideCentreReplacingTheFullbackLeavesTheSupportLine()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				world.KickOff();
				Team team = world.Home;
				Player fullBack = team.GetPlayerByOriginalRole(PlayerRole.FullBack);
				Player outsideCentre = team.GetPlayerByOriginalRole(PlayerRole.OutsideCentre);
				MatchWorld.Place(team.GetPlayerByOriginalRole(PlayerRole.FlyHalf), fullBack.Position + Vector3.right);
				world.Ball.SetHeldOverride(fullBack);
				fullBack.RuckLogic.TackleeFormRuck();
				team.Passline.AddSupportPlayerToEnd(outsideCentre, 1);
				world.Frame();
				Assert.Equal(PlayerRole.FullBack, outsideCentre.CurrentRole);
				Assert.False(team.Passline.IsIncluded(outsideCentre));
			}
		}

		// Frames are recorded during play and the instant replay after a try plays them back.
		[Fact]
		public void InstantReplayAfterATry()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				world.KickOff();
				world.Frames(10);
				Vector3 recorded = referee.Ball.Position;
				world.Frames(30);

				GroundTheBall(world);
				world.RunUntil(() => ReplayManager.Instance.IsShowingReplay(), 300);
				float closest = float.MaxValue;
				world.RunUntil(() => !ReplayManager.Instance.IsShowingReplay(), 300, () => closest = Mathf.Min(closest, Vector3.Distance(referee.Ball.Position, recorded)));
				Assert.True(closest < 0.5f, "the replayed ball came within " + closest + " m of where it flew");
			}
		}
	}
}
