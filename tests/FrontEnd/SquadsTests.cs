using PELRILOR.Rugby;
using PELRILOR.Rugby.Menu;
using UnityEngine;
using Xunit;

namespace Tests.FrontEnd
{
	// The squads hub: a team picked for player editing or for squad management (through the mode
	// choice), and all squads reset from the shipped roster.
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

		[Fact]
		public void HubOpensTheSquadScreensForATeamAndResetWritesTheShippedRosterBack()
		{
			world.LoadRoster();
			world.LoadingScreen();
			world.PopUp();
			world.TeamSelector();
			FrontEndWorld.Fill(world.Screen<SquadsHubViewController>(RUGBY_SCREENS.SquadsHub));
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
	}
}
