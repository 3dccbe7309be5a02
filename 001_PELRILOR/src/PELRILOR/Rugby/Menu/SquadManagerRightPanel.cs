/*
 * Right-hand comparison panel of the squad manager. It shows a selected player on the left and,
 * optionally, a second player on the right, each with number, names, portrait, OVR and a position
 * colour, plus percentage bars comparing their statistics. The show-stats, captain-and-kicker and
 * edit-player handlers fill the sides through SetFirstPlayerData and SetSecondPlayerData and pass
 * the first player to the edit-player panel. They then switch between a two-player comparison and
 * a single player with a formation marker. Many methods read the static
 * SquadManagementViewController.SquadManagementScreenType, so that value must already reflect the
 * current screen when handlers and button presses arrive.
 */
using UnityEngine;
using System.Collections.Generic;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Menu
{
    public class SquadManagerRightPanel : MonoBehaviour
    {
        public UILabel PlayerNumberLeft;
        public UILabel PlayerNumberLeftHighlight;
        public UILabel PlayerPositionLeft;
        public UILabel PlayerFirstNameLeft;
        public UILabel PlayerLastNameLeft;
        public UILabel PlayerLastNameLeftHighlight;
        public UILabel PlayerOVRLeft;
        public UILabel PlayerOVRLeftHighlight;
        public UITexture PlayerPortraitLeft;
        public UISprite PlayerPortraitBackingLeft;
        public UISprite PlayerOVRLeftBackingHighlight;
        public UISprite PlayerOVRLeftBacking;
        public UISprite PlayerLineLeft;
        public UISprite PlayerColorLeft;
        
        public UILabel PlayerNumberRight;
        public UILabel PlayerNumberRightHighlight;
        public UILabel PlayerPositionRight;
        public UILabel PlayerFirstNameRight;
        public UILabel PlayerLastNameRight;
        public UILabel PlayerLastNameRightHighlight;
        public UILabel PlayerOVRRight;
        public UILabel PlayerOVRRightHighlight;
        public UITexture PlayerPortraitRight;
        public UISprite PlayerPortraitBackingRight;
        public UISprite PlayerOVRRightBacking;
        public UISprite PlayerOVRRightBackingHighlight;
        public UISprite PlayerLineRight;
        public UILabel PlayerOVRTextRight;
        public UISprite PlayerColorRight;

        /// <summary>
        /// Enabled while a second player is shown; LeftSideWidgets always take the opposite state
        /// in EnableSecondPlayerData.
        /// </summary>
        public UIWidget[] RightSideWidgets;
        public UIWidget[] LeftSideWidgets;

        public UISprite PlayerNumberBackground;

        public SquadManagementFormationWidget FormationWidget;

        public UIWidget EditPlayersWidgets;
        public UIWidget CaptainAndKickersWidgets;
        public UIWidget SquadManagementWidgets;
 
        public SquadManagerStatisticsBarManager CaptainAndKickersPanel;
        public SquadManagerStatisticsBarManager SquadManagementPanel;

        public UILabel PositionBarLabel;

        [SerializeField]
        private SquadManagementEditPlayerPanel squadManagementEditPlayerPanel;

        /// <summary>
        /// Set by ShowPlayerStatsPanel. While true, D-pad, L and R input reaches the edit-player
        /// panel even outside the EditPlayer screen.
        /// </summary>
        public bool IsShowingPlayerStats { get; set; }

        public bool StatsSwitched;

        /// <summary>
        /// Bars for the player being looked at use this colour: the left bars when only one player
        /// is shown, the right bars when two are compared.
        /// </summary>
        private Color selectedBarColor = new Color(0.35f, 0.7f, 0.89f);
        private Color unselectedBarColor = new Color(0.3f, 0.3f, 0.3f);

        /// <summary>
        /// Position colour components are divided by this to reach the 0–1 range UnityEngine.Color
        /// expects; for example 255 becomes 1.0 and 128 about 0.502.
        /// </summary>
        private const float RGB_MAX = 255f;
        private const float ONE_HUNDRED_PERCENT = 100f;

        public void Awake()
        {
            StatsSwitched = false;
            // The formation diagram starts hidden; handlers that show a single player turn it on
            // again.
            FormationWidget.HideAll();
        }

        public void SetFirstPlayerData(TeamPlayerLink playerData)
        {
            // Position ids above 23 show "R" instead of a number; ids up to 23, including 16–23,
            // still show the jersey number.
            if (playerData.position.id > 23)
            {
                PlayerNumberLeft.text = "R";
                PlayerNumberLeftHighlight.text = "R";
            }
            else
            {
                PlayerNumberLeft.text = playerData.jerseyNumber.ToString();
                PlayerNumberLeftHighlight.text = playerData.jerseyNumber.ToString();
            }

            PlayerFirstNameLeft.text = playerData.player.PlayerBio.FirstName;
            PlayerLastNameLeft.text = playerData.player.PlayerBio.LastName;
            PlayerLastNameLeftHighlight.text = playerData.player.PlayerBio.LastName;

            // The portrait is optional. It loads as a coroutine on this component, so Unity stops
            // the load if this GameObject is deactivated or destroyed first.
            if (PlayerPortraitLeft != null)
            {
                StartCoroutine(WidgetOverlayStack.GetInstance().LogoLoader.SetPortraitAsync(PlayerPortraitLeft, playerData.player.PlayerBio.PlayerPortrait));
            }

            // For ids above 15, OVR, short name and colour come from the player's own Position1
            // rather than the slot. For example, id 20 shows the jersey number with the Position1
            // OVR, while id 7 uses the slot's own position for all three.
            if (playerData.position.id > 15)
            {
                PlayerOVRLeft.text = playerData.player.GetOverallForPosition(playerData.player.PlayerBio.Position1.id).ToString();
                PlayerOVRLeftHighlight.text = playerData.player.GetOverallForPosition(playerData.player.PlayerBio.Position1.id).ToString();
                PlayerPositionLeft.text = playerData.player.PlayerBio.Position1.shortname;

                PlayerColorLeft.color = new Color(playerData.player.PlayerBio.Position1.red / RGB_MAX, playerData.player.PlayerBio.Position1.green / RGB_MAX, playerData.player.PlayerBio.Position1.blue / RGB_MAX);
            }
            else
            {
                PlayerOVRLeft.text = playerData.player.GetOverallForPosition(playerData.position.id).ToString();
                PlayerOVRLeftHighlight.text = playerData.player.GetOverallForPosition(playerData.position.id).ToString();
                PlayerPositionLeft.text = playerData.position.shortname;

                PlayerColorLeft.color = new Color(playerData.position.red / RGB_MAX, playerData.position.green / RGB_MAX, playerData.position.blue / RGB_MAX);
            }
        }

        public void SetSecondPlayerData(TeamPlayerLink playerData)
        {
            // Showing a second player turns on the right side, switches the highlights to it and
            // hides the formation diagram before the labels are filled.
            EnableSecondPlayerData(true);
            FormationWidget.HideAll();

            if (playerData.position.id > 23)
            {
                PlayerNumberRight.text = "R";
                PlayerNumberRightHighlight.text = "R";
            }
            else
            {
                // On this side the number shown is the slot's position id rather than the jersey
                // number.
                PlayerNumberRight.text = playerData.position.id.ToString();
                PlayerNumberRightHighlight.text = playerData.position.id.ToString();
            }

            PlayerPositionRight.text = playerData.position.shortname;
            PlayerFirstNameRight.text = playerData.player.PlayerBio.FirstName;
            PlayerLastNameRight.text = playerData.player.PlayerBio.LastName;
            PlayerLastNameRightHighlight.text = playerData.player.PlayerBio.LastName;

            if (PlayerPortraitRight != null)
            {
                StartCoroutine(WidgetOverlayStack.GetInstance().LogoLoader.SetPortraitAsync(PlayerPortraitRight, playerData.player.PlayerBio.PlayerPortrait));
            }

            // Same rule as the left side: slots above 15 fall back to the player's Position1 for
            // OVR, short name and colour.
            if (playerData.position.id > 15)
            {
                PlayerOVRRight.text = playerData.player.GetOverallForPosition(playerData.player.PlayerBio.Position1.id).ToString();
                PlayerOVRRightHighlight.text = playerData.player.GetOverallForPosition(playerData.player.PlayerBio.Position1.id).ToString();
                PlayerPositionRight.text = playerData.player.PlayerBio.Position1.shortname;

                PlayerColorRight.color = new Color(playerData.player.PlayerBio.Position1.red / RGB_MAX, playerData.player.PlayerBio.Position1.green / RGB_MAX, playerData.player.PlayerBio.Position1.blue / RGB_MAX);
            }
            else
            {
                PlayerOVRRight.text = playerData.player.GetOverallForPosition(playerData.position.id).ToString();
                PlayerOVRRightHighlight.text = playerData.player.GetOverallForPosition(playerData.position.id).ToString();
                PlayerPositionRight.text = playerData.position.shortname;

                PlayerColorRight.color = new Color(playerData.position.red / RGB_MAX, playerData.position.green / RGB_MAX, playerData.position.blue / RGB_MAX);
            }
        }

        /// <summary>
        /// Toggles the right player's labels, backings and right-side widgets together. Left-side
        /// widgets get the opposite state, and the highlight styling moves to the right side when
        /// enabled and back to the left when disabled.
        /// </summary>
        public void EnableSecondPlayerData(bool enabled)
        {
            PlayerNumberRight.enabled = enabled;
            PlayerNumberRightHighlight.enabled = enabled;
            PlayerPositionRight.enabled = enabled;
            PlayerFirstNameRight.enabled = enabled;
            PlayerLastNameRight.enabled = enabled;
            PlayerColorRight.enabled = enabled;
            PlayerOVRRight.enabled = enabled;
            PlayerOVRTextRight.enabled = enabled;

            PlayerNumberBackground.enabled = enabled;
            PlayerOVRRightHighlight.enabled = enabled;
            PlayerOVRRightBackingHighlight.enabled = enabled;
            PlayerLineRight.enabled = enabled;

            PlayerOVRRightBacking.enabled = enabled;

            PlayerLastNameRightHighlight.enabled = enabled;

            // The portrait backing is toggled only when a right portrait exists, matching the null
            // check used when the portrait is loaded.
            if (PlayerPortraitRight != null)
            {
                PlayerPortraitRight.enabled = enabled;
                PlayerPortraitBackingRight.enabled = enabled;
            }

            for (int i = 0; i < RightSideWidgets.Length; i++)
            {
                RightSideWidgets[i].enabled = enabled;
            }

            for (int i = 0; i < LeftSideWidgets.Length; i++)
            {
                LeftSideWidgets[i].enabled = !enabled;
            }

            EnablePlayerPanelHighlightsLeft(!enabled);
            EnablePlayerPanelHighlightsRight(enabled);
        }

        /// <summary>
        /// Fills CaptainAndKickersPanel row by row. The loop runs over player1's statistics and
        /// indexes the labels and player2's list with the same index, so those lists need at least
        /// as many entries. Without a second player, -1 is passed for the right value, which
        /// SetStatistics treats as "hide the right bar".
        /// </summary>
        public void SetPercentageBars(TeamPlayerLink player1, TeamPlayerLink player2, SquadManagementHelper.PlayerPosition position)
        {
            List<string> statisticsLabels = new List<string>();
            SquadManagementHelper.GetPrimaryStatisticsForPosition(position, ref statisticsLabels);

            List<float> player1StatsList = new List<float>();
            SquadManagementHelper.GetPositionStatistics(player1, position, ref player1StatsList);

            if (player2 != null)
            {
                List<float> player2StatsList = new List<float>();
                SquadManagementHelper.GetPositionStatistics(player2, position, ref player2StatsList);

                for (int i = 0; i < player1StatsList.Count; i++)
                {
                    CaptainAndKickersPanel.SetStatistics(i, player1StatsList[i], player2StatsList[i], statisticsLabels[i]);
                }

                // In a comparison the second player's bars get the selected colour and the first
                // player's are greyed.
                CaptainAndKickersPanel.SetLeftBarsForegroundColor(unselectedBarColor);
                CaptainAndKickersPanel.SetRightBarsForegroundColor(selectedBarColor);
            }
            else
            {
                for (int i = 0; i < player1StatsList.Count; i++)
                {
                    CaptainAndKickersPanel.SetStatistics(i, player1StatsList[i], -1, statisticsLabels[i]);
                }
                CaptainAndKickersPanel.SetLeftBarsForegroundColor(selectedBarColor);
            }
        }

        #region Captains and kickers
        /// <summary>
        /// Handles selection on the captains and kickers screen. The bars always use Captain
        /// statistics, whatever role the event carries.
        /// </summary>
        public void OnSquadManagerShowCaptainAndKickerStats(SquadManagerSelectPlayer eventData)
        {
            ChangePositionBarLabel(eventData.Role);

            SetFirstPlayerData(eventData.Player1);
            squadManagementEditPlayerPanel.SetTeamPlayerLinkData(eventData.Player1);
            // The panel's current edit mode is applied again after the new player link is set, so
            // the mode is applied to the newly set player.
            squadManagementEditPlayerPanel.SetEditMode(squadManagementEditPlayerPanel.CurrentEditMode);

            if (eventData.Player2 != null)
            {
                // The formation's selection markers are hidden before the right side is filled.
                // SetSecondPlayerData then also enables the right side and hides the whole
                // formation.
                EnableSecondPlayerData(true);
                FormationWidget.HideSelectionMarkers();

                SetSecondPlayerData(eventData.Player2);
            }
            else
            {
                EnableSecondPlayerData(false);
                FormationWidget.ShowAll();
                // With one player, the formation diagram is shown with a marker at that player's
                // slot id.
                FormationWidget.EnableFormationMarker(eventData.Player1.position.id);
            }

            SetPercentageBars(eventData.Player1, eventData.Player2, SquadManagementHelper.PlayerPosition.Captain);
        }
        #endregion

        /// <summary>
        /// Edit-player selection always shows a single player with the formation marker, and turns
        /// editing on in the edit-player panel.
        /// </summary>
        public void OnSquadManagerEditPlayerStats(SquadManagerSelectPlayer eventData)
        {
            ChangePositionBarLabel(eventData.Role);

            EnableSecondPlayerData(false);
            FormationWidget.ShowAll();
            FormationWidget.EnableFormationMarker(eventData.Player1.position.id);

            SetFirstPlayerData(eventData.Player1);
            squadManagementEditPlayerPanel.SetTeamPlayerLinkData(eventData.Player1);
            squadManagementEditPlayerPanel.SetEditMode(squadManagementEditPlayerPanel.CurrentEditMode);
            squadManagementEditPlayerPanel.AllowEditing = true;
        }
        /// <summary>
        /// A null or empty role leaves the previous bar label unchanged.
        /// </summary>
        private void ChangePositionBarLabel(string localizedRole)
        {
            if (!string.IsNullOrEmpty(localizedRole))
                PositionBarLabel.text = localizedRole;
        }

        #region SquadManagement
        public void OnSquadManagerShowPlayerStats(SquadManagerSelectPlayer eventData)
        {
            ChangePositionBarLabel(eventData.Role);

            SetFirstPlayerData(eventData.Player1);
            squadManagementEditPlayerPanel.SetTeamPlayerLinkData(eventData.Player1);
            squadManagementEditPlayerPanel.SetEditMode(squadManagementEditPlayerPanel.CurrentEditMode);

            // The slot's short name picks which statistics and labels are compared.
            SquadManagementHelper.PlayerPosition position = SquadManagementHelper.ShortNameToEnum(eventData.Player1.position.shortname);

            // SB and R slots carry no playing position, so the player's primary Position1 is used
            // instead.
            if (position == SquadManagementHelper.PlayerPosition.SB || position == SquadManagementHelper.PlayerPosition.R)
                // Position is not set on this instance of the player link.
                // Get from player bio.
                position = SquadManagementHelper.ShortNameToEnum(eventData.Player1.player.PlayerBio.Position1.shortname);

            List<float> player1StatsList = new List<float>();
            List<float> player2StatsList = new List<float>();

            SquadManagementHelper.GetPositionStatistics(eventData.Player1, position, ref player1StatsList);

            // With no second player, a list of six zeros is used as player2's values so the shared
            // loop below can index it. This assumes a position yields at most six statistic
            // labels; the right bars are hidden afterwards anyway.
            if (eventData.Player2 == null)
            {
                List<float> statlist = new List<float>();
                statlist.Add(0);
                statlist.Add(0);
                statlist.Add(0);
                statlist.Add(0);
                statlist.Add(0);
                statlist.Add(0);

                player2StatsList = statlist;

                EnableSecondPlayerData(false);
                FormationWidget.ShowAll();
                FormationWidget.EnableFormationMarker(eventData.Player1.position.id);
            }
            else
            {
                SetSecondPlayerData(eventData.Player2);
                SquadManagementHelper.GetPositionStatistics(eventData.Player2, position, ref player2StatsList);
            }

            List<string> statisticsLabels = new List<string>();
            SquadManagementHelper.GetPrimaryStatisticsForPosition(position, ref statisticsLabels);

            // All rows are hidden first and only rows with a label are enabled again. For example,
            // four labels show rows 0–3 and leave any further rows hidden.
            SquadManagementPanel.EnableAllBars(false);
            for (int i = 0; i < statisticsLabels.Count; i++)
            {
                SquadManagementPanel.SetStatistics(i, player1StatsList[i], player2StatsList[i], statisticsLabels[i]);
                SquadManagementPanel.EnableRow(i, true);
            }

            // Right bars are hidden after the loop because EnableRow has just re-enabled both
            // sides of each used row.
            if (eventData.Player2 == null)
            {
                SquadManagementPanel.EnableRightSideBars(false);
                SquadManagementPanel.SetLeftBarsForegroundColor(selectedBarColor);
            }
            else
            {
                SquadManagementPanel.SetLeftBarsForegroundColor(unselectedBarColor);
                SquadManagementPanel.SetRightBarsForegroundColor(selectedBarColor);
            }
        }

        /// <summary>
        /// Widget groups are shown or hidden through alpha, 1 or 0, so their GameObjects stay
        /// active. Screen types without a case change nothing.
        /// </summary>
        public void EnableSquadManagementWidgets(SquadManagementViewController.ScreenType screen, bool enabled)
        {
            switch (screen)
            {
                case SquadManagementViewController.ScreenType.SquadManagement:
                    if (enabled)
                    {
                        SquadManagementWidgets.alpha = 1;
                    }
                    else
                    {
                        SquadManagementWidgets.alpha = 0;
                    }
                    break;

                case SquadManagementViewController.ScreenType.CaptainsAndKickers:
                    if (enabled)
                    {
                        CaptainAndKickersWidgets.alpha = 1;
                    }
                    else
                    {
                        CaptainAndKickersWidgets.alpha = 0;
                    }
                    break;

                case SquadManagementViewController.ScreenType.EditPlayer:
                    if (enabled)
                    {
                        EditPlayersWidgets.alpha = 1;
                    }
                    else
                    {
                        EditPlayersWidgets.alpha = 0;
                    }
                    break;
            }
        }
        #endregion

        #region Button Presses

        /// <summary>
        /// A and B reach the edit-player panel only on the EditPlayer screen. D-pad, L and R also
        /// reach it while player stats are showing.
        /// </summary>
        public void OnAButton(InputData data)
        {
            if (SquadManagementViewController.SquadManagementScreenType == SquadManagementViewController.ScreenType.EditPlayer)
            {
                squadManagementEditPlayerPanel.OnAButton(data);
            }
        }

        public void OnDPAD(InputData data)
        {
            if (SquadManagementViewController.SquadManagementScreenType == SquadManagementViewController.ScreenType.EditPlayer
                || IsShowingPlayerStats)
            {
                squadManagementEditPlayerPanel.OnDPAD(data);
            }
        }

        public void OnBButton(InputData data)
        {
            if (SquadManagementViewController.SquadManagementScreenType == SquadManagementViewController.ScreenType.EditPlayer)
            {
                squadManagementEditPlayerPanel.OnBButton(data);
            }
        }

        public void OnLButton(InputData data)
        {
            if (SquadManagementViewController.SquadManagementScreenType == SquadManagementViewController.ScreenType.EditPlayer
                || IsShowingPlayerStats)
            {
                // The toggle sound event is fired before the press is passed on, only when the
                // press is accepted.
                GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Toggle });
                squadManagementEditPlayerPanel.OnLButton(data);
            }
        }

        public void OnRButton(InputData data)
        {
            if (SquadManagementViewController.SquadManagementScreenType == SquadManagementViewController.ScreenType.EditPlayer
                 || IsShowingPlayerStats)
            {
                GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Toggle });
                squadManagementEditPlayerPanel.OnRButton(data);
            }
        }

        #endregion

        /// <summary>
        /// Called when focus is changed from the player list or other widgets on this panel
        /// </summary>
        public void InFocus(bool infocus)
        {
            // Focus is forwarded to the edit-player panel only on the EditPlayer screen.
            if (SquadManagementViewController.SquadManagementScreenType == SquadManagementViewController.ScreenType.EditPlayer)
            {
                squadManagementEditPlayerPanel.InFocus(infocus);
            }

            // Leaving focus on the captains and kickers screen resets the bar label to the
            // localized captain text, replacing whatever role a selection wrote there.
            if (SquadManagementViewController.SquadManagementScreenType == SquadManagementViewController.ScreenType.CaptainsAndKickers
               && !infocus)
            {
                PositionBarLabel.text = LocalizedTextObject.GetLocalizedText("STR_ROLES_CAPTAIN");
            }
        }

        /// <summary>
        /// On the EditPlayer screen the left side always shows its plain variants, whatever enabled
        /// is. On other screens, enabled swaps each plain label or backing for its highlight twin.
        /// </summary>
        public void EnablePlayerPanelHighlightsLeft(bool enabled)
        {
            if (SquadManagementViewController.SquadManagementScreenType == SquadManagementViewController.ScreenType.EditPlayer)
            {
                PlayerOVRLeft.gameObject.SetActive(true);
                PlayerOVRLeftHighlight.gameObject.SetActive(false);
                PlayerLastNameLeft.gameObject.SetActive(true);
                PlayerLastNameLeftHighlight.gameObject.SetActive(false);
                PlayerOVRLeftBacking.gameObject.SetActive(true);
                PlayerOVRLeftBackingHighlight.gameObject.SetActive(false);
                PlayerNumberLeft.gameObject.SetActive(true);
                PlayerNumberLeftHighlight.gameObject.SetActive(false);
            }
            else
            {
                PlayerOVRLeft.gameObject.SetActive(!enabled);
                PlayerOVRLeftHighlight.gameObject.SetActive(enabled);
                PlayerLastNameLeft.gameObject.SetActive(!enabled);
                PlayerLastNameLeftHighlight.gameObject.SetActive(enabled);
                PlayerOVRLeftBacking.gameObject.SetActive(!enabled);
                PlayerOVRLeftBackingHighlight.gameObject.SetActive(enabled);
                PlayerNumberLeft.gameObject.SetActive(!enabled);
                PlayerNumberLeftHighlight.gameObject.SetActive(enabled);
            }
        }

        /// <summary>
        /// Swaps each right-side plain element for its highlight twin. The separator line is shown
        /// only together with the highlights.
        /// </summary>
        public void EnablePlayerPanelHighlightsRight(bool enabled)
        {
            PlayerOVRRight.gameObject.SetActive(!enabled);
            PlayerOVRRightHighlight.gameObject.SetActive(enabled);
            PlayerLastNameRight.gameObject.SetActive(!enabled);
            PlayerLastNameRightHighlight.gameObject.SetActive(enabled);
            PlayerOVRRightBacking.gameObject.SetActive(!enabled);
            PlayerOVRRightBackingHighlight.gameObject.SetActive(enabled);
            PlayerLineRight.gameObject.SetActive(enabled);
            PlayerNumberRight.gameObject.SetActive(!enabled);
            PlayerNumberRightHighlight.gameObject.SetActive(enabled);
        }

        /// <summary>
        /// Delegates directly to the edit-player panel.
        /// </summary>
        public SquadManagementEditableBar GetCurrentlySelectedEditableBar()
        {
            return squadManagementEditPlayerPanel.GetCurrentlySelectedEditableBar();
        }

        /// <summary>
        /// Shows or hides the stats view over the current screen and disables editing while it is
        /// visible. The order matters on the EditPlayer screen: both calls then hit
        /// EditPlayersWidgets and the second call wins. So show = true leaves alpha 1, and show =
        /// false leaves alpha 0.
        /// </summary>
        public void ShowPlayerStatsPanel(bool show)
        {
            IsShowingPlayerStats = show;
            EnableSquadManagementWidgets(SquadManagementViewController.SquadManagementScreenType, !show);
            EnableSquadManagementWidgets(SquadManagementViewController.ScreenType.EditPlayer, show);

            squadManagementEditPlayerPanel.AllowEditing = !show;
        }
    }
}
