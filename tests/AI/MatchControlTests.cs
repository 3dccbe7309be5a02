using System.Collections.Generic;
using System.Linq;
using InputLib;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Gameplay.BehaviourTree;
using UnityEngine;
using Xunit;

namespace Tests.AI
{
	// A match as the game scene holds it: a Referee tagged "Referee" with its teams and ball, and
	// RugbyGame, which makes the ControllerManager; the pads are the engine's joysticks. Waits on
	// the match classes (Referee, Team, Player and the missing classes they use) being in the build.
	static class AIMatch
	{
		const string Pad = "Controller (Xbox 360 For Windows)";

		public static Referee Start(params GameSettings.ControllerSettings[] pads)
		{
			EngineHost.Reset();
			GameEventManager.CreateInstance();
			GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
			var statuses = new GameSettings.ControllerSettings[GameSettings.MAX_CONTROLLERS];
			pads.CopyTo(statuses, 0);
			gameManager.GetGameSettings().SetControllerStatus(statuses);
			gameManager.IsGameLoaded = true;

			InputLibTests.StartInput(Enumerable.Repeat(Pad, pads.Length).ToArray());
			GlobalControllerManager.Destroy();
			GlobalControllerManager.Create();
			GlobalControllerManager.GetInstance().Init();

			GameObject refereeObject = new GameObject("Referee");
			refereeObject.tag = "Referee";
			Referee referee = refereeObject.AddComponent<Referee>();
			referee.HomeTeam = new GameObject("HomeTeam").AddComponent<Team>();
			referee.AwayTeam = new GameObject("AwayTeam").AddComponent<Team>();
			referee.Ball = new GameObject("Ball").AddComponent<Ball>();
			new GameObject("RugbyGame").AddComponent<RugbyGame>();
			RunUntil(() => referee.State == Referee.GameState.Kickoff);
			return referee;
		}

		public static void RunUntil(System.Func<bool> done, int frames = 1800)
		{
			for (int i = 0; i < frames && !done(); i++) EngineHost.Frame();
		}

		public static void Hold(string input, bool held)
		{
			EngineHost.SetButton(input + "_1", held);
			EngineHost.Frame();
		}
	}

	public class MatchControlTests : System.IDisposable
	{
		public void Dispose()
		{
			GlobalControllerManager.Destroy();
			PeripheralManager.Destroy();
			GameEventManager.DestroyInstance();
			EngineHost.Reset();
		}

		[Fact]
		public void CpuSearchTakesTheHeaviestChildAtEachStepAndRunsItsAction()
		{
			Referee referee = AIMatch.Start();
			referee.ResetToKickoff(referee.HomeTeam);
			AIMatch.RunUntil(() => referee.State == Referee.GameState.Kickoff);

			foreach (Player player in referee.HomeTeam.Players.Concat(referee.AwayTeam.Players))
			{
				BehaviourLogic logic = player.BehaviourLogic;
				logic.EndBehaviour();
				logic.FindBehaviour();
				Root root = logic.BehaviourTree;
				BehaviourNode parent = root.Tree;
				foreach (BehaviourNode chosen in root.Chosen)
				{
					if (parent.Children != null)
					{
						float best = parent.Children().Where(c => c != null && c.Weight != null).Max(c => c.Weight(root.Context).Weight);
						Assert.Equal(best, chosen.Weight(root.Context).Weight, 3);
					}
					parent = chosen;
				}
			}
			Root kicker = referee.HomeTeam.KickoffTaker.BehaviourLogic.BehaviourTree;
			Assert.Contains(kicker.Chosen, node => node.Name == "KickoffTree");
			Assert.NotNull(referee.HomeTeam.KickoffTaker.BehaviourLogic.CurrentBehaviourNode);
		}

		[Fact]
		public void CpuTeamCallsAKickingPlayOnlyWhenItsTunablesGiveOne()
		{
			Referee referee = AIMatch.Start(GameSettings.ControllerSettings.AWAY);
			Team cpu = referee.HomeTeam;
			referee.ResetToScrum();
			AIMatch.RunUntil(() => referee.State == Referee.GameState.Scrum);
			Assert.False(cpu.TacticLogic.HasDecidedOnTactic);
			Assert.NotEqual(Team.OffensiveTactic.Kick, cpu.OffenseTactic);

			AttackTacticChoiceTunables tunables = TunablesManager.GetInstance().GetAttackTacticChoiceTunables(cpu);
			foreach (var zone in new[] { tunables.KickForTouchOwn22, tunables.KickForTouchOwnHalf, tunables.KickForTouchOpponentHalf, tunables.KickForTouchOpponent22 })
				foreach (var band in new[] { zone.TimeEarly, zone.TimeMedium, zone.TimeLate, zone.TimeAdded })
					band.WinningTight = band.WinningClose = band.LosingTight = band.LosingClose = 1f;
			Assert.True(cpu.TacticLogic.ChooseTacticPlay());
			Assert.True(cpu.TacticLogic.HasDecidedOnTactic && cpu.TacticLogic.PlayChosen);
			Assert.Equal(Team.OffensiveTactic.Kick, cpu.OffenseTactic);
			Assert.True(cpu.GetPlayerByCurrentRole(PlayerRole.ScrumHalf).BehaviourLogic.WaitForActionsToFinish);

			// The human side chooses its own play.
			Assert.False(referee.AwayTeam.TacticLogic.ChooseTacticPlay());
			Assert.False(referee.AwayTeam.TacticLogic.PlayChosen);
		}

		[Fact]
		public void PadSwitchesTheControlledPlayerByButtonAndByStick()
		{
			Referee referee = AIMatch.Start(GameSettings.ControllerSettings.HOME);
			referee.ResetToKickoff(referee.AwayTeam);
			AIMatch.RunUntil(() => referee.State == Referee.GameState.Kickoff);
			UserController user = referee.HomeTeam.TeamControllerManager.GetUserController(new SystemControllerIndex(0));
			Assert.Equal(UserController.ControlState.Kickoff, user.State);
			Assert.True(user.Player.IsHuman);

			Player closest = referee.HomeTeam.Players.OrderBy(p => p.Position.DistXZSqr(referee.Ball.Position)).First(p => p.CanBeUserControlled());
			AIMatch.Hold("button 4", true);
			AIMatch.Hold("button 4", false);
			Assert.Same(closest, user.Player);

			// A flick of the right stick from the centre takes the nearest team-mate that way.
			Player before = user.Player;
			EngineHost.SetAxis("4th axis_1", before.Position.x > 0f ? -1f : 1f);
			AIMatch.RunUntil(() => !ReferenceEquals(user.Player, before), 10);
			EngineHost.SetAxis("4th axis_1", 0f);
			Assert.NotSame(before, user.Player);
			Assert.True(user.Player.IsHuman && !before.IsHuman);
		}

		[Fact]
		public void PadsGoToTheirSidesAreMovedInThePauseMenuAndAnUnpluggedOnePausesForSideSelect()
		{
			Referee referee = AIMatch.Start(GameSettings.ControllerSettings.HOME, GameSettings.ControllerSettings.AWAY);
			TeamControllerManager home = referee.HomeTeam.TeamControllerManager, away = referee.AwayTeam.TeamControllerManager;
			SystemControllerIndex pad0 = new SystemControllerIndex(0), pad1 = new SystemControllerIndex(1);
			Assert.True(home.ContainsController(pad0) && away.ContainsController(pad1));

			GameEventManager.Instance.FireEvent(new ControllerAssignmentChanged
			{
				ControllerStatuses = new[] { GameSettings.ControllerSettings.AWAY, GameSettings.ControllerSettings.AWAY, GameSettings.ControllerSettings.UNASSIGNED, GameSettings.ControllerSettings.UNASSIGNED },
				NewActiveControllerMap = new[] { pad0, pad1 },
			});
			Assert.False(home.IsHumanControlled);
			Assert.True(away.ContainsController(pad0) && away.ContainsController(pad1));

			var pauses = new List<PauseGameplay>();
			GameEventManager.Instance.AddEventListener<PauseGameplay>(pauses.Add);
			EngineHost.SetJoystickNames("Controller (Xbox 360 For Windows)", "");
			EngineHost.Frame();
			Assert.False(away.ContainsController(pad1));
			Assert.True(pauses.Single().ShowSideSelect);
		}
	}
}
