/*
 * Chooses the competition banner sprite, tint, logo and name label for the current game mode; for
 * the world cup it also picks by pool or knockout stage. SetGameMode, SetGameType and SetPool only
 * record a value and raise a dirty flag. Update then redraws once on the next frame, so several
 * setters called together cost one redraw. Start seeds the mode from FrontEndDataManager.
 * UpdateBanner resets the logo, name and tint first, then hands off to the custom-cup or world-cup
 * helpers where a fixed sprite name is not enough.
 */
using UnityEngine;

using PELRILOR.Rugby;

namespace PELRILOR.Rugby.Menu
{
	public class CompetitionBanner : MonoBehaviour 
	{
        private const string BANNER_RWC_DEFAULT = "bannerRWC2";
        private const string BANNER_RWC_POOL_A = "bannerPoolA2";
        private const string BANNER_RWC_POOL_B = "bannersPoolB2";
        private const string BANNER_RWC_POOL_C = "bannersPoolC2";
        private const string BANNER_RWC_POOL_D = "bannersPoolD2";
        private const string BANNER_RWC_FINALS = "bannersSemiQuarterBronzeFinal2";
        [SerializeField]
        private UILabel PoolText;

        /// <summary>
        /// Selected with SetPool. Only POOL_A to POOL_D have their own world-cup banners; every
        /// other value falls back to the finals banner.
        /// </summary>
        public enum PoolTypes
        {
            POOL_A,
            POOL_B,
            POOL_C,
            POOL_D,
            POOL_E,
            QUARTER_FINAL,
            SEMI_FINAL,
            BRONZE_FINAL,
            FINAL
        }

        [SerializeField]
        private UISprite competitionBanner;

        [SerializeField]
        private UISprite CompetitionLogo;

        [SerializeField]
        private UILabel CompetitionName;
        
        private FrontEndDataManager.GameModes gameMode;
        /// <summary>
        /// A dirty flag that Update reads and clears; any setter raises it.
        /// </summary>
        private bool bannerNeedsUpdate;
        private PoolTypes poolIndex;
        /// <summary>
        /// Starts at NONE, which the world-cup branch treats as the tournament-wide banner with its
        /// localized name.
        /// </summary>
        private GameData.GameType gameType = GameData.GameType.NONE;

		public void Start()
		{
            // Seeds the mode from the shared front-end data, so a SetGameMode call made before
            // Start is overwritten here.
            SetGameMode(FrontEndDataManager.GetInstance().GameMode);
        }

        public void SetGameMode(FrontEndDataManager.GameModes newGameMode)
        {
            gameMode = newGameMode;
            bannerNeedsUpdate = true;
        }

        public void SetGameType(GameData.GameType newGameType)
        {
            gameType = newGameType;
            bannerNeedsUpdate = true;
        }
        public void SetPool(PoolTypes index)
        {
            poolIndex = index;
            bannerNeedsUpdate = true;
        }

		public void Update()
		{
			if (bannerNeedsUpdate)
			{
				UpdateBanner();
				bannerNeedsUpdate = false;
			}
		}

		private void UpdateBanner()
		{
            // The logo and name are hidden and the tint is reset to white on every redraw, so
            // values from a previous mode never linger. Only the custom cup, and the world cup
            // with type NONE, show them again.
            this.CompetitionLogo.gameObject.SetActive(false);
            this.CompetitionName.gameObject.SetActive(false);

            competitionBanner.color = Color.white;

			// Modes with no case here leave the previous sprite in place.
			switch(gameMode)
			{
				case FrontEndDataManager.GameModes.AVIVA_CUP:
					competitionBanner.spriteName = "avivaBanner";
				break;
				case FrontEndDataManager.GameModes.CUSTOM_CUP:
					SetUpCustomCupLogo();
				break;
				case FrontEndDataManager.GameModes.EUROPEAN_TROPHY:
					competitionBanner.spriteName = "EuropeBanner";
				break;
				case FrontEndDataManager.GameModes.FOUR_NATIONS_CUP:
					competitionBanner.spriteName = "4NationsBanner";
				break;
				case FrontEndDataManager.GameModes.PRO12_CUP:
					competitionBanner.spriteName = "raboBanner";
				break;
				case FrontEndDataManager.GameModes.PROD2_CUP:
					competitionBanner.spriteName = "proD2Banner";
				break;
				case FrontEndDataManager.GameModes.SIX_COUNTRIES_CUP:
					competitionBanner.spriteName = "6CountriesBanner";
				break;
				case FrontEndDataManager.GameModes.SOUTHERN15_CUP:
					competitionBanner.spriteName = "S15Banner";
				break;
				case FrontEndDataManager.GameModes.TOP14_CUP:
					competitionBanner.spriteName = "top14Banner";
				break;
				case FrontEndDataManager.GameModes.WORLD_CUP:
                    SetUpWorldCupBanner();
				break;
			}
		}

		private void SetUpCustomCupLogo()
		{
            // The banner sprite is tinted with the competition colour below. Without competition
            // data it stays white, and the name label keeps its old text.
            competitionBanner.spriteName = "1PXwhite";
            this.CompetitionLogo.gameObject.SetActive(true);
            this.CompetitionName.gameObject.SetActive(true);

            CompetitionDataManager cdm = CompetitionDataManager.GetInstance();
			if( cdm != null )
			{
				CompetitionData cd = cdm.GetData();
				if( cd != null )
				{
                    if (this.CompetitionName != null)
                    {
                        this.CompetitionName.text = cd.name;
                    }

					if(competitionBanner != null)
					{
						// The three-argument Color constructor sets alpha to 1, so the tint is
						// fully opaque.
						competitionBanner.color = new Color(cd.ColourRed, cd.ColourGreen, cd.ColourBlue);
					}
					
					if(CompetitionLogo != null)
					{
						this.CompetitionLogo.spriteName = cd.logo;
					}
				}
			}			
		}
        private void SetUpWorldCupBanner()
        {
            this.CompetitionLogo.gameObject.SetActive(false);

            // Knockout types use the shared finals banner and set only the pool text colour for
            // each stage. Season and round games pick the banner from poolIndex.
            switch(gameType)
            {
                case GameData.GameType.QUARTER_FINAL:
                    competitionBanner.spriteName = BANNER_RWC_FINALS;
                    PoolText.color = WorldCupColors.PoolQuarterColor;
                break;
                case GameData.GameType.SEMI_FINAL:
                    competitionBanner.spriteName = BANNER_RWC_FINALS;
                    PoolText.color = WorldCupColors.PoolSemiColor;
                break;
                case GameData.GameType.BRONZE_FINAL:
                    competitionBanner.spriteName = BANNER_RWC_FINALS;
                    PoolText.color = WorldCupColors.PoolBronzeColor;
                break;
                case GameData.GameType.FINAL:
                    competitionBanner.spriteName = BANNER_RWC_FINALS;
                    PoolText.color = WorldCupColors.PoolFinalColor;
                break;
                case GameData.GameType.SEASON:
                case GameData.GameType.ROUND:
                    switch(poolIndex)
                    {
                        case PoolTypes.POOL_A:
                            competitionBanner.spriteName = BANNER_RWC_POOL_A;
                            PoolText.color = WorldCupColors.PoolAColor;
                        break;
                        case PoolTypes.POOL_B:
                            competitionBanner.spriteName = BANNER_RWC_POOL_B;
                            PoolText.color = WorldCupColors.PoolBColor;
                        break;
                        case PoolTypes.POOL_C:
                            competitionBanner.spriteName = BANNER_RWC_POOL_C;
                            PoolText.color = WorldCupColors.PoolCHighlightColor;
                        break;
                        case PoolTypes.POOL_D:
                            competitionBanner.spriteName = BANNER_RWC_POOL_D;
                            PoolText.color = WorldCupColors.PoolDColor;
                        break;
                        // POOL_E and any knockout PoolTypes value land here: they get the finals
                        // banner, and PoolText keeps whatever colour it had.
                        default:
                            competitionBanner.spriteName = BANNER_RWC_FINALS;
                        break;
                    } 
                break;
                case GameData.GameType.NONE:
                    // In world-cup mode, only this case shows the name label; the logo stays
                    // hidden.
                    this.CompetitionName.gameObject.SetActive(true);
                    this.CompetitionName.text = LocalizedTextObject.GetLocalizedText("STR_RUGBY_WORLD_CUP_2015").ToString(); 
                break;
                default:
                break;              
            }
            
		}

        /// <summary>
        /// Writes straight to the label and is not deferred by the dirty flag.
        /// </summary>
        public void SetPoolText(string text)
        {
            PoolText.text = text; 
        }

	}
}
