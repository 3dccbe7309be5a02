/*
 * Holds one fixture's setup and, once played, its result: the two teams, stadium, week, date, game
 * type, and the scores, tries and penalty kicks each side recorded. Scores and shootout scores
 * start at -1 until set, and each instance takes the next value of a shared static counter as its
 * InstanceID. The constructors classify a game as BYE when exactly one team is missing, and the
 * query methods derive winner, loser, the human side and the game's category from these fields.
 */
using System;
using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby
{
    //Data evaluated after a game is finished being played
    public class GameData
    {
        public enum GameResult
        {
            HOME_WON,
            AWAY_WON,
            TIE,
            WIN,
            LOSS
        }

        /// <summary>
        /// IsPlayoffsGame and IsSeasonGame group these values; FRIENDLY_MATCH, PRACTICE and NONE
        /// belong to neither group.
        /// </summary>
        public enum GameType
        {
            FRIENDLY_MATCH,
            BYE,
            SEASON,
            ROUND,
            QUARTER_FINAL,
            SEMI_FINAL,
            BRONZE_FINAL,
            FINAL,
            PRACTICE,
            NONE
        }

		public enum TournamentType
		{
			AVIVA,
			CUSTOM_CUP,
			TOP14,
			PROD2,
			PRO12,
			SOUTHERN15,
			SIX_COUNTRIES,
			FOUR_NATIONS,
			EUROPEAN_TROPHY,
			WORLD_CUP
		}

        #region Attributes
        public DateTime Date;				// Date.

		public TeamData HomeTeam,			// Home team's team data.
						AwayTeam;			// Away team's team data.


        //resolve as much of these as we can on objective creation, but we will still need lots of data after the game is finished
        //like winner, score, etc.
        public TournamentType TournamentCondition;
        public GameType GameCondition;
		/// <summary>
		/// HomeScore, AwayScore and both shootout scores are -1 after either constructor until a
		/// result is set.
		/// </summary>
		public int	Week,			// Which week this game eval's on.
					StadiumID,		// This game's stadium ID.
					StadiumAssetID,	// This game's stadium key.
					HomeScore,		// Home team's score.
					AwayScore,		// Away team's score.
					HomeShootoutScore,  // Home Team's shootout points
					AwayShootoutScore,  // Away Team's shootout points
					InstanceID,
					homeTriesFor, // how many home tries
					awayTriesFor, 	// how many away tries
					homePenaltyKicks, // home penalty kick count
					awayPenaltyKicks; // away penalty kick count

		public bool	IsAwayTeamHumanControlled,		// This game's Away team human?
					IsHomeTeamHumanControlled,		// This game's Home team human?
					Completed,						// Did this game finish evaluating?
					LastLeg;						// Is this the last leg of the 2-leg matchup?

		public string CurrentTime;
        #endregion

        /// <summary>
        /// True if either side is human, whereas GetHumanTeam needs exactly one human side.
        /// </summary>
        public bool IsHumanControlled
        {
            get { return IsHomeTeamHumanControlled || IsAwayTeamHumanControlled; }
        }
		/// <summary>
		/// Shared by all instances; each constructor takes its current value as InstanceID and then
		/// increments it, so IDs follow creation order starting at 0.
		/// </summary>
		private static int currentID = 0;
        public GameData(TeamData homeTeam, TeamData awayTeam, int stadium,
            DateTime date, int week, GameType gameType, bool lastLeg,
            bool isHomeHumanControlled, bool isAwayHumanControlled)
        {
            HomeShootoutScore = -1;
            AwayShootoutScore = -1;
			Week = week;
			Date = date;
			HomeTeam = homeTeam;
			AwayTeam = awayTeam;
			StadiumID = stadium;
			HomeScore = -1;
			AwayScore = -1;
			Completed = false;
            IsHomeTeamHumanControlled = isHomeHumanControlled;
            IsAwayTeamHumanControlled = isAwayHumanControlled;
			InstanceID = currentID++;
			LastLeg = lastLeg;
            // The requested type is kept when both teams are present or both are null; with
            // exactly one team the game is forced to BYE.
            if ((HomeTeam != null && AwayTeam != null)
                || (HomeTeam == null && AwayTeam == null))
            {
                GameCondition = gameType;
            }
            else
            {
                GameCondition = GameType.BYE;
            }
            // Every game starts as CUSTOM_CUP, whatever its teams or type.
            TournamentCondition = TournamentType.CUSTOM_CUP;
        }

        /// <summary>
        /// Builds a friendly between two preset teams with fixed names, abbreviations, ids and kit
        /// colours.
        /// </summary>
        public GameData()
        {
            HomeShootoutScore = -1;
            AwayShootoutScore = -1;
            Week = 0;
            Date = DateTime.Now;
            HomeTeam = new TeamData();

            AwayTeam = new TeamData();

            HomeTeam.Name = "NORTHAMPTON_SAINTS_HIGH";
            HomeTeam.NameAbb = "NHS";
            HomeTeam.HomeColorGroup = 0;
            HomeTeam.HomeRed = 0;
            HomeTeam.HomeGreen = 140;
            // Colour channels use 0 to 255; 0.4 of 255 is cast to 102.
            HomeTeam.HomeBlue = (int)(0.4f * 255);
            HomeTeam.id = 0;
            HomeTeam.UseAwayKitColors = false;

            AwayTeam.Name = "LEICESTER_TIGERS_HIGH";
            AwayTeam.NameAbb = "LCT";
            AwayTeam.AwayColorGroup = 1;
            AwayTeam.AwayRed = 140;
            // 0.73 of 255 is 186.15, which the int cast truncates to 186.
            AwayTeam.AwayGreen = (int)(0.73f * 255);
            AwayTeam.AwayBlue = 212;
            AwayTeam.id = 1;
            AwayTeam.UseAwayKitColors = false;


            StadiumID = 0;
            HomeScore = -1;
            AwayScore = -1;
            Completed = false;
            LastLeg = false;
            IsHomeTeamHumanControlled = false;
            IsAwayTeamHumanControlled = false;
            InstanceID = currentID++;
            if ((HomeTeam != null && AwayTeam != null) || (HomeTeam == null && AwayTeam == null))
            {
                GameCondition = GameType.FRIENDLY_MATCH;
            }
            else
            {
                GameCondition = GameType.BYE;
            }

            TournamentCondition = TournamentType.CUSTOM_CUP;
        }


        /// <summary>
        /// True when either team is null; this does not read GameCondition, so a game with both
        /// teams null counts as a bye here though its constructor kept the requested type.
        /// </summary>
        public bool IsBYEGame()
        {
            bool res = false;

            if (this.HomeTeam == null || this.AwayTeam == null)
            {
                res = true;
            }

            return res;
        }
        /// <summary>
        /// ROUND counts as a playoff stage along with quarter, semi, bronze and final.
        /// </summary>
        public bool IsPlayoffsGame()
        {
            bool res = false;

            if (GameCondition == GameType.FINAL || GameCondition == GameType.BRONZE_FINAL ||
                GameCondition == GameType.QUARTER_FINAL || GameCondition == GameType.SEMI_FINAL ||
                GameCondition == GameType.ROUND)
            {
                res = true;
            }

            return res;
        }
        /// <summary>
        /// Bye games count as season games.
        /// </summary>
        public bool IsSeasonGame()
        {
            bool res = false;

            if (GameCondition == GameType.BYE || GameCondition == GameType.SEASON)
            {
                res = true;
            }

            return res;
        }
        /// <summary>
        /// Higher score wins; equal scores, including -1 and -1 before a result is set, return
        /// null.
        /// </summary>
        public TeamData GetWinningTeam()
        {
            TeamData res = null;

            if (this.AwayScore < this.HomeScore)
            {
                res = this.HomeTeam;
            }
            else if (this.AwayScore > this.HomeScore)
            {
                res = this.AwayTeam;
            }

            return res;
        }

        /// <summary>
        /// Mirror of GetWinningTeam, also returning null on a tie.
        /// </summary>
        public TeamData GetLosingTeam()
        {
            TeamData res = null;

            if (this.AwayScore > this.HomeScore)
            {
                res = this.HomeTeam;
            }
            else if (this.AwayScore < this.HomeScore)
            {
                res = this.AwayTeam;
            }

            return res;
        }

        public void SetHomeScore(int score)
        {
            this.HomeScore = score;
        }

        public void SetAwayScore(int score)
        {
            this.AwayScore = score;
        }

        public void SetHomeTriesFor(int tries)
        {
            this.homeTriesFor = tries;
        }

        public int GetHomeTriesFor()
        {
            return this.homeTriesFor;
        }

        public void SetAwayTriesFor(int tries)
        {
            this.awayTriesFor = tries;
        }

        public int GetAwayTriesFor()
        {
            return this.awayTriesFor;
        }

        public void SetHomePenaltyKicks(int penaltyKicks)
        {
            this.homePenaltyKicks = penaltyKicks;
        }

        public void SetAwayPenaltyKicks(int penaltyKicks)
        {
            this.awayPenaltyKicks = penaltyKicks;
        }

        /// <summary>
        /// Sets the team and its human flag together so they stay in step.
        /// </summary>
        public void SetHomeTeam(TeamData teamInfo, bool isHumanControlled)
        {
            this.HomeTeam = teamInfo;
            IsHomeTeamHumanControlled = isHumanControlled;
        }

        public void SetAwayTeam(TeamData teamInfo, bool isHumanControlled)
        {
            this.AwayTeam = teamInfo;
            IsAwayTeamHumanControlled = isHumanControlled;
        }

		public void SetCurrentTime(string time)
		{
			CurrentTime = time;
		}

        /// <summary>
        /// Returns the human side only when exactly one side is human; both or neither gives null.
        /// </summary>
        public TeamData GetHumanTeam()
        {
            if (IsHomeTeamHumanControlled && !IsAwayTeamHumanControlled)
            {
                return HomeTeam;
            }
            else if (!IsHomeTeamHumanControlled && IsAwayTeamHumanControlled)
            {
                return AwayTeam;
            }
            return null;
        }

        public bool AreBothTeamsHumanControlled()
        {
            if (IsHomeTeamHumanControlled && IsAwayTeamHumanControlled)
            {
                return true;
            }
            return false;
        }


    }
}
