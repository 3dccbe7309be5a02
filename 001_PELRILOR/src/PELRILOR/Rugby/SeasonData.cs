/*
 * Holds one season of a competition: its name, profile name and creation time, the playoff
 * settings, the game schedule, and the teams grouped into pools. AddGameToSchedule keeps the
 * schedule in date order. The query methods scan the schedule to filter games by completion and by
 * season or playoff kind, or to pick the type of the next or the most recent game. Pools are the
 * outer lists of TeamsUIList, and a pool's index is turned into a letter for display.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace PELRILOR.Rugby
{
    public class SeasonData
    {
        #region Fields

        private string name = "defaultName";
        private string profileName = "defaultProfileName";
        /// <summary>
        /// Set to the local current time when the season is created.
        /// </summary>
        private DateTime date;

        private int playoffPlaces = 0;
        private int playoffLegs = 0;
        private CompetitionData.PlayoffQualifyType playoffQualify;
        private CompetitionData.PlayoffTieBreakType playoffTieBreak;
        private bool hasBronzeFinal = false;

        private List<GameData> schedule = new List<GameData>();
        /// <summary>
        /// The outer index is the pool number passed to GetPoolLetter; the inner lists hold that
        /// pool's teams, and an entry may have no team data.
        /// </summary>
        private List<List<TeamUIData>> teamsUIList = new List<List<TeamUIData>>();

        #endregion

        #region Constructors

        public SeasonData()
        {
            date = System.DateTime.Now;
        }

        #endregion

        #region Properties

        public DateTime Date
        {
            get
            {
                return date;
            }
            set
            {
                date = value;
            }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string ProfileName
        {
            get { return profileName; }
            set { profileName = value; }
        }

        public int PlayoffPlaces
        {
            get { return playoffPlaces; }
            set { playoffPlaces = value; }
        }

        public int PlayoffLegs
        {
            get { return playoffLegs; }
            set { playoffLegs = value; }
        }

        /// <summary>
        /// Needs both a positive number of places and a positive number of legs; for example, 4
        /// places with 0 legs counts as no playoffs.
        /// </summary>
        public bool HasPlayoffs
        {
            get { return playoffPlaces > 0 && playoffLegs > 0; }
        }

        public CompetitionData.PlayoffQualifyType PlayoffQualify
        {
            get { return playoffQualify; }
            set { playoffQualify = value; }
        }

        public CompetitionData.PlayoffTieBreakType PlayoffTieBreak
        {
            get { return playoffTieBreak; }
            set { playoffTieBreak = value; }
        }

        public bool HasBronzeFinal
        {
            get { return hasBronzeFinal; }
            set { hasBronzeFinal = value; }
        }

        public List<GameData> Schedule
        {
            get { return schedule; }
            set { schedule = value; }
        }

        public List<List<TeamUIData>> TeamsUIList
        {
            get { return teamsUIList; }
            set { teamsUIList = value; }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Sets all five playoff options in one call without checking them.
        /// </summary>
        public void SetSettings(int newPlayoffPlaces, int newPlayoffLegs, CompetitionData.PlayoffQualifyType newPlayoffQualify, CompetitionData.PlayoffTieBreakType newPlayoffTieBreak, bool newHasBronzeFinal)
        {                
            playoffPlaces = newPlayoffPlaces;
            playoffLegs = newPlayoffLegs;
            playoffQualify = newPlayoffQualify;
            playoffTieBreak = newPlayoffTieBreak;
            HasBronzeFinal = newHasBronzeFinal;            
        }

        /// <summary>
        /// Takes the condition of the first scheduled game, which is the earliest because
        /// AddGameToSchedule keeps the list date-sorted; an empty schedule gives CUSTOM_CUP.
        /// </summary>
        public GameData.TournamentType GetScheduleTournamentType()
        {
            GameData.TournamentType tournamentCondition = GameData.TournamentType.CUSTOM_CUP;
            if (schedule.Count > 0)
            {
                tournamentCondition = schedule[0].TournamentCondition;
            }

            return tournamentCondition;
        }

        /// <summary>
        /// Finds the unfinished game with the earliest date. The comparison is strict, so among
        /// games on the same date the first in the list wins. NONE comes back when every game is
        /// completed or the schedule is empty.
        /// </summary>
        public GameData.GameType GetNextGameType()
        {
            GameData.GameType gameType = GameData.GameType.NONE;
            DateTime lastGameDate;
            // Starting at the largest possible date lets any real game date replace it.
            lastGameDate = DateTime.MaxValue;
            for (int i = 0; i < Schedule.Count; i++)
            {
                if (Schedule[i].Completed == false)
                {
                    if (System.DateTime.Compare(Schedule[i].Date, lastGameDate) < 0)
                    {
                        lastGameDate = Schedule[i].Date;
                        gameType = Schedule[i].GameCondition;
                    }
                }
            }

            return gameType;
        }

        /// <summary>
        /// Finds the completed game with the latest date, skipping bye games. Ties keep the earlier
        /// game in the list, and NONE results if there is no completed non-bye game.
        /// </summary>
        public GameData.GameType GetLastGameType()
        {
            GameData.GameType gameType = GameData.GameType.NONE;
            DateTime nextGameDate;

            // Starting at the smallest possible date lets any real game date replace it.
            nextGameDate = DateTime.MinValue;
            for (int i = 0; i < Schedule.Count; i++)
            {
                if (Schedule[i].Completed == true)
                {
                    if (System.DateTime.Compare(Schedule[i].Date, nextGameDate) > 0)
                    {
                        if (Schedule[i].IsBYEGame() == false)
                        {
                            nextGameDate = Schedule[i].Date;
                            gameType = Schedule[i].GameCondition;
                        }
                    }
                }
            }

            return gameType;
        }

        /// <summary>
        /// Builds a game from the two teams and places it in the schedule by date.
        /// </summary>
        public void AddGameToSchedule(TeamUIData homeTeam, TeamUIData awayTeam, DateTime date, int round, GameData.GameType gameType, bool lastLeg = false)
        {            
            GameData gameData = null;
            // If either team is missing, a placeholder game is made with no teams, stadium -1, and
            // neither side marked as a user team.
            if (homeTeam != null && awayTeam != null)
            {
                gameData = new GameData(homeTeam.mData, awayTeam.mData, homeTeam.GetStadiumID(), date, round, gameType, lastLeg, homeTeam.mIsUserTeam, awayTeam.mIsUserTeam);
            }
            else
            {
                gameData = new GameData(null, null, -1, date, round, gameType, lastLeg, false, false);
            }

            // Shortcut: an empty schedule, or a date no earlier than the last game's, is simply
            // appended.
            if (schedule.Count == 0 || schedule[schedule.Count - 1].Date <= gameData.Date)
            {
                schedule.Add(gameData);
            }
            else
            {
                //Add to schedule in order
                for (int idx = 0; idx < schedule.Count; idx++)
                {
                    // Reaching the loop means the last game is later than the new one, so a
                    // later-dated game is always found. The new game goes before the first
                    // later-dated game and after any with the same date: dates 1, 3, 5 plus a new
                    // 3 give 1, 3, new 3, 5.
                    if (schedule[idx].Date > gameData.Date)
                    {
                        schedule.Insert(idx, gameData);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Each call builds a new list, but it holds the same game objects as the schedule, in
        /// schedule order; the other list methods work the same way.
        /// </summary>
        public List<GameData> GetCompletedGameList()
        {
            List<GameData> gameList = new List<GameData>();
            for (int i = 0; i < schedule.Count; i++)
            {
                if (schedule[i].Completed == true)
                {
                    gameList.Add(schedule[i]);
                }
            }
            return gameList;
        }

        /// <summary>
        /// Keeps only games that are both completed and season games.
        /// </summary>
        public List<GameData> GetCompletedSeasonGameList()
        {
            List<GameData> gameList = new List<GameData>();
            for (int i = 0; i < schedule.Count; i++)
            {            
                if (schedule[i].Completed == true && schedule[i].IsSeasonGame() == true)
                {
                    gameList.Add(schedule[i]);
                }
            }
            return gameList;
        }

        public List<GameData> GetRemainingGameList()
        {
            List<GameData> gameList = new List<GameData>();
            for (int i = 0; i < schedule.Count; i++)
            {
                if (schedule[i].Completed == false)
                {
                    gameList.Add(schedule[i]);
                }
            }

            return gameList;
        }

        public List<GameData> GetPlayoffsGameList()
        {
            List<GameData> gameList = new List<GameData>();
            for (int i = 0; i < schedule.Count; i++)
            {
                if (schedule[i].IsPlayoffsGame() == true)
                {
                    gameList.Add(schedule[i]);
                }
            }
            return gameList;
        }

        public List<GameData> GetSeasonGameList()
        {
            List<GameData> gameList = new List<GameData>();
            for (int i = 0; i < schedule.Count; i++)
            {
                if (schedule[i].IsSeasonGame() == true)
                {
                    gameList.Add(schedule[i]);
                }
            }
            return gameList;
        }

        /// <summary>
        /// Flattens every pool into one list in pool order, skipping entries without team data.
        /// </summary>
        public List<TeamData> GetTeamList()
        {
            List<TeamData> teamList = new List<TeamData>();
            for (int i = 0; i < teamsUIList.Count; i++)
            {
                for (int j = 0; j < teamsUIList[i].Count; j++)
                {
                    if (teamsUIList[i][j].mData != null)
                    {
                        teamList.Add(teamsUIList[i][j].mData);
                    }
                }
            }
            return teamList;
        }

        /// <summary>
        /// Searches the pools in order and returns the letter of the first pool holding a team with
        /// exactly that name, or a space if none does.
        /// </summary>
        public char GetPoolLetterForTeam(string teamName)
        {
            for (int i = 0; i < teamsUIList.Count; i++)
            {
                for (int j = 0; j < teamsUIList[i].Count; j++)
                {
                    if (teamsUIList[i][j].mData != null && teamsUIList[i][j].mData.Name == teamName)
                    {
                        return GetPoolLetter(i);
                    }
                }
            }

            return ' ';
        }

        /// <summary>
        /// Converts a group number from 0->n to a group letter for UI purposes
        /// </summary>
        /// <param name="poolIdx"></param>
        /// <returns></returns>
        public static char GetPoolLetter(int poolIdx)
        {
            const string groupNames = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            // Indexes 0 to 25 map to A to Z, so pool 2 gives 'C'; any index above 25 gives a
            // space.
            if (poolIdx > 25)
            {
                return ' ';
            }
            else
            {
                return groupNames[poolIdx % groupNames.Length];
            }
        }   

        #endregion
    }
}
