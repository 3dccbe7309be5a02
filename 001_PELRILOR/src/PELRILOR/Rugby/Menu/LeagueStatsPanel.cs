/*
 * Fills a column of LeagueStatsViewController rows with one pool's standings and cycles through
 * the pools every four seconds, updating a faded pool title. OnEnter must run first. It caches the
 * title tween, reads the standings as a list of pools (each a list of teams in table order) and
 * starts on the pool holding the human-controlled team. Update then counts down the cycle timer
 * and redraws the rows and title each time it runs out.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace PELRILOR.Rugby.Menu
{
    public class LeagueStatsPanel : MonoBehaviour
    {
        /// <summary>
        /// The outer index is the pool and the inner index is the table position. The list is
        /// replaced from SeasonDataManager in OnEnter.
        /// </summary>
        private List<List<TeamScore>> sortedTeamScore = new List<List<TeamScore>>();

        public LeagueStatsViewController[] LeagueStatsList;

        [SerializeField]
        private UILabel Title;

        private string title;
        private TweenAlpha titleTween;

        /// <summary>
        /// Gates both the cycle timer and the pool title.
        /// </summary>
        private bool showCyclingPoolResults = true;

        /// <summary>
        /// Counts down in seconds. It starts at zero, so the first Update after OnEnter already
        /// moves on to the next pool; after that it waits POOL_CYCLE_TIME.
        /// </summary>
        private float PoolCycleTimer;
        private const float POOL_CYCLE_TIME = 4f;
        private int currentPoolIndex = 0;
        private Color titleColor = Color.white;

        public void OnEnter()
        {
            this.titleTween = this.Title.GetComponent<TweenAlpha>();

            this.sortedTeamScore = SeasonDataManager.GetInstance().GetStandings();

            SetInitialPoolForLeagueResultsPanel();

            UpdateStandings();
        }

        private void SetInitialPoolForLeagueResultsPanel()
        {
            // Stays -1 when neither side is human-controlled. That value matches no TeamID and
            // leaves currentPoolIndex unchanged.
            Int32 manTeamId = -1;
            // The next scheduled season match is preferred, and the current game is the fallback.
            GameData nextGame = SeasonDataManager.GetInstance().FindNextMatch();
            if (nextGame == null)
            {
                nextGame = GameManager.GetInstance().GetGameData();
            }

            if (nextGame != null)
            {
                if (nextGame.IsHomeTeamHumanControlled)
                {
                    manTeamId = nextGame.HomeTeam.id; 
                }
                else if (nextGame.IsAwayTeamHumanControlled)
                {
                    manTeamId = nextGame.AwayTeam.id;
                }

                // Scans every pool without stopping, so a team listed in two pools selects the
                // later one.
                for (Int32 i = 0; i < sortedTeamScore.Count; i++)
                {
                    for (Int32 j = 0; j < sortedTeamScore[i].Count; j++)
                    {
                        if (sortedTeamScore[i][j].TeamID == manTeamId)
                        {
                            currentPoolIndex = i;
                        }
                    }
                }

            }
        }

        private void UpdateStandings()
        {
            for (Int32 i = 0; i < LeagueStatsList.Length; i++)
            {
                // Row i shows the i-th team of the current pool, and rows past the pool's size are
                // hidden. For example, six rows and a five-team pool fill rows 0 to 4 and hide row
                // 5. An empty standings list hides every row.
                if (sortedTeamScore.Count > 0 && i < sortedTeamScore[currentPoolIndex].Count)
                {
                    LeagueStatsList[i].SetData(sortedTeamScore[currentPoolIndex][i]);
                    LeagueStatsList[i].SetEnabled(true);
                }
                else
                {
                    LeagueStatsList[i].SetEnabled(false);
                }
            }

            if (showCyclingPoolResults)
            {
                // Outside world-cup mode, or for pool indexes above 3, the title keeps the pool A
                // colour.
                Color poolColor = WorldCupColors.PoolAColor;
                if (FrontEndDataManager.GetInstance().GameMode == FrontEndDataManager.GameModes.WORLD_CUP)
                {
                    switch (currentPoolIndex)
                    {
                        case 0: 
                            poolColor = WorldCupColors.PoolAColor;
                        break;
                        case 1:
                            poolColor = WorldCupColors.PoolBColor;
                        break;
                        case 2:
                            poolColor = WorldCupColors.PoolCColor;
                        break;
                        case 3:
                            poolColor = WorldCupColors.PoolDColor;
                        break;
                    }
                }

                SetTitle(LocalizedTextObject.GetLocalizedText("STR_POOL", SeasonData.GetPoolLetter(currentPoolIndex).ToString()).ToUpper(), poolColor);
            }
        }

        public void Update()
        {
            UpdateCyclingPoolStandings();
        }

        public void UpdateCyclingPoolStandings()
        {
            if (showCyclingPoolResults)
            {
                PoolCycleTimer -= Time.deltaTime;
                if (PoolCycleTimer < 0f)
                {
                    currentPoolIndex++;
                    // Wraps back to the first pool after the last. With no pools, the index just
                    // resets to 0.
                    if (currentPoolIndex >= sortedTeamScore.Count)
                    {
                        currentPoolIndex = 0;
                    }
                    UpdateStandings();
                    PoolCycleTimer = POOL_CYCLE_TIME;
                }
            }
        }

        /// <summary>
        /// The first title and colour are written at once. Later ones are stored and reach the
        /// label when OnAlphaTweenComplete runs after the reversed fade, or at once without a fade.
        /// </summary>
        public void SetTitle(string newTitle, Color textColor)
        {
            if (this.title == null)
            {
                this.title = newTitle;
                this.titleColor = textColor;
                OnAlphaTweenComplete();
                return;
            }

            this.title = newTitle;
            this.titleColor = textColor;            
            if (this.titleTween != null)
            {
                this.titleTween.PlayReverse();
            }
            else
            {
                OnAlphaTweenComplete();
            }
        }

        public void OnAlphaTweenComplete()
        {
            if (this.Title != null)
            {
                this.Title.text = title;
                this.Title.color = titleColor;
            }

            if (this.titleTween != null)
            {
                this.titleTween.PlayForward();
            }
        }
    }
}
