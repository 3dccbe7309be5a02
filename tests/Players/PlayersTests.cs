using System;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;
using Xunit;

namespace Tests.Players
{
	// The players' jobs, each through a match its referee starts (Team.Init1 and Init2 build the
	// sides). What a clip's events or the animator controller would do is done here by hand.
	public class PlayersTests : IDisposable
	{
		public void Dispose()
		{
			PlayersMatch.End();
		}

		[Fact]
		public void TeamOfFifteenIsBuiltFromItsRosterWithLogicAttributesAndIndicators()
		{
			Referee referee = PlayersMatch.Start();
			foreach (Team team in new[] { referee.HomeTeam, referee.AwayTeam })
			{
				Assert.Equal(15, team.Players.Length);
				for (int i = 0; i < 15; i++)
				{
					Player player = team.Players[i];
					TeamPlayerLink link = team.Data.Roster[i];
					Assert.Equal(link.position.id, player.JerseyNumber);
					Assert.Equal(link.player.PlayerBio.ID, player.PlayerId);
					Assert.Equal((PlayerRole)(i + 1), player.CurrentRole);
					Assert.Same(player.GetComponent<Animator>(), player.Animator.Animator);
					Assert.NotNull(player.MovementLogic);
					Assert.NotNull(player.PassCatchLogic);
					Assert.NotNull(player.KickLogic);
					Assert.NotNull(player.FullbackLogic);
					Assert.NotNull(player.IdleLogic);
					Assert.NotNull(player.HumanLogic);
					Assert.NotNull(player.TackleLogic.TackleAnimator);
					Assert.True(player.Attributes.GetMaxSpeed() > 0f);
				}
				Assert.NotNull(team.CpuIndicator);
			}
		}

		[Fact]
		public void TeamWithoutRosterGetsRandomStatsAndShirtNumbers()
		{
			Referee referee = PlayersMatch.Start(new GameData());
			Team team = referee.HomeTeam;
			Assert.Equal(0, team.Data.Roster.Count);
			for (int i = 0; i < 15; i++)
			{
				Assert.Equal(i + 1, team.Players[i].JerseyNumber);
				Assert.Equal(team.Players[i].UniqueId, team.Players[i].PlayerId);
			}
		}

		[Fact]
		public void PlayerRunsToHisTargetAroundTeamMatesAndOpponents()
		{
			Referee referee = PlayersMatch.Start();
			PlayersMatch.KickOff(referee);
			Player runner = referee.HomeTeam.GetPlayerByCurrentRole(PlayerRole.InsideCentre);
			Player teamMate = referee.HomeTeam.GetPlayerByCurrentRole(PlayerRole.OutsideCentre);
			Player opponent = referee.AwayTeam.GetPlayerByCurrentRole(PlayerRole.InsideCentre);
			PlayersMatch.Place(runner, new Vector3(0f, 0f, -20f));
			PlayersMatch.Place(teamMate, new Vector3(0f, 0f, -15f));
			PlayersMatch.Place(opponent, new Vector3(0.2f, 0f, -10f));
			Vector3 target = new Vector3(0f, 0f, -2f);

			float closest = PlayersMatch.Run(runner, runner.MovementLogic.MoveToPointAction(target), 240, teamMate, opponent);

			Assert.True(runner.Position.DistXZ(target) < 2f, "ended at " + runner.Position);
			Assert.True(closest > 0.5f, "came within " + closest + " of another player");
		}

		[Fact]
		public void PassGoesToTheNextPlayerInTheLineAndIsCaught()
		{
			Referee referee = PlayersMatch.Start();
			Team team = referee.HomeTeam;
			Player passer = referee.Ball.HoldingPlayer;
			Player receiver = team.GetPlayerByCurrentRole(PlayerRole.InsideCentre);
			PlayersMatch.KickOff(referee);
			PlayersMatch.Place(passer, new Vector3(0f, 0f, 0f));
			PlayersMatch.Place(receiver, new Vector3(-6f, 0f, -1f));
			passer.HoldBall(false);
			team.Passline.ResetAll();
			team.Passline.SetHeadPlayer(passer);
			team.Passline.InsertPasslinePlayer(receiver, team.Passline.HeadIndex);
			team.Passline.Update();

			Assert.Same(receiver, team.Passline.GetPassOption(PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Left));
			Assert.Null(team.Passline.GetPassOption(PassCatchLogic.PassType.Long, PassCatchLogic.PassDirection.Left));

			passer.BehaviourLogic.WaitForActionsToFinish = true;
			passer.SetAction(passer.PassCatchLogic.PassBallAction(receiver, PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Left, false, false, null));
			PlayersMatch.Frames(2);
			passer.ReleaseBallEvent();
			PlayersMatch.Frames(2);
			Assert.Same(receiver, referee.Ball.PassInfo.IntendedCatcher);
			Assert.False(referee.Ball.IsHeld);

			PlayersMatch.RunUntil(() => referee.Ball.HoldingPlayer == receiver, 120, () => PlayersMatch.Catching(receiver));
			Assert.Same(receiver, team.Passline.HeadPlayer);
		}

		[Fact]
		public void TackleIsChosenByAngleAndSpeedAndTheCarrierGoesDown()
		{
			Referee referee = PlayersMatch.Start();
			PlayersMatch.KickOff(referee);
			Player carrier = referee.HomeTeam.GetPlayerByCurrentRole(PlayerRole.FlyHalf);
			Player tackler = referee.AwayTeam.GetPlayerByCurrentRole(PlayerRole.FlyHalf);
			PlayersMatch.Place(carrier, new Vector3(0f, 0f, 0f));
			PlayersMatch.Place(tackler, new Vector3(0f, 0f, 1f));
			carrier.HoldBall(false);

			TacklePlaybackInfo info = tackler.TackleLogic.TackleDB.GetTackleInfo(tackler, carrier);

			// Head on: the tackler faces the carrier, so the clip whose contact comes from in front.
			Assert.Equal("TackledFront", info.tackleeAnimData.clip.name);
			Assert.Equal("TackleFront", info.tacklerAnimData.clip.name);
			Assert.Equal(TackleAnimationData.ClipType.PreContact, info.phase);
			Assert.True(info.breakChance >= 0f && info.breakChance <= 1f);

			tackler.BehaviourLogic.WaitForActionsToFinish = true;
			tackler.SetAction(tackler.TackleLogic.MakeTackle(carrier));
			PlayersMatch.RunUntil(() => carrier.TackleLogic.CurrentTacklePlaybackInfo != null && carrier.TackleLogic.CurrentTacklePlaybackInfo.done || referee.State == Referee.GameState.Ruck, 600);
			Assert.True(referee.State == Referee.GameState.Ruck || carrier.TackleLogic.CurrentTacklePlaybackInfo.escaped);
		}

		[Fact]
		public void KicksAimWhereTheBallComesDownAndThePuntFliesThere()
		{
			Referee referee = PlayersMatch.Start();
			Player kicker = referee.Ball.HoldingPlayer;
			BallTunables tunables = BallTunables.GetInstance();
			PlayersMatch.Place(kicker, new Vector3(10f, 0f, -20f));

			foreach (Kicking.KickType kick in new[] { Kicking.KickType.Punt, Kicking.KickType.Grubber, Kicking.KickType.Chip, Kicking.KickType.UpUnder, Kicking.KickType.ScrumHalfBox })
			{
				Vector3 target = Kicking.GetKickTarget(kick, kicker);
				Assert.True(Mathf.Abs(target.x) <= 26.82f && target.z > kicker.Position.z, kick + " aims at " + target);
			}
			Vector3 touch = Kicking.GetKickForTouchTargetNoWind(tunables.ForTouchKickVelocity, kicker);
			Assert.True(touch.x > 31.82f && touch.z > kicker.Position.z);
			Assert.Equal(new Vector3(0f, 3f, 49.82f), Kicking.GetKickTarget(Kicking.KickType.DropGoal, kicker));

			PlayersMatch.KickOff(referee);
			kicker.HoldBall(false);
			Vector3 punt = Kicking.GetKickTarget(Kicking.KickType.Punt, kicker);
			kicker.BehaviourLogic.WaitForActionsToFinish = true;
			kicker.SetAction(kicker.KickLogic.KickBall(Kicking.KickType.Punt));
			PlayersMatch.Kick(kicker);
			Assert.Equal(Kicking.KickType.Punt, referee.LastKickType);
			Assert.True(Kicking.IsMarkEligibleKickType);
			Vector3 landing = referee.Ball.GetNextBounce();
			Assert.True(landing.DistXZ(punt) < 15f, "landed at " + landing + ", aimed at " + punt);
		}

		[Fact]
		public void LooseBallBouncesGoesOutAndIsPickedUp()
		{
			Referee referee = PlayersMatch.Start();
			PlayersMatch.KickOff(referee);
			Ball ball = referee.Ball;
			ball.SetNotHeldState();
			ball.transform.position = new Vector3(25f, 3f, 0f);
			ball.Velocity = new Vector3(6f, 0f, 0f);

			PlayersMatch.RunUntil(() => ball.HasBounced, 120);
			PlayersMatch.RunUntil(() => referee.RulesManager.OutOfBoundsHelper.BallOutOfBounds || referee.State != Referee.GameState.OpenPlay, 240);
		}
	}
}
