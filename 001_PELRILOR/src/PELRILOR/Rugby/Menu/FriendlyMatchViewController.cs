/*
 * Drives the friendly-match setup screen. Each of four controller icons moves between the home
 * side, unassigned and the away side with horizontal stick or d-pad input. When team switching is
 * allowed, vertical input cycles the team on the side that controller sits on. Init builds the
 * starting state either from GameManager's existing GameData or, when there is none, from the
 * preferred team ids in GameOptions, then snapshots the icon statuses into
 * originalControllersStatus. The A button runs ToMatchSettings, which checks the assignments,
 * writes teams, controller maps, stadium and goal-post branding into GameManager, and pushes the
 * match-settings panel. Listeners added in OnEnter are removed on back, exit, destroy or advance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PELRILOR;
using InputLib;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Audio;

namespace PELRILOR.Rugby.Menu
{
	public class FriendlyMatchViewController : ViewController
	{
		/// <summary>
		/// Goal-post pad ids that ToMatchSettings writes into the stadium data. The declared order
		/// does not follow the numeric values, so only the explicit numbers matter. CUSTOM_CUP is a
		/// base to which a competition's colour index is added.
		/// </summary>
		public enum BrandingIDs
		{
			AVIVA = 0,
			PRO12 = 1,
			ProD2Two = 2,
			PROD2 = 15,
			TOP14 = 3,
			TOP14Two = 4,
			SIX_COUNTIES = 11,
			FOUR_NATIONS = 12,
			EUROPEAN = 13,
			SOUTHERN_15 = 14,
			CUSTOM_CUP = 5,
		}

		public GameObject TeamSelectionButton;
		public GameObject ControllerSelectButton;
        public UILabel Title;
		/// <summary>
		/// One icon per controller, taken from the children of ControllerSelectButton. Icon indexes
		/// line up with iconIdxToControllerIdx and the per-player arrays, and the loops bounded by
		/// MAX_CONTROLLERS read entries 0 to 3.
		/// </summary>
		private MoveControllerIcon[] controllerIcons;
		private MatchSettingsViewController matchSettingsVC;
		private GameData gameData;
		public TeamData homeTeam;
		public TeamData awayTeam;
		/// <summary>
		/// League and team positions in teamsLists for each side. SwitchTeam and SwitchLeague move
		/// them, UpdateTeam reads them, and SetUpInitialIndexes realigns them with homeTeam and
		/// awayTeam at the end of Init.
		/// </summary>
		private int team1CurrentLeagueIndex;
		private int team1CurrentTeamIndex;
		private int team2CurrentLeagueIndex;
		private int team2CurrentTeamIndex;
		private const int MAX_PLAYERS_PER_TEAM = 2;
		private const int MAX_CONTROLLERS = 4;

		/// <summary>
		/// Maps an icon index to its system controller, so icon a belongs to controller a.
		/// GetIconIdxForController uses it to map a controller back to its icon, and
		/// ToMatchSettings hands it to GameSettings as the active controller map.
		/// </summary>
		private SystemControllerIndex[] iconIdxToControllerIdx = new SystemControllerIndex[]
		{
			new SystemControllerIndex(0),
			new SystemControllerIndex(1),
			new SystemControllerIndex(2),
			new SystemControllerIndex(3),
		};

		private FriendlyMatchTeamSelectionPanel teamSelectionPanel;
		/// <summary>
		/// Set only when Init builds fresh GameData. While it stays false, vertical input does
		/// nothing, the arrows are never refreshed and the league badges stay hidden. A changed
		/// controller layout then goes straight through LoseAcheivementWarningYes.
		/// </summary>
		private bool allowSwitchingTeam = false;
		/// <summary>
		/// Set by ToMatchSettings when any icon differs from its snapshot in
		/// originalControllersStatus; cleared by a reset or by an accepted change.
		/// </summary>
		private bool hasControllerInformationChanged;
		/// <summary>
		/// Never assigned in this class, so it stays false and SwitchTeam always skips a team whose
		/// id equals the other side's.
		/// </summary>
		private bool allowSameTeams;

		/// <summary>
		/// Last normalised direction (-1, 0 or 1) each controller acted on, so a held stick takes
		/// one step instead of one per input event.
		/// </summary>
		private float[] oldXAxis = new float[4];
		private float[] oldYAxis = new float[4];

		/// <summary>
		/// Snapshot of the four icon statuses taken by SetControllerSettings.
		/// ResetControllerSettings restores it and ToMatchSettings compares against it.
		/// </summary>
		private GameSettings.ControllerSettings[] originalControllersStatus = new GameSettings.ControllerSettings[4];

		/// <summary>
		/// Leagues with their team lists, from FrontEndDataManager. OnExit sets it to null and
		/// OnEnter fetches it again.
		/// </summary>
		private List<LeagueData> teamsLists = new List<LeagueData>();

		private WidgetPanel widgetPanel;

		/// <summary>
		/// League badges per side. Each carries a FriendlyMatchLeagueIcon whose Cup is matched
		/// against the selected league, so only the matching badge shows.
		/// </summary>
		public GameObject[] leagueIconsHome;
		public GameObject[] leagueIconsAway;

		private enum TeamSide
		{
			Left = 0,
			Middle,
			Right
		}

		/// <summary>
		/// Runs as a coroutine with no yield points. The icons and the panel must be fetched first,
		/// because SetStatus, SetTeamData and the arrow calls below all use them.
		/// </summary>
		public override IEnumerator Init()
		{
			controllerIcons = ControllerSelectButton.GetComponentsInChildren<MoveControllerIcon>();
			teamSelectionPanel = TeamSelectionButton.GetComponent<FriendlyMatchTeamSelectionPanel>();

			// Both arrows start hidden; UpdateTeamArrows shows them later only when switching is
			// allowed.
			teamSelectionPanel.ShowTeamSelectArrow(GameSettings.ControllerSettings.AWAY, false);
			teamSelectionPanel.ShowTeamSelectArrow(GameSettings.ControllerSettings.HOME, false);

			widgetPanel = GetComponent<WidgetPanel>();
			if (widgetPanel != null)
			{
				// The d-pad and the left stick share OnDPAD, which turns both into single axis
				// steps.
				widgetPanel.RegisterAction(InputType.bButton, OnBButton);
				widgetPanel.RegisterAction(InputType.yButton, OnYButton);
				widgetPanel.RegisterAction(InputType.dPad, OnDPAD);
				widgetPanel.RegisterAction(InputType.analogStickOne, OnDPAD);
				widgetPanel.RegisterAction(InputType.aButton, OnAButton);
			}

			RefreshControllerVisibility();
			ResetControllerSettings();

			FrontEndDataManager frontEndDataManager = FrontEndDataManager.GetInstance();
			GameManager gameManager = GameManager.GetInstance();
			if (gameManager != null && frontEndDataManager != null)
			{
				teamsLists = frontEndDataManager.GetTeamDataLists();
                Title.text = FrontEndDataManager.GetGameModeLocalizationKey(true);

                SystemControllerIndex leadController = frontEndDataManager.LeadController;
				GameData gameManagerData = gameManager.GetGameData();
				// Existing GameData fixes both teams, so switching stays off. The lead controller
				// goes on whichever side is human controlled, with home taking precedence.
				if (gameManagerData != null)
				{
					gameData = gameManagerData;
					SetTeamData(gameData.HomeTeam, GameSettings.ControllerSettings.HOME);
					SetTeamData(gameData.AwayTeam, GameSettings.ControllerSettings.AWAY);
					// The lead controller is placed only when it maps to an icon.
					if (gameData.IsHomeTeamHumanControlled && IsIconIndexValid(GetIconIdxForController(leadController)))
					{
						controllerIcons[GetIconIdxForController(leadController)].SetStatus(GameSettings.ControllerSettings.HOME, true);
					}
					else if (gameData.IsAwayTeamHumanControlled && IsIconIndexValid(GetIconIdxForController(leadController)))
					{
						controllerIcons[GetIconIdxForController(leadController)].SetStatus(GameSettings.ControllerSettings.AWAY, true);
					}
				}
				else
				{
					// Fresh setup: the lead controller goes on the home side if it maps to an
					// icon; otherwise no icon is assigned.
					int leadControllerIconIdx = GetIconIdxForController(leadController);
					if (!IsIconIndexValid(leadControllerIconIdx))
					{
						leadControllerIconIdx = 0;
					}
					else
					{
						controllerIcons[leadControllerIconIdx].SetStatus(GameSettings.ControllerSettings.HOME, true);
					}

					team1CurrentLeagueIndex = 0;
					team2CurrentLeagueIndex = 0;
				
					// Both sides start in the last league marked INTERNATIONAL, or in league 0 if
					// there is none.
					for (int i = 0; i < teamsLists.Count; ++i)
					{
						if (teamsLists[i].League == TeamData.LeagueInformation.INTERNATIONAL)
						{
							team1CurrentLeagueIndex = i;
							team2CurrentLeagueIndex = i;
						}
					}
				
					allowSwitchingTeam = true;
				
					GameOptions options = gameManager.GetGameOptions();

				    // The defaults pick the first two teams of that league, and a preferred id
				    // found in the league overrides each. Example: preferred ids matching entries
				    // 3 and 5 give home 3 and away 5; if neither matches, home is 0 and away is 1.
				    int homeIndex = 0;
				    int awayIndex = 1;
				    
				    for (int i = 0; i < teamsLists[team1CurrentLeagueIndex].TeamDataList.Count; ++i)
				    {
					    if (teamsLists[team1CurrentLeagueIndex].TeamDataList[i].id == options.PreferredFriendlyMatchHomeTeamID)
					    {
						    homeIndex = i;
					    }
					    if (teamsLists[team1CurrentLeagueIndex].TeamDataList[i].id == options.PreferredFriendlyMatchAwayTeamID)
					    {
						    awayIndex = i;
					    }
				    }

				    gameData = new GameData();
					
					if (teamsLists[0].TeamDataList.Count > 0) //Sometimes the list is blank on the default level.
					{ 
						gameData.HomeTeam = teamsLists[team1CurrentLeagueIndex].TeamDataList[homeIndex];
						gameData.AwayTeam = teamsLists[team2CurrentLeagueIndex].TeamDataList[awayIndex];
						SetTeamData(gameData.HomeTeam, GameSettings.ControllerSettings.HOME);
						SetTeamData(gameData.AwayTeam, GameSettings.ControllerSettings.AWAY);
					}
				}

				gameManager.SetGameData(gameManagerData);
			}
			else
			{
				SetupControllerIcon(0, true);
			}

			teamSelectionPanel.ShowCategoryLogo(false);
			
			// A badge shows only when switching is allowed and its Cup equals the side's league.
			// UpdateTeam repeats this after each change.
			for (int i = 0; i < leagueIconsHome.Length; ++i)
			{
                leagueIconsHome[i].SetActive(allowSwitchingTeam && teamsLists[team1CurrentLeagueIndex].League == leagueIconsHome[i].GetComponent<FriendlyMatchLeagueIcon>().Cup);
			}

			for (int i = 0; i < leagueIconsAway.Length; ++i)
			{
                leagueIconsAway[i].SetActive(allowSwitchingTeam && teamsLists[team2CurrentLeagueIndex].League == leagueIconsAway[i].GetComponent<FriendlyMatchLeagueIcon>().Cup);
			}

			// Taken after the lead controller is placed, so later comparisons detect only moves
			// made on this screen.
			SetControllerSettings();
			UpdateTeamArrows();
			// Runs last because the branches above set league indexes but not team indexes; this
			// derives both from the teams SetTeamData stored.
			SetUpInitialIndexes();
			yield break;
		}

		private void SetUpInitialIndexes()
		{
			for (int a = 0; a < teamsLists.Count; a++)
			{
				for (int b = 0; b < teamsLists[a].TeamDataList.Count; b++)
				{
					// The last match wins when an id appears in more than one league. Because of
					// the else-if, the away indexes are never updated from an entry whose id
					// equals the home team's. A side left without a team (a blank list at Init)
					// keeps its indexes.
					if (homeTeam != null && teamsLists[a].TeamDataList[b].id == homeTeam.id)
					{
						team1CurrentLeagueIndex = a;
						team1CurrentTeamIndex = b;
					}
					else if (awayTeam != null && teamsLists[a].TeamDataList[b].id == awayTeam.id)
					{
						team2CurrentLeagueIndex = a;
						team2CurrentTeamIndex = b;
					}
				}
			}
		}

		/// <summary>
		/// Linear search with ==. Returns the first icon whose controller equals the given one, or
		/// -1, which IsIconIndexValid rejects.
		/// </summary>
		private int GetIconIdxForController(SystemControllerIndex controllerIdx)
		{

			for (int a = 0; a < iconIdxToControllerIdx.Length; a++)
			{
				if (iconIdxToControllerIdx[a] == controllerIdx)
				{
					return a;
				}
			}
			return -1;
		}


		/// <summary>
		/// Steps the pressing controller's side back one league. A controller on neither side gives
		/// Middle, and SwitchLeague then stores nothing.
		/// </summary>
		public void OnLPressed(InputData data)
		{
			if (StaticLoadingScreen.ShouldLoadingBlockInput())
			{
				return;
			}

			SwitchLeague(-1, GetSide(data));
		}

		/// <summary>
		/// Same as OnLPressed, one league forward.
		/// </summary>
		public void OnRPressed(InputData data)
		{
			if (StaticLoadingScreen.ShouldLoadingBlockInput())
			{
				return;
			}

			SwitchLeague(1, GetSide(data));
		}

		public void OnDPAD(InputData data)
		{
			if (StaticLoadingScreen.ShouldLoadingBlockInput())
			{
				return;
			}

			// Input from a controller with no icon is ignored.
			int playerIndex = GetIconIdxForController(new SystemControllerIndex(data.controllerId));
			if (!IsIconIndexValid(playerIndex))
			{
				return;
			}

			if (!data.HasAxisChanged())
			{
				return;
			}

			// A push from the centre may act again; while it is held, each direction acts once.
			if (data.oldAxis == Vector2.zero)
			{
				oldXAxis[playerIndex] = 0;
				oldYAxis[playerIndex] = 0;
			}

			float YDirection = data.axis.y;
			float XDirection = data.axis.x;

			// The dominant axis wins: horizontal moves this controller's icon between sides, and
			// vertical cycles its side's team. Equal magnitudes do nothing.
			if (Math.Abs(XDirection) > Math.Abs(YDirection))
			{
				

				// Snaps the axis to -1, 0 or 1 with float.Epsilon as the dead band; for example x
				// = -0.6 gives -1. A new InputData carrying only that axis is passed on, so
				// MoveController sees just the sign.
				XDirection = (XDirection < float.Epsilon * -1)
					? -1
					: (XDirection > float.Epsilon) ? 1 : 0;

				if (oldXAxis[playerIndex] != XDirection)
				{
					InputData _data = new InputData();
					_data.type = InputType.analogStickOne;
					_data.axis = new Vector2(XDirection, 0);
					MoveController(_data, playerIndex);
					oldXAxis[playerIndex] = XDirection;
				}
			} else if (Math.Abs(XDirection) < Math.Abs(YDirection) && allowSwitchingTeam)
			{


				// Positive y steps forward through the team list, negative y steps back.
				YDirection = (YDirection < float.Epsilon * -1)
					? -1
					: (YDirection > float.Epsilon) ? 1 : 0;

				if (oldYAxis[playerIndex] != YDirection)
				{
					// GetSide is read again here, so the team that changes is on whichever side
					// this controller's icon currently sits.
					SwitchTeam(YDirection, GetSide(data));
					oldYAxis[playerIndex] = YDirection;
				}

			}
		}

		/// <summary>
		/// Copies the first four icon statuses into the snapshot.
		/// </summary>
		private void SetControllerSettings()
		{
			for (int i = 0; i < MAX_CONTROLLERS; ++i)
			{
				originalControllersStatus[i] = controllerIcons[i].GetStatus();
			}
		}

		/// <summary>
		/// Puts every icon back to its snapshot status, clears the change flag and redraws the
		/// arrows.
		/// </summary>
		private void ResetControllerSettings()
		{
			hasControllerInformationChanged = false;
			for (int i = 0; i < originalControllersStatus.Length; ++i)
			{
				controllerIcons[i].SetStatus(originalControllersStatus[i], true);
			}

			UpdateTeamArrows();
		}

		/// <summary>
		/// Maps the controller's icon status to a side. An unmapped controller falls back to icon
		/// 0, and an unassigned icon gives Middle.
		/// </summary>
		private TeamSide GetSide(InputData data)
		{
			TeamSide team = TeamSide.Middle;
			int playerIndex = GetIconIdxForController(new SystemControllerIndex(data.controllerId));
			if (!IsIconIndexValid(playerIndex))
			{
				playerIndex = 0;
			}
			if (controllerIcons[playerIndex].GetStatus() == GameSettings.ControllerSettings.HOME)
			{
				team = TeamSide.Left;
			}
			else if (controllerIcons[playerIndex].GetStatus() == GameSettings.ControllerSettings.AWAY)
			{
				team = TeamSide.Right;
			}
			return team;
		}

		/// <summary>
		/// Swaps kit colours on the pressing controller's side. The toggle sound plays even when
		/// the side is Middle and nothing changed.
		/// </summary>
		public void OnYButton(InputData data)
		{
			if (StaticLoadingScreen.ShouldLoadingBlockInput())
			{
				return;
			}

			TeamSide team = GetSide(data); 
			if (team == TeamSide.Left)
			{
				teamSelectionPanel.ToggleHomeTeamKitColor(ref homeTeam);
			}
			else if (team == TeamSide.Right)
			{
				teamSelectionPanel.ToggleAwayTeamKitColor(ref awayTeam);
			}
			GameEventManager.Instance.FireEvent(new UISFXEvent{ SFXType = UiSfxManager.UIEventType.Toggle });
		}

		/// <summary>
		/// Listeners are removed before the panel is popped, so peripheral and user events stop
		/// reaching this screen once it leaves.
		/// </summary>
		public void OnBButton(InputData data)
		{
			if (StaticLoadingScreen.ShouldLoadingBlockInput())
			{
				return;
			}

			GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Back });
			RemoveEventListeners();
			WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.FriendlyMatch);
		}

		/// <summary>
		/// Accepting makes the current layout the new snapshot and clears the flag. The
		/// ToMatchSettings call that follows then finds no difference and commits.
		/// </summary>
		void LoseAcheivementWarningYes(InputData data)
		{
			OnDismissPopup();
			GenericPopUpViewController.CloseWindow(data);

			SetControllerSettings();
			hasControllerInformationChanged = false;
			ToMatchSettings(data);
		}

		/// <summary>
		/// Declining restores the layout from the last snapshot.
		/// </summary>
		void LoseAcheivementWarningNo(InputData data)
		{
			OnDismissPopup();
			GenericPopUpViewController.CloseWindow(data);

			ResetControllerSettings();
		}

		private void OnAButton(InputData data)
		{
			if(StaticLoadingScreen.ShouldLoadingBlockInput())
			{
				return;
			}
			ToMatchSettings(data);
		}

		/// <summary>
		/// Scans the four icons to set the change flag, note whether any icon is assigned, and note
		/// which sides have a human. There are three outcomes: no assignment shows a popup; with
		/// fixed teams and a changed layout it accepts the change and re-enters once; otherwise it
		/// commits and advances.
		/// </summary>
		void ToMatchSettings(InputData data)
		{
			bool allUnassigned = true;
			bool	  homeTeamSelected = false;
			bool awayTeamSelected = false;
            for (int i = 0; i < MAX_CONTROLLERS; ++i)
            {
                if ((originalControllersStatus[i]) != controllerIcons[i].GetStatus())
                {
                    hasControllerInformationChanged = true;
                }

                if (controllerIcons[i].GetStatus() != GameSettings.ControllerSettings.UNASSIGNED)
                {
                    allUnassigned = false;
                }

                if (controllerIcons[i].GetStatus() == GameSettings.ControllerSettings.HOME)
                {
                    homeTeamSelected = true;
                }
                else if (controllerIcons[i].GetStatus() == GameSettings.ControllerSettings.AWAY)
                {
                    awayTeamSelected = true;
                }
            }

			if (allUnassigned)
			{
				// Listens for primary-user sign-out so the popup can be closed then;
				// OnDismissPopup removes that listener.
				PrepareForPopup();
				string pMessage = "STR_POPUP_SIDESELECT_NOCONTROLLERASSIGNED";
				List<CallOutButtonData> pButtons = new List<CallOutButtonData>();
				pButtons.Add(new CallOutButtonData
					{
						ButtonText = "STR_OK",
						InputButton = InputType.aButton,
						ButtonCallback = GenericPopUpViewController.CloseWindow
					}
				);
				GenericPopUpViewController.ShowNewPopUp(pButtons, GenericPopUpViewController.ButtonAlignment.Vertical, pMessage, OnDismissPopup, true);
			}
			else if (!allowSwitchingTeam && hasControllerInformationChanged)
			{
                PrepareForPopup();
                LoseAcheivementWarningYes(data);
			}
			else
			{
				// The second argument tells GameData whether that side has a human controller.
				gameData.SetHomeTeam(homeTeam, homeTeamSelected);
				gameData.SetAwayTeam(awayTeam, awayTeamSelected);

				GameManager gameManager = GameManager.GetInstance();
				if (gameManager == null)
				{
					return;
				}

				// Preferred team ids are stored only in friendly mode; Init reads them back the
				// next time it builds fresh GameData.
				if (FrontEndDataManager.GetInstance().GameMode == FrontEndDataManager.GameModes.FRIENDLY_MATCH)
				{
					GameOptions gameOptions = gameManager.GetGameOptions();

					gameOptions.PreferredFriendlyMatchHomeTeamID = homeTeam.id;
					gameOptions.PreferredFriendlyMatchAwayTeamID = awayTeam.id;
					gameManager.SetGameOptions(gameOptions);
				}

				gameManager.SetGameData(gameData);

				FrontEndDataManager frontEndDataManager = FrontEndDataManager.GetInstance();
				GameSettings gameSettings = gameManager.GetGameSettings();
				// A fresh array filled from the icons, handed to both GameSettings and
				// GlobalControllerManager.
				GameSettings.ControllerSettings[] controllerStatus = new GameSettings.ControllerSettings[4];
				for (int i = 0; i < MAX_CONTROLLERS; ++i)
				{
					controllerStatus[i] = controllerIcons[i].GetStatus();
				}
				gameSettings.SetControllerStatus(controllerStatus);
				gameSettings.SetActiveControllerIdxMap(iconIdxToControllerIdx);
				GlobalControllerManager.GetInstance().SetControllerSettings(controllerStatus);

				if (frontEndDataManager != null)
				{
					// The stadium comes from the home team. The switch then overwrites its
					// goal-post pad for branded modes, and every other mode keeps the pad the
					// stadium data already had.
					gameSettings.CurrentStadiumData = frontEndDataManager.GetStadiumData(homeTeam.StadiumDataId);

					switch (frontEndDataManager.GameMode)
					{
					case FrontEndDataManager.GameModes.AVIVA_CUP:
						gameSettings.CurrentStadiumData.GoalPostPadId = (int)BrandingIDs.AVIVA;
						break;

					case FrontEndDataManager.GameModes.PRO12_CUP:
						gameSettings.CurrentStadiumData.GoalPostPadId = (int)BrandingIDs.PRO12;
						break;
						
					case FrontEndDataManager.GameModes.PROD2_CUP:
						gameSettings.CurrentStadiumData.GoalPostPadId = (int)BrandingIDs.PROD2;
						break;
						
					case FrontEndDataManager.GameModes.TOP14_CUP:
						gameSettings.CurrentStadiumData.GoalPostPadId = (int)BrandingIDs.TOP14;
						break;

					case FrontEndDataManager.GameModes.EUROPEAN_TROPHY:
						gameSettings.CurrentStadiumData.GoalPostPadId = (int)BrandingIDs.EUROPEAN;
						break;
						
					case FrontEndDataManager.GameModes.SIX_COUNTRIES_CUP:
						gameSettings.CurrentStadiumData.GoalPostPadId = (int)BrandingIDs.SIX_COUNTIES;
						break;
						
					case FrontEndDataManager.GameModes.FOUR_NATIONS_CUP:
						gameSettings.CurrentStadiumData.GoalPostPadId = (int)BrandingIDs.FOUR_NATIONS;
						break;
						
					case FrontEndDataManager.GameModes.SOUTHERN15_CUP:
						gameSettings.CurrentStadiumData.GoalPostPadId = (int)BrandingIDs.SOUTHERN_15;
						break;

					case FrontEndDataManager.GameModes.CUSTOM_CUP:
						CompetitionDataManager competitionDataManager = CompetitionDataManager.GetInstance();
						if (competitionDataManager != null)
						{
							CompetitionData competitionData = competitionDataManager.GetData();
							if (competitionData != null)
							{
								// Custom cups offset the base by the competition's colour index;
								// for example, colour index 2 gives 5 + 2 = 7. Without competition
								// data the pad is left unchanged.
								gameSettings.CurrentStadiumData.GoalPostPadId = (int)BrandingIDs.CUSTOM_CUP + competitionData.ColourIndex;
							}
						}
						break;
					default:
						break;
					}
				}

				gameManager.SetGameSettings(gameSettings);

				// Settings are written to storage under the current user's name before the next
				// panel is pushed.
				GameDataManager.WriteUserSettingsToDB(FrontEndDataManager.GetInstance().GetUserName());
				RemoveEventListeners();
				GameEventManager.Instance.FireEvent(new UISFXEvent{ SFXType = UiSfxManager.UIEventType.Accept });
				StartCoroutine( WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.MatchSettings, null) );
			}
		}

		/// <summary>
		/// True only for the listed cup modes (a custom cup only when its competition has playoffs)
		/// while the season manager reports playoffs. PROD2, six-countries and four-nations modes
		/// always return false.
		/// </summary>
		private bool IsPlayoffGame(FrontEndDataManager.GameModes mode)
		{
			if (mode == FrontEndDataManager.GameModes.AVIVA_CUP || mode == FrontEndDataManager.GameModes.EUROPEAN_TROPHY || mode == FrontEndDataManager.GameModes.PRO12_CUP || 
				mode == FrontEndDataManager.GameModes.SOUTHERN15_CUP || mode == FrontEndDataManager.GameModes.TOP14_CUP || 
                (mode == FrontEndDataManager.GameModes.CUSTOM_CUP && CompetitionDataManager.GetInstance().GetData().playoffs))
			{
				if (SeasonDataManager.GetInstance().IsInPlayoffs())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Moves one side one step through its league, wrapping at both ends. If the new team has
		/// the same id as the other side's, it recurses in the same direction to skip it. Example:
		/// in a league of three with away at index 2 and home at 1 pressing up, index 2 clashes, so
		/// the recursive call moves home on to 0.
		/// </summary>
		private void SwitchTeam(float direction, TeamSide team)
		{
			int teamIndex = 0;
			int leagueIndex = 0;
			if (team == TeamSide.Left)
			{
				leagueIndex = team1CurrentLeagueIndex;
				teamIndex = team1CurrentTeamIndex;
			}
			else if (team == TeamSide.Right)
			{
				leagueIndex = team2CurrentLeagueIndex;
				teamIndex = team2CurrentTeamIndex;
			}
			else
			{
				// Middle means the controller is on no side, so nothing changes.
				return;
			}

			if (direction > 0)
			{
				++teamIndex;
				if (teamIndex >= teamsLists[leagueIndex].TeamDataList.Count)
				{
					teamIndex = 0;
				}
				GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuUp });
				teamSelectionPanel.AnimateArrow(team == TeamSide.Left, true);
			}
			else if (direction < 0)
			{
				--teamIndex;
				if (teamIndex < 0)
				{
					teamIndex = teamsLists[leagueIndex].TeamDataList.Count - 1;
				}
				GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuDown });
				teamSelectionPanel.AnimateArrow(team == TeamSide.Left, false);
			}

			if (team == TeamSide.Left)
			{
				team1CurrentTeamIndex = teamIndex;
			}
			else if (team == TeamSide.Right)
			{
				team2CurrentTeamIndex = teamIndex;
			}

			if (!allowSameTeams)
			{
				if (teamsLists[team1CurrentLeagueIndex].TeamDataList[team1CurrentTeamIndex].id == teamsLists[team2CurrentLeagueIndex].TeamDataList[team2CurrentTeamIndex].id)
				{
					SwitchTeam(direction, team);
				}
				else
				{
					UpdateTeam(team);
				}
			}
			else
			{
				UpdateTeam(team);
			}
		}

		/// <summary>
		/// Moves one side to the next or previous league, wrapping, and always resets its team to
		/// index 0. Example: with four leagues, forward from league 3 gives league 0. No id
		/// comparison with the other side is made here; if both sides end on the same id,
		/// SetTeamData hides the kit-colour widgets.
		/// </summary>
		private void SwitchLeague(int direction, TeamSide team)
		{
			int teamIndex = 0;
			int leagueIndex = 0;
			if (team == TeamSide.Left)
			{
				leagueIndex = team1CurrentLeagueIndex;
				teamIndex = team1CurrentTeamIndex;
			}
			else if (team == TeamSide.Right)
			{
				leagueIndex = team2CurrentLeagueIndex;
				teamIndex = team2CurrentTeamIndex;
			}

			// The current team index is discarded, so every league change starts at that league's
			// first team.
			teamIndex = 0;

			if (direction > 0)
			{
				++leagueIndex;
				GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuUp });
				if (leagueIndex >= teamsLists.Count)
				{
					leagueIndex = 0;
				}
				
			}
			else if (direction < 0)
			{
				--leagueIndex;
				GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuDown });
				if (leagueIndex < 0)
				{
					leagueIndex = teamsLists.Count - 1;
				}
				
			}

			if (team == TeamSide.Left)
			{
				team1CurrentLeagueIndex = leagueIndex;
				team1CurrentTeamIndex = teamIndex;
			}
			else if (team == TeamSide.Right)
			{
				team2CurrentLeagueIndex = leagueIndex;
				team2CurrentTeamIndex = teamIndex;
			}

			UpdateTeam(team);
		}

		/// <summary>
		/// Pushes the team at the side's current indexes into SetTeamData and refreshes that side's
		/// league badges.
		/// </summary>
		private void UpdateTeam(TeamSide team)
		{


			if (team == TeamSide.Left)
			{
				SetTeamData(teamsLists[team1CurrentLeagueIndex].TeamDataList[team1CurrentTeamIndex], GameSettings.ControllerSettings.HOME);
				for (int i = 0; i < leagueIconsHome.Length; ++i)
				{
					leagueIconsHome[i].SetActive(allowSwitchingTeam && teamsLists[team1CurrentLeagueIndex].League == leagueIconsHome[i].GetComponent<FriendlyMatchLeagueIcon>().Cup);
				}
			}
			else if (team == TeamSide.Right)
			{
				SetTeamData(teamsLists[team2CurrentLeagueIndex].TeamDataList[team2CurrentTeamIndex], GameSettings.ControllerSettings.AWAY);
				for (int i = 0; i < leagueIconsAway.Length; ++i)
				{
					leagueIconsAway[i].SetActive(allowSwitchingTeam && teamsLists[team2CurrentLeagueIndex].League == leagueIconsAway[i].GetComponent<FriendlyMatchLeagueIcon>().Cup);
				}
			}
		}

		/// <summary>
		/// Left moves an icon one column toward home (away to unassigned, unassigned to home), and
		/// right moves it toward away. Moving onto a side needs fewer than two controllers already
		/// there; for example, with two icons on home, a third pressing left stays unassigned. The
		/// arrows are redrawn afterwards even when nothing moved.
		/// </summary>
		private void MoveController(InputData data, int iconIndex)
		{
			if (controllerIcons != null && IsIconIndexValid(iconIndex))
			{
				if (data.axis.x < 0) //left
				{
					if (controllerIcons[iconIndex].GetStatus() == GameSettings.ControllerSettings.AWAY)
					{
						controllerIcons[iconIndex].SetStatus(GameSettings.ControllerSettings.UNASSIGNED, false);
						GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuDown });
					}
					else if (controllerIcons[iconIndex].GetStatus() == GameSettings.ControllerSettings.UNASSIGNED && GetPlayersOnTeam(GameSettings.ControllerSettings.HOME) < 2)
					{
						controllerIcons[iconIndex].SetStatus(GameSettings.ControllerSettings.HOME, false);
						GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuDown });
					}
				}
				else if (data.axis.x > 0) //right
				{
					if (controllerIcons[iconIndex].GetStatus() == GameSettings.ControllerSettings.HOME)
					{
						controllerIcons[iconIndex].SetStatus(GameSettings.ControllerSettings.UNASSIGNED, false);
						GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuUp });
					}
					else if (controllerIcons[iconIndex].GetStatus() == GameSettings.ControllerSettings.UNASSIGNED && GetPlayersOnTeam(GameSettings.ControllerSettings.AWAY) < 2)
					{
						controllerIcons[iconIndex].SetStatus(GameSettings.ControllerSettings.AWAY, false);
						GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuUp });
						
					}
				}
			}

			UpdateTeamArrows();
		}

		/// <summary>
		/// Hides the icon unless the controller is connected and its index is valid; an
		/// out-of-range icon index does nothing.
		/// </summary>
		private void SetupControllerIcon(int iconIndex, bool controllerConnected)
		{
			if (controllerIcons != null && IsIconIndexValid(iconIndex))
			{
				SystemControllerIndex controllerIdx = iconIdxToControllerIdx[iconIndex];
				bool iconVisible = controllerConnected && controllerIdx.IsValid();
				controllerIcons[iconIndex].SetIconHidden(!iconVisible);
			}
			else
			{
			}
		}

		//Hacky way to set home or away without referencing anything.
		private void SetTeamData(TeamData teamData, GameSettings.ControllerSettings teamType)
		{
			// Stores the team on the given side, then refreshes name, colour and rating on the
			// panel for each side that has a team. Only the changed side's logo reloads.
			if (teamType == GameSettings.ControllerSettings.HOME)
			{
				homeTeam = teamData;
			}
			else if (teamType == GameSettings.ControllerSettings.AWAY)
			{
				awayTeam = teamData;
			}

			if (homeTeam != null)
			{
				// Every call resets both sides to home kits, so a Y-button kit toggle is undone
				// whenever either team changes; the clash check below may then toggle the away kit
				// again.
				homeTeam.UseAwayKitColors = false;
				teamSelectionPanel.HomeTeamName = homeTeam.Name;
				teamSelectionPanel.HomeTeamKitColor = homeTeam.GetTeamColor();
				teamSelectionPanel.HomeTeamRanking = homeTeam.Overall;
			}

			if (awayTeam != null)
			{
				awayTeam.UseAwayKitColors = false;
				teamSelectionPanel.AwayTeamName = awayTeam.Name;
				teamSelectionPanel.AwayTeamKitColor = awayTeam.GetTeamColor();
				teamSelectionPanel.AwayTeamRanking = awayTeam.Overall;
			}

			// teamData.AssetName is read here, so teamData must not be null.
			StartCoroutine(teamSelectionPanel.SetLogo(teamType, teamData.AssetName));

			// Toggle the away team's color if it clashes with the current home team
			if (awayTeam != null && homeTeam != null && homeTeam.DoesColorGroupClash(awayTeam.GetTeamColorGroup()))
			{
				teamSelectionPanel.ToggleAwayTeamKitColor(ref awayTeam);
			}

			if (homeTeam != null && awayTeam != null && homeTeam.id == awayTeam.id)
			{
				KitColorHome.SetActive(false);
				KitColorAway.SetActive(false);
			}
			else
			{
				KitColorHome.SetActive(true);
				KitColorAway.SetActive(true);
			}
		}

		/// <summary>
		/// Reloads the team list if OnExit cleared it, then waits for both logos and runs the base
		/// transition. Only after that does it refresh icon visibility and subscribe to controller
		/// and user events, so the handlers are live only once the screen is shown.
		/// </summary>
		public override IEnumerator OnEnter(ScreenTransitionData transitionData)
		{
			if (panelType == PanelType.PrimaryRoot)
			{
				gameObject.SetActive(true);
			}

			if (FrontEndDataManager.Exists())
			{
				if (teamsLists == null)
				{
					teamsLists = FrontEndDataManager.GetInstance().GetTeamDataLists();
				}
			}

			if (homeTeam != null)
			{
				yield return StartCoroutine(teamSelectionPanel.SetLogo(GameSettings.ControllerSettings.HOME, homeTeam.AssetName));
			}

			if (awayTeam != null)
			{
				yield return StartCoroutine(teamSelectionPanel.SetLogo(GameSettings.ControllerSettings.AWAY, awayTeam.AssetName));
			}

			yield return StartCoroutine(base.OnEnter(transitionData));

			RefreshControllerVisibility();

            GameEventManager.Instance.AddEventListener<PeripheralStatusChanged>(OnPeripheralStatusChanged);
            GameEventManager.Instance.AddEventListener<PELRILOR.SystemEvents.UserUpdated>(OnUserUpdated);
			yield return null;
		}
		/// <summary>
		/// Runs from OnBButton, ToMatchSettings, OnExit and OnDestroy. The Exists check skips
		/// removal when the event manager no longer exists, and OnDismissPopup drops the sign-out
		/// listener as well.
		/// </summary>
		private void RemoveEventListeners()
		{
			if (GameEventManager.Exists())
			{
    			GameEventManager.Instance.RemoveEventListener<PeripheralStatusChanged>(OnPeripheralStatusChanged);
    			GameEventManager.Instance.RemoveEventListener<PELRILOR.SystemEvents.UserUpdated>(OnUserUpdated);
            }

			OnDismissPopup();
		}

		private void OnDestroy()
		{
			RemoveEventListeners();
		}

		/// <summary>
		/// Clears teamsLists so OnEnter fetches it again. The base exit runs on the overlay stack's
		/// coroutine runner instead of on this object.
		/// </summary>
		public override IEnumerator OnExit()
		{
			teamsLists = null;
			RemoveEventListeners();

			yield return WidgetOverlayStack.GetInstance().StartCoroutine(base.OnExit());
		}

		[SerializeField]
		public GameObject KitColorHome;
		[SerializeField]
		public GameObject KitColorAway;

		/// <summary>
		/// Counts icons whose status equals the given side; MoveController and
		/// OnPeripheralStatusChanged use it to cap each side at two.
		/// </summary>
		private int GetPlayersOnTeam(GameSettings.ControllerSettings teamAssignment)
		{
			int count = 0;
			for (int i = 0; i < controllerIcons.Length; ++i)
			{
				if (controllerIcons[i].GetStatus() == teamAssignment)
				{
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// Shows or hides each of the four icons from the live pad state, treating a missing state
		/// as disconnected.
		/// </summary>
		private void RefreshControllerVisibility()
		{
			for (int i = 0; i < MAX_CONTROLLERS; ++i)
			{
				//Controller connect/disconnect handled by listening for messages. Set initial status by checking connection
				SystemControllerIndex controllerIdx = iconIdxToControllerIdx[i];
				InputLib.IPadState padState = InputLib.GameInput.Controller.GetState(controllerIdx.SysIndex);
				if (padState == null)
				{
					SetupControllerIcon(i, false);
				}
				else
				{
					SetupControllerIcon(i, padState.IsConnected);
				}
			}
		}

		/// <summary>
		/// Hides all four icons.
		/// </summary>
		private void ResetControllerVisibility()
		{
			for (int i = 0; i < MAX_CONTROLLERS; ++i)
			{
				SetupControllerIcon(i, false);
			}
		}

		/// <summary>
		/// Closes any open popup when the primary user signs out while this screen's popup listener
		/// is registered.
		/// </summary>
		private void OnPrimaryUserSignOut(PELRILOR.SystemEvents.PrimaryUserSignedOut eventInfo)
		{
			if (GenericPopUpViewController.IsPopupShowing())
			{
				GenericPopUpViewController.CloseWindow();
			}
		}

		/// <summary>
		/// Pairs with PrepareForPopup by removing the sign-out listener.
		/// </summary>
		private void OnDismissPopup()
		{
			if (GameEventManager.Exists())
			{
				GameEventManager.Instance.RemoveEventListener<PELRILOR.SystemEvents.PrimaryUserSignedOut>(OnPrimaryUserSignOut);
			}
		}
		private void PrepareForPopup()
		{
			if (GameEventManager.Exists())
			{
				GameEventManager.Instance.AddEventListener<PELRILOR.SystemEvents.PrimaryUserSignedOut>(OnPrimaryUserSignOut);
			}
		}

		/// <summary>
		/// Bounds check against the icon array; the -1 from GetIconIdxForController fails it.
		/// </summary>
		private bool IsIconIndexValid(int iconIndex)
		{
			return (iconIndex > -1) && (iconIndex < controllerIcons.Length);
		}

		private int signingInControllerIdx = -1;

        /// <summary>
        /// On reconnect, an icon whose OldStatus was a side goes back to it through ResetOldStatus
        /// only if that side still has fewer than two controllers; otherwise the icon is just
        /// shown. On disconnect the icon is unassigned and hidden. Events are ignored when the
        /// button is gone or the controller maps to no icon.
        /// </summary>
        private void OnPeripheralStatusChanged(PeripheralStatusChanged data)
		{
			if (ControllerSelectButton != null)
			{
				int iconIndex = GetIconIdxForController(data.PeripheralIndex);
				if (IsIconIndexValid(iconIndex))
				{
					if (data.IsConnected)
					{
						//Connected
						
						//If the icon was showing as in use in home/away, make sure to assign the icon back to its team. Otherwise just show it.
						GameSettings.ControllerSettings goal = controllerIcons[iconIndex].OldStatus;
						bool teamReassigned = false;
						if (goal == GameSettings.ControllerSettings.HOME)
						{
							if (GetPlayersOnTeam(GameSettings.ControllerSettings.HOME) < 2)
							{
								controllerIcons[iconIndex].ResetOldStatus();
								teamReassigned = true;
							}
						}
						else if (goal == GameSettings.ControllerSettings.AWAY)
						{
							if (GetPlayersOnTeam(GameSettings.ControllerSettings.AWAY) < 2)
							{
								controllerIcons[iconIndex].ResetOldStatus();
								teamReassigned = true;
							}
						}

						if (!teamReassigned)
						{
							controllerIcons[iconIndex].SetIconHidden(false);
						}
					}
					else
					{
						//Disconnected
						controllerIcons[iconIndex].SetStatus(GameSettings.ControllerSettings.UNASSIGNED, true);
						controllerIcons[iconIndex].SetIconHidden(true);
					}
				}
			}
			else
			{
			}
		}

		/// <summary>
		/// On sign-out the snapshot entry is set to unassigned along with the icon, so this removal
		/// does not count as a layout change in ToMatchSettings.
		/// </summary>
		private void OnUserUpdated(PELRILOR.SystemEvents.UserUpdated eventData)
		{
			if (!eventData.SignedIn)
			{
				int iconIndex = GetIconIdxForController(new SystemControllerIndex(eventData.ControllerIdx));
				if (IsIconIndexValid(iconIndex))
				{
					originalControllersStatus[iconIndex] = GameSettings.ControllerSettings.UNASSIGNED;
					controllerIcons[iconIndex].SetStatus(GameSettings.ControllerSettings.UNASSIGNED, true);
					controllerIcons[iconIndex].SetIconHidden(true);
					UpdateTeamArrows();
				}
			}
		}

		/// <summary>
		/// Hides both arrows, then re-shows the arrow of each side that any icon is on. Nothing
		/// happens while switching is off, so the arrows hidden in Init stay hidden.
		/// </summary>
		private void UpdateTeamArrows()
		{
			//Update team arrows
			if (allowSwitchingTeam)
			{
				teamSelectionPanel.ShowTeamSelectArrow(GameSettings.ControllerSettings.HOME, false);
				teamSelectionPanel.ShowTeamSelectArrow(GameSettings.ControllerSettings.AWAY, false);
				for (int i = 0; i < controllerIcons.Length; i++)
				{
					teamSelectionPanel.ShowTeamSelectArrow(controllerIcons[i].GetStatus(), true);
				}
			}
		}

		/// <summary>
		/// When storage is available but the device was removed, it starts storage selection and
		/// yields each frame until that flow ends and the system UI is no longer active.
		/// </summary>
		private IEnumerator CheckForStorageRemoval()
		{
			if (GameDataManager.StorageAvailable && GameDataManager.manager.StorageDeviceRemoved())
			{
				FrontEndDataManager.GetInstance().EnterStorageSelectionFlow();
				while (FrontEndDataManager.GetInstance().IsInStorageSelectionFlow)
				{
					yield return null;
				}
				while (SystemUIManager.GetInstance().GetCurrentSystemUIState() == SystemUIManager.SystemUIState.Active)
				{
					yield return null;
				}
			}
		}
	}
}
