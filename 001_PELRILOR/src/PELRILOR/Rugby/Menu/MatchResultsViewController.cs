/*
 * Shows the results screen after a season match: the user's match in a header panel with flags,
 * score, date and stage box; a stage-specific message for each human-controlled team; and a paged
 * list of other completed matches. OnEnter resets the visuals and calls SetPanelInfo. SetPanelInfo
 * fills the header through SetMyMatch, then picks a per-stage method by GameCondition. Every stage
 * except the final ends in ResetPanelPositions, which builds gamesToDisplayList and draws the
 * first page through RefreshMatchData. Init must run before OnEnter, because it stores the
 * SeasonDataManager that the rest of the code reads. D-pad and analog input page through the
 * results with a timed lockout, and the A button leaves for the season hub or the season end
 * screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Menu
{
    public class MatchResultsViewController : ViewController
    {
        /// <summary>
        /// Alpha given to the losing team's flag, and to both flags after a draw; the winner's flag
        /// is set to 1.
        /// </summary>
        [SerializeField]
        private float LosingTeamFlagAlpha;
        [SerializeField]
        private GameObject YourMatchPanel;
        [SerializeField]
        private GameObject OtherMatchesPanel;
        /// <summary>
        /// Only the localPosition of this object is read: a final moves YourMatchPanel there, and
        /// ResetPanelPositions puts it back at the origin for every other stage.
        /// </summary>
        [SerializeField]
        private GameObject YourMatchAlternatePosition;
        [SerializeField]
        private GameObject ContinueButton;

        [SerializeField]
        private UILabel YourTeamNameLabel;
        [SerializeField]
        private UILabel Scoreabel;
        [SerializeField]
        private UILabel PoolBoxText;
        [SerializeField]
        private UISprite PoolBoxSprite;

        [SerializeField]
        private UILabel MatchDescription;
        [SerializeField]
        private UILabel MatchDate;

        // home team
        [SerializeField]
        private UILabel homeTeamNameLabel;
        [SerializeField]
        private UIWidget homeWinnerLabel;
        [SerializeField]
        private UITexture homeLogo;
        [SerializeField]
        private GameObject homeGlow;
        [SerializeField]
        private GameObject homeWinnersTrophy;

        [SerializeField]
        private UILabel AlternateMatchDescriptionHome;

        // away team
        [SerializeField]
        private UILabel awayTeamNameLabel;
        [SerializeField]
        private UIWidget awayWinnerLabel;
        [SerializeField]
        private UITexture awayLogo;
        [SerializeField]
        private GameObject awayGlow;
        [SerializeField]
        private GameObject awayWinnersTrophy;

        [SerializeField]
        private UILabel AlternateMatchDescriptionAway;

        // page arrows
        [SerializeField]
        private GameObject leftArrow;
        [SerializeField]
        private GameObject rightArrow;
        [SerializeField]
        private UILabel pageNumber;
        /// <summary>
        /// Number of pages of other results, computed in SetOtherMatchResults as a ceiling division
        /// of gamesToDisplayList.Count by ResultsPanels.Length; 0 when nothing is listed.
        /// </summary>
        private int totalMatchPages;

        /// <summary>
        /// One-based index of the page shown, kept in the range 1..totalMatchPages by NextPage and
        /// PreviousPage and reset to 1 whenever the list is rebuilt.
        /// </summary>
        private int currentPageIndex = 1;
        /// <summary>
        /// All scheduled games ordered by ascending date, rebuilt on each call to
        /// SetOtherMatchResults.
        /// </summary>
        private List<GameData> sortedGamesList = new List<GameData>();
        /// <summary>
        /// Completed games shown in the paged panels, newest first, because SetOtherMatchResults
        /// walks sortedGamesList from its end.
        /// </summary>
        private List<GameData> gamesToDisplayList = new List<GameData>();

        private SeasonDataManager seasonDataManager;
        private SeasonData season;

        /// <summary>
        /// One entry per result slot on a page, so the array length is the page size that the
        /// paging arithmetic divides by; it must hold at least one panel.
        /// </summary>
        [SerializeField]
        private MatchResultsData[] ResultsPanels;

        /// <summary>
        /// While false, page turns are ignored until inputScrollTimer counts down past zero in
        /// Update, or until OnDpad sees a fresh axis change after the timer has fallen below the
        /// tap threshold.
        /// </summary>
        private bool isReadyForInput = true;
        private float inputScrollTimer;

        public MatchResultsViewController()
        {
        }

        /// <summary>
        /// Clears the header and result slots before filling them, so nothing from a previous visit
        /// shows. Flags start fully transparent and only get a visible alpha in SetMyMatch. The
        /// loading screen is hidden only after the base transition has finished.
        /// </summary>
        public override IEnumerator OnEnter(ScreenTransitionData transitionData)
        {
            this.homeLogo.alpha = 0.0f;
            this.awayLogo.alpha = 0.0f;

            // Hide every result slot; RefreshMatchData later re-enables only the slots that get a
            // game.
            for (int index = 0; index < this.ResultsPanels.Length; ++index)
            {
                this.ResultsPanels[index].SetEnabled(false);
            }
            this.homeGlow.SetActive(false);
            this.awayGlow.SetActive(false);
            this.YourTeamNameLabel.text = string.Empty;

            // Logo atlases are loaded before SetPanelInfo asks the logo loader for flags; OnExit
            // unloads them again.
            WidgetOverlayStack.GetInstance().LogoLoader.LoadLogoAtlases();

            // The current game data is handed to the season manager unless the screen was reached
            // from the SeasonHub screen.
            if (transitionData.previousScreenID != RUGBY_SCREENS.SeasonHub)
            {
                this.seasonDataManager.UpdateUserPlayedMatch(GameManager.GetInstance().GetGameData());
            }

            this.SetPanelInfo();

            yield return WidgetOverlayStack.GetInstance().StartCoroutine(base.OnEnter(transitionData));

            StaticLoadingScreen.SetVisible(false);
        }

        /// <summary>
        /// Unloads the logo atlases, waits for the base exit transition, then calls OnDestroy
        /// directly so that the two header flags are released at the end of the exit.
        /// </summary>
        public override IEnumerator OnExit()
        {
            WidgetOverlayStack.GetInstance().LogoLoader.UnloadLogoAtlases();

            yield return WidgetOverlayStack.GetInstance().StartCoroutine(base.OnExit());
            this.OnDestroy();
        }

        /// <summary>
        /// Releases the home and away flag textures. The Exists check keeps the code from calling
        /// GetInstance when the overlay stack is no longer there.
        /// </summary>
        void OnDestroy()
        {
            if (WidgetOverlayStack.Exists())
            {
                WidgetOverlayStack.GetInstance().LogoLoader.UnLoadLogo(homeLogo);
                WidgetOverlayStack.GetInstance().LogoLoader.UnLoadLogo(awayLogo);
            }
        }

        /// <summary>
        /// Binds the A button to leaving the screen, and both the d-pad and the first analog stick
        /// to OnDpad paging. It also caches the season manager, which OnEnter and every panel
        /// method dereference, so Init has to complete before OnEnter runs.
        /// </summary>
        override public IEnumerator Init()
        {
            Widget widget = this.GetComponent<Widget>();
            widget.RegisterAction(InputType.aButton, new System.Action<InputData>(this.ToSeasonHub));
            widget.RegisterAction(InputType.dPad, new System.Action<InputData>(this.OnDpad));
            widget.RegisterAction(InputType.analogStickOne, new System.Action<InputData>(this.OnDpad));
            this.seasonDataManager = SeasonDataManager.GetInstance();
            yield break;
        }

        /// <summary>
        /// SimToUserMatch(false) runs before the game data is read. SetMyMatch runs before the
        /// stage method, because the stage methods override some of its state: the final hides the
        /// winner labels and glows, and the other stages hide both trophies in ResetPanelPositions.
        /// Nothing is drawn when GameManager returns no game data.
        /// </summary>
        private void SetPanelInfo()
        {
            seasonDataManager.SimToUserMatch(false);
            GameData data = GameManager.GetInstance().GetGameData();
            if (data != null)
            {
                SetMyMatch(data);
                switch (data.GameCondition)
                {
                    case GameData.GameType.FINAL:
                        SetPanelInfoForFinal(data);
                        break;
                    case GameData.GameType.QUARTER_FINAL:
                        SetPanelInfoForQuarterFinal(data);
                        break;
                    case GameData.GameType.SEMI_FINAL:
                        // Only the semi-final needs to know whether the season has a bronze final,
                        // since that changes the text shown to the losing side.
                        bool bronzeFinal = seasonDataManager.GetSeasonData().HasBronzeFinal;
                        SetPanelInfoForSemiFinal(data, bronzeFinal);
                        break;
                    case GameData.GameType.BRONZE_FINAL:
                        SetPanelInfoForBronzeFinal(data);
                        break;
                    default:
                        SetPanelInfoForSeasonMatch(data);
                        break;
                }
            }
        }

        /// <summary>
        /// Finals show no other results. The user's panel moves to the alternate position, the
        /// other-matches panel is hidden, and ResetPanelPositions is not called, so the paging
        /// state is not rebuilt here. Glows and winner labels are turned off so that only the
        /// trophy set by SetMyMatch marks the winner.
        /// </summary>
        private void SetPanelInfoForFinal(GameData data)
        {
            YourMatchPanel.transform.localPosition = YourMatchAlternatePosition.transform.localPosition;
            OtherMatchesPanel.SetActive(false);
            homeGlow.SetActive(false);
            awayGlow.SetActive(false);
            homeWinnerLabel.gameObject.SetActive(false);
            awayWinnerLabel.gameObject.SetActive(false);

            // With two human teams, each side gets its own line: the winner's side a won-the-final
            // message and the other side the lost-final message, both upper-cased.
            if (data.AreBothTeamsHumanControlled())
            {
                YourTeamNameLabel.text = string.Empty;
                if (data.GetWinningTeam() == data.HomeTeam)
                {
                    AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_HAS_WON_THE_FINALS", data.HomeTeam.GetTeamName()).ToUpper();
                    AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_ELIM_FINAL_HUMAN_LOST", data.GetLosingTeam().GetTeamName()).ToUpper();
                }
                else
                {
                    AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_HAS_WON_THE_FINALS", data.AwayTeam.GetTeamName()).ToUpper();
                    AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_ELIM_FINAL_HUMAN_LOST", data.GetLosingTeam().GetTeamName()).ToUpper();
                }
                MatchDescription.gameObject.SetActive(false);
                AlternateMatchDescriptionHome.gameObject.SetActive(true);
                AlternateMatchDescriptionAway.gameObject.SetActive(true);
            }
            else
            {
                // With one human team, only that team's side gets a message, chosen by whether it
                // won, and the opposite side is blanked. The single MatchDescription label is
                // hidden in favour of the two side labels.
                YourTeamNameLabel.text = string.Empty;
                if (data.IsHomeTeamHumanControlled)
                {
                    if (data.GetWinningTeam() == data.HomeTeam)
                    {
                        AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_HAS_WON_THE_FINALS", data.GetWinningTeam().GetTeamName()).ToUpper();
                        AlternateMatchDescriptionAway.text = string.Empty;
                    }
                    else
                    {
                        AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_ELIM_FINAL_HUMAN_LOST", data.GetLosingTeam().GetTeamName()).ToUpper();
                        AlternateMatchDescriptionAway.text = string.Empty;
                    }
                }
                else if (data.IsAwayTeamHumanControlled)
                {
                    if (data.GetWinningTeam() == data.AwayTeam)
                    {
                        AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_HAS_WON_THE_FINALS", data.GetWinningTeam().GetTeamName()).ToUpper();
                        AlternateMatchDescriptionHome.text = string.Empty;
                    }
                    else
                    {
                        AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_ELIM_FINAL_HUMAN_LOST", data.GetLosingTeam().GetTeamName()).ToUpper();
                        AlternateMatchDescriptionHome.text = string.Empty;
                    }
                }
                MatchDescription.gameObject.SetActive(false);
                AlternateMatchDescriptionHome.gameObject.SetActive(true);
                AlternateMatchDescriptionAway.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// A null winning team is treated as a draw: only MatchDescription shows the localized draw
        /// text. Otherwise each human side gets a progress or eliminated line, as in the final.
        /// Every path ends in ResetPanelPositions, which restores the layout and fills the other
        /// results.
        /// </summary>
        private void SetPanelInfoForQuarterFinal(GameData data)
        {
            if (data.GetWinningTeam() != null)
            {
                if (data.AreBothTeamsHumanControlled())
                {
                    YourTeamNameLabel.text = string.Empty;
                    if (data.GetWinningTeam() == data.HomeTeam)
                    {
                        AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_PROGRESS", data.GetWinningTeam().GetTeamName()).ToUpper();
                        AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_ELIM_HUMAN_TEAM", data.GetLosingTeam().GetTeamName()).ToUpper();
                    }
                    else
                    {
                        AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_PROGRESS", data.GetWinningTeam().GetTeamName()).ToUpper();
                        AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_ELIM_HUMAN_TEAM", data.GetLosingTeam().GetTeamName()).ToUpper();
                    }

                    MatchDescription.gameObject.SetActive(false);
                    AlternateMatchDescriptionHome.gameObject.SetActive(true);
                    AlternateMatchDescriptionAway.gameObject.SetActive(true);
                }
                else
                {
                    YourTeamNameLabel.text = string.Empty;
                    if (data.IsHomeTeamHumanControlled)
                    {
                        if (data.GetWinningTeam() == data.HomeTeam)
                        {
                            AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_PROGRESS", data.GetWinningTeam().GetTeamName()).ToUpper();
                            AlternateMatchDescriptionAway.text = string.Empty;
                        }
                        else
                        {
                            AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_ELIM_HUMAN_TEAM", data.GetLosingTeam().GetTeamName()).ToUpper();
                            AlternateMatchDescriptionAway.text = string.Empty;
                        }
                    }
                    else if (data.IsAwayTeamHumanControlled)
                    {
                        if (data.GetWinningTeam() == data.AwayTeam)
                        {
                            AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_PROGRESS", data.GetWinningTeam().GetTeamName()).ToUpper();
                            AlternateMatchDescriptionHome.text = string.Empty;
                        }
                        else
                        {
                            AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_ELIM_HUMAN_TEAM", data.GetLosingTeam().GetTeamName()).ToUpper();
                            AlternateMatchDescriptionHome.text = string.Empty;
                        }
                    }
                    MatchDescription.gameObject.SetActive(false);
                    AlternateMatchDescriptionHome.gameObject.SetActive(true);
                    AlternateMatchDescriptionAway.gameObject.SetActive(true);
                }
            }
            else
            {
                MatchDescription.text = LocalizedTextObject.GetLocalizedText("STR_DRAW").ToUpper();
                MatchDescription.gameObject.SetActive(true);
                AlternateMatchDescriptionHome.gameObject.SetActive(false);
                AlternateMatchDescriptionAway.gameObject.SetActive(false);
            }
            ResetPanelPositions(data);
        }

        /// <summary>
        /// Picks the text key for a human team that lost a semi-final: with a bronze final it
        /// qualifies for that match, otherwise it is eliminated.
        /// </summary>
        private string GetLostSemiString(bool bronzeFinal)
        {
            if (bronzeFinal)
            {
                return "STR_RWC_POPUP_BRONZE_FINAL_HUMAN_QUALIFY";
            }
            return "STR_TOURN_POPUP_ELIM_HUMAN_TEAM";
        }

        /// <summary>
        /// Same layout rules as the quarter-final: a null winner shows the draw text, and otherwise
        /// the winner's side gets a final-qualify message. The loser's message comes from
        /// GetLostSemiString, so it depends on whether the season has a bronze final.
        /// </summary>
        private void SetPanelInfoForSemiFinal(GameData data, bool bronzeFinal)
        {
            if (data.GetWinningTeam() != null)
            {
                if (data.AreBothTeamsHumanControlled())
                {
                    YourTeamNameLabel.text = string.Empty;
                    if (data.GetWinningTeam() == data.HomeTeam)
                    {
                        AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_RWC_POPUP_FINAL_HUMAN_QUALIFY", data.GetWinningTeam().GetTeamName()).ToUpper();
                        AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText(GetLostSemiString(bronzeFinal), data.GetLosingTeam().GetTeamName()).ToUpper();
                    }
                    else
                    {
                        AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_RWC_POPUP_FINAL_HUMAN_QUALIFY", data.GetWinningTeam().GetTeamName()).ToUpper();
                        AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText(GetLostSemiString(bronzeFinal), data.GetLosingTeam().GetTeamName()).ToUpper();
                    }
                    MatchDescription.gameObject.SetActive(false);
                    AlternateMatchDescriptionHome.gameObject.SetActive(true);
                    AlternateMatchDescriptionAway.gameObject.SetActive(true);
                }
                else
                {
                    YourTeamNameLabel.text = string.Empty;
                    if (data.IsHomeTeamHumanControlled)
                    {
                        if (data.GetWinningTeam() == data.HomeTeam)
                        {
                            AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_RWC_POPUP_FINAL_HUMAN_QUALIFY", data.GetWinningTeam().GetTeamName()).ToUpper();
                            AlternateMatchDescriptionAway.text = string.Empty;
                        }
                        else
                        {
                            AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText(GetLostSemiString(bronzeFinal), data.GetLosingTeam().GetTeamName()).ToUpper();
                            AlternateMatchDescriptionAway.text = string.Empty;
                        }
                    }
                    else if (data.IsAwayTeamHumanControlled)
                    {
                        if (data.GetWinningTeam() == data.AwayTeam)
                        {
                            AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_RWC_POPUP_FINAL_HUMAN_QUALIFY", data.GetWinningTeam().GetTeamName()).ToUpper();
                            AlternateMatchDescriptionHome.text = string.Empty;
                        }
                        else
                        {
                            AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText(GetLostSemiString(bronzeFinal), data.GetLosingTeam().GetTeamName()).ToUpper();
                            AlternateMatchDescriptionHome.text = string.Empty;
                        }
                    }
                    MatchDescription.gameObject.SetActive(false);
                    AlternateMatchDescriptionHome.gameObject.SetActive(true);
                    AlternateMatchDescriptionAway.gameObject.SetActive(true);
                }
            }
            else
            {
                MatchDescription.text = LocalizedTextObject.GetLocalizedText("STR_DRAW").ToUpper();
                MatchDescription.gameObject.SetActive(true);
                AlternateMatchDescriptionHome.gameObject.SetActive(false);
                AlternateMatchDescriptionAway.gameObject.SetActive(false);
            }
            ResetPanelPositions(data);
        }

        /// <summary>
        /// Bronze-final texts follow the same pattern: a won or lost message on each human side,
        /// the draw text when there is no winner, then ResetPanelPositions.
        /// </summary>
        private void SetPanelInfoForBronzeFinal(GameData data)
        {
            if (data.GetWinningTeam() != null)
            {
                if (data.AreBothTeamsHumanControlled())
                {
                    YourTeamNameLabel.text = string.Empty;
                    if (data.GetWinningTeam() == data.HomeTeam)
                    {
                        AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_RWC_POPUP_BRONZE_FINAL_HUMAN_WON", data.GetWinningTeam().GetTeamName()).ToUpper();
                        AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_RWC_POPUP_BRONZE_FINAL_HUMAN_LOST", data.GetLosingTeam().GetTeamName()).ToUpper();
                    }
                    else
                    {
                        AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_RWC_POPUP_BRONZE_FINAL_HUMAN_WON", data.GetWinningTeam().GetTeamName()).ToUpper();
                        AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_RWC_POPUP_BRONZE_FINAL_HUMAN_LOST", data.GetLosingTeam().GetTeamName()).ToUpper();
                    }
                    MatchDescription.gameObject.SetActive(false);
                    AlternateMatchDescriptionHome.gameObject.SetActive(true);
                    AlternateMatchDescriptionAway.gameObject.SetActive(true);
                }
                else
                {
                    YourTeamNameLabel.text = string.Empty;
                    if (data.IsHomeTeamHumanControlled)
                    {
                        if (data.GetWinningTeam() == data.HomeTeam)
                        {
                            AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_RWC_POPUP_BRONZE_FINAL_HUMAN_WON", data.GetWinningTeam().GetTeamName()).ToUpper();
                            AlternateMatchDescriptionAway.text = string.Empty;
                        }
                        else
                        {
                            AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_RWC_POPUP_BRONZE_FINAL_HUMAN_LOST", data.GetLosingTeam().GetTeamName()).ToUpper();
                            AlternateMatchDescriptionAway.text = string.Empty;
                        }
                    }
                    else if (data.IsAwayTeamHumanControlled)
                    {
                        if (data.GetWinningTeam() == data.AwayTeam)
                        {
                            AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_RWC_POPUP_BRONZE_FINAL_HUMAN_WON", data.GetWinningTeam().GetTeamName()).ToUpper();
                            AlternateMatchDescriptionHome.text = string.Empty;
                        }
                        else
                        {
                            AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_RWC_POPUP_BRONZE_FINAL_HUMAN_LOST", data.GetLosingTeam().GetTeamName()).ToUpper();
                            AlternateMatchDescriptionHome.text = string.Empty;
                        }
                    }
                    MatchDescription.gameObject.SetActive(false);
                    AlternateMatchDescriptionHome.gameObject.SetActive(true);
                    AlternateMatchDescriptionAway.gameObject.SetActive(true);
                }
            }
            else
            {
                MatchDescription.text = LocalizedTextObject.GetLocalizedText("STR_DRAW").ToUpper();
                MatchDescription.gameObject.SetActive(true);
                AlternateMatchDescriptionHome.gameObject.SetActive(false);
                AlternateMatchDescriptionAway.gameObject.SetActive(false);
            }
            ResetPanelPositions(data);
        }

        /// <summary>
        /// Default stage handler. During playoffs it shows progress or elimination per human side.
        /// Outside playoffs a draw shows MatchDescription with the draw text, and a decided match
        /// hides all three description labels, leaving only the header flags, glow and winner
        /// label.
        /// </summary>
        private void SetPanelInfoForSeasonMatch(GameData data)
        {
            if (seasonDataManager.IsInPlayoffs())
            {
                // With two human teams the texts are chosen by comparing the winning team with
                // HomeTeam; any other result, including a null winner, takes the away-wins branch.
                if (data.AreBothTeamsHumanControlled())
                {
                    YourTeamNameLabel.text = string.Empty;
                    if (data.GetWinningTeam() == data.HomeTeam)
                    {
                        AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_PROGRESS", data.GetWinningTeam().GetTeamName()).ToUpper();
                        AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_ELIM_HUMAN_TEAM", data.GetLosingTeam().GetTeamName()).ToUpper();
                    }
                    else
                    {
                        AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_PROGRESS", data.GetWinningTeam().GetTeamName()).ToUpper();
                        AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_ELIM_HUMAN_TEAM", data.GetLosingTeam().GetTeamName()).ToUpper();
                    }
                    MatchDescription.gameObject.SetActive(false);
                    AlternateMatchDescriptionHome.gameObject.SetActive(true);
                    AlternateMatchDescriptionAway.gameObject.SetActive(true);
                }
                else
                {
                    YourTeamNameLabel.text = string.Empty;
                    // With one human team the text follows IsHumanPlayerEliminated, which checks
                    // whether the user has a further playoff match, not this game's winner.
                    if (!IsHumanPlayerEliminated())
                    {
                        if (data.IsHomeTeamHumanControlled)
                        {
                            AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_PROGRESS", data.HomeTeam.GetTeamName()).ToUpper();
                            AlternateMatchDescriptionAway.text = string.Empty;
                        }
                        else if (data.IsAwayTeamHumanControlled)
                        {
                            AlternateMatchDescriptionHome.text = string.Empty;
                            AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_PROGRESS", data.AwayTeam.GetTeamName()).ToUpper();
                        }
                    }
                    else
                    {
                        if (data.IsHomeTeamHumanControlled)
                        {
                            AlternateMatchDescriptionHome.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_ELIM_HUMAN_TEAM", data.HomeTeam.GetTeamName()).ToUpper();
                            AlternateMatchDescriptionAway.text = string.Empty;
                        }
                        else if (data.IsAwayTeamHumanControlled)
                        {
                            AlternateMatchDescriptionHome.text = string.Empty;
                            AlternateMatchDescriptionAway.text = LocalizedTextObject.GetLocalizedText("STR_TOURN_POPUP_ELIM_HUMAN_TEAM", data.AwayTeam.GetTeamName()).ToUpper();
                        }
                    }
                    MatchDescription.gameObject.SetActive(false);
                    AlternateMatchDescriptionHome.gameObject.SetActive(true);
                    AlternateMatchDescriptionAway.gameObject.SetActive(true);
                }
            }
            else if (data.GetWinningTeam() == null)
            {
                MatchDescription.text = LocalizedTextObject.GetLocalizedText("STR_DRAW").ToUpper();
                MatchDescription.gameObject.SetActive(true);
                AlternateMatchDescriptionHome.gameObject.SetActive(false);
                AlternateMatchDescriptionAway.gameObject.SetActive(false);
            }
            else
            {
                MatchDescription.gameObject.SetActive(false);
                AlternateMatchDescriptionHome.gameObject.SetActive(false);
                AlternateMatchDescriptionAway.gameObject.SetActive(false);
            }
            ResetPanelPositions(data);
        }

        /// <summary>
        /// Undoes the final's layout change: the user's panel returns to the origin and the
        /// other-matches panel is shown again. Both trophies are hidden because only finals use
        /// them. The other results and paging are then rebuilt from the season schedule.
        /// </summary>
        private void ResetPanelPositions(GameData data)
        {
            OtherMatchesPanel.SetActive(true);
            homeWinnersTrophy.SetActive(false);
            awayWinnersTrophy.SetActive(false);
            YourMatchPanel.transform.localPosition = Vector3.zero;

            SetOtherMatchResults(data);
        }

        /// <summary>
        /// Fills the header for the user's match. Flags are requested from the logo loader with no
        /// completion callback. The score reads home-away, for example "24-17", and the date reads
        /// as the day followed by the month text from FilteredFixtures.ConvertMonth. Knockout
        /// stages get a fixed stage label and colour. Other games show the pool of the home team.
        /// </summary>
        private void SetMyMatch(GameData data)
        {
            if (data != null)
            {
                WidgetOverlayStack.GetInstance().LogoLoader.LoadLogo(homeLogo, data.HomeTeam.AssetName, LogoLoaderAction.LogoType.LeftFlag, null);
                WidgetOverlayStack.GetInstance().LogoLoader.LoadLogo(awayLogo, data.AwayTeam.AssetName, LogoLoaderAction.LogoType.RightFlag, null);

                homeTeamNameLabel.text = data.HomeTeam.GetTeamName();
                awayTeamNameLabel.text = data.AwayTeam.GetTeamName();
                Scoreabel.text = data.HomeScore + "-" + data.AwayScore;
                MatchDate.text = data.Date.Day + " " + FilteredFixtures.ConvertMonth(data.Date.Month);

                switch (data.GameCondition)
                {
                    case GameData.GameType.FINAL:
                        PoolBoxText.text = LocalizedTextObject.GetLocalizedText("STR_FINAL").ToUpper();
                        PoolBoxSprite.color = WorldCupColors.PoolFinalColor;
                        break;
                    case GameData.GameType.QUARTER_FINAL:
                        PoolBoxText.text = LocalizedTextObject.GetLocalizedText("STR_QUARTER_FINAL").ToUpper();
                        PoolBoxSprite.color = WorldCupColors.PoolQuarterColor;
                        break;
                    case GameData.GameType.SEMI_FINAL:
                        PoolBoxText.text = LocalizedTextObject.GetLocalizedText("STR_SEMI_FINAL").ToUpper();
                        PoolBoxSprite.color = WorldCupColors.PoolSemiColor;
                        break;
                    case GameData.GameType.BRONZE_FINAL:
                        PoolBoxText.text = LocalizedTextObject.GetLocalizedText("STR_BRONZE_FINAL").ToUpper();
                        PoolBoxSprite.color = WorldCupColors.PoolBronzeColor;
                        break;
                    default:
                        // The local season variable here is separate from the field of the same
                        // name. If no season manager instance is returned, the pool box keeps its
                        // previous text and colour.
                        SeasonDataManager manager = SeasonDataManager.GetInstance();
                        if (manager != null)
                        {
                            SeasonData season = manager.GetSeasonData();

                            char pool = season.GetPoolLetterForTeam(data.HomeTeam.Name);
                            PoolBoxText.text = LocalizedTextObject.GetLocalizedText("STR_POOL", pool.ToString()).ToUpper();
                            PoolBoxSprite.color = WorldCupColors.GetColorFromPoolLetter(pool);
                        }
                        break;
                }

                // The winner gets full alpha and the loser gets LosingTeamFlagAlpha. A final marks
                // the winner with a trophy only; other stages use the glow plus the winner label.
                if (data.GetWinningTeam() == data.HomeTeam)
                {
                    homeWinnerLabel.gameObject.SetActive(true);
                    awayWinnerLabel.gameObject.SetActive(false);

                    homeLogo.alpha = 1.0f;
                    awayLogo.alpha = LosingTeamFlagAlpha;

                    if (data.GameCondition == GameData.GameType.FINAL)
                    {
                        homeGlow.SetActive(false);
                        awayGlow.SetActive(false);
                        homeWinnersTrophy.SetActive(true);
                        awayWinnersTrophy.SetActive(false);
                        homeWinnerLabel.gameObject.SetActive(false);
                        awayWinnerLabel.gameObject.SetActive(false);
                    }
                    else
                    {
                        homeGlow.SetActive(true);
                        awayGlow.SetActive(false);
                        homeWinnersTrophy.SetActive(false);
                        awayWinnersTrophy.SetActive(false);
                    }
                }
                else if (data.GetWinningTeam() == data.AwayTeam)
                {
                    homeWinnerLabel.gameObject.SetActive(false);
                    awayWinnerLabel.gameObject.SetActive(true);

                    homeLogo.alpha = LosingTeamFlagAlpha;
                    awayLogo.alpha = 1.0f;

                    if (data.GameCondition == GameData.GameType.FINAL)
                    {
                        homeGlow.SetActive(false);
                        awayGlow.SetActive(false);
                        homeWinnersTrophy.SetActive(false);
                        awayWinnersTrophy.SetActive(true);
                        homeWinnerLabel.gameObject.SetActive(false);
                        awayWinnerLabel.gameObject.SetActive(false);
                    }
                    else
                    {
                        homeGlow.SetActive(false);
                        awayGlow.SetActive(true);
                        homeWinnersTrophy.SetActive(false);
                        awayWinnersTrophy.SetActive(false);
                    }
                }
                else
                {
                    homeWinnerLabel.gameObject.SetActive(false);
                    awayWinnerLabel.gameObject.SetActive(false);

                    homeLogo.alpha = LosingTeamFlagAlpha;
                    awayLogo.alpha = LosingTeamFlagAlpha;

                    homeGlow.SetActive(false);
                    awayGlow.SetActive(false);

                    homeWinnersTrophy.SetActive(false);
                    awayWinnersTrophy.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Rebuilds the list of other completed matches and resets paging to page 1. Games are
        /// taken newest first from the date-sorted schedule. A game qualifies only when it is
        /// completed, is not the user's match and is dated strictly after it, so games on the same
        /// date are left out. Nothing is rebuilt when there is no season manager.
        /// </summary>
        private void SetOtherMatchResults(GameData data)
        {
            if (seasonDataManager != null)
            {
                List<GameData> list = seasonDataManager.GetScheduledGameList();
                sortedGamesList = list.OrderBy(x => x.Date).ToList();

                gamesToDisplayList = new List<GameData>();

                if (sortedGamesList.Count > 0)
                {
                    // Walking backward over the ascending sort puts the newest games first in
                    // gamesToDisplayList; the Contains check keeps a game object from being added
                    // twice.
                    for (int index = sortedGamesList.Count - 1; index >= 0; index--)
                    {
                        if (sortedGamesList[index].Completed && !gamesToDisplayList.Contains(sortedGamesList[index]) && sortedGamesList[index] != data)
                        {
                            if (data == null)
                            {
                                gamesToDisplayList.Add(sortedGamesList[index]);
                            }
                            else if (sortedGamesList[index].Date > data.Date)
                            {
                                gamesToDisplayList.Add(sortedGamesList[index]);
                            }
                        }
                    }
                }

                // Ceiling division: with 4 panels and 10 games, 10 / 4 = 2 and the remainder 2
                // adds a page, giving 3. With 0 games the result is 0 pages.
                totalMatchPages = gamesToDisplayList.Count / ResultsPanels.Length;
                currentPageIndex = 1;

                if ((gamesToDisplayList.Count) % ResultsPanels.Length > 0)
                {
                    totalMatchPages++;
                }

                // With a single page or none, both arrows and the page number are hidden. With
                // more pages, the label starts at "1/N" and only the right arrow shows, since page
                // 1 has nothing before it.
                if (totalMatchPages <= 1)
                {
                    leftArrow.SetActive(false);
                    rightArrow.SetActive(false);
                    pageNumber.gameObject.SetActive(false);
                }
                else
                {
                    pageNumber.text = currentPageIndex + "/" + totalMatchPages;
                    leftArrow.SetActive(false);
                    rightArrow.SetActive(true);
                }

                RefreshMatchData();
            }
        }

        /// <summary>
        /// Fills each slot i with game number i + (currentPageIndex - 1) * ResultsPanels.Length.
        /// For example, with 4 panels on page 2, slots 0 to 3 show games 4 to 7; with only 6 games,
        /// slots 2 and 3 (indices 6 and 7) are disabled. Null entries also disable their slot.
        /// </summary>
        private void RefreshMatchData()
        {
            for (int i = 0; i < ResultsPanels.Length; ++i)
            {
                int j = i + (currentPageIndex - 1) * ResultsPanels.Length;
                if (gamesToDisplayList.Count > i)
                {
                    if (j < gamesToDisplayList.Count)
                    {
                        GameData data = gamesToDisplayList[i + (currentPageIndex - 1) * ResultsPanels.Length];
                        if (data != null)
                        {
                            ResultsPanels[i].SetHomeTeam(data.HomeTeam.GetTeamName());
                            ResultsPanels[i].SetAwayTeam(data.AwayTeam.GetTeamName());
                            ResultsPanels[i].SetHomeLogo(data.HomeTeam.AssetName);
                            ResultsPanels[i].SetAwayLogo(data.AwayTeam.AssetName);
                            ResultsPanels[i].SetResult(data.HomeScore + "-" + data.AwayScore);
                            ResultsPanels[i].SetDate(data.Date.Day + " " + FilteredFixtures.ConvertMonth(data.Date.Month));

                            // The pool label first comes from the home team's pool letter; letters
                            // other than A to D leave the slot's pool label as it was.
                            char pool = seasonDataManager.GetSeasonData().GetPoolLetterForTeam(data.HomeTeam.Name);
                            switch (pool)
                            {
                                case 'A':
                                    ResultsPanels[i].SetPool(LocalizedTextObject.GetLocalizedText("STR_POOL", "A").ToUpper(), WorldCupColors.PoolAColor);
                                    break;
                                case 'B':
                                    ResultsPanels[i].SetPool(LocalizedTextObject.GetLocalizedText("STR_POOL", "B").ToUpper(), WorldCupColors.PoolBColor);
                                    break;
                                case 'C':
                                    ResultsPanels[i].SetPool(LocalizedTextObject.GetLocalizedText("STR_POOL", "C").ToUpper(), WorldCupColors.PoolCColor);
                                    break;
                                case 'D':
                                    ResultsPanels[i].SetPool(LocalizedTextObject.GetLocalizedText("STR_POOL", "D").ToUpper(), WorldCupColors.PoolDColor);
                                    break;
                            }

                            // For knockout games the stage label and colour then replace the pool
                            // label set just above.
                            switch (data.GameCondition)
                            {
                                case GameData.GameType.FINAL:
                                    ResultsPanels[i].SetPool(LocalizedTextObject.GetLocalizedText("STR_FINAL").ToUpper(), WorldCupColors.PoolFinalColor);
                                    break;
                                case GameData.GameType.BRONZE_FINAL:
                                    ResultsPanels[i].SetPool(LocalizedTextObject.GetLocalizedText("STR_BRONZE_FINAL").ToUpper(), WorldCupColors.PoolBronzeColor);
                                    break;
                                case GameData.GameType.SEMI_FINAL:
                                    ResultsPanels[i].SetPool(LocalizedTextObject.GetLocalizedText("STR_SEMI_FINAL").ToUpper(), WorldCupColors.PoolSemiColor);
                                    break;
                                case GameData.GameType.QUARTER_FINAL:
                                    ResultsPanels[i].SetPool(LocalizedTextObject.GetLocalizedText("STR_QUARTER_FINAL").ToUpper(), WorldCupColors.PoolQuarterColor);
                                    break;
                            }
                            ResultsPanels[i].SetEnabled(true);
                        }
                        else
                        {
                            ResultsPanels[i].SetEnabled(false);
                        }
                    }
                    else
                    {
                        ResultsPanels[i].SetEnabled(false);
                    }
                }
                else
                {
                    ResultsPanels[i].SetEnabled(false);
                }
            }
        }

        /// <summary>
        /// Counts down the paging lockout each frame and re-enables input once the timer goes below
        /// zero. It also shows the continue button only while the loading screen is not blocking
        /// input, touching the button only when its active state has to change.
        /// </summary>
        public void Update()
        {
            float deltaTime = Time.deltaTime;
            if (!isReadyForInput)
            {
                inputScrollTimer -= deltaTime;
                if (inputScrollTimer < 0.0f)
                {
                    isReadyForInput = true;
                }
            }

            if (!StaticLoadingScreen.ShouldLoadingBlockInput())
            {
                if (this.ContinueButton != null && !this.ContinueButton.activeSelf)
                {
                    this.ContinueButton.SetActive(true);
                }
            }
            else
            {
                if (this.ContinueButton != null && this.ContinueButton.activeSelf)
                {
                    this.ContinueButton.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Ignored while loading blocks input. After a page turn the timer starts at
        /// SCROLL_TIME_HOLD; a new axis change once the timer has dropped below SCROLL_TIME_TAP
        /// lifts the lockout early, while a held stick waits for Update. A negative x axis pages
        /// back, a positive one pages forward, and zero does nothing.
        /// </summary>
        private void OnDpad(InputData data)
        {
            if (StaticLoadingScreen.ShouldLoadingBlockInput())
            {
                return;
            }

            if (data.HasAxisChanged() && inputScrollTimer < WidgetPanel.SCROLL_TIME_TAP)
            {
                isReadyForInput = true;
            }

            if (!isReadyForInput)
            {
                return;
            }

            if (data.axis.x < 0.0f)
            {
                PreviousPage(data);
            }
            else if (data.axis.x > 0.0f)
            {
                NextPage(data);
            }
        }

        /// <summary>
        /// Turns forward only when there is more than one page and the current one is not the last.
        /// It redraws the slots, hides the right arrow on the last page, shows the left arrow,
        /// updates the "current/total" label and starts the hold lockout.
        /// </summary>
        private void NextPage(InputData data)
        {
            if (totalMatchPages > 1)
            {
                if (currentPageIndex < totalMatchPages)
                {
                    currentPageIndex++;
                    RefreshMatchData();

                    if (currentPageIndex == totalMatchPages)
                    {
                        rightArrow.SetActive(false);
                    }
                    leftArrow.SetActive(true);

                    pageNumber.text = currentPageIndex + "/" + totalMatchPages;

                    isReadyForInput = false;
                    inputScrollTimer = WidgetPanel.SCROLL_TIME_HOLD;
                }
            }
        }

        /// <summary>
        /// Mirror of NextPage: moves back unless already on page 1, hides the left arrow on
        /// reaching page 1, shows the right arrow, updates the label and starts the hold lockout.
        /// </summary>
        private void PreviousPage(InputData data)
        {
            if (totalMatchPages > 1)
            {
                if (currentPageIndex > 1)
                {
                    currentPageIndex--;
                    RefreshMatchData();

                    if (currentPageIndex == 1)
                    {
                        leftArrow.SetActive(false);
                    }
                    rightArrow.SetActive(true);

                    pageNumber.text = currentPageIndex + "/" + totalMatchPages;

                    isReadyForInput = false;
                    inputScrollTimer = WidgetPanel.SCROLL_TIME_HOLD;
                }
            }
        }

        /// <summary>
        /// Leaves the screen on the A button unless loading blocks input. The season end screen
        /// replaces the hub and this screen when no valid next match exists, the season is over or
        /// nothing has been played, and there is no post-season. It also does so when the
        /// post-season has ended or the user is out of the playoffs. Otherwise the screen returns
        /// to the season hub.
        /// </summary>
        private void ToSeasonHub(InputData data)
        {
            if (StaticLoadingScreen.ShouldLoadingBlockInput())
            {
                return;
            }

            WidgetOverlayStack instance = WidgetOverlayStack.GetInstance();
            GameData nextGame = seasonDataManager.FindNextMatch();
            GameData lastPlayed = seasonDataManager.GetLastGamePlayed();

            // A next match with a missing team counts the same as no next match.
            if (nextGame == null || nextGame.AwayTeam == null || nextGame.HomeTeam == null)
            {
                if (seasonDataManager.IsEndOfSeason() || lastPlayed == null)
                {
                    if (!seasonDataManager.HasPostSeason())
                    {
                        instance.StartCoroutine(instance.PushPanel(RUGBY_SCREENS.SeasonHubEnd, null));
                        instance.PopPanel(RUGBY_SCREENS.SeasonHub);
                        instance.PopPanel(RUGBY_SCREENS.MatchResults);
                        return;
                    }
                }
            }

            // This check also runs when the block above did not return, for example when a
            // post-season exists.
            if (seasonDataManager.IsEndOfPostSeason() || IsHumanPlayerEliminated())
            {
                instance.StartCoroutine(instance.PushPanel(RUGBY_SCREENS.SeasonHubEnd, null));
                instance.PopPanel(RUGBY_SCREENS.SeasonHub);
                instance.PopPanel(RUGBY_SCREENS.MatchResults);
            }
            else
            {
                // The hub is pushed only when it is not already in the panel stack; either way
                // this screen is popped. The back sound plays only on this path.
                if (!instance.IsPanelInStack(RUGBY_SCREENS.SeasonHub))
                {
                    instance.StartCoroutine(instance.PushPanel(RUGBY_SCREENS.SeasonHub, null));
                    instance.PopPanel(RUGBY_SCREENS.MatchResults);
                }
                else
                {
                    instance.PopPanel(RUGBY_SCREENS.MatchResults);

                }
                GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = Audio.UiSfxManager.UIEventType.Back });
            }
        }

        /// <summary>
        /// True only during playoffs when the season manager finds no further match for the user.
        /// </summary>
        private bool IsHumanPlayerEliminated()
        {
            return seasonDataManager.IsInPlayoffs() && seasonDataManager.FindNextUserMatch() == null;
        }
    }
}
