using System.Linq;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Menu;
using Tests.AI;
using Tests.Match;
using UnityEngine;
using Xunit;

namespace Tests.FrontEnd
{
	// The HUD and the menus of a running match (MatchWorld), with the pads plugged in as
	// MatchControlTests plugs them.
	public class InMatchTests : System.IDisposable
	{
		public void Dispose()
		{
			MatchControlTests.Unplug();
		}

		// The in-match menus as their prefabs give them, for the match's overlay stack: the popup,
		// the scrim and help bar, the pause and half-time menu with a button for each option, the
		// side selection with the four pads' icons, and the penalty choice with its four buttons.
		internal static FrontEndWorld Menus()
		{
			FrontEndWorld menus = new FrontEndWorld(WidgetOverlayStack.GetInstance());
			menus.PopUp();
			menus.Placeholder(RUGBY_SCREENS.BackEndScrim, ViewController.PanelType.SCREEN);
			menus.Placeholder(RUGBY_SCREENS.HelpBar, ViewController.PanelType.SCREEN);
			HalfTimeMenuViewController pause = menus.Screen<HalfTimeMenuViewController>(RUGBY_SCREENS.Pause, ViewController.PanelType.POPUP);
			pause.Buttons = ((HalfTimeMenuOptionData.HalfTimeMenuButtonType[])System.Enum.GetValues(typeof(HalfTimeMenuOptionData.HalfTimeMenuButtonType))).Select((type, i) =>
			{
				HalfTimeMenuButton button = FrontEndWorld.Child<HalfTimeMenuButton>(pause, type.ToString());
				button.Type = type;
				button.gameObject.AddComponent<Button>();
				button.transform.localPosition = new Vector3(0f, -40f * i, 0f);
				return button;
			}).ToArray();
			FrontEndWorld.Fill(pause);
			SelectSidesViewController sides = menus.Screen<SelectSidesViewController>(RUGBY_SCREENS.SelectSides, ViewController.PanelType.POPUP);
			GameObject icons = FrontEndWorld.Node(sides, "ControllerSelectButton");
			for (int i = 0; i < GameSettings.MAX_CONTROLLERS; i++)
			{
				FrontEndWorld.Fill(FrontEndWorld.Child<MoveControllerIcon>(icons.transform, "Icon" + i));
			}
			FrontEndWorld.Bind(sides, "ControllerSelectButton", icons);
			FrontEndWorld.Fill(sides);
			FrontEndWorld.Fill(menus.Screen<PenaltyChoiceViewController>(RUGBY_SCREENS.PenaltyChoice, ViewController.PanelType.POPUP));
			return menus;
		}

		// The HUD over a human kick-off and a try: the A prompt and the kick power on the kicker's
		// side, the wind, the clock, the score and the referee's message, then a yellow card.
		[Fact]
		public void HudShowsPromptsKickPowerWindClockScoreRefereeMessagesAndCards()
		{
			using (MatchWorld world = MatchControlTests.Start(GameSettings.ControllerSettings.HOME, GameSettings.ControllerSettings.AWAY))
			{
				Referee referee = world.Referee;
				GameHudViewController hud = GameHudViewController.GetInstance();
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff && world.Ball.HoldingPlayer != null);
				Team kickers = referee.PossessionTeam;
				int kickPad = kickers == referee.HomeTeam ? 1 : 2;
				GameHudViewController.Side side = hud.GetTeamGUISide(kickers == referee.HomeTeam ? GameSettings.ControllerSettings.HOME : GameSettings.ControllerSettings.AWAY);
				// The prompt's sprite changes when its tween ends (the prefab wires the tween to it).
				ButtonPromptManager.GetInstance().GenericPrompt.OnAnimationComplete();
				Assert.Equal("button0", ButtonPromptManager.GetInstance().GenericPrompt.Button.spriteName);

				Player kicker = world.Ball.HoldingPlayer;
				EngineHost.SetButton("button 0_" + kickPad, true);
				world.Frames(5);
				Assert.True(hud.IsKickPowerHUDEnabled(side));
				EngineHost.SetButton("button 0_" + kickPad, false);
				world.RunUntil(() => kicker.KickLogic.StageOfKick == KickLogic.KickStage.StartingKick, 5);
				world.Kick(kicker);

				float windKmh = GameManager.GetInstance().GetGameSettings().WindSpeed * 3.6f;
				Assert.Equal(Mathf.RoundToInt(windKmh).ToString(), hud.WindMeterPrefab.windSpeed.text);
				world.RunUntil(() => referee.MatchClock.ToString() != "00:00", 300);
				world.Frame();
				Assert.Equal(referee.MatchClock.ToString(), hud.ScoreClock.clock.text);

				// A try for the side that kicked off.
				Player scorer = kickers.Players[10];
				scorer.Position = new Vector3(0, 0, (FieldConstants.GoalLineZ + 3) * kickers.TargetDirection);
				world.Ball.SetHeldOverride(scorer);
				referee.PossessionTeam = kickers;
				GameEventManager.Instance.FireEvent(new BallTouchedDown { Player = scorer, Position = scorer.Position });
				world.Frame();
				Assert.Equal(Referee.TRY_VALUE.ToString(), side == GameHudViewController.Side.LEFT ? hud.ScoreClock.leftTeamScore.text : hud.ScoreClock.rightTeamScore.text);
				Assert.Equal("0", side == GameHudViewController.Side.LEFT ? hud.ScoreClock.rightTeamScore.text : hud.ScoreClock.leftTeamScore.text);
				RefMessageDisplay message = side == GameHudViewController.Side.LEFT ? hud.RefereeMessageBoxLeft : hud.RefereeMessageBoxRight;
				Assert.Equal(LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_TRY_SCORED").ToUpper(), message.TitleLabel.text);

				// Repeated infringements earn the other side's player a yellow card on its side of the clock.
				UISprite[] yellows = side == GameHudViewController.Side.LEFT ? hud.ScoreClock.rightYellowCards : hud.ScoreClock.leftYellowCards;
				Assert.False(yellows[0].enabled);
				CardTunables.GetInstance().ForceYellowCard = true;
				Player offender = kickers.OtherTeam.Players[5];
				offender.CheckForCard(CardManager.PenaltyType.RuckIllegalRucking);
				offender.CheckForCard(CardManager.PenaltyType.RuckIllegalRucking);
				world.Frame();
				Assert.True(yellows[0].enabled);
			}
		}

		static bool Shown(FrontEndWorld menus, HalfTimeMenuOptionData.HalfTimeMenuButtonType option)
		{
			return menus.Stack.GetPanelInStack(RUGBY_SCREENS.Pause).GetComponent<HalfTimeMenuViewController>().Buttons.Single(b => b.Type == option).gameObject.activeSelf;
		}

		// Start on the pad opens the pause menu with every option and B resumes; at half time the
		// menu comes up without tutorial and restart, its select-sides option opens the side
		// selection, which A leaves back to the menu, and resume starts the second half.
		[Fact]
		public void PauseHalfTimeAndSelectSidesMenus()
		{
			using (MatchWorld world = MatchControlTests.Start(GameSettings.ControllerSettings.HOME))
			{
				Referee referee = world.Referee;
				FrontEndWorld menus = Menus();
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff && world.Ball.IsHeld);
				MatchControlTests.Tap(world, "button 7");
				world.RunUntil(() => menus.Stack.GetTopScreen() == RUGBY_SCREENS.Pause);
				Assert.True(Shown(menus, HalfTimeMenuOptionData.HalfTimeMenuButtonType.TUTORIAL) && Shown(menus, HalfTimeMenuOptionData.HalfTimeMenuButtonType.RESTART_MATCH));
				Assert.True(menus.Stack.IsPanelInStack(RUGBY_SCREENS.BackEndScrim) && menus.Stack.IsPanelInStack(RUGBY_SCREENS.HelpBar));
				var resumes = world.Record<ResumeGameplay>();
				menus.Press(InputType.bButton);
				Assert.Single(resumes);
				Assert.False(menus.Stack.IsPanelInStack(RUGBY_SCREENS.Pause) || menus.Stack.IsPanelInStack(RUGBY_SCREENS.BackEndScrim));

				// The kick-off is gathered and play goes on past the half; the carrier steps into touch.
				world.KickOff();
				Player carrier = world.Gather(referee.PossessionTeam.OtherTeam);
				world.RunUntil(() => referee.MatchClock.InExtraTime, 1200);
				MatchWorld.Place(carrier, new Vector3(33f, 0f, carrier.Position.z));
				world.RunUntil(() => referee.State == Referee.GameState.Halftime, 300);
				world.RunUntil(() => menus.Stack.GetTopScreen() == RUGBY_SCREENS.Pause, 300);
				Assert.False(Shown(menus, HalfTimeMenuOptionData.HalfTimeMenuButtonType.TUTORIAL) || Shown(menus, HalfTimeMenuOptionData.HalfTimeMenuButtonType.RESTART_MATCH));
				menus.Choose(RUGBY_SCREENS.Pause, HalfTimeMenuOptionData.HalfTimeMenuButtonType.SELECT_SIDES.ToString());
				world.RunUntil(() => menus.Stack.GetTopScreen() == RUGBY_SCREENS.SelectSides, 60);
				Assert.False(menus.Stack.IsPanelInStack(RUGBY_SCREENS.Pause));
				menus.Press(InputType.aButton);
				world.RunUntil(() => menus.Stack.GetTopScreen() == RUGBY_SCREENS.Pause, 60);
				Assert.False(menus.Stack.IsPanelInStack(RUGBY_SCREENS.SelectSides));
				menus.Choose(RUGBY_SCREENS.Pause, HalfTimeMenuOptionData.HalfTimeMenuButtonType.RESUME.ToString());
				world.RunUntil(() => referee.State == Referee.GameState.Kickoff && !referee.MatchClock.IsFirstHalf, 300);
			}
		}

		// A penalty to the side with the pad brings up its choice; the scrum picked there forms at
		// the infringement with that side putting in.
		[Fact]
		public void HumanPenaltyChoiceOfAScrumSetsItAtTheInfringement()
		{
			using (MatchWorld world = MatchControlTests.Start(GameSettings.ControllerSettings.HOME))
			{
				Referee referee = world.Referee;
				FrontEndWorld menus = Menus();
				world.KickOff();
				Team human = referee.HomeTeam;
				referee.RulesManager.PendingInfringementPosition = new Vector3(5f, 0f, 20f * human.TargetDirection);
				referee.RulesManager.SetInfringement(RulesManager.InfringementState.Offside, human.OtherTeam, true, false);
				world.RunUntil(() => menus.Stack.GetTopScreen() == RUGBY_SCREENS.PenaltyChoice && menus.Top<PenaltyChoiceViewController>().CurrentTeam == human, 900);
				Assert.Equal(Referee.GameState.Penalty, referee.State);
				Vector3 mark = referee.RulesManager.InfringementPosition;
				menus.Choose(RUGBY_SCREENS.PenaltyChoice, "ScrumButton");
				world.RunUntil(() => referee.State == Referee.GameState.Scrum, 300);
				Assert.Equal(new Vector3(mark.x, 0f, mark.z), Scrum.GetInstance().ScrumPosition);
				Assert.Same(human, Scrum.GetInstance().LastScrumTeamPossession);
				Assert.False(menus.Stack.IsPanelInStack(RUGBY_SCREENS.PenaltyChoice));
			}
		}
	}
}
