/*
 * Shows a scrollable list of scheduled games grouped by competition stage. On Start, the scheduled
 * games are sorted by date and split into one list per category: season, pools A to E, and the
 * playoff rounds. It then picks the first category that has games and fills a fixed set of row
 * items as a window over that list. Shoulder buttons cycle through categories, skipping empty
 * ones, and refresh the banner, pool colours and rows. Vertical stick or d-pad input moves the
 * selection, throttled by a timer that Update counts down. ScrollableFixtureItem is one row, and
 * it writes every value to both its normal and highlight labels.
 */
using PELRILOR.Rugby;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
	public class FixturesAndResultsViewController : ViewController
	{
		public UILabel Round;
		public UISprite ToggleIcon;
		public UISprite CompetitionColor;
		public UISprite RoundBackground;

		/// <summary>
		/// Index into filteredFixturesList, used as a FixtureCategory value for the category on
		/// screen.
		/// </summary>
		private int currentRoundindex;

		/// <summary>
		/// Row of fixtureList that holds the selection; it stays within both the number of rows and
		/// the number of fixtures.
		/// </summary>
		private int currentRowIndex;
		/// <summary>
		/// Position of the selected game within the current category's list, which may run past the
		/// visible rows.
		/// </summary>
		private int currentFixtureIndex;

		/// <summary>
		/// Together with inputScrollTimer, this limits how often a held direction repeats: it is
		/// false while the timer runs and Update sets it back to true.
		/// </summary>
		private bool isReadyForInput = true;
		private float inputScrollTimer;

		public RugbyScrollBar ScrollBar;

		public ScrollableFixtureItem[] fixtureList;

		[SerializeField]
		private CompetitionBanner competitonBanner;
		[SerializeField]
		private UISprite[] HighLightSprites;
		[SerializeField]
		private UISprite[] HighLightGlowSprites;

		/// <summary>
		/// One list per category, indexed by the FixtureCategory value and sized by MAX, so the
		/// array length is fixed at the number of categories.
		/// </summary>
		private List<FilteredFixtures>[] filteredFixturesList = new List<FilteredFixtures>[(int)FixtureCategory.MAX];

		/// <summary>
		/// Order matters: round cycling and the first-non-empty search walk the categories in this
		/// order. MAX only gives the count and is never a category.
		/// </summary>
		public enum FixtureCategory
		{
			Season,
			PoolA,
			PoolB,
			PoolC,
			PoolD,
			PoolE,
			Playoffs,
			QuarterFinal,
			SemiFinal,
			BronzeFinal,
			Final,
			MAX,
		}

		/// <summary>
		/// Loads the logo atlases that the rows' SetHomeLogo and SetAwayLogo draw from through the
		/// same loader.
		/// </summary>
		public void Awake()
		{
			WidgetOverlayStack.GetInstance().LogoLoader.LoadLogoAtlases();
		}

		public void OnDestory()
		{
			WidgetOverlayStack.GetInstance().LogoLoader.UnloadLogoAtlases();
		}

		/// <summary>
		/// Binds the stick and d-pad to selection movement, L1 and R1 to changing category, and B
		/// to closing the panel. Nothing is awaited.
		/// </summary>
		public override IEnumerator Init()
		{
			Widget container = GetComponent<Widget>();
			container.RegisterAction(InputType.analogStickOne, OnDPAD);
			container.RegisterAction(InputType.dPad, OnDPAD);

			container.RegisterAction(InputType.l1, OnLButton);
			container.RegisterAction(InputType.r1, OnRButton);
			container.RegisterAction(InputType.bButton, OnBButton);

			yield break;
		}

		public void Start()
		{
			//round popuation
			SeasonDataManager seasonDataManager = SeasonDataManager.GetInstance();
			if (seasonDataManager != null)
			{
				List<GameData> allscheduledGames = seasonDataManager.GetScheduledGameList();
                
				//orderby date
				List<GameData> orderedgameList = allscheduledGames.OrderBy(x => x.Date).ToList<GameData>();
                
				List<FilteredFixtures> filterSeasonList = new List<FilteredFixtures>();
				List<FilteredFixtures> filterPoolA = new List<FilteredFixtures>();
				List<FilteredFixtures> filterPoolB = new List<FilteredFixtures>();
				List<FilteredFixtures> filterPoolC = new List<FilteredFixtures>();
				List<FilteredFixtures> filterPoolD = new List<FilteredFixtures>();
				List<FilteredFixtures> filterPoolE = new List<FilteredFixtures>();
				List<FilteredFixtures> filterPlayOffs = new List<FilteredFixtures>();
				List<FilteredFixtures> filterQuarterFinals = new List<FilteredFixtures>();
				List<FilteredFixtures> filterSemiFinals = new List<FilteredFixtures>();
				List<FilteredFixtures> filterBronzeFinals = new List<FilteredFixtures>();
				List<FilteredFixtures> filterFinals = new List<FilteredFixtures>();

				for (int i = 0; i < orderedgameList.Count; ++i)
				{
					// Season games are split by the schedule's tournament type, while playoff
					// games are split by their game condition.
					if (orderedgameList[i].IsSeasonGame())
					{
						// Games without both teams are left out of every category.
						if (orderedgameList[i].HomeTeam == null || orderedgameList[i].AwayTeam == null)
						{
							continue;
						}

						SeasonData seasonData = seasonDataManager.GetSeasonData();
						switch (seasonData.GetScheduleTournamentType())
						{
							// A custom cup in tournament format is sorted into pools as a world
							// cup would be; any other format goes to the plain season list. If the
							// competition manager is missing, the break below is reached and the
							// game is added to no list.
							case GameData.TournamentType.CUSTOM_CUP:
							{
								CompetitionDataManager competitionDataManager = CompetitionDataManager.GetInstance();
								if(competitionDataManager != null)
								{
									CompetitionData competitionData = competitionDataManager.GetData();
									if(competitionData != null && competitionData.format == CompetitionData.FormatType.TOURNAMENT)
									{
										goto case GameData.TournamentType.WORLD_CUP;
									}
									else
									{
										goto default;
									}
								}
							}
							break;
							case GameData.TournamentType.WORLD_CUP:
							{
								// The pool is taken from the home team only. Any letter other than
								// A to E puts the game in the season list.
								char Pool = seasonData.GetPoolLetterForTeam(orderedgameList[i].HomeTeam.Name);
								switch (Pool)
								{
									case 'A':
										filterPoolA.Add(new FilteredFixtures(orderedgameList[i]));
										break;
									case 'B':
										filterPoolB.Add(new FilteredFixtures(orderedgameList[i]));
										break;
									case 'C':
										filterPoolC.Add(new FilteredFixtures(orderedgameList[i]));
										break;
									case 'D':
										filterPoolD.Add(new FilteredFixtures(orderedgameList[i]));
										break;
									case 'E':
										filterPoolE.Add(new FilteredFixtures(orderedgameList[i]));
										break;
									default:
										filterSeasonList.Add(new FilteredFixtures(orderedgameList[i]));
										break;
								}
							}
							break;
							default:
							{
								filterSeasonList.Add(new FilteredFixtures(orderedgameList[i]));
							}
							break;
						}
					}
					else if (orderedgameList[i].IsPlayoffsGame())
					{
						// Playoff games whose condition is none of these five types are added to
						// no list.
						switch (orderedgameList[i].GameCondition)
						{
							case GameData.GameType.FINAL:
								filterFinals.Add(new FilteredFixtures(orderedgameList[i]));
								break;
							case GameData.GameType.BRONZE_FINAL:
								filterBronzeFinals.Add(new FilteredFixtures(orderedgameList[i]));
								break;
							case GameData.GameType.SEMI_FINAL:
								filterSemiFinals.Add(new FilteredFixtures(orderedgameList[i]));
								break;
							case GameData.GameType.QUARTER_FINAL:
								filterQuarterFinals.Add(new FilteredFixtures(orderedgameList[i]));
								break;
							case GameData.GameType.ROUND:
								filterPlayOffs.Add(new FilteredFixtures(orderedgameList[i]));
								break;
						}
					}
				}

				filteredFixturesList[(int)FixtureCategory.Season] = filterSeasonList;
				filteredFixturesList[(int)FixtureCategory.PoolA] = filterPoolA;
				filteredFixturesList[(int)FixtureCategory.PoolB] = filterPoolB;
				filteredFixturesList[(int)FixtureCategory.PoolC] = filterPoolC;
				filteredFixturesList[(int)FixtureCategory.PoolD] = filterPoolD;
				filteredFixturesList[(int)FixtureCategory.PoolE] = filterPoolE;
				filteredFixturesList[(int)FixtureCategory.Playoffs] = filterPlayOffs;
				filteredFixturesList[(int)FixtureCategory.QuarterFinal] = filterQuarterFinals;
				filteredFixturesList[(int)FixtureCategory.SemiFinal] = filterSemiFinals;
				filteredFixturesList[(int)FixtureCategory.BronzeFinal] = filterBronzeFinals;
				filteredFixturesList[(int)FixtureCategory.Final] = filterFinals;
			}

			// Selects the first category in enum order that has games. If every list is empty, the
			// index stays 0 (Season).
			for (int i = 0; i < filteredFixturesList.Length; ++i)
			{
				if (filteredFixturesList[i].Count > 0)
				{
					//current round
					this.currentRoundindex = i;
					break;
				}
			}

			// The banner and colours must be set for the chosen category before the rows are
			// filled.
			SetCompetitionBanner((FixtureCategory)currentRoundindex);
			UpdatePoolColors((FixtureCategory)currentRoundindex);


			if(filteredFixturesList.Length == 1)
			{
				ToggleIcon.enabled = false;
			}

			PopulateFixtureList();
		}

		public void Update()
		{
			float delta = Time.deltaTime;

			if (isReadyForInput == false)
			{
				inputScrollTimer -= delta;
				if (inputScrollTimer < 0.0f)
				{
					isReadyForInput = true;
				}
			}
		}

		/// <summary>
		/// Recolours every highlight and glow sprite to the category's palette, but only in world
		/// cup mode. Season uses Pool A's colours, Pool E uses the bronze colours, and Playoffs
		/// shares the quarter-final colours.
		/// </summary>
		private void UpdatePoolColors(FixtureCategory roundType)
		{
			if (FrontEndDataManager.GetInstance().GameMode != FrontEndDataManager.GameModes.WORLD_CUP)
			{
				return;
			}

			switch (roundType)
			{
				case FixtureCategory.Season:
					// Glow entries may be null and are skipped; highlight entries are used without
					// a check.
					for (int i = 0; i < HighLightGlowSprites.Length; ++i)
					{
						if(HighLightGlowSprites[i] != null)
						{
							HighLightGlowSprites[i].color = WorldCupColors.PoolAGlowColor;
						}
					}
					for (int i = 0; i < HighLightSprites.Length; ++i)
					{
						HighLightSprites[i].color = WorldCupColors.PoolAHighlightColor;
					}
					break;
				case FixtureCategory.PoolA:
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
					break;
				case FixtureCategory.PoolB:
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
					break;
				case FixtureCategory.PoolC:
					for (int i = 0; i < HighLightGlowSprites.Length; ++i)
					{
						if (HighLightGlowSprites[i] != null)
						{
							HighLightGlowSprites[i].color = WorldCupColors.PoolCGlowColor;
						}
					}
					for (int i = 0; i < HighLightSprites.Length; ++i)
					{
						HighLightSprites[i].color = WorldCupColors.PoolCColor;
					}
					break;
				case FixtureCategory.PoolD:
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
					break;

				case FixtureCategory.PoolE:
					for (int i = 0; i < HighLightGlowSprites.Length; ++i)
					{
						if (HighLightGlowSprites[i] != null)
						{
							HighLightGlowSprites[i].color = WorldCupColors.PoolBronzeGlowColor;
						}
					}
					for (int i = 0; i < HighLightSprites.Length; ++i)
					{
						HighLightSprites[i].color = WorldCupColors.PoolBronzeHighlightColor;
					}
					break;
				case FixtureCategory.Playoffs:
					for (int i = 0; i < HighLightGlowSprites.Length; ++i)
					{
						if (HighLightGlowSprites[i] != null)
						{
							HighLightGlowSprites[i].color = WorldCupColors.PoolQuarterGlowColor;
						}
					}
					for (int i = 0; i < HighLightSprites.Length; ++i)
					{
						HighLightSprites[i].color = WorldCupColors.PoolQuarterHighlightColor;
					}
					break;
				case FixtureCategory.QuarterFinal:
					for (int i = 0; i < HighLightGlowSprites.Length; ++i)
					{
						if (HighLightGlowSprites[i] != null)
						{
							HighLightGlowSprites[i].color = WorldCupColors.PoolQuarterGlowColor;
						}
					}
					for (int i = 0; i < HighLightSprites.Length; ++i)
					{
						HighLightSprites[i].color = WorldCupColors.PoolQuarterHighlightColor;
					}
					break;
				case FixtureCategory.SemiFinal:
					for (int i = 0; i < HighLightGlowSprites.Length; ++i)
					{
						if (HighLightGlowSprites[i] != null)
						{
							HighLightGlowSprites[i].color = WorldCupColors.PoolSemiGlowColor;
						}
					}
					for (int i = 0; i < HighLightSprites.Length; ++i)
					{
						HighLightSprites[i].color = WorldCupColors.PoolSemiHighlightColor;
					}
					break;
				case FixtureCategory.BronzeFinal:
					for (int i = 0; i < HighLightGlowSprites.Length; ++i)
					{
						if (HighLightGlowSprites[i] != null)
						{
							HighLightGlowSprites[i].color = WorldCupColors.PoolBronzeGlowColor;
						}
					}
					for (int i = 0; i < HighLightSprites.Length; ++i)
					{
						HighLightSprites[i].color = WorldCupColors.PoolBronzeHighlightColor;
					}
					break;
				case FixtureCategory.Final:
					for (int i = 0; i < HighLightGlowSprites.Length; ++i)
					{
						if (HighLightGlowSprites[i] != null)
						{
							HighLightGlowSprites[i].color = WorldCupColors.PoolFinalGlowColor;
						}
					}
					for (int i = 0; i < HighLightSprites.Length; ++i)
					{
						HighLightSprites[i].color = WorldCupColors.PoolFinalHighlightColor;
					}
					break;
			}


		}

		/// <summary>
		/// Sets the banner's game type, pool style and localized caption for the category.
		/// </summary>
		private void SetCompetitionBanner(FixtureCategory roundType)
		{
			if (competitonBanner == null)
			{
				return;
			}

			switch (roundType)
			{
				case FixtureCategory.Season:
				{
					// The season caption reads as a pool stage for the European trophy tournament
					// type and as a season for every other type.
					GameData.TournamentType tournamentType = SeasonDataManager.GetInstance().GetSeasonData().GetScheduleTournamentType();

					competitonBanner.SetGameType(GameData.GameType.SEASON);
					competitonBanner.SetPool(CompetitionBanner.PoolTypes.POOL_A);
					if (tournamentType == GameData.TournamentType.EUROPEAN_TROPHY)
					{
						competitonBanner.SetPoolText(LocalizedTextObject.GetLocalizedText("STR_TOURNAMENT_POOL_STAGE"));
					}
					else
					{
						competitonBanner.SetPoolText(LocalizedTextObject.GetLocalizedText("STR_SEASON"));
					}
				}
				break;

				case FixtureCategory.PoolA:
					competitonBanner.SetGameType(GameData.GameType.SEASON);
					competitonBanner.SetPool(CompetitionBanner.PoolTypes.POOL_A);
					// The pool letter is passed as an argument to the same localized pool string.
					competitonBanner.SetPoolText(LocalizedTextObject.GetLocalizedText("STR_CUSTOM_CUP_POOL", "A"));
					break;
				case FixtureCategory.PoolB:
					competitonBanner.SetGameType(GameData.GameType.SEASON);
					competitonBanner.SetPool(CompetitionBanner.PoolTypes.POOL_B);
					competitonBanner.SetPoolText(LocalizedTextObject.GetLocalizedText("STR_CUSTOM_CUP_POOL", "B"));
					break;
				case FixtureCategory.PoolC:
					competitonBanner.SetGameType(GameData.GameType.SEASON);
					competitonBanner.SetPool(CompetitionBanner.PoolTypes.POOL_C);
					competitonBanner.SetPoolText(LocalizedTextObject.GetLocalizedText("STR_CUSTOM_CUP_POOL", "C"));
					break;
				case FixtureCategory.PoolD:
					competitonBanner.SetGameType(GameData.GameType.SEASON);
					competitonBanner.SetPool(CompetitionBanner.PoolTypes.POOL_D);
					competitonBanner.SetPoolText(LocalizedTextObject.GetLocalizedText("STR_CUSTOM_CUP_POOL", "D"));
					break;

				case FixtureCategory.PoolE:
					competitonBanner.SetGameType(GameData.GameType.SEASON);
					competitonBanner.SetPool(CompetitionBanner.PoolTypes.POOL_E);
					competitonBanner.SetPoolText(LocalizedTextObject.GetLocalizedText("STR_CUSTOM_CUP_POOL", "E"));
					break;

				case FixtureCategory.Playoffs:
					// Only the caption changes here, so the banner keeps the game type and pool
					// style of the category shown before.
					competitonBanner.SetPoolText(LocalizedTextObject.GetLocalizedText("STR_PLAYOFFS"));
					break;
				case FixtureCategory.QuarterFinal:
					competitonBanner.SetGameType(GameData.GameType.QUARTER_FINAL);
					competitonBanner.SetPool(CompetitionBanner.PoolTypes.QUARTER_FINAL);
					competitonBanner.SetPoolText(LocalizedTextObject.GetLocalizedText("STR_QUARTER_FINAL"));
					break;
				case FixtureCategory.SemiFinal:
					competitonBanner.SetGameType(GameData.GameType.SEMI_FINAL);
					competitonBanner.SetPool(CompetitionBanner.PoolTypes.SEMI_FINAL);
					competitonBanner.SetPoolText(LocalizedTextObject.GetLocalizedText("STR_SEMI_FINAL"));
					break;
				case FixtureCategory.BronzeFinal:
					competitonBanner.SetGameType(GameData.GameType.BRONZE_FINAL);
					competitonBanner.SetPool(CompetitionBanner.PoolTypes.BRONZE_FINAL);
					competitonBanner.SetPoolText(LocalizedTextObject.GetLocalizedText("STR_BRONZE_FINAL"));
					break;
				case FixtureCategory.Final:
					competitonBanner.SetGameType(GameData.GameType.FINAL);
					competitonBanner.SetPool(CompetitionBanner.PoolTypes.FINAL);
					competitonBanner.SetPoolText(LocalizedTextObject.GetLocalizedText("STR_FINAL"));
					break;
			}
		}

		/// <summary>
		/// Fills every row from the window into the current category. Row i shows fixture
		/// currentFixtureIndex + i - currentRowIndex, which puts the selected fixture on the
		/// selected row. For example, with fixture 7 selected on row 4, row 0 shows fixture 3. Rows
		/// past the end of the list are deactivated. Highlights and the scroll bar are then
		/// refreshed to match.
		/// </summary>
		private void PopulateFixtureList()
		{
			for (int i = 0; i < fixtureList.Length; ++i)
			{
				if (filteredFixturesList[currentRoundindex].Count > currentFixtureIndex + i - currentRowIndex)
				{
					fixtureList[i].SetHomeTeam(filteredFixturesList[currentRoundindex][currentFixtureIndex + i - currentRowIndex].team1);
					fixtureList[i].SetAwayTeam(filteredFixturesList[currentRoundindex][currentFixtureIndex + i - currentRowIndex].team2);
					fixtureList[i].SetHomeLogo(filteredFixturesList[currentRoundindex][currentFixtureIndex + i - currentRowIndex].team1AssetName);
					fixtureList[i].SetAwayLogo(filteredFixturesList[currentRoundindex][currentFixtureIndex + i - currentRowIndex].team2AssetName);
					fixtureList[i].SetDate(filteredFixturesList[currentRoundindex][currentFixtureIndex + i - currentRowIndex].Date);
					fixtureList[i].SetResult(filteredFixturesList[currentRoundindex][currentFixtureIndex + i - currentRowIndex].Result);
					fixtureList[i].SetEnabled(true);

				}
				else
				{
					fixtureList[i].SetEnabled(false);
				}
			}

			UpdateHighlights();
			UpdateScrollBar();
		}

		/// <summary>
		/// Unfocuses the old row before zeroing the indexes, because afterwards that row can no
		/// longer be found.
		/// </summary>
		private void ResetSelectedFixture()
		{
			fixtureList[currentRowIndex].GetComponent<Widget>().InFocus = false;
			currentFixtureIndex = 0;
			currentRowIndex = 0;
		}

		/// <summary>
		/// Clears focus on every row first so that exactly one row, the selected one, is focused.
		/// </summary>
		private void UpdateHighlights()
		{
			for (int i = 0; i < fixtureList.Length; ++i)
			{
				fixtureList[i].GetComponent<Widget>().InFocus = false;
			}

			fixtureList[currentRowIndex].GetComponent<Widget>().InFocus = true;
		}

		/// <summary>
		/// The order is needed: the category changes, then the selection resets, and only then are
		/// the rows rebuilt, because PopulateFixtureList reads the new indexes.
		/// </summary>
		public void OnLButton(InputData data)
		{
			DecrementCurrentRoundIndex();
			ResetSelectedFixture();
			SetCompetitionBanner((FixtureCategory)currentRoundindex);
			UpdatePoolColors((FixtureCategory)currentRoundindex);
			PopulateFixtureList();

			GameEventManager.Instance.FireEvent(new GameEvents.UISFXEvent { SFXType = Audio.UiSfxManager.UIEventType.Toggle });
		}

		public void OnRButton(InputData data)
		{
			IncrementCurrentRoundIndex();
			ResetSelectedFixture();
			SetCompetitionBanner((FixtureCategory)currentRoundindex);
			UpdatePoolColors((FixtureCategory)currentRoundindex);
			PopulateFixtureList();

			GameEventManager.Instance.FireEvent(new GameEvents.UISFXEvent { SFXType = Audio.UiSfxManager.UIEventType.Toggle });
		}

		public void OnBButton(InputData data)
		{
			GameEventManager.Instance.FireEvent(new GameEvents.UISFXEvent { SFXType = Audio.UiSfxManager.UIEventType.Back });
			WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.FixturesAndResults);
		}

		/// <summary>
		/// Moves the selection by one game per accepted input. A fresh axis change made soon after
		/// the last move is allowed through at once. A held direction only repeats after
		/// SCROLL_TIME_HOLD.
		/// </summary>
		public void OnDPAD(InputData data)
		{
			if (data.HasAxisChanged() == true)
			{
				if (inputScrollTimer < WidgetPanel.SCROLL_TIME_TAP)
				{
					isReadyForInput = true;
				}
			}

			if (isReadyForInput == false)
				return;

			// Only vertical movement changes the selection. A mostly horizontal input still
			// restarts the repeat timer below.
			if (Mathf.Abs(data.axis.x) < Mathf.Abs(data.axis.y))
			{
				if (data.axis.y > 0.0f)
				{
					// Both indexes move together. When the row is already 0 but the fixture index
					// is above 0, the row clamps back to 0, so the window scrolls up by one. For
					// example, fixture 5 on row 0 becomes fixture 4 on row 0.
					currentFixtureIndex--;
					currentRowIndex--;

					if (currentFixtureIndex < 0)
					{
						currentFixtureIndex = 0;
					}
					else
					{
						// The sound plays only when the selection actually moved.
						GameEventManager.Instance.FireEvent(new GameEvents.UISFXEvent { SFXType = Audio.UiSfxManager.UIEventType.MenuUp });
					}

					if (currentRowIndex < 0)
					{
						currentRowIndex = 0;
					}
				}
				else if (data.axis.y < 0.0f)
				{
					// The fixture index is clamped to the last game. The row is clamped both to
					// the last row and to the last game, so with 10 games and 5 rows the row stops
					// at 4 while the window keeps scrolling. With 3 games, the row stops at 2.
					currentFixtureIndex++;
					currentRowIndex++;

					if (currentFixtureIndex > filteredFixturesList[currentRoundindex].Count - 1)
					{
						currentFixtureIndex = filteredFixturesList[currentRoundindex].Count - 1;
					}
					else
					{
						GameEventManager.Instance.FireEvent(new GameEvents.UISFXEvent { SFXType = Audio.UiSfxManager.UIEventType.MenuDown });
					}


					if (currentRowIndex > fixtureList.Length - 1)
					{
						currentRowIndex = fixtureList.Length - 1;
					}

					if (currentRowIndex > filteredFixturesList[currentRoundindex].Count - 1)
					{
						currentRowIndex = filteredFixturesList[currentRoundindex].Count - 1;
					}
				}

				PopulateFixtureList();
			}
			// Every input that gets past the gate, including horizontal input, starts the hold
			// delay.
			isReadyForInput = false;
			inputScrollTimer = WidgetPanel.SCROLL_TIME_HOLD;

			UpdateScrollBar();
		}

		/// <summary>
		/// Wraps from the first category to the last and recurses past empty ones, so it lands on
		/// a category that has games whenever one exists.
		/// </summary>
		private void DecrementCurrentRoundIndex()
		{
			currentRoundindex--;
			if (currentRoundindex < 0)
			{
				currentRoundindex = filteredFixturesList.Length - 1;
			}

			if (filteredFixturesList[currentRoundindex].Count < 1 && filteredFixturesList.Any(x => x.Count > 0))
			{
				DecrementCurrentRoundIndex();
			}
		}

		/// <summary>
		/// Mirrors DecrementCurrentRoundIndex, moving forward and wrapping from the last category
		/// to the first. The Any check ends the recursion when every category is empty.
		/// </summary>
		private void IncrementCurrentRoundIndex()
		{
			currentRoundindex++;
			if (currentRoundindex >= filteredFixturesList.Length)
			{
				currentRoundindex = 0;
			}

			if (filteredFixturesList[currentRoundindex].Count < 1 && filteredFixturesList.Any(x => x.Count > 0))
			{
				IncrementCurrentRoundIndex();
			}
		}

		/// <summary>
		/// The bar position is the selected row divided by the number of active rows, not the
		/// position within the whole list. For example, row 2 with 5 active rows gives 0.4.
		/// </summary>
		private void UpdateScrollBar()
		{
			int count = 0;
			for (int i = 0; i < fixtureList.Length; ++i)
			{
				// Rows deactivated by SetEnabled(false) are not counted.
				if (fixtureList[i].gameObject.activeInHierarchy == true)
				{
					count++;
				}
			}

			float percentage = ((float)currentRowIndex / ((float)count));
			ScrollBar.SetPercentage(percentage);
		}
	}

	/// <summary>
	/// A single fixture row. Each setter writes to both the normal and highlight widgets, so the
	/// row shows the same content whether or not it is focused.
	/// </summary>
	public class ScrollableFixtureItem : MonoBehaviour
	{
		const float ONE_HUNDRED_PERCENT = 100.0f;

		public UILabel Date;
		public UILabel DateHighlight;

		public UILabel HomeTeam;
		public UILabel HomeTeamHighlight;

		public UILabel AwayTeam;
		public UILabel AwayTeamHighlight;

		public UILabel Result;
		public UILabel ResultHighlight;

		public UISprite[] HomeLogos;
		public UISprite[] AwayLogos;


		public void Awake()
		{

		}

		public void SetDate(string date)
		{
			Date.text = date;
			DateHighlight.text = date;
		}

		public void SetResult(string result)
		{
			Result.text = result;
			ResultHighlight.text = result;
		}

		public void SetHomeTeam(string home)
		{
			HomeTeam.text = home;
			HomeTeamHighlight.text = home;
		}

		public void SetAwayTeam(string away)
		{
			AwayTeam.text = away;
			AwayTeamHighlight.text = away;
		}

		/// <summary>
		/// An empty or null asset name hides the parent object of each logo sprite; otherwise each
		/// one is shown and given the named sprite.
		/// </summary>
		public void SetHomeLogo(string assetName)
		{
			for (int i = 0; i < HomeLogos.Length; ++i)
			{
				if (string.IsNullOrEmpty(assetName))
				{
					HomeLogos[i].transform.parent.gameObject.SetActive(false);
				}
				else
				{
					HomeLogos[i].transform.parent.gameObject.SetActive(true);
					
					WidgetOverlayStack.GetInstance().LogoLoader.SetSprite(ref HomeLogos[i], assetName);
				}
			}
		}

		public void SetAwayLogo(string assetName)
		{
			for (int i = 0; i < AwayLogos.Length; ++i)
			{
				if (string.IsNullOrEmpty(assetName))
				{
					AwayLogos[i].transform.parent.gameObject.SetActive(false);
				}
				else
				{
					AwayLogos[i].transform.parent.gameObject.SetActive(true);
					WidgetOverlayStack.GetInstance().LogoLoader.SetSprite(ref AwayLogos[i], assetName);
				}
			}
		}

		/// <summary>
		/// Activation is what UpdateScrollBar counts through activeInHierarchy.
		/// </summary>
		public void SetEnabled(bool enabled)
		{
			NGUITools.SetActive(this.gameObject, enabled);
		}

	}
}
