/*
 * Builds the game's data managers on a temporary persistent-data folder and drives their
 * coroutines frame by frame through EngineHost, so loading, saving and restarting can be checked
 * end to end. StartSession and StopSession bracket one session, and a test that stops and starts
 * again sees only what was written to the folder. Run wraps a coroutine so that a flag is set when
 * it ends, and RunUntil steps frames until a condition holds, failing after a thousand. Popups are
 * checked through GenericPopUpViewController's message queue, which WaitForPopup reads and the
 * tests clear between popups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Menu;
using Tests.Shared;
using UnityEngine;
using Xunit;

namespace Tests.Data
{
	// The data part as ManagerInitializer sets it up (Steam, Language, the event manager, GameManager,
	// GameDataManager, FrontEndDataManager, AchievementManager, UserManager, SystemUIManager, InjuryManager,
	// PlayerPresence) on a fresh data folder, with a WidgetOverlayStack under "Anchor" to take the popups.
	// A "session" is one run of the game: stopping the managers and starting them again is a restart.
	public class DataTests : IDisposable
	{
		/// <summary>
		/// Suffix that the popup title keys carry here; each corrupt-data key is its base key plus
		/// this.
		/// </summary>
		const string Platform = "_WINDOWSPLAYER";
		/// <summary>
		/// A new GUID for each test instance gives each test its own folder, so no test sees
		/// another's saves.
		/// </summary>
		readonly string folder = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid());
		/// <summary>
		/// Captured when the field is initialised, before the constructor changes the path, so
		/// Dispose can restore it.
		/// </summary>
		readonly string savedPersistentPath = EngineHost.PersistentDataPath;
		FrontEndDataManager frontEnd;

		public DataTests()
		{
			// The host is reset and pointed at the new folder before any manager exists, since the
			// profile database is then found in that folder.
			EngineHost.Reset();
			EngineHost.PersistentDataPath = folder;
			StartSession();
		}

		public void Dispose()
		{
			StopSession();
			EngineHost.PersistentDataPath = savedPersistentPath;
			// A recursive delete removes every save and database the test wrote.
			Directory.Delete(folder, true);
		}

		void StartSession()
		{
			ManagedSteam.Steam.Initialize();
			Language.Setup();
			GameEventManager.CreateInstance();
			new GameObject("Anchor");
			// The popup's prefab: without it the stack waits for ever at its first popup and shows no second one.
			GameObject popUp = new GameObject("GenericPopUp");
			popUp.SetActive(false);
			// Fill returns the controller, so its panel type can be set to POPUP in the same
			// statement.
			Tests.FrontEnd.FrontEndWorld.Fill(popUp.AddComponent<GenericPopUpViewController>()).panelType = ViewController.PanelType.POPUP;
			new GameObject("Overlay").AddComponent<WidgetOverlayStack>().AddWidgetPrefab(RUGBY_SCREENS.GenericPopUp, popUp);
			GameObject managers = new GameObject("Managers");
			// These four managers share one Managers object. The FrontEndDataManager is kept,
			// because Run and the tests start their coroutines on it.
			managers.AddComponent<GameManager>();
			managers.AddComponent<GameDataManager>();
			frontEnd = managers.AddComponent<FrontEndDataManager>();
			managers.AddComponent<AchievementManager>();
			UserManager.CreateInstance();
			SystemUIManager.CreateInstance();
			// The callbacks and listeners are registered right after each instance is made, before
			// the session fires any events.
			SystemUIManager.GetInstance().RegisterCallbacks();
			InjuryManager.CreateInstance();
			PlayerPresence.CreateInstance();
			PlayerPresence.GetInstance().AddEventListeners();
		}

		void StopSession()
		{
			// Resets the host and empties the popup queue, so no queued popup carries over to the
			// next session. It then destroys the instances in the reverse order of their creation
			// and shuts Steam down last.
			EngineHost.Reset();
			GenericPopUpViewController.ClearMessageQueue();
			PlayerPresence.DestroyInstance();
			InjuryManager.DestroyInstance();
			SystemUIManager.DestroyInstance();
			UserManager.DestroyInstance();
			GameEventManager.DestroyInstance();
			ManagedSteam.Steam.Instance.Shutdown();
		}

		void SetupProfileAndRoster()
		{
			// Only starts the setup; its completion is seen only through
			// ProfileAndRosterSetupComplete, which RunUntil polls.
			frontEnd.SetupProfileAndRoster(true);
			RunUntil(() => frontEnd.ProfileAndRosterSetupComplete);
		}

		static void RunUntil(Func<bool> done)
		{
			// The condition is checked before each frame, so one already true costs no frame.
			// After 1000 frames the final assert fails the test instead of looping for ever.
			for (int i = 0; i < 1000 && !done(); i++)
			{
				EngineHost.Frame();
			}
			Assert.True(done());
		}

		void Run(IEnumerator routine)
		{
			bool finished = false;
			// The wrapper sets finished only after the inner routine ends, so Run returns then or
			// fails at the frame limit.
			frontEnd.StartCoroutine(Then(routine, () => finished = true));
			RunUntil(() => finished);
		}

		IEnumerator Then(IEnumerator routine, Action after)
		{
			// Yielding a started coroutine waits for it to finish, so after runs only once the
			// routine has completed.
			yield return frontEnd.StartCoroutine(routine);
			after();
		}

		static string SlotPath(int slot)
		{
			// Joins the profile data path and the slot's file name by plain string concatenation.
			return GameDataManager.GetUserProfileDataPath() + GameDataManager.GetFileNameForSlot(slot);
		}

		static GenericPopUpMessageData WaitForPopup(string key)
		{
			// Only the first queued message is checked, so the tests clear the queue before
			// waiting for the next popup.
			RunUntil(() => GenericPopUpViewController.Messages.Count > 0);
			Assert.Equal(key, GenericPopUpViewController.Messages[0].rawTitle);
			return GenericPopUpViewController.Messages[0];
		}

		[Fact]
		public void LoadsTheTeamListAndSquadsFromTheGameDatabase()
		{
			SetupProfileAndRoster();

			// Each expected value is read from the game database, so the checks follow whatever
			// data it holds.
			Assert.Equal(GameDatabaseTests.Count("SELECT COUNT(*) AS n FROM teams"), frontEnd.GetTeamDataList().Count);
			TeamData team = frontEnd.GetTeamData(1);
			Assert.Equal(Language.Get("STR_TEAM_" + team.LocalizedName), team.Name);
			// With the line above, this shows the name is a translation and not the raw key.
			Assert.NotEqual("STR_TEAM_" + team.LocalizedName, team.Name);
			Assert.Equal(GameDatabaseTests.Count("SELECT COUNT(*) AS n FROM team_player_links WHERE teamid=1"), team.Roster.Count);
			Assert.Equal("PR", team.Roster[0].position.shortname);
			// Roster[1] must be the player at position id 2, with a prop at Roster[0].
			Assert.Equal(GameDatabaseTests.Count("SELECT jerseynumber AS n FROM team_player_links WHERE teamid=1 AND positionid=2"), team.Roster[1].jerseyNumber);
			Assert.Equal(team.CaptainId, team.Captain.id);
			Assert.True(team.Overall > 0);

			// Leagues from team_league_links, the stadium, the strategy and the lookups.
			Assert.Equal(GameDatabaseTests.Count("SELECT COUNT(*) AS n FROM team_league_links WHERE leagueid=9"),
				frontEnd.GetTeamDataListForLeague(TeamData.LeagueInformation.WORLD_CUP).Count);
			Assert.Equal(6, frontEnd.GetTeamDataLists().Count);
			StadiumData stadium = frontEnd.GetStadiumData(team.StadiumDataId);
			// The stadium's height comes from its goalpost, through the goalpostid join.
			Assert.Equal(GameDatabaseTests.Count("SELECT g.height AS n FROM stadiums s JOIN goalposts g ON g.id = s.goalpostid WHERE s.id=" + team.StadiumDataId), stadium.Height);
			Assert.Equal(team.Rank, frontEnd.GetTeamStrategy(1).Rank);
			Assert.Equal(GameDatabaseTests.Count("SELECT overall AS n FROM teams WHERE id=1"), frontEnd.GetTeamAttributesFromDatabase(1).Overall);
		}

		[Fact]
		public void SquadAndPlayerEditsAreReadBackAfterARestart()
		{
			SetupProfileAndRoster();
			TeamData team = frontEnd.GetTeamData(1);
			TeamPlayerLink hooker = team.Roster[1], prop = team.Roster[2];
			// The jerseys and the prop's position are read from the database before any edit, so
			// they can be checked against after the restart.
			int hookerJersey = GameDatabaseTests.Count("SELECT jerseynumber AS n FROM team_player_links WHERE playerid=" + hooker.player.id);
			int propJersey = GameDatabaseTests.Count("SELECT jerseynumber AS n FROM team_player_links WHERE playerid=" + prop.player.id);
			int propPlace = prop.position.id;

			// The edit player screen, then the squad screen swapping two players, then a new captain.
			hooker.player.PlayerBio.LastName = "O\"Hara";
			hooker.player.Attributes.Speed = 97;
			// Player edits go through UpdatePlayers, the swap through UpdateTeamPlayerLinks and
			// the captain through UpdateTeams; one roster save then writes them all.
			frontEnd.UpdatePlayers(new List<TeamPlayerLink> { hooker });
			Position place = hooker.position;
			hooker.position = prop.position;
			prop.position = place;
			int jersey = hooker.jerseyNumber;
			hooker.jerseyNumber = prop.jerseyNumber;
			prop.jerseyNumber = jersey;
			frontEnd.UpdateTeamPlayerLinks(new List<TeamPlayerLink> { hooker, prop });
			team.CaptainId = prop.player.id;
			frontEnd.UpdateTeams(team);
			// The outcome is read from SaveResult once the coroutine has ended.
			Run(frontEnd.SaveRosterFileAsync(null));
			Assert.Equal(StorageManager.SaveCompleteResult.SUCCESS, frontEnd.SaveResult);

			// The next run builds the game database afresh from the shipped SQL; the squads come back from the save.
			StopSession();
			StartSession();
			SetupProfileAndRoster();
			TeamData reloaded = frontEnd.GetTeamData(1);
			// The players are found by id, not by roster index, because their positions were
			// swapped.
			TeamPlayerLink link = reloaded.Roster.FindPlayer(hooker.player.id);
			Assert.Equal("O\"Hara", link.player.PlayerBio.LastName);
			Assert.Equal(97, link.player.Attributes.Speed);
			Assert.Equal(propPlace, link.position.id);
			Assert.Equal(propJersey, link.jerseyNumber);
			// After the swap the hooker holds the prop's old position and jersey, and the prop
			// holds the hooker's old jersey.
			Assert.Equal(hookerJersey, reloaded.Roster.FindPlayer(prop.player.id).jerseyNumber);
			Assert.Equal(prop.player.id, reloaded.Captain.id);
		}

		[Fact]
		public void AProfileKeepsItsSettingsAndEachCupGetsASaveSlotWhenSaved()
		{
			SetupProfileAndRoster();
			Assert.True(GameDataManager.ProfileHasData);
			Assert.True(File.Exists(Path.Combine(folder, DatabaseManager.PROFILE_DATABASE_NAME)));

			GameOptions options = GameManager.GetInstance().GetGameOptions();
			options.MusicVolume = 0.25f;
			options.RadarEnabled = false;
			options.CurrentCameraSettings = GameSettings.CameraSettings.END_ON;
			options.PreferredFriendlyMatchHomeTeamID = 7;
			// The settings are written to the profile database and then saved with the profile, so
			// they are on disk before the restart.
			GameDataManager.WriteUserSettingsToDB(frontEnd.GetUserName());
			Run(GameDataManager.SaveProfile());
			Assert.Equal(StorageManager.SaveCompleteResult.SUCCESS, frontEnd.SaveResult);

			StopSession();
			StartSession();
			SetupProfileAndRoster();
			options = GameManager.GetInstance().GetGameOptions();
			Assert.Equal(0.25f, options.MusicVolume);
			Assert.False(options.RadarEnabled);
			Assert.Equal(GameSettings.CameraSettings.END_ON, options.CurrentCameraSettings);
			Assert.Equal(7, options.PreferredFriendlyMatchHomeTeamID);
			// This option was never changed, so this checks that an untouched setting also comes
			// back true.
			Assert.True(options.KnockOnsEnabled);

			// The squads save of no game mode is made at the first run; a cup's own slot only by a save in that cup.
			Assert.True(File.Exists(SlotPath((int)GameDataManager.SlotIds.NO_GAMEMODE)));
			frontEnd.GameMode = FrontEndDataManager.GameModes.WORLD_CUP;
			// The slot file name follows the game mode set just above.
			string worldCup = GameDataManager.GetFileNameForSlot(frontEnd.GetSlotIdForMode());
			Assert.False(GameDataManager.DoesFileExist(worldCup));
			Run(GameDataManager.SaveRoster());
			Assert.True(GameDataManager.DoesFileExist(worldCup));
			frontEnd.GameMode = FrontEndDataManager.GameModes.TOP14_CUP;
			Assert.False(GameDataManager.DoesFileExist(GameDataManager.GetFileNameForSlot(frontEnd.GetSlotIdForMode())));
		}

		[Fact]
		public void FailedLoadsEndInTheirResultAndPopup()
		{
			SetupProfileAndRoster();

			// A corrupt squads save: the corrupt roster popup, which waits for Continue.
			File.WriteAllText(SlotPath((int)GameDataManager.SlotIds.NO_GAMEMODE), "not a database");
			// Started without Run, because the load does not end until the popup is answered.
			frontEnd.StartCoroutine(frontEnd.LoadRoster(-1, true));
			GenericPopUpMessageData popup = WaitForPopup("STR_POPUP_CORRUPTROSTERDATA" + Platform);
			Assert.Equal(StorageManager.LoadCompleteResult.FAILED_CORRUPTED, frontEnd.LoadResult);
			Assert.False(frontEnd.IOErrorHandled);
			// Pressing the first callout is what sets IOErrorHandled.
			popup.calloutDefinitions[0].ButtonCallback(new InputData());
			Assert.True(frontEnd.IOErrorHandled);
			// Cleared so that the later check for an empty queue sees only popups from the
			// missing-file load.
			GenericPopUpViewController.ClearMessageQueue();

			// A cup never saved: the file is missing, which is handled at once with no popup.
			frontEnd.GameMode = FrontEndDataManager.GameModes.PRO12_CUP;
			Run(frontEnd.LoadRoster(frontEnd.GetSlotIdForMode(), true));
			Assert.Equal(StorageManager.LoadCompleteResult.FAILED_FILE_DOES_NOT_EXIST, frontEnd.LoadResult);
			Assert.True(frontEnd.IOErrorHandled);
			// A few frames give any late popup time to appear before the queue is checked empty.
			EngineHost.RunFrames(5);
			Assert.Empty(GenericPopUpViewController.Messages);

			// At the next start the profile is corrupt too: each popup in turn, then a new profile and a new squads save.
			StopSession();
			// Written while the managers are stopped, so the next start meets the corrupt profile
			// at once.
			File.WriteAllText(Path.Combine(folder, DatabaseManager.PROFILE_DATABASE_NAME), "not a database either");
			StartSession();
			frontEnd.SetupProfileAndRoster(true);
			// The profile popup comes before the roster popup. Each must be answered and the queue
			// cleared before the next can be waited for.
			foreach (string key in new[] { "STR_POPUP_CORRUPTPROFILEDATA" + Platform, "STR_POPUP_CORRUPTROSTERDATA" + Platform })
			{
				WaitForPopup(key).calloutDefinitions[0].ButtonCallback(new InputData());
				GenericPopUpViewController.ClearMessageQueue();
			}
			RunUntil(() => frontEnd.ProfileAndRosterSetupComplete);
			Assert.True(GameDataManager.ProfileHasData);
			// The rebuilt profile database must carry the current profile version.
			Assert.True(DatabaseManager.ValidateDatabaseVersion(DatabaseManager.GetUserProfileDatabase(), DatabaseManager.USER_PROFILE_DATABASE_VERSION, DatabaseManager.PROFILE_DATABASE_NAME));
			// Loading the same squads save that failed before now succeeds.
			Run(frontEnd.LoadRoster(-1, true));
			Assert.Equal(StorageManager.LoadCompleteResult.SUCCESS, frontEnd.LoadResult);
		}

		[Fact]
		public void StatsReachTheAchievementsAndTheTickerAndPresenceFollowsTheGame()
		{
			SetupProfileAndRoster();
			AchievementManager achievements = AchievementManager.GetInstance();
			SystemControllerIndex primary = UserManager.GetInstance().GetPrimaryUser().controllerIndex;
			List<AchievementUpdate> updates = new List<AchievementUpdate>();
			GameEventManager.Instance.AddEventListener<AchievementUpdate>(updates.Add);
			List<PELRILOR.Rugby.GameEvents.HelpBarMessage> ticker = new List<PELRILOR.Rugby.GameEvents.HelpBarMessage>();
			GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.HelpBarMessage>(ticker.Add);

			// One goal kick scored from one attempt, then an attempt missed: the ticker's kicking average halves.
			achievements.SetPlayerStats(new Dictionary<string, string> { { "NumberOfGoalKicks", "1" }, { "NumberOfSuccessfulGoalKick", "1" } });
			Assert.Equal("Goal kicking success: 100.00%", new FrontendTicker().GetLocalStat(FrontendTicker.LocalStat.AVERAGEKICKGOAL));
			achievements.IncrementGoalKickAttempts(primary);
			Assert.Equal(2, achievements.GetPlayerStat(PlayerStatData.Stats.NumberOfGoalKicks));
			Assert.Equal("Goal kicking success: 50.00%", new FrontendTicker().GetLocalStat(FrontendTicker.LocalStat.AVERAGEKICKGOAL));
			Assert.Equal(PlayerStatData.Stats.NumberOfGoalKicks, updates[0].Stat);

			// Winning the World Cup unlocks its achievement on the platform, and the stat is saved with the profile.
			GameEventManager.Instance.FireEvent(new SeasonComplete { SeasonType = FrontEndDataManager.GameModes.WORLD_CUP, HumanControlledWinner = true, ControllerID = primary });
			Assert.True(ManagedSteam.Steam.Instance.Stats.IsAchievementStored(IAchievementSystem.AchievementKeys.WorldChampions.ToString()));
			// Waits for the achievement save to finish, so the stat is on disk before the restart
			// below.
			RunUntil(() => !AchievementManager.IsSaveInProgress());

			// The front end ticker sends its lines to the help bar.
			achievements.ShouldUpdateTicker = true;
			// One frame after the flag is set, the ticker's first HelpBarMessage must have
			// arrived.
			EngineHost.Frame();
			Assert.NotEmpty(ticker[0].Message.MessageBody);

			// Rich presence: the main menu, then practice.
			GameEventManager.Instance.FireEvent(new MainMenuEntered());
			Assert.Equal(Language.Get("PRESENCE_MAINMENU"), ManagedSteam.Steam.Instance.Friends.GetRichPresence("status"));
			GameEventManager.Instance.FireEvent(new MatchStarted { IsPractice = true });
			Assert.Equal(Language.Get("STR_PRACTICE"), ManagedSteam.Steam.Instance.Friends.GetRichPresence("status"));

			StopSession();
			StartSession();
			SetupProfileAndRoster();
			// Read after a restart, so this value came back from the saved profile.
			Assert.Equal(1, AchievementManager.GetInstance().GetPlayerStat(PlayerStatData.Stats.WonWorldCup));
		}
	}
}
