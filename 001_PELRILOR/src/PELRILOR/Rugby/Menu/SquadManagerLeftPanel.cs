/*
 * Shows a team's roster, or the holders of the captain and kicking roles, in a scrolling list, and
 * runs the two-step pick-and-swap flow for the squad management screens. Callers set the team with
 * SetCurrentTeam, then the roster with SetCurrentRosterView; the second call rebuilds the list
 * through PopulateList, which formats each row with SetPlayerItemData and branches on the static
 * SquadManagementViewController.SquadManagementScreenType. The field currentlySelectedPlayer holds
 * the shared state: null while the first player is being chosen, set once a player or role is
 * picked and a second row is awaited. That field changes row status display, which rows OnDPAD may
 * land on, and which SquadManagerSelectPlayer event is fired. Swaps and role changes are not
 * applied here; they are announced as SquadManagerSwitchPlayer or SquadManagerSwitchPlayerRole
 * events, and state changes as SquadManagerStateChange.
 */
using UnityEngine;
using System;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;
using System.Collections.Generic;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Audio;

namespace PELRILOR.Rugby.Menu
{
    public class SquadManagerLeftPanel : MonoBehaviour
    {
        /// <summary>
        /// Negative vertical axis value passed to OnDPAD to act as a down press, because OnDPAD
        /// treats any y below zero as down.
        /// </summary>
        private const float DPAD_DOWN = -1f;
        /// <summary>
        /// Found among the children in Awake; every row lookup, cursor index and item reuse goes
        /// through this list.
        /// </summary>
        GenericScrollingList playerList;

        public GameObject PlayerListItemPrefab;

        /// <summary>
        /// Null means the first player or role is still being chosen; non-null means a pick is held
        /// and the cursor is choosing its partner.
        /// </summary>
        private TeamPlayerLink currentlySelectedPlayer;
        public SquadManagerPlayerListTopPanel SquadManagerPlayerListTopPanel;


        public UILabel TeamNameLabel;
        /// <summary>
        /// Each texture gets the same team logo in SetLogo and is unloaded again in OnDestroy.
        /// </summary>
        public UITexture[ ] TeamLogos;

        /// <summary>
        /// Position colours are stored on a 0–255 scale and divided by this to get Unity's 0–1
        /// range, e.g. red 255 gives 1.0 and 128 gives about 0.502.
        /// </summary>
        private const float RGB_MAX = 255.0f;

        private bool   showingSubstitutionIcons;

        /// <summary>
        /// Set to true by SwitchPlayers and UpdateRoleWithNewPlayer; nothing in this class sets it
        /// back to false.
        /// </summary>
        public bool PlayerSwitched = false;

        /// <summary>
        /// Roster rows. SelectCurrentPlayer and ReassignRole index it with the list's cursor index,
        /// so they expect the list order to match the roster order.
        /// </summary>
        private RosterView players;
        private TeamData currentTeam;
        /// <summary>
        /// When true, the captains screen reads role ids from the live match team through
        /// inGameMenuManager instead of from currentTeam.
        /// </summary>
        private bool isInBackend;
        private InGameMenuManager inGameMenuManager;

        /// <summary>
        /// Role of the row picked on the captains screen. It is carried into the
        /// SquadManagerSwitchPlayerRole event and set back to NONE afterwards.
        /// </summary>
        private TeamData.PlayerRole currentlySelectedRole;


        /// <summary>
        /// Builds the shared position statistics table before any row is filled, then keeps the
        /// first GenericScrollingList found under this object.
        /// </summary>
        public void Awake()
        {
            SquadManagementHelper.SetUpPlayerPositionPrimaryStatistics();

            playerList = this.GetComponentInChildren<GenericScrollingList>();
        }

        /// <summary>
        /// The captains-and-kickers screen starts with the OVR column header hidden;
        /// SelectCurrentRole and SelectCurrentPlayer show it once a pick is made.
        /// </summary>
        public void Start()
        {
            if (SquadManagementViewController.SquadManagementScreenType == SquadManagementViewController.ScreenType.CaptainsAndKickers)
            {
                ShowPlayersOVRS(false);
            }
            else
            {
                ShowPlayersOVRS(true);
            }

        }

        /// <summary>
        /// Checks Exists before GetInstance so that teardown only unloads logos while the overlay
        /// stack is still present.
        /// </summary>
        public void OnDestroy()
        {
            if (WidgetOverlayStack.Exists())
            {
                for (int i = 0; i < TeamLogos.Length; i++)
                {
                    WidgetOverlayStack.GetInstance().LogoLoader.UnLoadLogo(TeamLogos[i]);
                }
            }
        }

        /// <summary>
        /// Must be called before PopulateList runs on the captains screen in backend mode, because
        /// that path dereferences inGameMenuManager.
        /// </summary>
        public void SetIsInBackend(bool backend, InGameMenuManager menuManager)
        {
            isInBackend = backend;
            inGameMenuManager = menuManager;
        }

        /// <summary>
        /// A null team clears currentTeam but leaves the logo and name label showing the previous
        /// team.
        /// </summary>
        public void SetCurrentTeam(TeamData newTeam)
        {
            currentTeam = newTeam;

            if (newTeam != null)
            {
                SetLogo(newTeam.AssetName);

                if (TeamNameLabel != null)
                {
                    TeamNameLabel.text = newTeam.GetTeamName();
                }
             }
       }

        /// <summary>
        /// Replacing the roster repopulates at once in the first-pick state, so currentTeam (and
        /// backend settings) should already be set.
        /// </summary>
        public void SetCurrentRosterView(RosterView playersList)
        {
            players = playersList;
            PopulateList(SquadManagementViewController.SquadManagementState.SelectingFirstPlayer);
        }

        /// <summary>
        /// Linear scan over the whole roster; with duplicate ids the last match wins, and with no
        /// match it returns null. The roster must already be set, or players is null here.
        /// </summary>
        public TeamPlayerLink GetPlayerWithId(int id)
        {
            TeamPlayerLink returnPlayer = null;

            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].player.id == id)
                {
                    returnPlayer = players[i];
                }
            }

            return returnPlayer;
        }

		/// <summary>
		/// A null playerData leaves the item unchanged. Slots with position id above 23 show "R"
		/// instead of a jersey number. Slots above 15 take rating, short name and colour from the
		/// player's primary position in PlayerBio; slots 1–15 use the slot's own position. For
		/// example, slot 18 shows the jersey number but the Position1 rating, and slot 24 shows
		/// "R".
		/// </summary>
		public void SetPlayerItemData( ref ScrollablePlayerItem currentScrollingListItem, TeamPlayerLink playerData, TeamData.PlayerRole role )
		{
			if (playerData != null)
			{
				currentScrollingListItem.PlayerLink = playerData;

				currentScrollingListItem.SetPlayerName(playerData.player.name);
				if (playerData.position.id > 23)
				{
					currentScrollingListItem.SetPlayerNumber("R");
				}
				else
				{
					currentScrollingListItem.SetPlayerNumber(playerData.jerseyNumber.ToString());
				}

                // Above 15 counts as a bench slot here and throughout this class; 15 or below is a
                // starting slot.
                if (playerData.position.id > 15)
                {
                    currentScrollingListItem.SetOVR(playerData.player.GetOverallForPosition(playerData.player.PlayerBio.Position1.id));
                    currentScrollingListItem.SetPlayerPosition(playerData.player.PlayerBio.Position1.shortname);
                    currentScrollingListItem.PlayerPositionColor.color = new Color(
                        playerData.player.PlayerBio.Position1.red / RGB_MAX,
                        playerData.player.PlayerBio.Position1.green / RGB_MAX,
                        playerData.player.PlayerBio.Position1.blue / RGB_MAX);
                }
                else
                {
                    currentScrollingListItem.SetOVR(playerData.player.GetOverallForPosition(playerData.position.id));
                    currentScrollingListItem.SetPlayerPosition(playerData.position.shortname);
                    currentScrollingListItem.PlayerPositionColor.color = new Color(
                        playerData.position.red / RGB_MAX,
                        playerData.position.green / RGB_MAX,
                        playerData.position.blue / RGB_MAX);
                }

				currentScrollingListItem.Role = role;
				currentScrollingListItem.SetHealth(playerData.player.Attributes.Health);
				currentScrollingListItem.SetPlayerRole(TeamData.GetTextForRole(role));
				// Status is reset to HEALTHY and then overwritten by the first flag that matches,
				// in this order: injured, red card, subbed out, yellow card. A player who is both
				// injured and yellow-carded therefore shows INJURED. The second argument tells the
				// item whether a pick is currently held.
				currentScrollingListItem.SetStatus(PlayerData.PlayerStatus.HEALTHY, currentlySelectedPlayer != null);
				if (playerData.player.Injured)
                {
                    currentScrollingListItem.SetStatus(PlayerData.PlayerStatus.INJURED, currentlySelectedPlayer != null);
                }
                else if (playerData.player.RedCarded)
                {
                    currentScrollingListItem.SetStatus(PlayerData.PlayerStatus.RED_CARDED, currentlySelectedPlayer != null);
                }
                else if (playerData.player.HasBeenSubbedOut)
                {
                    currentScrollingListItem.SetStatus(PlayerData.PlayerStatus.SUBBED_OUT, currentlySelectedPlayer != null);
                }
                else if (playerData.player.YellowCarded)
                {
                    currentScrollingListItem.SetStatus(PlayerData.PlayerStatus.YELLOW_CARDED, currentlySelectedPlayer != null);
                }
			}
		}

        /// <summary>
        /// Fills the list for the current screen type, then announces the row under the cursor.
        /// Captains rebuilds six role rows, or shows starting-slot players as candidates in the
        /// second-pick state; EditPlayer clears the list and instantiates one row per roster entry;
        /// SquadManagement reuses existing row objects, hides extra ones and appends rows when the
        /// roster is longer than the list.
        /// </summary>
        public void PopulateList( SquadManagementViewController.SquadManagementState state )
        {
            switch (SquadManagementViewController.SquadManagementScreenType)
            {
                case SquadManagementViewController.ScreenType.CaptainsAndKickers:
                    playerList.ClearList();

                    if (state == SquadManagementViewController.SquadManagementState.SelectingFirstPlayer)
                    {
                        // Six roles in fixed order: captain, long punter, long goal kicker, short
                        // goal kicker, short punter, kickoff taker.
                        List<CaptainAndKickersData> fill = new List<CaptainAndKickersData>();

                        if (isInBackend)
                        {
                            // Uses the away team unless the home team's id matches currentTeam, so
                            // the ids come from the team data of the running match.
                            Team team = inGameMenuManager.RefereePointer.AwayTeam;

                            if (inGameMenuManager.RefereePointer.HomeTeam.Data.id == currentTeam.id)
                            {
                                team = inGameMenuManager.RefereePointer.HomeTeam;
                            }

                            // If a role holder isn't in the roster, GetPlayerWithId returns null.
                            // SetPlayerItemData then leaves a reused row as it was, and
                            // AddScrollingListItem adds no row.
                            fill.Add( new CaptainAndKickersData() { Role = TeamData.PlayerRole.CAPTAIN, PlayerLink = GetPlayerWithId(team.Data.CaptainId) } );
                            fill.Add( new CaptainAndKickersData() { Role = TeamData.PlayerRole.LONGPUNTER, PlayerLink = GetPlayerWithId(team.Data.LongPunterId) } );
                            fill.Add( new CaptainAndKickersData() { Role = TeamData.PlayerRole.LONGGOALKICKER, PlayerLink = GetPlayerWithId(team.Data.LongGoalKickerId) } );
                            fill.Add( new CaptainAndKickersData() { Role = TeamData.PlayerRole.SHORTGOALKICKER, PlayerLink = GetPlayerWithId(team.Data.ShortGoalKickerId) } );
                            fill.Add( new CaptainAndKickersData() { Role = TeamData.PlayerRole.SHORTPUNTER, PlayerLink = GetPlayerWithId(team.Data.ShortPunterId) } );
                            fill.Add( new CaptainAndKickersData() { Role = TeamData.PlayerRole.KICKOFFTAKER, PlayerLink = GetPlayerWithId(team.Data.KickoffTakerId) } );
                        }
                        else
                        {
                            fill.Add( new CaptainAndKickersData() { Role = TeamData.PlayerRole.CAPTAIN, PlayerLink = GetPlayerWithId(currentTeam.CaptainId) } );
                            fill.Add( new CaptainAndKickersData() { Role = TeamData.PlayerRole.LONGPUNTER, PlayerLink = GetPlayerWithId(currentTeam.LongPunterId) } );
                            fill.Add( new CaptainAndKickersData() { Role = TeamData.PlayerRole.LONGGOALKICKER, PlayerLink = GetPlayerWithId(currentTeam.LongGoalKickerId) } );
                            fill.Add( new CaptainAndKickersData() { Role = TeamData.PlayerRole.SHORTGOALKICKER, PlayerLink = GetPlayerWithId(currentTeam.ShortGoalKickerId) } );
                            fill.Add( new CaptainAndKickersData() { Role = TeamData.PlayerRole.SHORTPUNTER, PlayerLink = GetPlayerWithId(currentTeam.ShortPunterId) } );
                            fill.Add( new CaptainAndKickersData() { Role = TeamData.PlayerRole.KICKOFFTAKER, PlayerLink = GetPlayerWithId(currentTeam.KickoffTakerId) } );
                        }

						// Rows past the fill count are hidden rather than destroyed, e.g. with ten
						// existing rows, indexes 0–5 stay active and 6–9 are hidden.
						List<GameObject> listItems = playerList.GetListOfScrollingItems ();
						for (int i = 0; i < listItems.Count; i++)
						{
							listItems[i].SetActive(i < fill.Count);
						}

                        // Existing rows are overwritten first; only fill entries beyond the
                        // current row count create new objects.
                        for (int i = 0; i < fill.Count; i++)
                        {
							if (i < listItems.Count)
							{
								ScrollablePlayerItem scrollingPlayerItem = listItems[i].GetComponent<ScrollablePlayerItem>();
								SetPlayerItemData( ref scrollingPlayerItem, fill[i].PlayerLink, fill[i].Role );
								scrollingPlayerItem.ShowOVR(true);
								// Clears focus on each reused row so that focus from an earlier
								// fill does not linger.
								listItems[ i ].GetComponent<Button>().InFocus = false;
							}
							else
							{
								AddScrollingListItem( fill[ i ].PlayerLink, fill[ i ].Role );
							}
                        }
                    }
                    else
                    {
						// Second-pick state on the captains screen: candidates are roster entries
						// in starting slots (position id 15 or below), shown with role NONE.
						List<GameObject> listItems = playerList.GetListOfScrollingItems ();
						for (int i = 0; i < listItems.Count; i++) {
							listItems [i].SetActive (i < players.Count);
						}

                        for (int i = 0; i < players.Count; i++)
                        {
                            if(players[i].position.id <= 15)
							{
								if (i < listItems.Count)
								{
									ScrollablePlayerItem scrollingPlayerItem = listItems[i].GetComponent<ScrollablePlayerItem>();
									SetPlayerItemData( ref scrollingPlayerItem, players[i], TeamData.PlayerRole.NONE);
									listItems[ i ].GetComponent<Button>().InFocus = false;
								}
								else
								{
									AddScrollingListItem( players[ i ] );
								}
							}
                        }
                    }


                    // Cursor returns to the top after every fill on this screen.
                    playerList.SetIndex(0);

                    // Needs currentlySelectedPlayer set by SelectCurrentRole, or the lookup fails.
                    // If the top row's Button reports IsSelected, a simulated down press moves the
                    // cursor to the next row that can be chosen.
                    if (state == SquadManagementViewController.SquadManagementState.SelectingSecondPlayer)
                    {
                        GetListItemForCurrentlySelectedPlayer().SetSelected(true);

                        if (playerList.GetGameObjectAtIndex(0).GetComponent<Button>().IsSelected)
                        {
                            this.OnDPAD(new InputData() { axis = -Vector2.up });
                        }
                    }

                    break;
                // Rows are rebuilt from scratch here, and null roster entries are skipped, so the
                // list can be shorter than the roster.
                case SquadManagementViewController.ScreenType.EditPlayer:
                    playerList.ClearList();

                    for (int i = 0; i < players.Count; i++)
                    {
                        AddScrollingListItem( players[ i ] );
                    }
                    break;
                // Same reuse-then-append pattern as the captains screen, with every roster entry
                // shown and no role.
                case SquadManagementViewController.ScreenType.SquadManagement:
					{
						List<GameObject> listItems = playerList.GetListOfScrollingItems ();
						for (int i = 0; i < listItems.Count; i++)
						{
							listItems [i].SetActive (i < players.Count);
						}

						for (int i = 0; i < players.Count; i++)
						{
							if (i < listItems.Count)
							{
								ScrollablePlayerItem scrollingPlayerItem = listItems[i].GetComponent<ScrollablePlayerItem>();
                                SetPlayerItemData( ref scrollingPlayerItem, players[i], TeamData.PlayerRole.NONE);
								listItems[ i ].GetComponent<Button>().InFocus = false;
							}
							else
							{
								AddScrollingListItem( players[ i ] );
							}
						}
						break;
					}
            }

            // With no pick held, the cursor row is announced as a single player. A red-carded or
            // subbed-out row is not announced; instead one down step runs and the row the cursor
            // lands on is announced.
            if (currentlySelectedPlayer == null)
            {
                bool forceUpdate = false;

                GameObject first = playerList.GetGameObjectAtIndex(playerList.GetIndex());

                if (first != null)
                {
                    ScrollablePlayerItem playerItem = first.GetComponentInChildren<ScrollablePlayerItem>();

                    if (playerItem != null)
                    {
                        if (playerItem.IsRedCarded() || playerItem.IsSubbedOut())
                        {
                            this.OnDPAD(new InputData() { axis = -Vector2.up });

                            forceUpdate = true;
                        }

                        if (!forceUpdate)
                        {
                            GameEventManager.Instance.FireEvent<SquadManagerSelectPlayer>(new SquadManagerSelectPlayer() { NumPlayers=1, Player1=playerItem.PlayerLink } );
                        }
                    }
                }

                if (forceUpdate)
                {
                    first = playerList.GetGameObjectAtIndex(playerList.GetIndex());

                    if (first != null)
                    {
                        ScrollablePlayerItem playerItem = first.GetComponentInChildren<ScrollablePlayerItem>();

                        if (playerItem != null)
                        {
                            GameEventManager.Instance.FireEvent<SquadManagerSelectPlayer>(new SquadManagerSelectPlayer() { NumPlayers = 1, Player1 = playerItem.PlayerLink });
                        }
                    }
                }
            }
            else
            {
                GameEventManager.Instance.FireEvent<SquadManagerSelectPlayer>(new SquadManagerSelectPlayer() { NumPlayers=2, Player1=currentlySelectedPlayer, Player2=playerList.GetGameObjectAtIndex(playerList.GetIndex()).GetComponentInChildren<ScrollablePlayerItem>().PlayerLink} );
            }
        }

        /// <summary>
        /// A null link creates no row, so the list can end up shorter than the data that fed it.
        /// </summary>
        private void AddScrollingListItem(TeamPlayerLink teamPlayerLink, TeamData.PlayerRole role = TeamData.PlayerRole.NONE)
        {
            if (teamPlayerLink != null)
            {
                playerList.AddItem ( CreateNewItemGameObject(teamPlayerLink, role) );
            }
        }

        /// <summary>
        /// Each call instantiates a new copy of the prefab and formats it with the given link and
        /// role.
        /// </summary>
        private GameObject CreateNewItemGameObject(TeamPlayerLink teamPlayerLink, TeamData.PlayerRole role)
        {
            GameObject currentPlayerListItem = Instantiate(PlayerListItemPrefab) as GameObject;
			ScrollablePlayerItem scrollingPlayerItem = currentPlayerListItem.GetComponent<ScrollablePlayerItem>();
			SetPlayerItemData( ref scrollingPlayerItem, teamPlayerLink, role );

            return currentPlayerListItem;
        }

        /// <summary>
        /// Unlike AddScrollingListItem this does not skip a null link; SetPlayerItemData then
        /// leaves the new item as the prefab made it.
        /// </summary>
        private void AddScrollingListItemAtIndex(int index, TeamPlayerLink teamPlayerLink, TeamData.PlayerRole role = TeamData.PlayerRole.NONE)
        {
            playerList.AddItemAtIndex ( index, CreateNewItemGameObject(teamPlayerLink, role) );
        }

        public void OnQuitWithoutSaving()
        {

        }

        /// <summary>
        /// Maps the role abbreviation shown on a row to localized text, ignoring case through
        /// ToUpper; for example "lgk" becomes "LGK" and then the long goal kicker string. Any
        /// abbreviation not listed returns an empty string. A null argument would throw at ToUpper.
        /// </summary>
        private string LocalizedPlayerRole(string playerRoleText)
	{
		string playerRole = playerRoleText.ToUpper();
		string localizationKey = string.Empty;

		switch ( playerRole )
		{
		case "C":
			localizationKey = "STR_ROLES_CAPTAIN";
			break;
		case "K":
			localizationKey = "STR_ROLES_KICK_OFF_TAKER";
			break;
		case "LGK":
			localizationKey = "STR_ROLES_LONG_GOAL_KICKER";
			break;
		case "LP":
			localizationKey = "STR_ROLES_LONG_PUNTER";
			break;
		case "SGK":
			localizationKey = "STR_ROLES_SHORT_GOAL_KICKER";
			break;
		case "SP":
			localizationKey = "STR_ROLES_SHORT_PUNTER";
			break;
		default:
			localizationKey = string.Empty;
			break;
		}

		// The text lookup runs only when a key was chosen, so unknown abbreviations return an
		// empty string without any lookup.
		if (localizationKey.Length > 0)
		{
			localizationKey = LocalizedTextObject.GetLocalizedText (localizationKey);
		}

        return localizationKey;
    }

        /// <summary>
        /// Moves the cursor to the next row that can be chosen in the pressed direction; a y of
        /// zero keeps the current index. If the target can't be chosen, which happens when the
        /// search found nothing and returned the old index, the direction is flipped and the method
        /// calls itself. For example, at the last row with a pick held, pressing down on a
        /// red-carded row searches upward instead. An event fires only when the index changed.
        /// </summary>
        public void OnDPAD(InputData data)
        {
            int oldIndex = playerList.GetIndex();
            int newIndex = oldIndex;

            if (data.axis.y < 0.0f)
            {
                newIndex = FindNextAvailableIndexDown(oldIndex);
            }
            else if (data.axis.y > 0.0f)
            {
                newIndex = FindNextAvailableIndexUp(oldIndex);
            }

            ScrollablePlayerItem newScrollingListItem = playerList.GetGameObjectAtIndex( newIndex ).GetComponentInChildren<ScrollablePlayerItem>();

            if (IsIndexSelectable(newIndex))
            {
                playerList.SetIndex( newIndex );

                // Clears any disabled flag that UpdateIcons set on a red-carded row once the
                // cursor lands on it, so the row can be interacted with.
                if (newScrollingListItem.IsRedCarded())
                {
                    newScrollingListItem.GetComponent<Button>().IsDisabled = false;
                }
            }
            else
            {
                data.axis.y = -data.axis.y;

                OnDPAD(data);
            }

            // Role text is read from the target row and is sent only with the single-player event.
            string localKeyRoleText = LocalizedPlayerRole(playerList.GetGameObjectAtIndex(newIndex).GetComponentInChildren<ScrollablePlayerItem>().PlayerRole.text);

            if (oldIndex != newIndex)
            {
                if (currentlySelectedPlayer == null)
                {
                    GameEventManager.Instance.FireEvent<SquadManagerSelectPlayer>(new SquadManagerSelectPlayer() { NumPlayers=1, Player1=playerList.GetGameObjectAtIndex(newIndex).GetComponentInChildren<ScrollablePlayerItem>().PlayerLink, Role = localKeyRoleText } );
                }
                else
                {
                    GameEventManager.Instance.FireEvent<SquadManagerSelectPlayer>(new SquadManagerSelectPlayer() { NumPlayers=2, Player1=currentlySelectedPlayer, Player2=playerList.GetGameObjectAtIndex(newIndex).GetComponentInChildren<ScrollablePlayerItem>().PlayerLink} );
                }
            }
        }

        /// <summary>
        /// Searches from the row above currentIndex up to 0 and returns the first row that can be
        /// chosen. For example, from 3, with row 2 blocked and row 1 open, it returns 1. If none is
        /// found it returns currentIndex unchanged.
        /// </summary>
        public int FindNextAvailableIndexUp(int currentIndex)
        {
            for (int i = currentIndex; i >= 0; i--)
            {
                if (i != currentIndex)
                {
                    if (IsIndexSelectable(i))
                    {
                        return i;
                    }
                }
            }

            return currentIndex;
        }

        /// <summary>
        /// Searches downward to the end of the list's items, including hidden ones, and returns
        /// currentIndex if nothing below can be chosen.
        /// </summary>
        public int FindNextAvailableIndexDown(int currentIndex)
        {
			List<GameObject> listItems = playerList.GetListOfScrollingItems();
			for (int i = currentIndex; i < listItems.Count; i++)
            {
                if (i != currentIndex)
                {
                    if (IsIndexSelectable(i))
                    {
                        return i;
                    }
                }
            }

            return currentIndex;
        }

        /// <summary>
        /// While a pick is held and the picked player has a red or yellow card, only indexes below
        /// 15 may be chosen, e.g. index 16 returns false. A row needs a ScrollablePlayerItem on its
        /// root object. Subbed-out rows are never allowed. Red- or yellow-carded rows are refused
        /// as a second pick. The picked row itself is refused.
        /// </summary>
        private bool IsIndexSelectable(int index)
        {
            if (currentlySelectedPlayer != null)
            {
                if (currentlySelectedPlayer.player.RedCarded || currentlySelectedPlayer.player.YellowCarded)
                {
                    if (index >= 15)
                    {
                        return false;
                    }
                }
            }

            ScrollablePlayerItem item = playerList.GetGameObjectAtIndex( index ).GetComponent<ScrollablePlayerItem>();

            if (item != null)
            {
                bool subbedOut = item.IsSubbedOut();
                bool invalidReplacement = (item.IsRedCarded() || item.IsYellowCarded()) && currentlySelectedPlayer != null;
                bool sameItem = currentlySelectedPlayer != null && item.PlayerLink.id == currentlySelectedPlayer.id;

                if (!subbedOut && !invalidReplacement && !sameItem)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        public void OnLButton(InputData data)
        {

        }

        public void OnRButton(InputData data)
        {

        }

        /// <summary>
        /// Compares each row with the live match team of the same id, taking the home team first
        /// and then the away team, and shows a substitution icon where row i's player differs from
        /// the player at position i in the match team. Then it sets each row's disabled flag from
        /// IsIndexSelectable, but leaves the picked row's flag alone. This only runs on the
        /// SquadManagement screen. With no game, or no team matching the id, icons are left as they
        /// are, but disabled flags are still updated.
        /// </summary>
        public void UpdateIcons(int TeamID)
        {
            Player[] actualTeam = null;

            RugbyGame instance = RugbyGame.GetInstance();

            if (instance != null)
            {
                Referee referee = instance.Referee;

                if (referee != null)
                {
                    if (referee.HomeTeam.Data.id == TeamID)
                    {
                        actualTeam = referee.HomeTeam.Players;
                    }
                    else if (referee.AwayTeam.Data.id == TeamID)
                    {
                        actualTeam = referee.AwayTeam.Players;
                    }
                }
            }

			List<GameObject> items = playerList.GetListOfScrollingItems();
			for (int i = 0; i < items.Count; i++)
            {
                if (SquadManagementViewController.SquadManagementScreenType == SquadManagementViewController.ScreenType.SquadManagement)
                {
                    if (actualTeam != null && i < actualTeam.Length)
                    {
                        ScrollablePlayerItem playerItem = items[i].GetComponent<ScrollablePlayerItem>();

                        if (playerItem.PlayerLink.player.id != actualTeam[i].PlayerId)
                        {
                            playerItem.ShowSubstitutionIcon(true);
                        }
                        else
                        {
                            playerItem.ShowSubstitutionIcon(false);
                        }
                    }

                    Button scrollingListItem = items[i].GetComponent<Button>();
                    ScrollablePlayerItem scrollingPlayerItem1 = items[i].GetComponent<ScrollablePlayerItem>();
                    if (currentlySelectedPlayer != null)
                    {
                        if ((currentlySelectedPlayer.id != scrollingPlayerItem1.PlayerLink.id))
                        {
                            if (!IsIndexSelectable(i))
                            {
                                scrollingListItem.IsDisabled = true;
                            }
                            else
                            {
                                scrollingListItem.IsDisabled = false;
                            }
                        }
                    }
                    else
                    {
                        if (!IsIndexSelectable(i))
                        {
                            scrollingListItem.IsDisabled = true;
                        }
                        else
                        {
                             scrollingListItem.IsDisabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the substitution icons in the same way as UpdateIcons and returns true if any
        /// row differs from the live lineup. For example, if row 3 shows player 42 while the match
        /// team's Players[3].PlayerId is 17, it returns true. It returns false when no match team
        /// is found or the screen isn't SquadManagement.
        /// </summary>
        public bool AreTherePendingSubs(int TeamID)
        {
            Player[] actualTeam = null;

            RugbyGame instance = RugbyGame.GetInstance();

            if (instance != null)
            {
                Referee referee = instance.Referee;

                if (referee != null)
                {
                    if (referee.HomeTeam.Data.id == TeamID)
                    {
                        actualTeam = referee.HomeTeam.Players;
                    }
                    else if (referee.AwayTeam.Data.id == TeamID)
                    {
                        actualTeam = referee.AwayTeam.Players;
                    }
                }
            }

            bool subPending = false;
			List<GameObject> items = playerList.GetListOfScrollingItems();
			for (int i = 0; i < items.Count; i++)
            {
                if (SquadManagementViewController.SquadManagementScreenType == SquadManagementViewController.ScreenType.SquadManagement)
                {
                    if (actualTeam != null && i < actualTeam.Length)
                    {
                        ScrollablePlayerItem playerItem = items[i].GetComponent<ScrollablePlayerItem>();

                        if (playerItem.PlayerLink.player.id != actualTeam[i].PlayerId)
                        {
                            playerItem.ShowSubstitutionIcon(true);
                            subPending = true;
                        }
                        else
                        {
                            playerItem.ShowSubstitutionIcon(false);
                        }
                    }
                }
            }

                return subPending;
        }

        /// <summary>
        /// First step of a role change on the captains screen: stores the cursor row's role and
        /// player, moves to the second-pick state, and shows the OVR column header.
        /// </summary>
        public void SelectCurrentRole()
        {
            GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Accept });

            currentlySelectedRole = playerList.GetCurrentGameObject().GetComponentInChildren<ScrollablePlayerItem>().Role;

            currentlySelectedPlayer = playerList.GetGameObjectAtIndex(playerList.GetIndex()).GetComponentInChildren<ScrollablePlayerItem>().PlayerLink;

            GameEventManager.Instance.FireEvent<SquadManagerStateChange>(new SquadManagerStateChange() { State = SquadManagementViewController.SquadManagementState.SelectingSecondPlayer });

            if (SquadManagementViewController.SquadManagementScreenType == SquadManagementViewController.ScreenType.CaptainsAndKickers)
            {
                ShowPlayersOVRS(true);
            }
        }

        /// <summary>
        /// Second step: the cursor row's player replaces the stored pick and is sent with the
        /// stored role, so SelectCurrentRole must run first or the role sent is NONE. The state
        /// then goes back to first pick.
        /// </summary>
        public void SetCurrentPlayerNewRole()
        {
            GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Accept });

            currentlySelectedPlayer = playerList.GetGameObjectAtIndex(playerList.GetIndex()).GetComponentInChildren<ScrollablePlayerItem>().PlayerLink;

            UpdateRoleWithNewPlayer();

            GameEventManager.Instance.FireEvent<SquadManagerStateChange>(new SquadManagerStateChange() { State = SquadManagementViewController.SquadManagementState.SelectingFirstPlayer });
        }

        /// <summary>
        /// Both fields are cleared after the event is fired, so the next fill and the next
        /// navigation treat the panel as having no pick.
        /// </summary>
        private void UpdateRoleWithNewPlayer()
        {
            PlayerSwitched = true;

            GameEventManager.Instance.FireEvent<SquadManagerSwitchPlayerRole>(new SquadManagerSwitchPlayerRole() { Player=currentlySelectedPlayer, Role=currentlySelectedRole } );

            currentlySelectedPlayer = null;
            currentlySelectedRole = TeamData.PlayerRole.NONE;
        }

        /// <summary>
        /// Marks the cursor row as picked and makes sure it is enabled; focus is removed while it
        /// is shown as selected.
        /// </summary>
        public void SelectCurrentPlayerUI()
        {
            ScrollablePlayerItem newScrollingListItem = playerList.GetGameObjectAtIndex( playerList.GetIndex() ).GetComponentInChildren<ScrollablePlayerItem>();
            Button listItem = newScrollingListItem.GetComponent<Button>();

            newScrollingListItem.SetSelected(true);

            newScrollingListItem.GetComponent<Button>().IsDisabled = false;

            listItem.InFocus = false;
        }

        /// <summary>
        /// Reverses SelectCurrentPlayerUI on the cursor row: clears the selected mark and gives
        /// focus back.
        /// </summary>
        public void DeSelectCurrentPlayerUI()
        {
            ScrollablePlayerItem newScrollingListItem = playerList.GetGameObjectAtIndex( playerList.GetIndex() ).GetComponentInChildren<ScrollablePlayerItem>();
            Button listItem = newScrollingListItem.GetComponent<Button>();

            newScrollingListItem.SetSelected(false);

            newScrollingListItem.GetComponent<Button>().IsDisabled = false;

            listItem.InFocus = true;
        }

        /// <summary>
        /// For every role the given player id currently holds in currentTeam, ReassignRole picks a
        /// new holder. A player holding several roles is handled once per role.
        /// </summary>
        private void ReassignRolesForPlayer(int playerId)
        {
            if (currentTeam.CaptainId == playerId)
            {
                ReassignRole(TeamData.PlayerRole.CAPTAIN);
            }

            if (currentTeam.KickoffTakerId == playerId)
            {
                ReassignRole(TeamData.PlayerRole.KICKOFFTAKER);
            }

            if (currentTeam.LongGoalKickerId == playerId)
            {
                ReassignRole(TeamData.PlayerRole.LONGGOALKICKER);
            }

            if (currentTeam.LongPunterId == playerId)
            {
                ReassignRole(TeamData.PlayerRole.LONGPUNTER);
            }

            if (currentTeam.ShortGoalKickerId == playerId)
            {
                ReassignRole(TeamData.PlayerRole.SHORTGOALKICKER);
            }

            if (currentTeam.ShortPunterId == playerId)
            {
                ReassignRole(TeamData.PlayerRole.SHORTPUNTER);
            }

            if (currentTeam.ViceCaptainId == playerId)
            {
                ReassignRole(TeamData.PlayerRole.VICECAPTAIN);
            }
        }

        /// <summary>
        /// Two-step swap. With no pick: the cursor row becomes the pick and is highlighted, the
        /// cursor steps down (except on EditPlayer) so the second choice starts elsewhere, and a
        /// two-player preview plus a state change are fired. With a pick held: roles are reassigned
        /// first if a bench slot is involved, then the highlight is cleared, the swap is fired and
        /// focus goes back to the cursor row.
        /// </summary>
        public void SelectCurrentPlayer()
        {
            GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Accept });

            if (currentlySelectedPlayer != null)
            {
                TeamPlayerLink scrollingListItem = players[playerList.GetIndex()];

                // reassign roles as needed
                if (scrollingListItem.position.id > 15)
                {
                    ReassignRolesForPlayer(currentlySelectedPlayer.player.id);
                }
                else if (currentlySelectedPlayer.position.id > 15)
                {
                    ReassignRolesForPlayer(scrollingListItem.player.id);
                }

                GetListItemForCurrentlySelectedPlayer().SetSelected(false);

                SwitchPlayers( currentlySelectedPlayer, scrollingListItem);

                playerList.GetGameObjectAtIndex(playerList.GetIndex()).GetComponentInChildren<ScrollablePlayerItem>().GetComponent<Button>().InFocus = true;
                currentlySelectedPlayer = null;
            }
            else
            {
                currentlySelectedPlayer = playerList.GetGameObjectAtIndex(playerList.GetIndex()).GetComponentInChildren<ScrollablePlayerItem>().PlayerLink;

                GetListItemForCurrentlySelectedPlayer().SetSelected(true);

                InputData data = new InputData();

                if (SquadManagementViewController.SquadManagementScreenType != SquadManagementViewController.ScreenType.EditPlayer)
                {
                    data.axis.y = DPAD_DOWN;

                    OnDPAD(data);
                }

                // Roster index equals list index here, so the preview pairs the pick with the
                // roster entry at the cursor after the down step.
                GameEventManager.Instance.FireEvent<SquadManagerSelectPlayer>(new SquadManagerSelectPlayer() { NumPlayers=2, Player1=currentlySelectedPlayer, Player2=players[playerList.GetIndex()] } );
                GameEventManager.Instance.FireEvent<SquadManagerStateChange>(new SquadManagerStateChange() { State = SquadManagementViewController.SquadManagementState.SelectingSecondPlayer });
                if (SquadManagementViewController.SquadManagementScreenType == SquadManagementViewController.ScreenType.CaptainsAndKickers)
                {
                    ShowPlayersOVRS(true);
                }
            }
        }

        /// <summary>
        /// Decides who leaves the lineup and who joins it: by default the pick leaves and the
        /// cursor row joins, reversed when the cursor row is a starter and the pick is on the
        /// bench. Candidates are every starter except the leaver, plus the joiner, so the list is
        /// never empty. The best candidate wins by a role-specific measure with strict
        /// greater-than, so ties keep the earlier candidate. For example, goal kicking values 70,
        /// 82, 82 select the second.
        /// </summary>
        private void ReassignRole(TeamData.PlayerRole playerRole)
        {
            TeamPlayerLink newPlayer = players[playerList.GetIndex()];

            TeamPlayerLink oldPlayer = currentlySelectedPlayer;
            TeamPlayerLink forwardPlayer = newPlayer;

            if (newPlayer.position.id <= 15 && currentlySelectedPlayer.position.id > 15)
            {
                oldPlayer = newPlayer;
                forwardPlayer = currentlySelectedPlayer;
            }

            List<TeamPlayerLink> allBackPlayers = new List<TeamPlayerLink>();
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].player.id != oldPlayer.player.id && players[i].position.id <= 15)
                {
                    allBackPlayers.Add(players[i]);
                }
            }

            allBackPlayers.Add(forwardPlayer);

            TeamPlayerLink topPlayer = null;

            for (int i = 0; i < allBackPlayers.Count; i++)
            {
                if (topPlayer == null)
                {
                    topPlayer = allBackPlayers[i];
                }
                else
                {
                    switch(playerRole)
                    {
                        case TeamData.PlayerRole.CAPTAIN:
                            // Captaincy goes to the highest overall rating at each player's own
                            // primary position, not at the slot they fill.
                            if (allBackPlayers[i].player.GetOverallForPosition(allBackPlayers[i].player.PlayerBio.Position1.id) > topPlayer.player.GetOverallForPosition(topPlayer.player.PlayerBio.Position1.id))
                            {
                                topPlayer = allBackPlayers[i];
                            }
                            break;
                        case TeamData.PlayerRole.SHORTGOALKICKER:
                        case TeamData.PlayerRole.LONGGOALKICKER:
                            if (allBackPlayers[i].player.Attributes.GoalKicking > topPlayer.player.Attributes.GoalKicking)
                            {
                                topPlayer = allBackPlayers[i];
                            }
                            break;
                        case TeamData.PlayerRole.KICKOFFTAKER:
                        case TeamData.PlayerRole.SHORTPUNTER:
                        case TeamData.PlayerRole.LONGPUNTER:
                            if (allBackPlayers[i].player.Attributes.Kicking > topPlayer.player.Attributes.Kicking)
                            {
                                topPlayer = allBackPlayers[i];
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            // reassign to Data
            switch( playerRole )
            {
                case TeamData.PlayerRole.CAPTAIN:
                    currentTeam.CaptainId = topPlayer.player.id;
                    currentTeam.Captain = topPlayer.player;
                    break;
                case TeamData.PlayerRole.SHORTGOALKICKER:
                    currentTeam.ShortGoalKickerId = topPlayer.player.id;
                    currentTeam.ShortGoalKicker = topPlayer.player;
                    break;
                case TeamData.PlayerRole.LONGGOALKICKER:
                    currentTeam.LongGoalKickerId = topPlayer.player.id;
                    currentTeam.LongGoalKicker = topPlayer.player;
                    break;
                case TeamData.PlayerRole.KICKOFFTAKER:
                    currentTeam.KickoffTakerId = topPlayer.player.id;
                    currentTeam.KickOffTaker = topPlayer.player;
                    break;
                case TeamData.PlayerRole.LONGPUNTER:
                    currentTeam.LongPunterId = topPlayer.player.id;
                    currentTeam.LongPunter = topPlayer.player;
                    break;
                case TeamData.PlayerRole.SHORTPUNTER:
                    currentTeam.ShortPunterId = topPlayer.player.id;
                    currentTeam.ShortPunter = topPlayer.player;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Backs out of a captains-screen pick: clears role and player, rebuilds the role list in
        /// the first-pick state, and hides the OVR header again.
        /// </summary>
        public void DeselectCurrentRole()
        {
            GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Back });

            currentlySelectedRole = TeamData.PlayerRole.NONE;

            if (currentlySelectedPlayer != null)
            {
                GetListItemForCurrentlySelectedPlayer().SetSelected(false);
                currentlySelectedPlayer = null;
            }

            PopulateList(SquadManagementViewController.SquadManagementState.SelectingFirstPlayer);
            GameEventManager.Instance.FireEvent<SquadManagerStateChange>(new SquadManagerStateChange() { State = SquadManagementViewController.SquadManagementState.SelectingFirstPlayer });
            if (SquadManagementViewController.SquadManagementScreenType == SquadManagementViewController.ScreenType.CaptainsAndKickers)
            {
                ShowPlayersOVRS(false);
            }
        }

        /// <summary>
        /// Cancels a pending player pick without rebuilding the list, then announces the cursor row
        /// as a single player.
        /// </summary>
        public void DeselectCurrentPlayer()
        {
            GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Back });

            if (currentlySelectedPlayer != null)
            {
                GetListItemForCurrentlySelectedPlayer().SetSelected(false);
                currentlySelectedPlayer = null;
            }

            GameEventManager.Instance.FireEvent<SquadManagerSelectPlayer>(new SquadManagerSelectPlayer() { NumPlayers=1, Player1=playerList.GetCurrentGameObject().GetComponentInChildren<ScrollablePlayerItem>().PlayerLink } );

            GameEventManager.Instance.FireEvent<SquadManagerStateChange>(new SquadManagerStateChange() { State = SquadManagementViewController.SquadManagementState.SelectingFirstPlayer });
        }

        /// <summary>
        /// Matches rows by link id, not player id, and returns null when no row matches.
        /// currentlySelectedPlayer must be non-null, or the comparison throws.
        /// </summary>
        public ScrollablePlayerItem GetListItemForCurrentlySelectedPlayer()
        {
            List<GameObject> listItems = playerList.GetListOfScrollingItems ();
            for (int i = 0; i < listItems.Count; i++)
            {
                ScrollablePlayerItem scrollingListItem = listItems[i].GetComponentInChildren<ScrollablePlayerItem>();

                if (scrollingListItem.PlayerLink.id == currentlySelectedPlayer.id)
                {
                    return scrollingListItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Passes the setting on to the top panel, which owns the OVR column header.
        /// </summary>
        public void ShowPlayersOVRS(bool enabled)
        {
            SquadManagerPlayerListTopPanel.ShowOVR(enabled);
        }

        /// <summary>
        /// Only announces the swap; the listeners of SquadManagerSwitchPlayer perform the actual
        /// exchange. It also clears the pick and returns to first-pick state.
        /// </summary>
        public void SwitchPlayers(TeamPlayerLink player1, TeamPlayerLink player2)
        {
            PlayerSwitched = true;

            GameEventManager.Instance.FireEvent<SquadManagerSwitchPlayer>(new SquadManagerSwitchPlayer() { Player1=player1, Player2=player2 } );

            currentlySelectedPlayer = null;

            GameEventManager.Instance.FireEvent<SquadManagerStateChange>(new SquadManagerStateChange() { State = SquadManagementViewController.SquadManagementState.SelectingFirstPlayer });
        }

        /// <summary>
        /// Loads the same asset into every logo texture as a LeftFlag logo. Unlike OnDestroy, it
        /// does not check WidgetOverlayStack.Exists first.
        /// </summary>
        public void SetLogo(String assetName)
        {
            for (int i = 0; i < this.TeamLogos.Length; i++)
            {
                var tex = WidgetOverlayStack.GetInstance();
    
                tex.LogoLoader.LoadLogo(TeamLogos[i], assetName, LogoLoaderAction.LogoType.LeftFlag, null);
            }
        }


    }
}
