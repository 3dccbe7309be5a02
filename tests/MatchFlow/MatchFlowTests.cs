using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;
using Xunit;

namespace Tests.MatchFlow
{
	// A friendly run by the Referee from kick-off to full time.
	public class MatchFlowTests
	{
		static int Score(Referee referee, Team team)
		{
			return team == referee.HomeTeam ? referee.HomeTeamScore : referee.AwayTeamScore;
		}

		// The stoppage after the clock has run out ends the period.
		static void PlayOutThePeriod(MatchScene scene)
		{
			scene.RunUntil(() => scene.Referee.MatchClock.InExtraTime, 2000);
			scene.Referee.HandleBallOutOfBounds(true);
		}

		[Fact]
		public void KickOffScoresHalvesAndFullTime()
		{
			using (MatchScene scene = MatchScene.Load())
			{
				Referee referee = scene.Referee;
				scene.KickOff();
				Team attackers = referee.PossessionTeam;
				int attackingDirection = attackers.TargetDirection;

				scene.GroundTheBall();
				Assert.Equal(Referee.TRY_VALUE, Score(referee, attackers));
				Assert.Equal(Referee.GameState.PostTry, referee.State);

				scene.RunUntil(() => referee.State == Referee.GameState.Conversion);
				scene.KickAtGoal(true);
				Assert.Equal(7, Score(referee, attackers));
				scene.RunUntil(() => referee.State == Referee.GameState.Kickoff);
				Assert.Same(attackers.OtherTeam, referee.PossessionTeam);

				referee.DropGoalDetected(attackers.Players[9], 30);
				Assert.Equal(10, Score(referee, attackers));
				scene.RunUntil(() => referee.State == Referee.GameState.Kickoff);

				referee.RulesManager.InfringementPosition = new Vector3(0, 0, 25 * attackingDirection);
				referee.ResetToKickAtGoal(attackers);
				scene.RunUntil(() => referee.State == Referee.GameState.PenaltyKickForGoal);
				scene.KickAtGoal(true);
				Assert.Equal(13, Score(referee, attackers));

				PlayOutThePeriod(scene);
				scene.RunUntil(() => referee.State == Referee.GameState.Halftime);
				Assert.Single(scene.Fired<Halftime>());
				Assert.Equal(-attackingDirection, attackers.TargetDirection);

				referee.ResumeFromHalftime();
				Assert.Equal(Referee.GameState.Kickoff, referee.State);
				Assert.False(referee.MatchClock.IsFirstHalf);
				PlayOutThePeriod(scene);
				scene.RunUntil(() => referee.State == Referee.GameState.Fulltime);
				Assert.True(referee.IsGameOver());
				Assert.Single(scene.Fired<MatchComplete>());
			}
		}

		// A level cup tie with extra time and sudden death plays on after full time, and the
		// first score in sudden death ends it.
		[Fact]
		public void LevelCupTieGoesToExtraTimeThenSuddenDeath()
		{
			GameSettings settings = new GameSettings { CurrentTieBreakSetting = GameSettings.TieBreakSettings.TIEBREAK_SETTINGS_EXTRA_TIME_PLUS_SUDDEN_DEATH };
			using (MatchScene scene = MatchScene.Load(settings))
			{
				Referee referee = scene.Referee;
				scene.KickOff();
				PlayOutThePeriod(scene);
				scene.RunUntil(() => referee.State == Referee.GameState.Halftime);
				referee.ResumeFromHalftime();
				PlayOutThePeriod(scene);
				scene.RunUntil(() => referee.State == Referee.GameState.Fulltime);
				Assert.False(referee.IsGameOver());

				referee.ResumeFromFulltime();
				Assert.Equal(MatchClock.MatchState.ExtraTime1, referee.MatchClock.matchState);
				Assert.Equal(80, referee.MatchClock.TotalMinutes, 1);
				PlayOutThePeriod(scene);
				scene.RunUntil(() => referee.State == Referee.GameState.ExtraTime1);
				referee.ResumeFromFirstExtraTime();
				PlayOutThePeriod(scene);
				scene.RunUntil(() => referee.State == Referee.GameState.ExtraTime2);
				Assert.Equal(new[] { 1, 2 }, scene.Fired<ExtraTime>().ConvertAll(e => e.ExtraTimeCount));
				Assert.False(referee.IsGameOver());

				referee.ResumeFromSecondExtraTime();
				Assert.Equal(MatchClock.MatchState.SuddenDeath, referee.MatchClock.matchState);
				Team scorers = referee.PossessionTeam;
				referee.DropGoalDetected(scorers.Players[9], 25);
				scene.RunUntil(() => referee.State == Referee.GameState.SuddenDeath);
				Assert.True(referee.IsGameOver());
				Assert.Single(scene.Fired<MatchComplete>());
			}
		}

		// Advantage is played after a knock-on: the other side gains ground and play goes on; when
		// the side that knocked on has the ball again, the scrum is given.
		[Fact]
		public void AdvantageThenPlayOnOrTheInfringement()
		{
			using (MatchScene scene = MatchScene.Load())
			{
				Referee referee = scene.Referee;
				scene.KickOffIntoOpenPlay();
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
				scene.Frames(2);
				Assert.Equal(RulesManager.InfringementState.None, rules.PendingInfringement);
				Assert.Equal(Referee.GameState.OpenPlay, referee.State);

				rules.SetInfringement(RulesManager.InfringementState.KnockOn, knockedOn, false, false);
				scene.Frames(1);
				referee.Ball.SetHeldOverride(knockedOn.Players[5]);
				referee.PossessionTeam = knockedOn;
				scene.RunUntil(() => referee.State == Referee.GameState.ScrumInfringement);
			}
		}

		// A human passer standing still is allowed 1 m and his 0.5 m bonus, both measured toward
		// the goal he attacks: a pass caught 1.2 m ahead is not forward for either side.
		[Fact]
		public void ForwardPassAllowanceFollowsTheAttackingDirection()
		{
			using (MatchScene scene = MatchScene.Load())
			{
				Referee referee = scene.Referee;
				scene.KickOffIntoOpenPlay();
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
			using (MatchScene scene = MatchScene.Load())
			{
				Referee referee = scene.Referee;
				scene.KickOffIntoOpenPlay();
				Team kickers = referee.PossessionTeam;
				referee.Ball.Position = new Vector3(40, 0, 0);
				scene.RunUntil(() => referee.State == Referee.GameState.PendingLineout || referee.State == Referee.GameState.Lineout);
				Assert.Same(kickers.OtherTeam, referee.LineoutTeam);
			}
		}

		// A CPU side awarded a penalty makes its own choice: a kick at goal, a kick to touch, a tap
		// or a scrum. A human side's choice comes from the menu.
		[Fact]
		public void PenaltyChoiceForTheCpuAndForAHuman()
		{
			using (MatchScene scene = MatchScene.Load())
			{
				Referee referee = scene.Referee;
				scene.KickOffIntoOpenPlay();
				Team offenders = referee.PossessionTeam.OtherTeam;
				referee.RulesManager.PendingInfringementPosition = new Vector3(0, 0, 20 * offenders.OtherTeam.TargetDirection);
				referee.RulesManager.SetInfringement(RulesManager.InfringementState.Offside, offenders, true, false);
				scene.RunUntil(() => referee.State == Referee.GameState.Penalty);
				scene.RunUntil(() => referee.State != Referee.GameState.Penalty && referee.State != Referee.GameState.ProcessInjuries &&
					referee.State != Referee.GameState.DoneProcessingInjuries, 900);
				Assert.Contains(referee.State, new[] { Referee.GameState.PenaltyKickForGoal, Referee.GameState.PenaltyPunt, Referee.GameState.PenaltyRun,
					Referee.GameState.QuickPenalty, Referee.GameState.Scrum });

				referee.ResetToPunt(offenders.OtherTeam);
				scene.RunUntil(() => referee.State == Referee.GameState.PenaltyPunt);
			}
		}

		// Repeated infringements earn a yellow card (the first is let off); the player sits out ten
		// match minutes. A hard tackle's serious injury takes the player off for a substitute.
		[Fact]
		public void CardSinBinAndInjurySubstitution()
		{
			using (MatchScene scene = MatchScene.Load())
			{
				Referee referee = scene.Referee;
				scene.KickOff();
				CardTunables.GetInstance().ForceYellowCard = true;
				Player offender = referee.AwayTeam.Players[5];
				offender.CheckForCard(CardManager.PenaltyType.RuckIllegalRucking);
				Assert.False(offender.IsSuspended);
				offender.CheckForCard(CardManager.PenaltyType.RuckIllegalRucking);
				Assert.True(offender.IsSuspended);
				Assert.Equal(CardManager.CardType.Yellow, scene.Fired<CardGiven>()[0].CardType);

				scene.RunUntil(() => referee.MatchClock.TotalMinutes - offender.CardTime > 10, 1000);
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

		// Frames are recorded during play and the instant replay after a try plays them back.
		[Fact]
		public void InstantReplayAfterATry()
		{
			using (MatchScene scene = MatchScene.Load())
			{
				Referee referee = scene.Referee;
				scene.KickOffIntoOpenPlay();
				Vector3 recorded = new Vector3(3, 0, 10);
				referee.Ball.Position = recorded;
				scene.Frames(30);

				scene.GroundTheBall();
				scene.Frames(5);
				ReplayManager.Instance.StartPlayback(ReplayManager.PlaybackMode.InstantReplay);
				Assert.True(ReplayManager.Instance.IsShowingReplay());
				scene.RunUntil(() => referee.Ball.Position == recorded, 300);
			}
		}
	}
}
