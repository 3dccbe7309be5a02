/*
 * Shows a league table one pool at a time in a fixed set of row widgets. Start gets one standings
 * list per pool, hides the pool selector when there is a single pool, fills the rows and hides the
 * two bonus-point columns for a SIX_COUNTRIES tournament. L1 and R1 cycle through pools with
 * wrap-around, and the d-pad or stick moves the highlighted row. The top visible team is
 * currentStandingIndex minus rowIndex, so the list scrolls once the highlight is stuck at the
 * first or last row. Update counts down a repeat timer so that a held direction steps at a fixed
 * rate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PELRILOR.Rugby.ApplicationFlow;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Audio;

namespace PELRILOR.Rugby.Menu
{
	public class StandingsViewController : ViewController
	{
		#region Data
		
		public UILabel Pool;
		
		public UISprite ArrowLeft;
		
		public UISprite ArrowRight;
		
		public UISprite CompetitionColor;
		
		public UISprite PoolBackground;
		
		public ScrollableStandingsItem[] standingsList;

        public GameObject[] ColumnHeaders;

        public CompetitionBanner competitionBanner;


		[SerializeField]
		private UISprite[] HighLightSprites;

		[SerializeField]
		private UISprite[] HighLightGlowSprites;

		[SerializeField]
		private UIWidget[] SubHeaders;
		
		/// <summary>
		/// Index into teamScoreList and poolList for the pool being shown.
		/// </summary>
		private int currentPoolindex = 0;
		
		/// <summary>
		/// Index of the selected team within the current pool, from 0.
		/// </summary>
		private int currentStandingIndex = 0;
		
		/// <summary>
		/// Which row widget is highlighted, kept between 0 and the number of rows minus 1.
		/// </summary>
		private int rowIndex = 0;
		
		/// <summary>
		/// Cleared after each accepted stick or d-pad input. It is set again by Update when the
		/// timer runs out, or by OnDPAD on a fresh tap.
		/// </summary>
		private bool isReadyForInput = true;
		
		private float inputScrollTimer = 0.0f;
		
		/// <summary>
		/// The team score list.
		/// </summary>
		private List< List<TeamScore> > teamScoreList = new List<List<TeamScore>>();

		/// <summary>
		/// The pool list.
		/// </summary>
		private List<string> poolList = new List<string>();
		#endregion Data

        #region View Controler
        public void Start()
        {
            // Standings are only fetched when FrontEndDataManager exists. Otherwise the list stays
            // empty and every row is disabled.
            FrontEndDataManager pFEDataMan = FrontEndDataManager.GetInstance();
            if (pFEDataMan != null)
            {
                teamScoreList = SeasonDataManager.GetInstance().GetStandings();
            }
            // One entry per pool, such as "0", "1" and so on. Only its Count is used, to wrap the
            // pool index.
            for (int i = 0; i < teamScoreList.Count; ++i)
            {
                poolList.Add(i.ToString());
            }

            if (teamScoreList.Count == 1)
            {
                Pool.enabled = false;
                PoolBackground.enabled = false;
                ArrowLeft.enabled = false;
                ArrowRight.enabled = false;
            }
            else
            {
                UpdatePoolLabel();
            }

            PopulateList();
            
            HideColumns();

        }

        private void HideColumns()
        {
            // The tournament type is taken from the first game in the season list. An empty list
            // counts as not SIX_COUNTRIES.
            ScrollableStandingsItem.eColumns[] ColumnsToHide = { ScrollableStandingsItem.eColumns.TieBonusPoins, ScrollableStandingsItem.eColumns.LBonusPoints };

            bool bIsSixNationsComp = false;
            if(SeasonDataManager.GetInstance().GetSeasonData().GetSeasonGameList().Count > 0)
            {
                bIsSixNationsComp = SeasonDataManager.GetInstance().GetSeasonData().GetSeasonGameList()[0].TournamentCondition == GameData.TournamentType.SIX_COUNTRIES;
            }

            if (bIsSixNationsComp == true)
            {
                for (int rowIdx = 0; rowIdx < standingsList.Length; rowIdx++)
                {
                    standingsList[rowIdx].HideColumns(ColumnsToHide);
                }

                foreach (ScrollableStandingsItem.eColumns columnIdx in ColumnsToHide)
                {
                    ColumnHeaders[(int)columnIdx].SetActive(false);
                    // Headers shift the same way the row columns do. Hiding column 7 moves headers
                    // 0..7 into the positions of 1..8, then hiding 8 moves 0..8 one more slot.
                    // ColumnHeaders therefore needs at least 10 entries.
                    for (int headerIdx = 0; headerIdx <= (int)columnIdx; ++headerIdx)
                    {
                        ColumnHeaders[headerIdx].transform.localPosition = ColumnHeaders[headerIdx + 1].transform.localPosition;
                    }
                }
            }
        }

        /// <summary>
        /// Row i shows the team at currentStandingIndex - rowIndex + i. For example, with index 5,
        /// rowIndex 2 and five rows, it shows teams 3..7 with positions "4" to "8". Rows past the
        /// end of the pool, or every row when the pool does not exist, are disabled.
        /// </summary>
        private void PopulateList()
		{
			for (int i = 0; i < standingsList.Length; i++)
			{
				if (teamScoreList.Count > currentPoolindex 
				    && teamScoreList[currentPoolindex].Count > currentStandingIndex + i - rowIndex)
				{
					standingsList[i].SetDifferencial(teamScoreList[currentPoolindex][currentStandingIndex + i - rowIndex].GoalsDifference.ToString());
					standingsList[i].SetDraws(teamScoreList[currentPoolindex][currentStandingIndex + i - rowIndex].Draws.ToString());
					standingsList[i].SetGamePlayed(teamScoreList[currentPoolindex][currentStandingIndex + i - rowIndex].GamesPlayed.ToString());
					standingsList[i].SetGoalsAgainst(teamScoreList[currentPoolindex][currentStandingIndex + i - rowIndex].GoalsAgainst.ToString());
					standingsList[i].SetGoalsFor(teamScoreList[currentPoolindex][currentStandingIndex + i - rowIndex].GoalsFor.ToString());
					standingsList[i].SetLBonusPoints(teamScoreList[currentPoolindex][currentStandingIndex + i - rowIndex].LBP.ToString());
					standingsList[i].SetLosses(teamScoreList[currentPoolindex][currentStandingIndex + i - rowIndex].Losses.ToString());
					standingsList[i].SetPoints(teamScoreList[currentPoolindex][currentStandingIndex + i - rowIndex].Points.ToString());
					standingsList[i].SetPosition((currentStandingIndex + i - rowIndex + 1).ToString());
					standingsList[i].SetTeamName(teamScoreList[currentPoolindex][currentStandingIndex + i - rowIndex].TeamName.ToString());
					standingsList[i].SetTieBonusPoints(teamScoreList[currentPoolindex][currentStandingIndex + i - rowIndex].TBP.ToString());
					standingsList[i].SetWins(teamScoreList[currentPoolindex][currentStandingIndex + i - rowIndex].Wins.ToString());
					standingsList[i].SetTeamLogo(teamScoreList[currentPoolindex][currentStandingIndex + i - rowIndex].AssetName);

                    standingsList[i].SetEnabled(true);
				}
				else
				{
                    standingsList[i].SetEnabled(false);
				}
			}
			
			UpdateHighlights();
		}
		
		/// <summary>
		/// Clears focus on every row, then focuses only the one at rowIndex.
		/// </summary>
		private void UpdateHighlights()
		{
			for (int i = 0; i < standingsList.Length; i++)
			{
				standingsList[i].GetComponent<Widget>().InFocus = false;
			}
			
			standingsList[rowIndex].GetComponent<Widget>().InFocus = true;
		}

		public override IEnumerator Init()
		{
			Widget widget = GetComponent<Widget>();
			widget.RegisterAction(InputType.analogStickOne, OnDPAD);
			widget.RegisterAction(InputType.dPad, OnDPAD);
            widget.RegisterAction(InputType.l1, OnLButton);
            widget.RegisterAction(InputType.r1, OnRButton);
            widget.RegisterAction(InputType.bButton, OnBButton);
			
			WidgetPanel widgetPanel = GetComponent<WidgetPanel>();
			widgetPanel.RegisterAction(InputType.dPad, widgetPanel.SelectClosestWidget);
			
			yield break;
		}

        /// <summary>
        /// Going left from the first pool wraps to the last, e.g. 0 becomes 2 when there are three
        /// pools. Either way the view goes back to the top of the new pool.
        /// </summary>
        public void OnLButton( InputData data )
        {
            currentPoolindex--;

            if (currentPoolindex < 0)
            {
                currentPoolindex = poolList.Count - 1;
                currentStandingIndex = 0;
                rowIndex = 0;
            }
            else
            {
                currentStandingIndex = 0;
                rowIndex = 0;
            }

            GameEventManager.Instance.FireEvent<UISFXEvent>( new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Toggle } );

            UpdatePoolLabel();
            PopulateList();
        }

        /// <summary>
        /// Going right past the last pool wraps to 0. The selection also goes back to the top.
        /// </summary>
        public void OnRButton( InputData data )
        {
            currentPoolindex++;

            if (currentPoolindex >= poolList.Count)
            {
                currentPoolindex = 0;
                currentStandingIndex = 0;
                rowIndex = 0;
            }
            else
            {
                currentStandingIndex = 0;
                rowIndex = 0;
            }

            GameEventManager.Instance.FireEvent<UISFXEvent>( new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Toggle } );

            UpdatePoolLabel();
            PopulateList();
        }

        public void OnBButton( InputData data )
        {
            GameEventManager.Instance.FireEvent<UISFXEvent>( new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Back } );
            WidgetOverlayStack.GetInstance().PopPanel( RUGBY_SCREENS.Standings );
        }

		public void OnDPAD(InputData data)
		{
			// A new tap arriving before the tap time has run out reopens input, so quick taps are
			// not held back by the longer hold delay.
			if (data.HasAxisChanged() && inputScrollTimer < WidgetPanel.SCROLL_TIME_TAP) 
			{
				isReadyForInput = true;
			}
			
			if(isReadyForInput == false) 
			{
				return;
			}
			
			// Only input that is mostly vertical moves the selection. Any accepted input,
			// including horizontal, still starts the hold delay below.
			if(Mathf.Abs(data.axis.x) < Mathf.Abs(data.axis.y)) 
			{
				// Up lowers both indices, stopping at 0. If rowIndex hits 0 while the team index
				// is still above 0, the top team moves up and the list scrolls. The sound plays
				// only when the selection really moved.
				if(data.axis.y > 0.0f) 
				{
					currentStandingIndex--;
					
					rowIndex --;
					
					if(currentStandingIndex < 0) 
					{
						currentStandingIndex = 0;
					}
					else
					{
						GameEventManager.Instance.FireEvent<UISFXEvent>( new UISFXEvent(){ SFXType = UiSfxManager.UIEventType.MenuUp } );
                            
					}
					
					if (rowIndex < 0)
					{
						rowIndex = 0;
					}
				} 
				else if(data.axis.y < 0.0f) 
				{
					// Down stops at the last team. rowIndex is capped by both the number of rows
					// and the pool size. For example, with 10 teams and 5 rows, moving down from
					// index 4 on row 4 gives index 5, and row 4 now shows teams 1..5.
					currentStandingIndex++;
					
					rowIndex++;
					
					if(currentStandingIndex > teamScoreList[currentPoolindex].Count - 1) 
					{
						currentStandingIndex = teamScoreList[currentPoolindex].Count - 1;
					}
					else
					{
						GameEventManager.Instance.FireEvent<UISFXEvent>( new UISFXEvent(){ SFXType = UiSfxManager.UIEventType.MenuDown } );

					}
					
					if (rowIndex > standingsList.Length - 1)
					{
						rowIndex = standingsList.Length - 1;
					}
					
					if(rowIndex > teamScoreList[currentPoolindex].Count - 1) 
					{
						rowIndex = teamScoreList[currentPoolindex].Count - 1;
					}
				} 
				
				PopulateList();
			}
			
			isReadyForInput = false;
			
			// Uses the longer hold time, so a held direction steps once per SCROLL_TIME_HOLD,
			// counted down in Update.
			inputScrollTimer = WidgetPanel.SCROLL_TIME_HOLD;
		}

        public void UpdatePoolLabel()
        {
            // The pool letter comes from the pool index.
            Pool.text = LocalizedTextObject.GetLocalizedText("STR_CUSTOM_CUP_POOL", SeasonData.GetPoolLetter(currentPoolindex).ToString());
            // The competition banner is updated only in World Cup mode and only when one is
            // assigned. The pool index is cast straight to its pool type.
            if (FrontEndDataManager.GetInstance() != null &&
                FrontEndDataManager.GetInstance().GameMode == FrontEndDataManager.GameModes.WORLD_CUP &&
                competitionBanner != null)
            {
                competitionBanner.SetGameMode(FrontEndDataManager.GameModes.WORLD_CUP);
                competitionBanner.SetPool((CompetitionBanner.PoolTypes)currentPoolindex);
                competitionBanner.SetGameType(GameData.GameType.SEASON);
            }

			UpdatePoolColors(currentPoolindex);
        }

		/// <summary>
		/// The timer only counts down while input is locked. Once it drops below zero, the next
		/// stick or d-pad input is accepted.
		/// </summary>
		public void Update()
		{
			float deltaTime = Time.deltaTime;
			if (isReadyForInput == false)
			{
				inputScrollTimer -= deltaTime;
				if (inputScrollTimer < 0.0f)
				{
					isReadyForInput = true;
				}
			}
		}

		/// <summary>
		/// Has an effect only in World Cup mode. Indices 0 to 3 get the pool A to D colours, and
		/// any other index leaves the colours as they are. Null glow sprites are skipped, but
		/// highlight sprites and sub-headers are used without a null check.
		/// </summary>
		void UpdatePoolColors(int PoolIndex)
		{
			if (FrontEndDataManager.GetInstance() == null ||
			    FrontEndDataManager.GetInstance().GameMode != FrontEndDataManager.GameModes.WORLD_CUP)
			{
				return;
			}

			switch (PoolIndex)
			{
			case 0:
				for (int i = 0; i < HighLightGlowSprites.Length; ++i)
				{
					if (HighLightGlowSprites[i] != null)
					{
						HighLightGlowSprites[i].color = WorldCupColors.PoolAGlowColor;
					}
				}
				for (int i = 0; i < HighLightSprites.Length; ++i)
				{
					HighLightSprites[i].color = WorldCupColors.PoolAHighlightColor;
				}
				for (int i = 0; i < SubHeaders.Length; ++i)
				{
					SubHeaders[i].color = WorldCupColors.PoolAColor;
				}
				break;
			case 1:
				for (int i = 0; i < HighLightGlowSprites.Length; ++i)
				{
					if (HighLightGlowSprites[i] != null)
					{
						HighLightGlowSprites[i].color = WorldCupColors.PoolBGlowColor;
					}
				}
				for (int i = 0; i < HighLightSprites.Length; ++i)
				{
					HighLightSprites[i].color = WorldCupColors.PoolBHighlightColor;
				}
				for (int i = 0; i < SubHeaders.Length; ++i)
				{
					SubHeaders[i].color = WorldCupColors.PoolBColor;
				}
				break;
			case 2:
				for (int i = 0; i < HighLightGlowSprites.Length; ++i)
				{
					if (HighLightGlowSprites[i] != null)
					{
						HighLightGlowSprites[i].color = WorldCupColors.PoolCGlowColor;
					}
				}
				for (int i = 0; i < HighLightSprites.Length; ++i)
				{
					HighLightSprites[i].color = WorldCupColors.PoolCHighlightColor;
				}
				for (int i = 0; i < SubHeaders.Length; ++i)
				{
					SubHeaders[i].color = WorldCupColors.PoolCColor;
				}
				break;
			case 3:
				for (int i = 0; i < HighLightGlowSprites.Length; ++i)
				{
					if (HighLightGlowSprites[i] != null)
					{
						HighLightGlowSprites[i].color = WorldCupColors.PoolDGlowColor;
					}
				}
				for (int i = 0; i < HighLightSprites.Length; ++i)
				{
					HighLightSprites[i].color = WorldCupColors.PoolDHighlightColor;
				}
				for (int i = 0; i < SubHeaders.Length; ++i)
				{
					SubHeaders[i].color = WorldCupColors.PoolDColor;
				}
				break;
			}
		}

        #endregion View Controler
    }
}
