/*
 * Builds each training screen in a FrontEndWorld with only the buttons and neighbouring screens it
 * reaches, pushes it, and drives it with button choices and pad presses. The hub test chooses each
 * hub button in turn, popping what opened before the next choice, then checks what Practice leaves
 * in the game data and the application flow. The menu test records the drill and resume events in
 * the order they fire and checks the menu and its scrim leave the stack.
 */
using System.Collections.Generic;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Menu;
using Xunit;

namespace Tests.FrontEnd
{
	// The training hub (practice, controls, tutorials) and the training menu of a practice match.
	public class TrainingTests : System.IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so every test starts with its own world.
		/// </summary>
		readonly FrontEndWorld world = new FrontEndWorld();

		public void Dispose()
		{
			world.Dispose();
		}

		[Fact]
		public void TheHubOpensControlsAndTutorialsAndStartsPractice()
		{
			world.LoadRoster();
			world.StartAtTitle();
			TrainingHubViewController hub = world.Screen<TrainingHubViewController>(RUGBY_SCREENS.TrainingHub);
			// The buttons are found under the hub by the names the tests later pass to Choose.
			hub.practiceButton = FrontEndWorld.Child<Button>(hub, "Practice").gameObject;
			hub.controlsButton = FrontEndWorld.Child<Button>(hub, "Controls").gameObject;
			hub.tutorialsButton = FrontEndWorld.Child<Button>(hub, "Tutorials").gameObject;
			// Controls and the help bar are placeholders with no behaviour of their own, only
			// something for the stack to show and check.
			world.Placeholder(RUGBY_SCREENS.Controls);
			world.Placeholder(RUGBY_SCREENS.HelpBar, ViewController.PanelType.SCREEN);
			world.Screen<TutorialViewController>(RUGBY_SCREENS.Tutorial00, ViewController.PanelType.FULL_SCREEN_PANEL, false);
			// Practice opens the team selector, so it must be built before the hub is pushed.
			world.TeamSelector();
			world.Push(RUGBY_SCREENS.TrainingHub);

			// Controls and tutorials open over the hub; B closes the tutorial and the help bar returns.
			world.Choose(RUGBY_SCREENS.TrainingHub, "Controls");
			Assert.Equal(RUGBY_SCREENS.Controls, world.Stack.GetTopScreen());
			// Controls is popped directly and a frame run so the hub is on top again before the
			// next choice.
			world.Stack.PopPanel(RUGBY_SCREENS.Controls);
			FrontEndWorld.Frames();
			world.Choose(RUGBY_SCREENS.TrainingHub, "Tutorials");
			Assert.Equal(RUGBY_SCREENS.Tutorial00, world.Stack.GetTopScreen());
			world.Press(InputType.bButton);
			Assert.True(world.Stack.IsPanelInStack(RUGBY_SCREENS.HelpBar));
			Assert.False(world.Stack.IsPanelInStack(RUGBY_SCREENS.Tutorial00));

			// Practice: the team picked plays both sides, the pad that picked leads, and the
			// practice match loads.
			world.Choose(RUGBY_SCREENS.TrainingHub, "Practice");
			Assert.Equal(RUGBY_SCREENS.TeamSelector, world.Stack.GetTopScreen());
			// The second argument picks the pad pressing A; the lead controller check expects that
			// same index back.
			world.Press(InputType.aButton, 2);
			FrontEndWorld.Frames();
			GameData gameData = GameManager.GetInstance().GetGameData();
			Assert.Equal(GameData.GameType.PRACTICE, gameData.GameCondition);
			Assert.Same(gameData.HomeTeam, gameData.AwayTeam);
			Assert.Equal(2, FrontEndDataManager.GetInstance().LeadController.SysIndex);
			Assert.Equal(GameSettings.HalfLength.HALF_LENGTH_FIVE_MINUTES, GameManager.GetInstance().GetGameSettings().CurrentHalfLength);
			Assert.Equal("Practice", Static.ApplicationFlow.CurrentState.name);
			Assert.Contains("LoadLevelAsync Practice", UnityEngine.EngineHost.LevelRequests);
		}

		[Fact]
		public void TheMatchMenuStartsADrillAndCloses()
		{
			InGameTrainingMenuViewController menu = world.Screen<InGameTrainingMenuViewController>(RUGBY_SCREENS.TrainingInGameMenu);
			// Each name is both the child object's name and the menu field it is bound to.
			string[] buttons = { "FreePlayButton", "RucksButton", "ScrumsButton", "LineoutsButton", "MaulsButton", "GoalKicksButton", "TutorialsButton", "ControlsButton", "SettingsButton", "QuitButton" };
			for (int i = 0; i < buttons.Length; i++)
			{
				Button button = FrontEndWorld.Child<Button>(menu, buttons[i]);
				// Buttons stack downward in list order, 50 apart: the fourth, LineoutsButton, sits
				// at y = -150.
				button.transform.localPosition = new UnityEngine.Vector3(0f, -50f * i, 0f);
				FrontEndWorld.Bind(menu, buttons[i], button);
			}
			world.Placeholder(RUGBY_SCREENS.BackEndScrim, ViewController.PanelType.SCREEN);
			world.Placeholder(RUGBY_SCREENS.Settings);
			// The scrim goes on first so the menu sits over it, as in a match.
			world.Push(RUGBY_SCREENS.BackEndScrim);
			world.Push(RUGBY_SCREENS.TrainingInGameMenu);
			List<string> events = new List<string>();
			// One list for both events keeps their order for the comparison below.
			GameEventManager.Instance.AddEventListener<StartDrill>(e => events.Add("drill " + e.NewDrillType));
			GameEventManager.Instance.AddEventListener<ResumeGameplay>(e => events.Add("resume"));

			world.Choose(RUGBY_SCREENS.TrainingInGameMenu, "SettingsButton");
			Assert.Equal(RUGBY_SCREENS.Settings, world.Stack.GetTopScreen());
			world.Stack.PopPanel(RUGBY_SCREENS.Settings);
			FrontEndWorld.Frames();

			// The drill starts before play resumes, and the menu and its scrim close.
			world.Choose(RUGBY_SCREENS.TrainingInGameMenu, "ScrumsButton");
			Assert.Equal(new[] { "drill " + PracticeReferee.DrillType.SCRUM, "resume" }, events);
			Assert.False(world.Stack.IsPanelInStack(RUGBY_SCREENS.TrainingInGameMenu));
			Assert.False(world.Stack.IsPanelInStack(RUGBY_SCREENS.BackEndScrim));
		}
	}
}
