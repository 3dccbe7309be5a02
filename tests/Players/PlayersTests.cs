using System;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;
using Tests.Match;
using Xunit;

namespace Tests.Players
{
	// The players' jobs, each through a match its referee starts (Team.Init1 and Init2 build the
	// sides). What a clip's events or the animator controller would do is done here by hand.
	public class PlayersTests : IDisposable
	{
		readonly MatchWorld world = MatchWorld.Start();

		public void Dispose()
		{
			world.Dispose();
		}

		// Runs the player's action to its end, moving him by his own speed (the clips give no root
		// motion), and gives the nearest he came to any of the others.
		float Run(Player player, System.Collections.IEnumerator action, int frames, params Player[] others)
		{
			// As the behaviour logic readies movement for an action, but moving by speed, not clips.
			player.MovementLogic.SpeedMatch = null;
			player.MovementLogic.DesiredSpeed = player.Attributes.GetMaxSpeed();
			player.MovementLogic.IgnoreAnimationForMovement = true;
			player.SetAction(action);
			float closest = float.MaxValue;
			for (int i = 0; i < frames && player.Actions.Count > 0; i++)
			{
				// The behaviour tree would replace the action (and movement's settings) with its own.
				player.BehaviourLogic.WaitForActionsToFinish = true;
				world.Frame();
				foreach (Player other in others)
				{
					closest = Mathf.Min(closest, player.Position.DistXZ(other.Position));
				}
			}
			return closest;
		}

		[Fact]
		public void TeamOfFifteenIsBuiltFromItsRosterWithLogicAttributesAndIndicators()
		{
			Referee referee = world.Referee;
			foreach (Team team in new[] { referee.HomeTeam, referee.AwayTeam })
			{
				Assert.Equal(15, team.Players.Length);
				for (int i = 0; i < 15; i++)
				{
					Player player = team.Players[i];
					TeamPlayerLink link = team.Data.Roster[i];
					Assert.Equal(link.position.id, player.JerseyNumber);
					Assert.Equal(link.player.id, player.PlayerId);
					Assert.Equal(link.player.name, player.Name);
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
		public void PlayerRunsToHisTargetAroundTeamMatesAndOpponents()
		{
			Referee referee = world.Referee;
			world.KickOff();
			world.Gather(referee.PossessionTeam.OtherTeam);
			// A channel out wide, clear of the packs where the kick-off left them.
			Player runner = referee.HomeTeam.GetPlayerByCurrentRole(PlayerRole.InsideCentre);
			Player teamMate = referee.HomeTeam.GetPlayerByCurrentRole(PlayerRole.OutsideCentre);
			Player opponent = referee.AwayTeam.GetPlayerByCurrentRole(PlayerRole.InsideCentre);
			MatchWorld.Place(runner, new Vector3(-12f, 0f, -20f));
			MatchWorld.Place(teamMate, new Vector3(-12f, 0f, -15f));
			MatchWorld.Place(opponent, new Vector3(-11.8f, 0f, -10f));
			Vector3 target = new Vector3(-12f, 0f, -2f);

			float closest = Run(runner, runner.MovementLogic.MoveToPointAction(target), 240, teamMate, opponent);

			Assert.True(runner.Position.DistXZ(target) < 2f, "ended at " + runner.Position);
			Assert.True(closest > 0.5f, "came within " + closest + " of another player");
		}

		[Fact]
		public void PassGoesToTheNextPlayerInTheLineAndIsCaught()
		{
			Referee referee = world.Referee;
			world.KickOff();
			// The full back gathers the kick-off and passes to his left, in a channel clear of the
			// packs; left is -x for a side attacking +z.
			Player passer = world.Gather(referee.PossessionTeam.OtherTeam);
			Team team = passer.Team;
			int ahead = team.TargetDirection;
			Player receiver = team.GetPlayerByCurrentRole(PlayerRole.InsideCentre);
			MatchWorld.Place(passer, new Vector3(-12f * ahead, 0f, -20f * ahead));
			MatchWorld.Place(receiver, new Vector3(-18f * ahead, 0f, -21f * ahead));
			team.Passline.ResetAll();
			team.Passline.SetHeadPlayer(passer);
			team.Passline.InsertPasslinePlayer(receiver, team.Passline.HeadIndex);
			team.Passline.Update();

			Assert.Same(receiver, team.Passline.GetPassOption(PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Left));
			Assert.Null(team.Passline.GetPassOption(PassCatchLogic.PassType.Long, PassCatchLogic.PassDirection.Left));

			passer.SetAction(passer.PassCatchLogic.PassBallAction(receiver, PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Left, false, false, null));
			world.Frames(2, passer);
			passer.ReleaseBallEvent();
			world.Frames(2, passer);
			Assert.Same(receiver, referee.Ball.PassInfo.IntendedCatcher);
			Assert.NotSame(passer, referee.Ball.HoldingPlayer);

			world.RunUntil(() => referee.Ball.HoldingPlayer == receiver, 120, () => MatchWorld.Catching(receiver));
			Assert.Same(receiver, team.Passline.HeadPlayer);
		}

		[Fact]
		public void TackleIsChosenByAngleAndSpeedAndTheCarrierGoesDown()
		{
			Referee referee = world.Referee;
			world.KickOff();
			// The full back who gathers the kick-off is met head on, a metre ahead of him.
			Player carrier = world.Gather(referee.PossessionTeam.OtherTeam);
			Player tackler = carrier.Team.OtherTeam.GetPlayerByCurrentRole(PlayerRole.FlyHalf);
			int ahead = carrier.Team.TargetDirection;
			MatchWorld.Place(carrier, new Vector3(-12f, 0f, -20f * ahead));
			MatchWorld.Place(tackler, new Vector3(-12f, 0f, -19f * ahead));

			TacklePlaybackInfo info = tackler.TackleLogic.TackleDB.GetTackleInfo(tackler, carrier);

			// Head on: the tackler faces the carrier, so the clip whose contact comes from in front.
			Assert.Equal("TackledFront", info.tackleeAnimData.clip.name);
			Assert.Equal("TackleFront", info.tacklerAnimData.clip.name);
			Assert.Equal(TackleAnimationData.ClipType.PreContact, info.phase);
			Assert.True(info.breakChance >= 0f && info.breakChance <= 1f);

			tackler.BehaviourLogic.WaitForActionsToFinish = true;
			tackler.SetAction(tackler.TackleLogic.MakeTackle(carrier));
			world.RunUntil(() => carrier.TackleLogic.CurrentTacklePlaybackInfo != null && carrier.TackleLogic.CurrentTacklePlaybackInfo.done || referee.State == Referee.GameState.Ruck, 600);
			Assert.True(referee.State == Referee.GameState.Ruck || carrier.TackleLogic.CurrentTacklePlaybackInfo.escaped);
		}

		[Fact]
		public void KicksAimWhereTheBallComesDownAndThePuntFliesThere()
		{
			Referee referee = world.Referee;
			Player kicker = world.KickOff();
			Assert.Equal(Kicking.KickType.Kickoff, referee.LastKickType);
			Assert.False(Kicking.IsMarkEligibleKickType);
			// Down the field is the way the kicker's side attacks.
			int ahead = kicker.Team.TargetDirection;
			MatchWorld.Place(kicker, new Vector3(10f, 0f, -20f * ahead));

			foreach (Kicking.KickType kick in new[] { Kicking.KickType.Punt, Kicking.KickType.Grubber, Kicking.KickType.Chip, Kicking.KickType.UpUnder, Kicking.KickType.ScrumHalfBox })
			{
				Vector3 target = Kicking.GetKickTarget(kick, kicker);
				Assert.True(Mathf.Abs(target.x) <= 26.82f && (target.z - kicker.Position.z) * ahead > 0f, kick + " aims at " + target);
			}
			Vector3 touch = Kicking.GetKickForTouchTargetNoWind(BallTunables.GetInstance().ForTouchKickVelocity, kicker);
			Assert.True(touch.x > 31.82f && (touch.z - kicker.Position.z) * ahead > 0f, "for touch at " + touch);
			Assert.Equal(new Vector3(0f, 3f, 49.82f * ahead), Kicking.GetKickTarget(Kicking.KickType.DropGoal, kicker));

			kicker.HoldBall(false);
			kicker.SetAction(kicker.KickLogic.KickBall(Kicking.KickType.Punt));
			world.Kick(kicker);
			Assert.Equal(Kicking.KickType.Punt, referee.LastKickType);
			Assert.True(Kicking.IsMarkEligibleKickType);
			Vector3 landing = referee.Ball.GetNextBounce();
			Assert.True((landing.z - kicker.Position.z) * ahead > 30f && Mathf.Abs(landing.x) < 31.82f, "the punt comes down at " + landing);
		}

		[Fact]
		public void KickedBallBouncesIsPickedUpAndGoesOutWithItsCarrier()
		{
			Referee referee = world.Referee;
			Ball ball = referee.Ball;
			world.KickOff();
			world.RunUntil(() => ball.HasBounced, 300);
			Assert.False(Kicking.IsMarkEligibleKickType);
			// Off the bounce, the receiving full back gathers it where it comes down again.
			Player carrier = world.Gather(referee.PossessionTeam.OtherTeam);
			Assert.Same(carrier, carrier.Team.Passline.HeadPlayer);

			MatchWorld.Place(carrier, new Vector3(33f, 0f, carrier.Position.z));
			world.RunUntil(() => referee.RulesManager.OutOfBoundsHelper.BallOutOfBounds, 120);
		}
	}
}
