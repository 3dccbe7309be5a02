/*
 * Fills the next-match panel with the cup title, date, round or pool text, stadium, team names and
 * team logos. UpdateNextMatchPanelData is a coroutine: it takes the user's next match from
 * SeasonDataManager or falls back to the last one played, sets the labels, then waits on SetLogo
 * for the home logos and then the away logos. SetLogo loads one logo at a time, waiting on a flag
 * that the loader's callback sets. OnDestroy hands every logo texture back to the loader when the
 * overlay stack exists.
 */
using UnityEngine;
using System;
using System.Collections;



using PELRILOR.Rugby.Menu;

using WeatherType = PELRILOR.Rugby.GameSettings.WeatherType;


namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// Plain holder of a player's name, try count and asset name, filled by its constructor.
    /// </summary>
    public class FilteredLeadingTryScorers
    {
        public int Tries = 0;
        public string PlayerName = string.Empty;
        public string AssetName = string.Empty;

        public FilteredLeadingTryScorers(string name, int tries, string assetName)
        {
            Tries = tries;
            PlayerName = name;
            AssetName = assetName;
        }
    }
	
	public class UpdateNextMatchPanel : MonoBehaviour
	{
		public UILabel leagueLabel;
		public UILabel dateLabel;
		public UILabel roundLabel;
		public UILabel locationLabel;
		public UILabel teamALabel;
		public UILabel teamBLabel;

        public UILabel customCupName;
        public UISprite customCupLogo;

		/// <summary>
		/// SetLogo loads every texture in each array with the same team's logo, and OnDestroy
		/// releases them.
		/// </summary>
		public UITexture[] HomeLogos;
		public UITexture[] AwayLogos;
        [SerializeField]
        private UISprite PoolBoxSprite;

        [SerializeField]
        private GameObject PoolBox;
		
        public IEnumerator UpdateNextMatchPanelData()
		{	
            // When no next match is found, the last game played is shown instead; if both are
            // null, nothing on the panel changes.
            GameData match = GetNextMatchInfo();
            if (match == null)
            {
                match = GetLastMatchInfo();
            }

			if(match != null)
			{					
				leagueLabel.text = LocalizedTextObject.GetLocalizedText("STR_CUSTOM_CUP").ToUpper();
				// Day, month and year are joined with slashes and no zero padding.
				dateLabel.text = match.Date.Day + "/" + match.Date.Month + "/" + match.Date.Year;
                int currentWeek = match.Week;
                
                var frontEndDataManager = FrontEndDataManager.GetInstance();
                // In custom-cup mode the shown number is one past match.Week, so week 2 reads as
                // 3.
                if (frontEndDataManager != null && frontEndDataManager.GameMode == FrontEndDataManager.GameModes.CUSTOM_CUP)
                {
                    ++currentWeek;
                }
				
				switch(match.GameCondition)
				{
					case GameData.GameType.SEASON:
                        SeasonData season = SeasonDataManager.GetInstance().GetSeasonData();
                        // World-cup schedules show the home team's pool and colour the pool box;
                        // any letter other than A to D leaves the previous colour in place.
                        if (season.GetScheduleTournamentType() == GameData.TournamentType.WORLD_CUP)
                        {
                            roundLabel.text = LocalizedTextObject.GetLocalizedText("STR_CUSTOM_CUP_POOL", season.GetPoolLetterForTeam(match.HomeTeam.Name).ToString()).ToUpper();
                            PoolBox.gameObject.SetActive(true);
                            char homePool = season.GetPoolLetterForTeam(match.HomeTeam.Name);
                            switch (homePool)
                            {
                                case 'A':
                                    PoolBoxSprite.color = WorldCupColors.PoolAColor;
                                    break;
                                case 'B':
                                    PoolBoxSprite.color = WorldCupColors.PoolBColor;
                                    break;
                                case 'C':
                                    PoolBoxSprite.color = WorldCupColors.PoolCColor;
                                    break;
                                case 'D':
                                    PoolBoxSprite.color = WorldCupColors.PoolDColor;
                                    break;
                            }
                        }
                        else
                        {
                            roundLabel.text = LocalizedTextObject.GetLocalizedText("STR_WEEK") + " " + currentWeek.ToString().ToUpper();
                            PoolBox.gameObject.SetActive(false);
                        }
						break;
					
					case GameData.GameType.ROUND:
				    	roundLabel.text = LocalizedTextObject.GetLocalizedText("STR_ROUND") + " " + currentWeek.ToString().ToUpper();
                        PoolBox.gameObject.SetActive(false);
						break;
					
				    // Knockout stages name the stage and tint the pool box with that stage's
				    // colour. Game types not listed here leave roundLabel and the box as they
				    // were.
				    case GameData.GameType.QUARTER_FINAL:
                        roundLabel.text = LocalizedTextObject.GetLocalizedText("STR_QUARTER_FINAL").ToUpper();
                        PoolBoxSprite.color = WorldCupColors.PoolQuarterColor;
                        PoolBox.gameObject.SetActive(true);
                        break;

                    case GameData.GameType.SEMI_FINAL:
                        roundLabel.text = LocalizedTextObject.GetLocalizedText("STR_SEMI_FINAL").ToUpper();
                        PoolBoxSprite.color = WorldCupColors.PoolSemiColor;
                        PoolBox.gameObject.SetActive(true);
                        break;

                    case GameData.GameType.FINAL:
                        roundLabel.text = LocalizedTextObject.GetLocalizedText("STR_FINAL").ToUpper();
                        PoolBoxSprite.color = WorldCupColors.PoolFinalColor;
                        PoolBox.gameObject.SetActive(true);
                        break;

                    case GameData.GameType.BRONZE_FINAL:
                        roundLabel.text = LocalizedTextObject.GetLocalizedText("STR_BRONZE_FINAL").ToUpper();
                        PoolBoxSprite.color = WorldCupColors.PoolBronzeColor;
                        PoolBoxSprite.gameObject.SetActive(true);
                        break;
				}
				
				if(match.HomeTeam != null)
				{
                    locationLabel.text = match.HomeTeam.GetTeamName() + "'s stadium";
					teamALabel.text = match.HomeTeam.GetTeamName();	
					
					// Running SetLogo through WidgetOverlayStack and yielding on it holds this
					// coroutine until every home logo has loaded, so the selected team is set only
					// afterwards.
					yield return WidgetOverlayStack.GetInstance().StartCoroutine(SetLogo(GameSettings.ControllerSettings.HOME, match.HomeTeam.AssetName));
				    if (frontEndDataManager != null)
				    {
				        frontEndDataManager.SetSelectedTeam(match.HomeTeam);
				    }
				}
				
				if(match.AwayTeam != null)
				{
					teamBLabel.text = match.AwayTeam.GetTeamName();	

					// The away logos load only after the home logos are done.
					yield return WidgetOverlayStack.GetInstance().StartCoroutine(SetLogo(GameSettings.ControllerSettings.AWAY, match.AwayTeam.AssetName));
				}				
			}			
		}
		
		private GameData GetNextMatchInfo()
		{
            // Null when SeasonDataManager has no instance or finds no upcoming user match.
            GameData match = null;

            SeasonDataManager seasonDataManager = SeasonDataManager.GetInstance();
            if (seasonDataManager != null)
            {
                match = seasonDataManager.FindNextUserMatch();
            }
			
			return match;		
		}

        private GameData GetLastMatchInfo()
        {
            // Null when SeasonDataManager has no instance or reports no last game.
            GameData match = null;
            SeasonDataManager seasonDataManager = SeasonDataManager.GetInstance();
            if (seasonDataManager != null)
            {
                match = seasonDataManager.GetLastGamePlayed();
            }
            return match;
        }

		void OnDestroy()
		{
			// Logos are released only when WidgetOverlayStack.Exists() reports an instance.
			if( WidgetOverlayStack.Exists() ){
				
				for(int i=0;i<HomeLogos.Length;i++){
					WidgetOverlayStack.GetInstance().LogoLoader.UnLoadLogo(HomeLogos[i]);
				}
				
				for(int i=0;i<AwayLogos.Length;i++){
					WidgetOverlayStack.GetInstance().LogoLoader.UnLoadLogo(AwayLogos[i]);
				}
			}
		}
		
		public IEnumerator SetLogo(GameSettings.ControllerSettings teamType, string assetName)
	    {
			if( teamType == GameSettings.ControllerSettings.HOME ){

				for(int x = 0;x< HomeLogos.Length ;x++){
					// The flag is cleared before each load, and the loop yields one frame at a
					// time until OnLeftLogoLoadComplete sets it, so loads never overlap; if the
					// callback never runs, the coroutine keeps waiting.
					leftLogoLoadComplete = false;
					WidgetOverlayStack.GetInstance().LogoLoader.LoadLogo(HomeLogos[x], assetName, LogoLoaderAction.LogoType.LeftFlag,	OnLeftLogoLoadComplete);
					while (!leftLogoLoadComplete){yield return null;}
				}
			
			}else if( teamType == GameSettings.ControllerSettings.AWAY ){
				
				for(int x = 0;x< AwayLogos.Length ;x++){
					// Same one-at-a-time wait as the home branch, using the right-flag logo type
					// and its own flag.
					rightLogoLoadComplete = false;
					WidgetOverlayStack.GetInstance().LogoLoader.LoadLogo(AwayLogos[x], assetName, LogoLoaderAction.LogoType.RightFlag,	OnRightLogoLoadComplete);
					while (!rightLogoLoadComplete){yield return null;}
				}
			}
	    }
		
		
	
		/// <summary>
		/// Set true by OnRightLogoLoadComplete, which is passed as the loader callback for away
		/// logos; SetLogo clears it before each load.
		/// </summary>
		bool rightLogoLoadComplete = false;
		private void OnRightLogoLoadComplete()
		{
			rightLogoLoadComplete = true;
		}
		
		/// <summary>
		/// Counterpart flag for home logos, cleared and awaited the same way.
		/// </summary>
		bool leftLogoLoadComplete = false;
		private void OnLeftLogoLoadComplete()
		{
			leftLogoLoadComplete = true;
		}
	}
}
