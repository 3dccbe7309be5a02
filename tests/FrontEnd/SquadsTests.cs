using PELRILOR.Rugby;
using PELRILOR.Rugby.Menu;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.FrontEnd
{
	// The squads hub: a team picked for player editing or for squad management (through the mode
	// choice), all squads reset from the shipped roster, and a player edited and saved.
	public class SquadsTests : System.IDisposable
	{
		readonly FrontEndWorld world = new FrontEndWorld();

		public void Dispose()
		{
			world.Dispose();
		}

		// Picks the second team of the selector; the squad screens then work on it.
		TeamData PickTeam()
		{
			Assert.Equal(RUGBY_SCREENS.TeamSelector, world.Stack.GetTopScreen());
			world.Move(-Vector2.up);
			TeamData team = world.Stack.GetPanelInStack(RUGBY_SCREENS.TeamSelector).GetComponent<TeamSelectorViewController>().mGrid.GetCurrentTeamData();
			world.Press(InputType.aButton);
			return team;
		}

		// The hub's edit player button and the team picked: the squad screen opens on that team.
		TeamData EditPlayer()
		{
			Hub();
			SquadScreen();
			world.Push(RUGBY_SCREENS.SquadsHub);
			world.Choose(RUGBY_SCREENS.SquadsHub, "editPlayerButton");
			return PickTeam();
		}

		// B twice, then A on the exit popup (confirm changes and exit): back at the team selector.
		void SaveThroughTheExitPopup()
		{
			world.Press(InputType.bButton);
			world.Press(InputType.bButton);
			Assert.True(GenericPopUpViewController.IsPopupShowing("STR_POPUP_EDITPLAYER_EXITCONFIRM"));
			world.Press(InputType.aButton);
			EngineHost.Run(2f);
			Assert.Equal(RUGBY_SCREENS.TeamSelector, world.Stack.GetTopScreen());
		}

		// The squads hub over the roster, with the popup and the team selector it opens.
		void Hub()
		{
			world.LoadRoster();
			world.LoadingScreen();
			world.PopUp();
			world.TeamSelector();
			FrontEndWorld.Fill(world.Screen<SquadsHubViewController>(RUGBY_SCREENS.SquadsHub));
		}

		// A row prefab of a scrolling list: T filled, on a Button, outside any screen.
		static GameObject Row<T>(GameObject prefabs) where T : Component
		{
			GameObject row = FrontEndWorld.Node(prefabs.transform, typeof(T).Name);
			row.AddComponent<Button>();
			FrontEndWorld.Fill(row.AddComponent<T>());
			return row;
		}

		// A scrolling list's slider, and the NGUI panel its parent draws it in.
		static void List(GenericScrollingList list)
		{
			list.transform.parent.gameObject.AddComponent<UIPanel>();
			list.SliderBar = FrontEndWorld.Child<UISprite>(list, "SliderBar");
			list.SliderNode = FrontEndWorld.Child<UISprite>(list, "SliderNode");
		}

		// The squad screen as its prefab holds it: the player list, and the player panel whose edit
		// panel has its three pages of bars and the keyboard.
		void SquadScreen()
		{
			SquadManagementViewController squad = FrontEndWorld.Fill(world.Screen<SquadManagementViewController>(RUGBY_SCREENS.SquadManagement));
			GameObject prefabs = new GameObject("Rows");
			prefabs.SetActive(false);
			List(squad.LeftPanel.SquadManagerPlayerListTopPanel.PlayerItemList);
			squad.LeftPanel.PlayerListItemPrefab = Row<ScrollablePlayerItem>(prefabs);
			SquadManagementEditPlayerPanel edit = squad.RightPanel.transform.FindChild("squadManagementEditPlayerPanel").GetComponent<SquadManagementEditPlayerPanel>();
			List(FrontEndWorld.Child<GenericScrollingList>(edit.EditPlayersInformation.transform, "List"));
			List(FrontEndWorld.Child<GenericScrollingList>(edit.EditPlayersAttributes.transform, "List"));
			List(FrontEndWorld.Child<GenericScrollingList>(edit.EditPlayersSpecialSkills.transform, "List"));
			edit.EditableBarPrefab = Row<SquadManagementEditableBar>(prefabs);
			squad.RightPanel.gameObject.AddComponent<UIPanel>();
			Object.DestroyImmediate(edit.TextInputPrefab.gameObject);
			edit.TextInputPrefab = FrontEndWorld.Fill(FrontEndWorld.Child<TextInputManager>(prefabs.transform, "TextInput"));
			edit.TextInputPrefab.gameObject.AddComponent<UIPanel>();
		}

		[Fact]
		public void HubOpensTheSquadScreensForATeamAndResetWritesTheShippedRosterBack()
		{
			Hub();
			FrontEndWorld.Fill(world.Screen<SquadManagementModeSelectViewController>(RUGBY_SCREENS.SquadManagementModeSelect));
			world.Placeholder(RUGBY_SCREENS.SquadManagement);
			world.Push(RUGBY_SCREENS.SquadsHub);
			FrontEndDataManager frontEnd = FrontEndDataManager.GetInstance();

			// Edit player: the squad screen opens on the team picked, to edit its players.
			world.Choose(RUGBY_SCREENS.SquadsHub, "editPlayerButton");
			TeamData edited = PickTeam();
			Assert.Equal(RUGBY_SCREENS.SquadManagement, world.Stack.GetTopScreen());
			Assert.Equal(edited.id, frontEnd.squadManagementData.CurrentTeamID);
			Assert.Equal(SquadManagementViewController.ScreenType.EditPlayer, frontEnd.squadManagementData.ScreenType);
			world.Stack.PopPanel(RUGBY_SCREENS.SquadManagement);
			FrontEndWorld.Frames();
			// The selector stays for the next team until B closes it.
			Assert.Equal(RUGBY_SCREENS.TeamSelector, world.Stack.GetTopScreen());
			world.Press(InputType.bButton);

			// Squad management: the mode choice shows the team; captain and kickers opens the squad
			// screen in that mode, B goes back to the selector.
			world.Choose(RUGBY_SCREENS.SquadsHub, "squadManagementButton");
			TeamData managed = PickTeam();
			Assert.Equal(RUGBY_SCREENS.SquadManagementModeSelect, world.Stack.GetTopScreen());
			Assert.Equal(managed.GetTeamName(), FrontEndWorld.Part<UILabel>(world.Stack.GetPanelInStack(RUGBY_SCREENS.SquadManagementModeSelect), "TeamName").text);
			world.Choose(RUGBY_SCREENS.SquadManagementModeSelect, "CaptainsAndKickersButton");
			Assert.Equal(RUGBY_SCREENS.SquadManagement, world.Stack.GetTopScreen());
			Assert.Equal(SquadManagementViewController.ScreenType.CaptainsAndKickers, frontEnd.squadManagementData.ScreenType);
			Assert.Equal(managed.id, frontEnd.squadManagementData.CurrentTeamID);
			world.Stack.PopPanel(RUGBY_SCREENS.SquadManagement);
			FrontEndWorld.Frames();
			world.Press(InputType.bButton);
			Assert.Equal(RUGBY_SCREENS.TeamSelector, world.Stack.GetTopScreen());
			world.Press(InputType.bButton);
			Assert.Equal(RUGBY_SCREENS.SquadsHub, world.Stack.GetTopScreen());

			// A captain changed as the squad screen saves it, then reset: the shipped captain is back.
			TeamData team = frontEnd.GetTeamData(managed.id);
			int shippedCaptain = team.CaptainId;
			team.CaptainId = team.ViceCaptainId;
			frontEnd.UpdateTeams(team);
			world.Choose(RUGBY_SCREENS.SquadsHub, "resetAllSquadsButton");
			Assert.True(GenericPopUpViewController.IsPopupShowing("STR_RESET_CONFIRMATION"));
			world.Press(InputType.aButton);
			EngineHost.Run(5f);
			Assert.Equal(shippedCaptain, frontEnd.GetTeamData(managed.id).CaptainId);
			Assert.Equal(RUGBY_SCREENS.SquadsHub, world.Stack.GetTopScreen());
		}

		// Edit player: a first name typed, the primary position moved and speed held up past its
		// top, then B and A on the exit popup (confirm changes and exit). After a restart the
		// player reads back as edited, his "-" second position (id 0) included.
		[Fact]
		public void AnEditedPlayerIsSavedThroughTheExitPopup()
		{
			TeamData team = EditPlayer();
			Assert.Equal(RUGBY_SCREENS.SquadManagement, world.Stack.GetTopScreen());
			PlayerData player = FrontEndDataManager.GetInstance().GetTeamData(team.id).Roster[0].player;
			Assert.Equal(0, player.PlayerBio.Position2.id);

			// The first row's player, on the information page: the first name, then the primary position.
			world.Press(InputType.aButton);
			world.Press(InputType.aButton);
			world.Top<SquadManagementViewController>().RightPanel.GetComponentInChildren<TextInputManager>().TextInput.value = "Tavita";
			world.Press(InputType.aButton);
			// Taps a quarter of a second apart, as the screen's repeat delay lets them through.
			for (int i = 0; i < 5; i++)
			{
				world.Move(-Vector2.up);
				FrontEndWorld.Frames(5);
			}
			Vector2 right = new Vector2(1f, 0f);
			world.Move(right);
			// The attributes page: speed held up for three seconds, past its top.
			world.Press(InputType.r1);
			for (int i = 0; i < 180; i++)
			{
				world.Stack.GUIControl.SendInput(new InputData { type = InputType.dPad, axis = right, oldAxis = i == 0 ? Vector2.zero : right });
				EngineHost.Frame();
			}
			SaveThroughTheExitPopup();

			world.LoadRoster();
			PlayerData saved = FrontEndDataManager.GetInstance().GetTeamData(team.id).Roster[0].player;
			Assert.Equal(player.id, saved.id);
			Assert.Equal("Tavita", saved.PlayerBio.FirstName);
			Assert.Equal((int)SquadManagementHelper.PlayerPosition.HK, saved.PlayerBio.Position1.id);
			Assert.Equal(0, saved.PlayerBio.Position2.id);
			Assert.Equal(100, saved.Attributes.Speed);
		}

		// Edit player: a first name of two words typed and committed, then B and A on the exit popup.
		// After a restart the player reads back with both words and the space between them.
		[Fact]
		public void ATypedNameKeepsItsSpaces()
		{
			TeamData team = EditPlayer();

			world.Press(InputType.aButton);
			world.Press(InputType.aButton);
			world.Top<SquadManagementViewController>().RightPanel.GetComponentInChildren<TextInputManager>().TextInput.value = "Jean Marc";
			world.Press(InputType.aButton);
			SaveThroughTheExitPopup();

			world.LoadRoster();
			Assert.Equal("Jean Marc", FrontEndDataManager.GetInstance().GetTeamData(team.id).Roster[0].player.PlayerBio.FirstName);
		}

		// Edit player: the eighth player, with Command and Ball Winner, has Ball Winner unchecked on
		// the special skills page, then B and A on the exit popup. After a restart he has Command
		// alone.
		[Fact]
		public void AnUncheckedSkillIsNotSavedOnThePlayer()
		{
			TeamData team = EditPlayer();
			PlayerData player = FrontEndDataManager.GetInstance().GetTeamData(team.id).Roster[7].player;
			Assert.Equal((int)SquadManagementHelper.PlayerStatsEnum.Command, player.Skill1.skillId);
			Assert.Equal((int)SquadManagementHelper.PlayerStatsEnum.BallWinner, player.Skill2.skillId);

			// The skills page lists the skills in id order: Ball Winner is the tenth row.
			for (int i = 0; i < 7; i++)
			{
				world.Move(-Vector2.up);
				FrontEndWorld.Frames(5);
			}
			world.Press(InputType.aButton);
			world.Press(InputType.l1);
			for (int i = 0; i < 9; i++)
			{
				world.Move(-Vector2.up);
				FrontEndWorld.Frames(5);
			}
			world.Press(InputType.aButton);
			SaveThroughTheExitPopup();

			world.LoadRoster();
			PlayerData saved = FrontEndDataManager.GetInstance().GetTeamData(team.id).Roster[7].player;
			Assert.Equal(player.id, saved.id);
			Assert.Equal(new[] { (int)SquadManagementHelper.PlayerStatsEnum.Command, 0, 0 }, new[] { saved.Skill1.skillId, saved.Skill2.skillId, saved.Skill3.skillId });
		}
	}
}
