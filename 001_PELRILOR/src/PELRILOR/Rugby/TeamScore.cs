using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// One team's row in the league table. It is only ever added to, never recomputed from scratch,
    /// so it must start from a fresh instance each season.
    /// </summary>
    public class TeamScore
    {
        public string TeamName;
        public string AssetName;

        public int TeamID;
        public int GamesPlayed;
        public int Wins;
        public int Losses;
        public int Draws;
        public int GoalsFor;
        public int GoalsAgainst;
        public int GoalsDifference;
        public int Points;
        public int TBP; // Try Bonus Points
        public int LBP; // Losing Bonus Points


        public TeamScore()
        {
            TeamName = string.Empty;
            AssetName = string.Empty;

            Wins = 0;
            Losses = 0;
            Draws = 0;
            GamesPlayed = 0;

            GoalsFor = 0;
            GoalsAgainst = 0;
            GoalsDifference = 0;


            TBP = 0;
            LBP = 0;
            Points = 0;
        }

        public TeamScore Clone()
        {
            // The copy is shallow. Every field is an int or an immutable string, so changing the
            // copy never changes the original.
            return (TeamScore)this.MemberwiseClone();
        }

        /// <summary>
        /// Initializes the values of each team's data to fill and display the league table.
        /// At the first call, the league table doesn't contain any team score (all values are 0)
        /// </summary>
        /// <param name="teamList"></param>
        public static void InitializeTeamScore(List<List<TeamUIData>> teamList)
        {
            // Replaces every team's score with a zeroed one that carries only name, asset and id.
            // CalculateTeamScore only adds, so this must run before it, or every result is counted
            // twice. Entries with a null mData are skipped.
            for (int i = 0; i < teamList.Count; ++i)
            {
                for (int j = 0; j < teamList[i].Count; ++j)
                {
                    if (teamList[i][j].mData != null)
                    {
                        teamList[i][j].mData.TeamScore = new TeamScore();

                        teamList[i][j].mData.TeamScore.TeamName = teamList[i][j].mData.Name;
                        teamList[i][j].mData.TeamScore.AssetName = teamList[i][j].mData.AssetName;
                        teamList[i][j].mData.TeamScore.TeamID = teamList[i][j].mData.id;
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the Team score list stored in teamList using all the
        /// completed games from the current season. 
        /// Gives winners and losers points based on the tournament 
        /// the game was played at (nhp or rfc) 
        /// </summary>
        /// <param name="teamList"></param>
        /// <param name="completedSeasonGameList"></param>
        public static void CalculateTeamScore(List<List<TeamUIData>> teamList, List<GameData> completedSeasonGameList)
        {
            // Every game is checked against every team entry, so the cost is games times teams. A
            // game whose ids match no entry adds nothing.
            for (int gameId = 0; gameId < completedSeasonGameList.Count; ++gameId)
            {
                // A bye counts as a season game but has no teams to score.
                if (completedSeasonGameList[gameId].IsBYEGame())
                {
                    continue;
                }

                for (int div = 0; div < teamList.Count; ++div)
                {
                    for (int rank = 0; rank < teamList[div].Count; ++rank)
                    {
                        // found home
                        if (completedSeasonGameList[gameId].HomeTeam.id == teamList[div][rank].GetTeamID())
                        {
                            // Home and away are separate ifs, not else-if, so both teams of one
                            // game are updated in the same pass.
                            UpdateTeamScore(
                                teamList[div][rank].mData,
                                completedSeasonGameList[gameId],
                                true);
                        }

                        // found away
                        if (completedSeasonGameList[gameId].AwayTeam.id == teamList[div][rank].GetTeamID())
                        {
                            UpdateTeamScore(
                                teamList[div][rank].mData,
                                completedSeasonGameList[gameId],
                                false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the points of the stored team score in team data. Assign team points as:
        /// - a win gives the team 4/2 points depending on the tournament RFC/NHP.
        /// - a draw gives 2/1 points depending on the tournament RFC/NHP.
        /// - a loss gives 0 points to the loser.
        /// </summary>
        /// <param name="teamData"></param>
        /// <param name="gameData"></param>
        /// <param name="isHome"></param>
        public static void UpdateTeamScore( TeamData teamData, GameData gameData, bool isHome)
        {
            // update game status (points stated by game type)
            if (gameData.AwayScore > gameData.HomeScore)
            {
                // The away side scored more, so the home team lost. Equal scores of any size, 0-0
                // included, fall through to the draw branch.
                if (isHome)
                {
                    teamData.TeamScore.Losses += 1;
                    teamData.TeamScore.GamesPlayed += 1;
                    teamData.TeamScore.Points += GetPointsForTournament(gameData.TournamentCondition,
                        GameData.GameResult.LOSS);
                }
                else
                {
                    teamData.TeamScore.Wins += 1;
                    teamData.TeamScore.GamesPlayed += 1;
                    teamData.TeamScore.Points += GetPointsForTournament(gameData.TournamentCondition,
                        GameData.GameResult.WIN);
                }
            }
            else if (gameData.AwayScore < gameData.HomeScore)
            {
                if (isHome)
                {
                    teamData.TeamScore.Wins += 1;
                    teamData.TeamScore.GamesPlayed += 1;
                    teamData.TeamScore.Points += GetPointsForTournament(gameData.TournamentCondition,
                        GameData.GameResult.WIN);
                }
                else
                {
                    teamData.TeamScore.Losses += 1;
                    teamData.TeamScore.GamesPlayed += 1;
                    teamData.TeamScore.Points += GetPointsForTournament(gameData.TournamentCondition,
                        GameData.GameResult.LOSS);
                }
            }
            else
            {
                teamData.TeamScore.Draws++;
                teamData.TeamScore.GamesPlayed++;
                teamData.TeamScore.Points += GetPointsForTournament(gameData.TournamentCondition,
                        GameData.GameResult.TIE);
            }


            // for each game played, update the goal scored and against
            // update goal difference
            if (isHome)
            {
                teamData.TeamScore.GoalsFor += gameData.HomeScore;
                teamData.TeamScore.GoalsAgainst += gameData.AwayScore;
                // Recomputed from the running totals rather than incremented, so it always equals
                // GoalsFor minus GoalsAgainst. For example, after 10-17 and then 20-13, that is 30
                // - 30 = 0.
                teamData.TeamScore.GoalsDifference = teamData.TeamScore.GoalsFor - teamData.TeamScore.GoalsAgainst;
            }
            else
            {
                teamData.TeamScore.GoalsFor += gameData.AwayScore;
                teamData.TeamScore.GoalsAgainst += gameData.HomeScore;
                teamData.TeamScore.GoalsDifference = teamData.TeamScore.GoalsFor - teamData.TeamScore.GoalsAgainst;
            }

            // point difference of this match only
            int matchDifference = isHome
                ? gameData.HomeScore - gameData.AwayScore
                : gameData.AwayScore - gameData.HomeScore;

            // The difference is seen from this team's side, so negative means this team lost. For
            // example, a TOP14 home side losing 18-23 gets -5, which earns 0 match points + 1 LBP
            // = 1.
            int losingBonus = CalculateLBPForTournament(gameData, matchDifference);
            int tryBonus = CalculateTBPForTournament(gameData, isHome);

            // update teamdata score
            teamData.TeamScore.Points += tryBonus + losingBonus;
            // Points already includes both bonuses above. LBP and TBP are a breakdown of Points
            // and must not be added to it again.
            teamData.TeamScore.LBP += losingBonus;
            teamData.TeamScore.TBP += tryBonus;
        }


        /// <summary>
        /// Returns the number of points regarding the tournament and the game result.
        /// NHP accords 4 points to winners, 2 in case of a draw and 0 to losers
        /// RFC accords 2 points to winners, 1 in case of a draw and 0 to losers
        /// </summary>
        /// <param name="type">TOURNAMENT TYPE</param>
        /// <param name="result">WIN, LOSS, TIE</param>
        /// <returns></returns>
        public static int GetPointsForTournament(GameData.TournamentType type, GameData.GameResult result)
        {
            // SIX_COUNTRIES gives 2/1/0. Every other type, including ones not listed, gives 4/2/0.
            int winPoints = 4;
            int tiePoints = 2;
            int lossPoints = 0;
            int points = 0;

            switch (type)
            {
                case GameData.TournamentType.SIX_COUNTRIES:
                    winPoints = 2;
                    tiePoints = 1;
                    lossPoints = 0;
                    break;
                case GameData.TournamentType.TOP14:
                    winPoints = 4;
                    tiePoints = 2;
                    lossPoints = 0;
                    break;
                case GameData.TournamentType.PROD2:
                    winPoints = 4;
                    tiePoints = 2;
                    lossPoints = 0;
                    break;

                default:
                    winPoints = 4;
                    tiePoints = 2;
                    lossPoints = 0;
                    break;
            }


            // A result other than these three leaves points at 0.
            switch(result)
            {
                case GameData.GameResult.LOSS:
                    points = lossPoints;
                    break;

                case GameData.GameResult.WIN:
                    points = winPoints;
                    break;

                case GameData.GameResult.TIE:
                    points = tiePoints;
                    break;

            }
            return points;
        }

        /// <summary>
        /// Calculates LBP(Losing Bonus Point) regarding the tournament and
        /// the point difference at the end of the match.
        /// 
        /// Top 14 and ProD2 : 
        /// A team that gets 5 or less points than the winner gets 1 extra point (BP = 1)
        /// 
        /// Six Nations : 
        /// No losing bonus point is awarded.
        /// 
        /// Other tournaments : 
        /// A team that gets 7 or less points than the winner gets 1 extra point (BP = 1)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="pointDifference"></param>
        /// <returns></returns>
        private static int CalculateLBPForTournament(GameData data, int pointDifference)
        {
            // Returns 0 or 1. The margin is 5 for TOP14 and PROD2 and 7 otherwise, and
            // SIX_COUNTRIES never awards it. For example, in TOP14 a loss by 5 earns 1 and a loss
            // by 6 earns 0.
            int losingBonusPoint = 0;
            int lossByPointsForTournament = 7; // by default
            switch (data.TournamentCondition)
            {
                // Top 14 + Cup
                case GameData.TournamentType.TOP14:
                case GameData.TournamentType.PROD2:
                    lossByPointsForTournament = 5;
                    
                    if (IsLossByNPointsRulesValid(lossByPointsForTournament, pointDifference))
                    {
                        losingBonusPoint++;
                    }
                    break;

                // Six Nations
                case GameData.TournamentType.SIX_COUNTRIES:
                    break;
                default:
                    lossByPointsForTournament = 7;

                    if (IsLossByNPointsRulesValid(lossByPointsForTournament, pointDifference))
                    {
                        losingBonusPoint++;
                    }
                    break;
            }
            return losingBonusPoint;
        }

        /// <summary>
        /// Returns a true if the Losing Bonus Points condition is verified, false otherwise.
        /// A team that gets less than a certain amount of points than
        /// the winner gets an extra LBP. 
        /// </summary>
        /// <param name="lossByPointsForTournament">LBP : A team that gets less than this value 
        /// given the tournament type (NHP, RFC) gets an extra LBP.</param>
        /// <param name="goalDifference"> As RFC allows this game to end with an equality, we also need
        /// to consider the winning situation when the difference is positive, in which case we return false.</param>
        /// <returns> 
        /// True if 
        ///   goalDifference is a negative number between 0 and lossByPointsForTournament (LBP), false otherwise.
        /// False if 
        ///   goalDifference equality or >= LOSING BONUS Threshold.
        /// </returns>
        private static bool IsLossByNPointsRulesValid( int lossByPointsForTournament, int goalDifference)
        {
            bool isRulesValid = false;

            // The < 0 check rules out wins and draws. The <= makes a loss by exactly the threshold
            // qualify.
            if (goalDifference < 0 && Mathf.Abs(goalDifference) <= lossByPointsForTournament )
            {
                isRulesValid = true;
            }

            return isRulesValid;
        }

        /// <summary>
        /// Calculates TBP (Try Bonus Point) for a team of a match regarding the tournament
        /// and the end match condition. A TBP is awarded when one of the conditions below
        /// is verified. 
        /// 
        /// Top 14 and ProD2:
        /// The team scores at least 3 tries more than the opposing team. 
        /// 
        /// Six Nations:
        /// No try bonus point is awarded.
        /// 
        /// Other tournaments:
        /// The team scores at least 4 tries (TRY BONUS Threshold)
        /// 
        /// </summary>
        /// <param name="data"> Game data </param>
        /// <param name="isHome"> Determines if shold consider away or home </param>
        /// <returns> TBP = 1 if reaches threshold, 0 otherwise </returns>
        private static int CalculateTBPForTournament(GameData data, bool isHome)
        {
            // Returns 0 or 1, independent of who won the match. A losing team can therefore earn
            // both TBP and LBP in the same game.
            int tryBonusPoints = 0;
            switch (data.TournamentCondition)
            {
                // Top 14 + Cup
                case GameData.TournamentType.TOP14:
                case GameData.TournamentType.PROD2:
                    int tryBonus = 0;
                    if (isHome)
                    {
                        // Relative count: 5 tries against 2 gives 3 and earns the point, while 4
                        // against 2 does not.
                        tryBonus = data.GetHomeTriesFor() - data.GetAwayTriesFor();
                    }
                    else
                    {
                        tryBonus = data.GetAwayTriesFor() - data.GetHomeTriesFor();
                    }

                    if (tryBonus >= 3)
                    {
                        tryBonusPoints++;
                    }
                    break;

                // Six Nations
                case GameData.TournamentType.SIX_COUNTRIES:
                    break;
                default:
                    // Absolute count: only this team's own tries matter, whatever the opponent
                    // scored.
                    if (isHome)
                    {
                        if (IsScored4TriesOrMoreRuleValid(data.GetHomeTriesFor()))
                        {
                            tryBonusPoints++;
                        }
                    }
                    else
                    {
                        if (IsScored4TriesOrMoreRuleValid(data.GetAwayTriesFor()))
                        {
                            tryBonusPoints++;
                        }
                    }
                    break;
            }

            return tryBonusPoints;
        }
        private static bool IsScored4TriesOrMoreRuleValid(
            int playerTries)
        {
            bool result = false;

            // Inclusive, so exactly 4 tries qualifies.
            if( playerTries >= 4)
            {
                result = true;
            } 

            return result;
        }
    }
}
