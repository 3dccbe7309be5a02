using System.Linq;
using InputLib;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Gameplay.BehaviourTree;
using PELRILOR.Rugby.Menu;
using Tests.FrontEnd;
using Tests.Match;
using UnityEngine;
using Xunit;

namespace Tests.AI
{
	// The match's AI and control on MatchWorld: the pads are the engine's joysticks, plugged in
	// before the referee and RugbyGame (which makes the ControllerManager) wake, and assigned to
	// the sides in the match settings as the side-select screen leaves them.
	public class MatchControlTests : System.IDisposable
	{
		const string Pad = "Controller (Xbox 360 For Windows)";

		public void Dispose()
		{
			Unplug();
		}

		// No pads for the next test: a device made now finds none.
		internal static void Unplug()
		{
			GamePadDeviceFactory.GetInstance().SetDefaultDevice(GamePadDeviceFactory.GetInstance().GamePadDevice.Name);
			GameInput.Controller = null;
		}

		internal static MatchWorld Start(params GameSettings.ControllerSettings[] pads)
		{
			GameSettings settings = new GameSettings();
			var statuses = new GameSettings.ControllerSettings[GameSettings.MAX_CONTROLLERS];
			pads.CopyTo(statuses, 0);
			settings.SetControllerStatus(statuses);
			return MatchWorld.Start(settings, false, world => InputLibTests.StartInput(Enumerable.Repeat(Pad, pads.Length).ToArray()));
		}

		// A pad button pressed and let go, a frame each.
		internal static void Tap(MatchWorld world, string button, int pad = 1)
		{
			EngineHost.SetButton(button + "_" + pad, true);
			world.Frame();
			EngineHost.SetButton(button + "_" + pad, false);
			world.Frame();
		}

		// Each CPU player searches the tree as it stands (before any behaviour found starts): at
		// every step the child taken weighs the most.
		static void SearchesTakeTheHeaviestChild(Referee referee)
		{
			foreach (Player player in referee.HomeTeam.Players.Concat(referee.AwayTeam.Players))
			{
				Root root = player.BehaviourLogic.BehaviourTree;
				WeightResult.ResetCache();
				Assert.NotNull(root.FindBestBehaviour());
				BehaviourNode parent = root.Tree;
				foreach (BehaviourNode chosen in root.Recent)
				{
					if (parent.Children != null)
					{
						float best = parent.Children().Where(c => c != null && c.Weight != null).Max(c => c.Weight(root.Context).Weight);
						Assert.Equal(best, chosen.Weight(root.Context).Weight, 3);
					}
					parent = chosen;
				}
			}
		}

		// At the kick-off (the kicker, the chasers and the receivers) and in open play after the
		// kick is gathered (the carrier, his support, the defence).
		[Fact]
		public void CpuSearchTakesTheHeaviestChildAtEachStepAndRunsItsAction()
		{
			using (MatchWorld world = MatchWorld.Start())
			{
				Referee referee = world.Referee;
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff && world.Ball.HoldingPlayer != null);
				SearchesTakeTheHeaviestChild(referee);
				// The kicker's search finds the kick-off, and the game runs it: its action starts his kick.
				Player kicker = world.Ball.HoldingPlayer;
				Assert.Contains(kicker.BehaviourLogic.BehaviourTree.Recent, node => node.Name == "KickoffTree");
				world.Kick(kicker);
				world.RunUntil(() => referee.State == Referee.GameState.OpenPlay, 60);
				world.Gather(referee.PossessionTeam.OtherTeam);
				SearchesTakeTheHeaviestChild(referee);
			}
		}

		// At a scrum a CPU side takes its attack tactic from the attack tunables for its field
		// position and the formation, or its defence from the defence tunables; a human side keeps
		// the tactic it chose. The CPU side calls the kicking play only when its tunables give one,
		// and at a lineout takes the lineout's weights.
		[Fact]
		public void CpuTeamsChooseTheirTacticsAndKickingPlayFromTheTunables()
		{
			using (MatchWorld world = Start(GameSettings.ControllerSettings.AWAY))
			{
				Referee referee = world.Referee;
				Team cpu = referee.HomeTeam, human = referee.AwayTeam;
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff);
				TunablesManager tunables = TunablesManager.GetInstance();
				AttackTacticChoiceTunables attack = tunables.GetAttackTacticChoiceTunables(cpu);
				foreach (var zone in new[] { attack.FormationOwn22, attack.FormationOwnHalf, attack.FormationOpponentHalf, attack.FormationOpponent22 })
				{
					zone.Scrum.Expansive = zone.Scrum.PickAndGo = 0f;
					zone.Scrum.CrashBall = 1f;
				}
				DefenseTacticChoiceTunables defence = tunables.GetDefenseTacticChoiceTunables(cpu);
				foreach (var zone in new[] { defence.Own22, defence.OwnHalf, defence.OpponentHalf, defence.Opponent22 })
				{
					zone.Drift = 0f;
					zone.ManonMan = 1f;
				}
				Team.DefensiveTactic humanDefence = human.DefenseTactic;
				Team.OffensiveTactic humanAttack = human.OffenseTactic;

				referee.PossessionTeam = cpu;
				referee.ResetToScrum();
				world.RunUntil(() => referee.State == Referee.GameState.Scrum);
				Assert.Equal(Team.OffensiveTactic.CrashBall, cpu.OffenseTactic);
				Assert.Equal(humanDefence, human.DefenseTactic);

				// Level scores count as losing tight: the chance of a kick for touch in that band,
				// with no drop goal.
				System.Action<float> kickChance = chance =>
				{
					foreach (var zone in new[] { attack.KickForTouchOwn22, attack.KickForTouchOwnHalf, attack.KickForTouchOpponentHalf, attack.KickForTouchOpponent22 })
					{
						zone.TimeEarly.LosingTight = zone.TimeMedium.LosingTight = zone.TimeLate.LosingTight = zone.TimeAdded.LosingTight = chance;
					}
					foreach (var zone in new[] { attack.DropGoalOpponentHalf, attack.DropGoalOpponent22 })
					{
						zone.TimeEarly.LosingTight = zone.TimeMedium.LosingTight = zone.TimeLate.LosingTight = zone.TimeAdded.LosingTight = 0f;
					}
				};
				Assert.False(cpu.TacticLogic.HasDecidedOnTactic);
				kickChance(0f);
				Assert.False(cpu.TacticLogic.ChooseTacticPlay());
				Assert.True(cpu.TacticLogic.HasDecidedOnTactic && !cpu.TacticLogic.PlayChosen);
				kickChance(1f);
				Assert.True(cpu.TacticLogic.ChooseTacticPlay());
				Assert.True(cpu.TacticLogic.PlayChosen);
				Assert.Equal(Team.OffensiveTactic.Kick, cpu.OffenseTactic);
				Assert.True(cpu.GetPlayerByCurrentRole(PlayerRole.ScrumHalf).BehaviourLogic.WaitForActionsToFinish);
				Assert.False(human.TacticLogic.ChooseTacticPlay());

				// The scrum ends in open play; at the next the human side puts in.
				GameEventManager.Instance.FireEvent(new ScrumEnded());
				referee.PossessionTeam = human;
				referee.ResetToScrum();
				world.RunUntil(() => referee.State == Referee.GameState.Scrum);
				Assert.Equal(Team.DefensiveTactic.ManOnMan, cpu.DefenseTactic);
				Assert.Equal(humanAttack, human.OffenseTactic);

				// At its lineout the CPU side takes the lineout weights.
				foreach (var zone in new[] { attack.FormationOwn22, attack.FormationOwnHalf, attack.FormationOpponentHalf, attack.FormationOpponent22 })
				{
					zone.Lineout.Expansive = zone.Lineout.CrashBall = 0f;
					zone.Lineout.PickAndGo = 1f;
				}
				GameEventManager.Instance.FireEvent(new ScrumEnded());
				referee.LineoutTeam = cpu;
				referee.ResetToLineout();
				world.RunUntil(() => referee.State == Referee.GameState.Lineout && world.Ball.HoldingPlayer != null);
				Assert.Same(cpu, referee.PossessionTeam);
				Assert.Equal(Team.OffensiveTactic.PickAndGo, cpu.OffenseTactic);
			}
		}

		// A pad on each side plays its player: A charges the kick-off and lets it fly; on the other
		// side the left stick runs the catcher, a flick of the right stick makes a special move and
		// the right trigger passes; then A sends a chaser diving at the carrier.
		[Fact]
		public void PadsRunKickTacklePassAndMakeSpecialMovesForTheirPlayers()
		{
			using (MatchWorld world = Start(GameSettings.ControllerSettings.HOME, GameSettings.ControllerSettings.AWAY))
			{
				Referee referee = world.Referee;
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff && world.Ball.HoldingPlayer != null);
				Team kickers = referee.PossessionTeam;
				int kickPad = kickers == referee.HomeTeam ? 1 : 2, catchPad = 3 - kickPad;
				UserController kickUser = kickers.TeamControllerManager.GetUserController(new SystemControllerIndex(kickPad - 1));
				Player kicker = world.Ball.HoldingPlayer;
				Assert.Same(kicker, kickUser.Player);
				EngineHost.SetButton("button 0_" + kickPad, true);
				world.Frames(5);
				EngineHost.SetButton("button 0_" + kickPad, false);
				world.RunUntil(() => kicker.KickLogic.StageOfKick == KickLogic.KickStage.StartingKick, 5);
				world.Kick(kicker);
				Assert.Same(kicker, world.Ball.KickedBy);

				Player carrier = world.Gather(kickers.OtherTeam);
				UserController catchUser = carrier.Team.TeamControllerManager.GetUserController(new SystemControllerIndex(catchPad - 1));
				Assert.Same(carrier, catchUser.Player);
				EngineHost.SetAxis("X axis_" + catchPad, 1f);
				world.Frames(3);
				Assert.True(Vector3.Angle(Camera.main.transform.right, carrier.MovementLogic.MoveVector) < 1f && carrier.MovementLogic.ForwardSpeed > 0f);
				EngineHost.SetAxis("X axis_" + catchPad, 0f);
				world.Frame();
				EngineHost.SetAxis("4th axis_" + catchPad, 1f);
				world.Frame();
				EngineHost.SetAxis("4th axis_" + catchPad, 0f);
				world.RunUntil(() => carrier.State == Player.PlayerState.SpecialMove, 5);

				// The number 10 takes the ball and passes when the trigger is let go.
				Player passer = carrier.Team.Players[9];
				world.Ball.SetHeldOverride(passer);
				world.Frame();
				Assert.Same(passer, catchUser.Player);
				EngineHost.SetAxis("10th axis_" + catchPad, 1f);
				world.Frames(3);
				EngineHost.SetAxis("10th axis_" + catchPad, 0f);
				world.RunUntil(() => passer.PassCatchLogic.HasPassBeenTriggered, 5);

				// L1 takes the chaser nearest the ball; A dives at the carrier.
				Player tackler = kickers.Players.Where(p => p.CanBeUserControlled()).OrderBy(p => p.Position.DistXZSqr(passer.Position)).First();
				MatchWorld.Place(tackler, passer.Position + 2f * (tackler.Position - passer.Position).normalized);
				Tap(world, "button 4", kickPad);
				Assert.Same(tackler, kickUser.Player);
				EngineHost.SetButton("button 0_" + kickPad, true);
				world.RunUntil(() => tackler.TackleLogic.IsTackling, 5);
			}
		}

		[Fact]
		public void PadSwitchesTheControlledPlayerByButtonAndByStick()
		{
			using (MatchWorld world = Start(GameSettings.ControllerSettings.HOME))
			{
				Referee referee = world.Referee;
				world.KickOff();
				Team human = referee.HomeTeam;
				UserController user = human.TeamControllerManager.GetUserController(new SystemControllerIndex(0));
				Assert.True(user.Player.IsHuman);

				// L1 takes the player nearest where the kicked ball comes down.
				Player closest = human.Players.Where(p => p.CanBeUserControlled()).OrderBy(p => p.Position.DistXZSqr(world.Ball.GetNextBounce())).First();
				Assert.NotSame(closest, user.Player);
				Tap(world, "button 4");
				Assert.Same(closest, user.Player);

				// A flick of the right stick from the centre takes the nearest team-mate that way.
				Player before = user.Player;
				EngineHost.SetAxis("4th axis_1", before.Position.x > 0f ? -1f : 1f);
				world.RunUntil(() => !ReferenceEquals(user.Player, before), 10);
				EngineHost.SetAxis("4th axis_1", 0f);
				Assert.True(user.Player.IsHuman && !before.IsHuman);
			}
		}

		// A held at a penalty punt charges the kick from the bottom of the meter until it lets
		// fly; the next penalty punt charges again as the first did.
		[Fact]
		public void EachPenaltyPuntChargesFromTheBottomOfTheMeter()
		{
			using (MatchWorld world = Start(GameSettings.ControllerSettings.HOME))
			{
				Referee referee = world.Referee;
				world.KickOff();
				var powers = world.Record<UpdateKickPower>();
				int[] charged = new int[2];
				for (int punt = 0; punt < 2; punt++)
				{
					referee.ResetToPunt(referee.HomeTeam);
					world.RunUntil(() => referee.State == Referee.GameState.PenaltyPunt && world.Ball.HoldingPlayer != null, 900);
					Player kicker = world.Ball.HoldingPlayer;
					int before = powers.Count;
					EngineHost.SetButton("button 0_1", true);
					world.RunUntil(() => kicker.KickLogic.StageOfKick == KickLogic.KickStage.StartingKick, 60);
					EngineHost.SetButton("button 0_1", false);
					charged[punt] = powers.Count - before;
					world.Kick(kicker);
				}
				Assert.True(charged[0] > 1);
				Assert.Equal(charged[0], charged[1]);
			}
		}

		// The pads go to the sides the match settings give them. In the pause menu's side
		// selection the second pad moves its icon from away to home; confirmed, both play home.
		// Unplugged mid-match, a pad's loss brings up the side selection with its message.
		[Fact]
		public void PadsGoToTheirSidesAreMovedInThePauseMenuAndAnUnpluggedOneBringsUpItsMessage()
		{
			using (MatchWorld world = Start(GameSettings.ControllerSettings.HOME, GameSettings.ControllerSettings.AWAY))
			{
				Referee referee = world.Referee;
				FrontEndWorld menus = InMatchTests.Menus();
				TeamControllerManager home = referee.HomeTeam.TeamControllerManager, away = referee.AwayTeam.TeamControllerManager;
				SystemControllerIndex pad0 = new SystemControllerIndex(0), pad1 = new SystemControllerIndex(1);
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff);
				Assert.True(home.ContainsController(pad0) && away.ContainsController(pad1));

				Tap(world, "button 7");
				world.RunUntil(() => menus.Stack.GetTopScreen() == RUGBY_SCREENS.Pause);
				menus.Choose(RUGBY_SCREENS.Pause, HalfTimeMenuOptionData.HalfTimeMenuButtonType.SELECT_SIDES.ToString());
				world.RunUntil(() => menus.Stack.GetTopScreen() == RUGBY_SCREENS.SelectSides, 60);
				menus.Stack.GUIControl.SendInput(new InputData { type = InputType.dPad, axis = new Vector2(-1f, 0f), oldAxis = Vector2.zero, controllerId = 1 });
				world.Frame();
				menus.Stack.GUIControl.SendInput(new InputData { type = InputType.dPad, axis = new Vector2(-1f, 0f), oldAxis = Vector2.zero, controllerId = 1 });
				world.Frame();
				menus.Press(InputType.aButton, 1);
				Assert.True(home.ContainsController(pad0) && home.ContainsController(pad1));
				Assert.False(away.IsHumanControlled);
				Assert.Equal(GameSettings.ControllerSettings.HOME, GameManager.GetInstance().GetGameSettings().GetControllerStatus()[1]);
				menus.Press(InputType.bButton);
				Assert.False(menus.Stack.IsPanelInStack(RUGBY_SCREENS.Pause));

				EngineHost.SetJoystickNames(Pad, "");
				world.RunUntil(() => GenericPopUpViewController.IsPopupShowing("STR_POPUP_CONTROLLERDISCONNECT"), 60);
				Assert.False(home.ContainsController(pad1));
				Assert.True(menus.Stack.IsPanelInStack(RUGBY_SCREENS.SelectSides));
				Assert.Equal(LocalizedTextObject.GetLocalizedText("STR_POPUP_CONTROLLERDISCONNECT", "2"), menus.Top<GenericPopUpViewController>().TitleLabel.text);
			}
		}
	}
}
