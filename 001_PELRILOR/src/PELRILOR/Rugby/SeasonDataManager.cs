using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.SimEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// The season being played: its pools and schedule (SeasonData), the league tables worked out
    /// from the completed games, the playoffs (through PlayoffsDataManager) and the season's player
    /// stats (player_stats in the game database). Games are played by the user or simulated
    /// (SimulationManager). A season is saved as tables of the game database, which
    /// FrontEndDataManager.CopyRoster then saves to the cup's save slot. Added by
    /// ManagerInitializer; the last one to wake is the instance.
    /// </summary>
    public class SeasonDataManager : MonoBehaviour
    {
        private const int DAYS_BETWEEN_ROUNDS = 7;
        private const int SIX_TEAMS_PLAYOFFS = 6;
        private const string DATE_FORMAT = "yyyy-MM-dd";

        // The season's tables in the game database.
        private const string SETTINGS_TABLE = "CREATE TABLE IF NOT EXISTS season_settings (name TEXT, date TEXT, playoffplaces INTEGER," +
            " playofflegs INTEGER, playoffqualify INTEGER, playofftiebreak INTEGER, hasbronzefinal INTEGER);";
        private const string POOLS_TABLE = "CREATE TABLE IF NOT EXISTS season_pools (pool INTEGER, slot INTEGER, teamid INTEGER, userteam INTEGER);";
        private const string FIXTURES_TABLE = "CREATE TABLE IF NOT EXISTS season_fixtures (slot INTEGER, date TEXT, week INTEGER, gametype INTEGER," +
            " tournament INTEGER, homeid INTEGER, awayid INTEGER, stadiumid INTEGER, homescore INTEGER, awayscore INTEGER, homeshootout INTEGER," +
            " awayshootout INTEGER, hometries INTEGER, awaytries INTEGER, completed INTEGER, lastleg INTEGER, homehuman INTEGER, awayhuman INTEGER);";

        private static SeasonDataManager instance = null;

        private SeasonData seasonData = new SeasonData();

        /// <summary>
        /// The teams the player picked to control, for the cup that CreateCupRoster builds next.
        /// </summary>
        private List<int> selectedUserTeamIds = new List<int>();

        public static SeasonDataManager GetInstance()
        {
            return instance;
        }

        public static bool Exists()
        {
            return instance != null;
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        #region Season

        public SeasonData GetSeasonData()
        {
            return seasonData;
        }

        public List<List<TeamUIData>> GetTeamUIList()
        {
            return seasonData.TeamsUIList;
        }

        public List<TeamData> GetTeamList()
        {
            return seasonData.GetTeamList();
        }

        public List<GameData> GetScheduledGameList()
        {
            return seasonData.Schedule;
        }

        public void SetSettings(int playoffPlaces, int playoffLegs, CompetitionData.PlayoffQualifyType playoffQualify, CompetitionData.PlayoffTieBreakType playoffTieBreak, bool hasBronzeFinal)
        {
            seasonData.SetSettings(playoffPlaces, playoffLegs, playoffQualify, playoffTieBreak, hasBronzeFinal);
        }

        /// <summary>
        /// Forgets the season, the player's team choice and the playoff bracket.
        /// </summary>
        public void ResetSeasonData()
        {
            seasonData = new SeasonData();
            selectedUserTeamIds.Clear();

            if (PlayoffsDataManager.GetInstance() != null)
            {
                PlayoffsDataManager.GetInstance().ResetPlayoffs();
            }
        }

        /// <summary>
        /// The teams flagged mIsUserTeam in the team selector's list become the user-controlled
        /// teams: in the pools now and in the cup CreateCupRoster builds.
        /// </summary>
        public void UpdateTeamUIListWithUserControlledTeam(List<TeamUIData> teamList)
        {
            selectedUserTeamIds = teamList.Where(team => team.mIsUserTeam).Select(team => team.GetTeamID()).ToList();

            foreach (TeamUIData team in seasonData.TeamsUIList.SelectMany(pool => pool))
            {
                team.mIsUserTeam = selectedUserTeamIds.Contains(team.GetTeamID());
            }
        }

        /// <summary>
        /// The ids of the pool teams the user controls.
        /// </summary>
        public List<int> GetUserControlledTeamList()
        {
            return seasonData.TeamsUIList.SelectMany(pool => pool).Where(team => team.mIsUserTeam).Select(team => team.GetTeamID()).ToList();
        }

        /// <summary>
        /// Every game still to play is human-controlled on the side of a user-controlled team.
        /// </summary>
        public void UpdateUserControlledTeams()
        {
            List<int> userTeams = GetUserControlledTeamList();

            foreach (GameData game in seasonData.GetRemainingGameList())
            {
                game.IsHomeTeamHumanControlled = game.HomeTeam != null && userTeams.Contains(game.HomeTeam.id);
                game.IsAwayTeamHumanControlled = game.AwayTeam != null && userTeams.Contains(game.AwayTeam.id);
            }
        }

        #endregion

        #region Creating a cup

        /// <summary>
        /// Starts a cup of one of the fixed modes: its settings go to CompetitionDataManager, the
        /// user's teams and the best-ranked teams of its leagues are dealt into its pools by rank,
        /// the schedule is made and the season's player stats start at zero. Fires SeasonLoaded.
        /// </summary>
        public IEnumerator CreateCupRoster(FrontEndDataManager.GameModes mode)
        {
            List<TeamData.LeagueInformation> leagues;
            GameData.TournamentType tournament;
            CompetitionData cup = GetCupSettings(mode, out leagues, out tournament);

            FrontEndDataManager frontEnd = FrontEndDataManager.GetInstance();
            List<TeamData> leagueTeams = frontEnd.GetTeamDataList().Where(team => leagues.Any(league => team.IsTeamInLeague((int)league))).OrderBy(team => team.Rank).ToList();
            int teamCount = (cup.teamCount > 0) ? cup.teamCount : leagueTeams.Count;

            List<TeamData> teams = selectedUserTeamIds.Select(id => frontEnd.GetTeamData(id)).ToList();
            teams.AddRange(leagueTeams.Where(team => !selectedUserTeamIds.Contains(team.id)).Take(teamCount - teams.Count));
            teams = teams.OrderBy(team => team.Rank).ToList();

            cup.teamCount = teams.Count;
            cup.teamsPerPool = teams.Count / cup.numberOfPools;
            if (CompetitionDataManager.GetInstance() != null)
            {
                CompetitionDataManager.GetInstance().SaveData(cup);
            }

            List<List<TeamUIData>> pools = new List<List<TeamUIData>>();
            for (int i = 0; i < cup.numberOfPools; ++i)
            {
                pools.Add(new List<TeamUIData>());
            }
            for (int i = 0; i < teams.Count; ++i)
            {
                TeamUIData team = new TeamUIData(teams[i]);
                team.mIsUserTeam = selectedUserTeamIds.Contains(teams[i].id);
                pools[i % cup.numberOfPools].Add(team);
            }

            seasonData.Name = cup.name;
            SetSettings(cup.playoffPlaces, cup.playoffLegs, cup.playoffQualify, cup.playoffTieBreak, cup.hasBronzeFinal);
            BuildSchedule(pools, cup, tournament);
            InsertPlayersIntoStatsTable();

            GameEventManager.Instance.FireEvent(new SeasonLoaded());
            yield break;
        }

        /// <summary>
        /// Makes the custom cup's schedule from the pools drawn on the pool selection screen, with
        /// the rules in CompetitionDataManager and the playoff settings given to SetSettings.
        /// </summary>
        public IEnumerator CreateSchedule(List<List<TeamUIData>> pools)
        {
            CompetitionData competition = (CompetitionDataManager.GetInstance() != null) ? CompetitionDataManager.GetInstance().GetData() : new CompetitionData();
            BuildSchedule(pools, competition, GameData.TournamentType.CUSTOM_CUP);
            yield break;
        }

        /// <summary>
        /// The fixed rules of a cup mode and the leagues its teams come from. A league cup takes
        /// every team of its league (teamCount 0); the tournaments play pools and then knock-out
        /// rounds.
        /// </summary>
        private static CompetitionData GetCupSettings(FrontEndDataManager.GameModes mode, out List<TeamData.LeagueInformation> leagues, out GameData.TournamentType tournament)
        {
            CompetitionData cup = new CompetitionData();
            cup.name = FrontEndDataManager.GetGameModeLocalizationKey(mode, false);
            cup.format = CompetitionData.FormatType.LEAGUE;
            cup.roundRobinType = CompetitionData.RoundRobinType.DOUBLE;
            leagues = new List<TeamData.LeagueInformation> { TeamData.GetLeagueForGameMode(mode) };
            tournament = GameData.TournamentType.CUSTOM_CUP;

            switch (mode)
            {
                case FrontEndDataManager.GameModes.WORLD_CUP:
                case FrontEndDataManager.GameModes.EUROPEAN_TROPHY:
                    // Four pools, then quarter-finals; the World Cup's twenty nations also play a
                    // bronze final, the European clubs are the sixteen best of three leagues.
                    bool worldCup = (mode == FrontEndDataManager.GameModes.WORLD_CUP);
                    tournament = worldCup ? GameData.TournamentType.WORLD_CUP : GameData.TournamentType.EUROPEAN_TROPHY;
                    if (!worldCup)
                    {
                        leagues = new List<TeamData.LeagueInformation> { TeamData.LeagueInformation.AVIVA, TeamData.LeagueInformation.TOP14, TeamData.LeagueInformation.PRO12 };
                    }
                    cup.format = CompetitionData.FormatType.TOURNAMENT;
                    cup.numberOfPools = 4;
                    cup.teamCount = worldCup ? 20 : 16;
                    cup.roundRobinType = CompetitionData.RoundRobinType.SINGLE;
                    SetPlayoffs(cup, 8, CompetitionData.PlayoffQualifyType.WINNEERS_AND_RUNNERS_UP, worldCup);
                    break;
                case FrontEndDataManager.GameModes.FOUR_NATIONS_CUP:
                    tournament = GameData.TournamentType.FOUR_NATIONS;
                    cup.teamCount = 4;
                    break;
                case FrontEndDataManager.GameModes.SIX_COUNTRIES_CUP:
                    tournament = GameData.TournamentType.SIX_COUNTRIES;
                    cup.teamCount = 6;
                    cup.roundRobinType = CompetitionData.RoundRobinType.SINGLE;
                    break;
                case FrontEndDataManager.GameModes.AVIVA_CUP:
                    tournament = GameData.TournamentType.AVIVA;
                    SetPlayoffs(cup, 4, CompetitionData.PlayoffQualifyType.NONE, false);
                    break;
                case FrontEndDataManager.GameModes.TOP14_CUP:
                    tournament = GameData.TournamentType.TOP14;
                    SetPlayoffs(cup, SIX_TEAMS_PLAYOFFS, CompetitionData.PlayoffQualifyType.NONE, false);
                    break;
                case FrontEndDataManager.GameModes.PRO12_CUP:
                    tournament = GameData.TournamentType.PRO12;
                    SetPlayoffs(cup, 4, CompetitionData.PlayoffQualifyType.NONE, false);
                    break;
                case FrontEndDataManager.GameModes.SOUTHERN15_CUP:
                    tournament = GameData.TournamentType.SOUTHERN15;
                    cup.roundRobinType = CompetitionData.RoundRobinType.SINGLE;
                    SetPlayoffs(cup, 4, CompetitionData.PlayoffQualifyType.NONE, false);
                    break;
                case FrontEndDataManager.GameModes.PROD2_CUP:
                    tournament = GameData.TournamentType.PROD2;
                    break;
            }

            return cup;
        }

        private static void SetPlayoffs(CompetitionData cup, int places, CompetitionData.PlayoffQualifyType qualify, bool hasBronzeFinal)
        {
            cup.playoffs = true;
            cup.playoffPlaces = places;
            cup.playoffQualify = qualify;
            cup.hasBronzeFinal = hasBronzeFinal;
        }

        /// <summary>
        /// The pools play their round robins side by side, a round a week (teams left over in an
        /// odd pool have a bye), and the knock-out rounds follow, their teams to be decided. A
        /// custom cup counts weeks from 0, the other cups from 1.
        /// </summary>
        private void BuildSchedule(List<List<TeamUIData>> pools, CompetitionData competition, GameData.TournamentType tournament)
        {
            seasonData.TeamsUIList = pools;
            seasonData.Schedule = new List<GameData>();

            DateTime date = seasonData.Date.Date;
            int week = (tournament == GameData.TournamentType.CUSTOM_CUP) ? 0 : 1;
            int rounds = 0;

            if (competition.format != CompetitionData.FormatType.PLAYOFFS)
            {
                for (int i = 0; i < pools.Count; ++i)
                {
                    rounds = Mathf.Max(rounds, AddRoundRobin(pools[i], competition.roundRobinType, date, week));
                }
            }

            if (seasonData.HasPlayoffs)
            {
                AddPlayoffRounds(date.AddDays(DAYS_BETWEEN_ROUNDS * rounds), week + rounds);
            }

            foreach (GameData game in seasonData.Schedule)
            {
                game.TournamentCondition = tournament;
            }

            CreatePlayoffs();

            // A knock-out cup starts with the teams as the pool selection screen paired them.
            if (PostSeasonOnly())
            {
                SeedPlayoffs(pools.SelectMany(pool => pool).ToList());
            }
        }

        /// <summary>
        /// Round-robin rounds by the circle method: the first team stays, the others turn a place
        /// each round, and pairs meet across the circle. Sides swap every round and in the return
        /// leg. Returns the number of rounds.
        /// </summary>
        private int AddRoundRobin(List<TeamUIData> pool, CompetitionData.RoundRobinType roundRobin, DateTime start, int week)
        {
            List<TeamUIData> teams = new List<TeamUIData>(pool);
            if (teams.Count % 2 == 1)
            {
                teams.Add(null);
            }

            int count = teams.Count;
            int roundsPerLeg = count - 1;
            int legs = (int)roundRobin + 1;

            for (int leg = 0; leg < legs; ++leg)
            {
                for (int round = 0; round < roundsPerLeg; ++round)
                {
                    int index = leg * roundsPerLeg + round;
                    for (int i = 0; i < count / 2; ++i)
                    {
                        TeamUIData home = GetCircleTeam(teams, i, round);
                        TeamUIData away = GetCircleTeam(teams, count - 1 - i, round);
                        if ((round % 2 == 1) != (leg == 1))
                        {
                            TeamUIData swap = home;
                            home = away;
                            away = swap;
                        }

                        GameData.GameType type = (home == null || away == null) ? GameData.GameType.BYE : GameData.GameType.SEASON;
                        seasonData.AddGameToSchedule(home, away, start.AddDays(DAYS_BETWEEN_ROUNDS * index), week + index, type);
                    }
                }
            }

            return legs * roundsPerLeg;
        }

        private static TeamUIData GetCircleTeam(List<TeamUIData> teams, int place, int round)
        {
            if (place == 0)
            {
                return teams[0];
            }
            return teams[1 + (place - 1 + round) % (teams.Count - 1)];
        }

        /// <summary>
        /// The knock-out games, teams to be decided: each round's ties (a six-team playoff sends
        /// only four teams into its first round), the bronze final before the final, each tie one
        /// game or two legs a week apart.
        /// </summary>
        private void AddPlayoffRounds(DateTime start, int week)
        {
            int places = seasonData.PlayoffPlaces;
            int legs = seasonData.PlayoffLegs;
            int rounds = (int)Math.Ceiling(Math.Log(places, 2));

            for (int round = 1; round <= rounds; ++round)
            {
                int ties = (places == SIX_TEAMS_PLAYOFFS && round == 1) ? 2 : 1 << (rounds - round);
                GameData.GameType type = GameData.GameType.ROUND;
                if (round == rounds)
                {
                    type = GameData.GameType.FINAL;
                }
                else if (round == rounds - 1)
                {
                    type = GameData.GameType.SEMI_FINAL;
                }
                else if (round == rounds - 2)
                {
                    type = GameData.GameType.QUARTER_FINAL;
                }

                if (type == GameData.GameType.FINAL && seasonData.HasBronzeFinal)
                {
                    AddPlayoffTie(GameData.GameType.BRONZE_FINAL, start, week, legs);
                }
                for (int i = 0; i < ties; ++i)
                {
                    AddPlayoffTie(type, start, week, legs);
                }

                start = start.AddDays(DAYS_BETWEEN_ROUNDS * legs);
                week += legs;
            }
        }

        private void AddPlayoffTie(GameData.GameType type, DateTime date, int week, int legs)
        {
            if (legs == 2)
            {
                seasonData.AddGameToSchedule(null, null, date, week, type, false);
                date = date.AddDays(DAYS_BETWEEN_ROUNDS);
                ++week;
            }
            seasonData.AddGameToSchedule(null, null, date, week, type, true);
        }

        #endregion

        #region Playoffs

        /// <summary>
        /// Builds the playoff bracket over the schedule's knock-out games.
        /// </summary>
        private void CreatePlayoffs()
        {
            PlayoffsDataManager playoffs = PlayoffsDataManager.GetInstance();
            if (playoffs == null)
            {
                return;
            }

            playoffs.ResetPlayoffs();
            if (HasPostSeason())
            {
                playoffs.CreatePlayoffs(seasonData.PlayoffPlaces, seasonData.PlayoffLegs);
                playoffs.PopulateBrackets(GetBracketGameList());
            }
        }

        /// <summary>
        /// The knock-out games in the order PopulateBrackets takes them: with two legs, each tie's
        /// last leg right after its first leg (the schedule lists a round's first legs, then its
        /// last legs, tie by tie).
        /// </summary>
        private List<GameData> GetBracketGameList()
        {
            List<GameData> games = seasonData.GetPlayoffsGameList();
            if (seasonData.PlayoffLegs != 2)
            {
                return games;
            }

            List<GameData> firstLegs = games.Where(game => !game.LastLeg).ToList();
            List<GameData> lastLegs = games.Where(game => game.LastLeg).ToList();
            List<GameData> bracket = new List<GameData>();
            for (int i = 0; i < lastLegs.Count; ++i)
            {
                bracket.Add(firstLegs[i]);
                bracket.Add(lastLegs[i]);
            }
            return bracket;
        }

        /// <summary>
        /// The teams that go through, best seed first, by the qualification rule: pool winners,
        /// then runners-up or the best of the rest, each group ranked as the tables are (points,
        /// then points difference, then points scored).
        /// </summary>
        private List<TeamUIData> GetPlayoffQualifiers()
        {
            List<List<TeamScore>> standings = GetStandings().Where(pool => pool.Count > 0).ToList();
            IEnumerable<TeamScore> winners = Rank(standings.Select(pool => pool[0]));
            IEnumerable<TeamScore> qualifiers;

            switch (seasonData.PlayoffQualify)
            {
                case CompetitionData.PlayoffQualifyType.WINNERS_ONLY:
                    qualifiers = winners;
                    break;
                case CompetitionData.PlayoffQualifyType.WINNEERS_AND_RUNNERS_UP:
                    // Seeded so that each winner first meets a runner-up from another pool where it
                    // can, the best winner the worst of them (seeds s and places + 1 - s meet).
                    List<TeamScore> winnerList = winners.ToList();
                    List<TeamScore> runnersUp = Rank(standings.Where(pool => pool.Count > 1).Select(pool => pool[1])).ToList();
                    TeamScore[] partners = new TeamScore[runnersUp.Count];
                    for (int i = 0; i < winnerList.Count && runnersUp.Count > 0; ++i)
                    {
                        List<TeamScore> pool = standings.First(table => table.Contains(winnerList[i]));
                        TeamScore partner = runnersUp.LastOrDefault(score => !pool.Contains(score)) ?? runnersUp.Last();
                        runnersUp.Remove(partner);
                        partners[partners.Length - 1 - i] = partner;
                    }
                    qualifiers = winnerList.Concat(partners);
                    break;
                case CompetitionData.PlayoffQualifyType.WINNERS_AND_BEST_SEEDS:
                    qualifiers = winners.Concat(Rank(standings.SelectMany(pool => pool.Skip(1))));
                    break;
                default:
                    qualifiers = Rank(standings.SelectMany(pool => pool));
                    break;
            }

            return qualifiers.Take(seasonData.PlayoffPlaces).Select(score => FindTeam(score.TeamID)).ToList();
        }

        /// <summary>
        /// Puts the seeds into the first knock-out games, the better seed at home in the (last)
        /// leg, so that the best seeds meet last: 1 v 8, 4 v 5, 2 v 7, 3 v 6 down the bracket. In a
        /// six-team playoff 3 v 6 and 4 v 5 play first, and 1 and 2 wait in the semi-finals.
        /// </summary>
        private void SeedPlayoffs(List<TeamUIData> seeds)
        {
            List<GameData> lastLegs = GetBracketGameList().Where(game => game.LastLeg).ToList();

            if (seasonData.PlayoffPlaces == SIX_TEAMS_PLAYOFFS)
            {
                SetPlayoffTie(lastLegs[0], seeds[2], seeds[5]);
                SetPlayoffTie(lastLegs[1], seeds[3], seeds[4]);
                // The two best wait in the semi-finals for the first round's winners.
                SetPlayoffTie(lastLegs[2], seeds[0], null);
                SetPlayoffTie(lastLegs[3], seeds[1], null);
                return;
            }

            List<int> order = new List<int> { 1 };
            while (order.Count < seeds.Count)
            {
                int size = order.Count * 2;
                order = order.SelectMany(seed => new int[] { seed, size + 1 - seed }).ToList();
            }

            for (int i = 0; i < seeds.Count / 2; ++i)
            {
                SetPlayoffTie(lastLegs[i], seeds[order[2 * i] - 1], seeds[order[2 * i + 1] - 1]);
            }
        }

        /// <summary>
        /// Home in the last leg and away in the first. A team with no opponent yet (a six-team
        /// semi-final) takes the slot the first round's winner does not: home in a single game,
        /// away in the last of two legs.
        /// </summary>
        private void SetPlayoffTie(GameData lastLeg, TeamUIData home, TeamUIData away)
        {
            GameData firstLeg = PlayoffsDataManager.GetInstance().GetLegGameDataForGame(lastLeg);

            if (away == null && firstLeg != null)
            {
                lastLeg.SetAwayTeam(home.mData, home.mIsUserTeam);
                firstLeg.SetHomeTeam(home.mData, home.mIsUserTeam);
                return;
            }

            lastLeg.SetHomeTeam(home.mData, home.mIsUserTeam);
            if (firstLeg != null)
            {
                firstLeg.SetAwayTeam(home.mData, home.mIsUserTeam);
            }
            if (away != null)
            {
                lastLeg.SetAwayTeam(away.mData, away.mIsUserTeam);
                if (firstLeg != null)
                {
                    firstLeg.SetHomeTeam(away.mData, away.mIsUserTeam);
                }
            }
        }

        #endregion

        #region Finding and playing games

        /// <summary>
        /// The first game not yet played, byes aside; a knock-out game's teams may still be
        /// undecided.
        /// </summary>
        public GameData FindNextMatch()
        {
            return seasonData.Schedule.FirstOrDefault(game => !game.Completed && game.GameCondition != GameData.GameType.BYE);
        }

        public GameData FindNextUserMatch()
        {
            return seasonData.Schedule.FirstOrDefault(game => !game.Completed && game.IsHumanControlled);
        }

        public GameData FindLastUserMatch()
        {
            return seasonData.Schedule.LastOrDefault(game => game.Completed && game.IsHumanControlled);
        }

        public GameData GetLastGamePlayed()
        {
            return seasonData.Schedule.LastOrDefault(game => game.Completed && !game.IsBYEGame());
        }

        /// <summary>
        /// Records the user's match once the match has marked it completed: standings, and the
        /// playoffs that follow from it.
        /// </summary>
        public void UpdateUserPlayedMatch(GameData game)
        {
            if (game != null && game.Completed && seasonData.Schedule.Contains(game))
            {
                CompleteGame(game);
            }
        }

        /// <summary>
        /// Simulates the games before the user's next match, in schedule order (byes just pass).
        /// With simulateUserMatch the user's match is simulated too and becomes the GameManager's
        /// game, and MatchSimulationEvent tells the hub the simulation is complete.
        /// </summary>
        public void SimToUserMatch(bool simulateUserMatch)
        {
            SimulationManager simulation = SimulationManager.GetInstance();

            foreach (GameData game in seasonData.Schedule)
            {
                if (game.Completed)
                {
                    continue;
                }
                if (game.GameCondition == GameData.GameType.BYE)
                {
                    CompleteGame(game);
                    continue;
                }
                // A game still waiting for its teams, or the user's own, ends the run.
                if (simulation == null || game.HomeTeam == null || game.AwayTeam == null || (game.IsHumanControlled && !simulateUserMatch))
                {
                    break;
                }

                if (game.IsHumanControlled)
                {
                    GameEventManager.Instance.FireEvent(new SimulateUserMatch { SeasonType = GetGameMode(), HomeTeamID = game.HomeTeam.id, AwayTeamID = game.AwayTeam.id });
                    SimulateGame(simulation, game);
                    if (GameManager.GetInstance() != null)
                    {
                        GameManager.GetInstance().SetGameData(game);
                    }
                    break;
                }
                SimulateGame(simulation, game);
            }

            if (simulateUserMatch)
            {
                GameEventManager.Instance.FireEvent(new MatchSimulationEvent { state = MatchSimulationEvent.SimulationState.Complete });
            }
        }

        /// <summary>
        /// A season game may end in a draw, and so may the first leg of a two-legged tie; the last
        /// leg counts the first leg's score towards the aggregate.
        /// </summary>
        private void SimulateGame(SimulationManager simulation, GameData game)
        {
            bool twoLegs = game.IsPlayoffsGame() && seasonData.PlayoffLegs == 2;
            bool canEndInDraw = !game.IsPlayoffsGame() || (twoLegs && !game.LastLeg);
            GameData firstLeg = (twoLegs && game.LastLeg) ? PlayoffsDataManager.GetInstance().GetLegGameDataForGame(game) : null;

            simulation.SimulateMatch(game, canEndInDraw, firstLeg);
            CompleteGame(game);
        }

        /// <summary>
        /// A completed knock-out game moves its winner on. The last season game completes the
        /// round robin: the qualifiers go into the playoffs and RoundRobinComplete is fired.
        /// </summary>
        private void CompleteGame(GameData game)
        {
            game.Completed = true;

            if (game.IsPlayoffsGame())
            {
                PlayoffsDataManager.GetInstance().UpdatePlayoffs(game.InstanceID);
            }
            else if (IsEndOfSeason())
            {
                if (HasPostSeason())
                {
                    SeedPlayoffs(GetPlayoffQualifiers());
                }
                GameEventManager.Instance.FireEvent(new RoundRobinComplete { SeasonType = GetGameMode() });
            }
        }

        private static FrontEndDataManager.GameModes GetGameMode()
        {
            return FrontEndDataManager.Exists() ? FrontEndDataManager.GetInstance().GameMode : FrontEndDataManager.GameModes.NONE;
        }

        #endregion

        #region Reports

        /// <summary>
        /// Each pool's table, worked out afresh from the completed season games, best first:
        /// points, then points difference, then points scored.
        /// </summary>
        public List<List<TeamScore>> GetStandings()
        {
            TeamScore.InitializeTeamScore(seasonData.TeamsUIList);
            TeamScore.CalculateTeamScore(seasonData.TeamsUIList, seasonData.GetCompletedSeasonGameList());

            return seasonData.TeamsUIList.Select(pool => Rank(pool.Where(team => team.mData != null).Select(team => team.mData.TeamScore)).ToList()).ToList();
        }

        /// <summary>
        /// The table of the pool the team plays in; empty when it plays in none.
        /// </summary>
        public List<TeamScore> GetPoolStandings(int teamId)
        {
            return GetStandings().FirstOrDefault(pool => pool.Any(score => score.TeamID == teamId)) ?? new List<TeamScore>();
        }

        /// <summary>
        /// The best of the pool leaders, null before there is a table.
        /// </summary>
        public TeamData GetSeasonWinningTeam()
        {
            TeamScore best = Rank(GetStandings().Where(pool => pool.Count > 0).Select(pool => pool[0])).FirstOrDefault();
            return (best != null) ? FindTeam(best.TeamID).mData : null;
        }

        private static IEnumerable<TeamScore> Rank(IEnumerable<TeamScore> scores)
        {
            return scores.OrderByDescending(score => score.Points).ThenByDescending(score => score.GoalsDifference).ThenByDescending(score => score.GoalsFor);
        }

        private TeamUIData FindTeam(int teamId)
        {
            return seasonData.TeamsUIList.SelectMany(pool => pool).First(team => team.GetTeamID() == teamId);
        }

        public bool HasPostSeason()
        {
            return seasonData.GetPlayoffsGameList().Count > 0;
        }

        /// <summary>
        /// A knock-out cup: no season games, only playoffs.
        /// </summary>
        public bool PostSeasonOnly()
        {
            return HasPostSeason() && seasonData.GetSeasonGameList().Count == 0;
        }

        /// <summary>
        /// Every season game has been played (byes included).
        /// </summary>
        public bool IsEndOfSeason()
        {
            return seasonData.GetSeasonGameList().All(game => game.Completed);
        }

        public bool IsInPlayoffs()
        {
            return HasPostSeason() && IsEndOfSeason();
        }

        public bool IsEndOfPostSeason()
        {
            return HasPostSeason() && seasonData.GetPlayoffsGameList().All(game => game.Completed);
        }

        /// <summary>
        /// The season stats of the team's players (player_stats), in squad order.
        /// </summary>
        public List<FilteredPlayerStats> GetAllPlayerStatsForTeam(int teamId)
        {
            List<FilteredPlayerStats> stats = new List<FilteredPlayerStats>();
            FrontEndDataManager frontEnd = FrontEndDataManager.GetInstance();

            SQLiteQuery query = new SQLiteQuery(DatabaseManager.GetGameDatabase(),
                "SELECT pl.firstname, pl.lastname, pl.position1, tpl.positionid, ps.tries, ps.conversions_succeeded, ps.conversions," +
                " ps.penalty_goals_succeeded, ps.penalty_goals, ps.drop_goals_succeeded, ps.drop_goals, ps.yellowcards, ps.redcards" +
                " FROM team_player_links tpl JOIN players pl ON pl.id = tpl.playerid LEFT JOIN player_stats ps ON ps.playerid = tpl.playerid" +
                " WHERE tpl.teamid = ? ORDER BY tpl.positionid;");
            query.Bind(teamId);
            while (query.Step())
            {
                int conversions = query.GetInteger("conversions_succeeded");
                int penalties = query.GetInteger("penalty_goals_succeeded");
                int dropGoals = query.GetInteger("drop_goals_succeeded");
                stats.Add(new FilteredPlayerStats(query.GetString("firstname"), query.GetString("lastname"),
                    (frontEnd != null) ? frontEnd.GetPosition(query.GetInteger("positionid")) : null,
                    (frontEnd != null) ? frontEnd.GetPosition(query.GetInteger("position1")) : null,
                    query.GetInteger("tries"), conversions, query.GetInteger("conversions") - conversions,
                    penalties, query.GetInteger("penalty_goals") - penalties, dropGoals, query.GetInteger("drop_goals") - dropGoals,
                    query.GetInteger("yellowcards"), query.GetInteger("redcards")));
            }
            query.Release();

            return stats;
        }

        public List<Menu.FilteredLeadingTryScorers> GetLeadingTryScorers(int count)
        {
            return GetTopScorers(count, 1, 0, 0, 0);
        }

        /// <summary>
        /// The entries' Tries hold the points here.
        /// </summary>
        public List<Menu.FilteredLeadingTryScorers> GetTopPointScorers(int count)
        {
            return GetTopScorers(count, FilteredPlayerStats.TRY_VALUE, FilteredPlayerStats.CONVERSION_KICK_VALUE, FilteredPlayerStats.PENALTY_KICK_VALUE, FilteredPlayerStats.DROP_GOAL_KICK_VALUE);
        }

        /// <summary>
        /// The season's best scorers by the given value of a try, conversion, penalty goal and drop
        /// goal; players who have scored nothing are left out.
        /// </summary>
        private List<Menu.FilteredLeadingTryScorers> GetTopScorers(int count, int tryValue, int conversionValue, int penaltyValue, int dropGoalValue)
        {
            List<Menu.FilteredLeadingTryScorers> scorers = new List<Menu.FilteredLeadingTryScorers>();

            SQLiteQuery query = new SQLiteQuery(DatabaseManager.GetGameDatabase(),
                "SELECT pl.firstname, pl.lastname, te.assetname," +
                " (? * ps.tries + ? * ps.conversions_succeeded + ? * ps.penalty_goals_succeeded + ? * ps.drop_goals_succeeded) AS score" +
                " FROM player_stats ps JOIN players pl ON pl.id = ps.playerid JOIN team_player_links tpl ON tpl.playerid = ps.playerid" +
                " JOIN teams te ON te.id = tpl.teamid WHERE score > 0 ORDER BY score DESC, pl.lastname LIMIT ?;");
            query.Bind(tryValue);
            query.Bind(conversionValue);
            query.Bind(penaltyValue);
            query.Bind(dropGoalValue);
            query.Bind(count);
            while (query.Step())
            {
                scorers.Add(new Menu.FilteredLeadingTryScorers(query.GetString("firstname") + " " + query.GetString("lastname"), query.GetInteger("score"), query.GetString("assetname")));
            }
            query.Release();

            return scorers;
        }

        #endregion

        #region Saving and loading

        /// <summary>
        /// Writes the season into the game database (FrontEndDataManager.CopyRoster), which is
        /// then saved to the cup's save slot, and calls onComplete.
        /// </summary>
        public IEnumerator SaveSeasonProgress(Action onComplete)
        {
            FrontEndDataManager frontEnd = FrontEndDataManager.GetInstance();
            if (frontEnd != null)
            {
                yield return StartCoroutine(frontEnd.CopyRoster(frontEnd.GameMode.ToString()));
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// The season's name, start date and playoff settings.
        /// </summary>
        public void SaveSeasonSettings()
        {
            SQLiteDB db = DatabaseManager.GetGameDatabase();
            DatabaseManager.Execute(db, SETTINGS_TABLE);
            DatabaseManager.Execute(db, "DELETE FROM season_settings;");
            DatabaseManager.Execute(db, "INSERT INTO season_settings (name, date, playoffplaces, playofflegs, playoffqualify, playofftiebreak, hasbronzefinal) VALUES (?, ?, ?, ?, ?, ?, ?);",
                seasonData.Name, seasonData.Date.ToString(DATE_FORMAT, CultureInfo.InvariantCulture), seasonData.PlayoffPlaces, seasonData.PlayoffLegs,
                (int)seasonData.PlayoffQualify, (int)seasonData.PlayoffTieBreak, seasonData.HasBronzeFinal);
        }

        /// <summary>
        /// Each pool's teams in order, and which of them the user controls.
        /// </summary>
        public void SaveTeamPools()
        {
            SQLiteDB db = DatabaseManager.GetGameDatabase();
            DatabaseManager.Execute(db, POOLS_TABLE);
            DatabaseManager.Execute(db, "DELETE FROM season_pools;");
            for (int pool = 0; pool < seasonData.TeamsUIList.Count; ++pool)
            {
                for (int slot = 0; slot < seasonData.TeamsUIList[pool].Count; ++slot)
                {
                    TeamUIData team = seasonData.TeamsUIList[pool][slot];
                    DatabaseManager.Execute(db, "INSERT INTO season_pools (pool, slot, teamid, userteam) VALUES (?, ?, ?, ?);", pool, slot, team.GetTeamID(), team.mIsUserTeam);
                }
            }
        }

        /// <summary>
        /// The schedule in order, results included; an undecided or bye side is team -1.
        /// </summary>
        public void SaveFixtures()
        {
            SQLiteDB db = DatabaseManager.GetGameDatabase();
            DatabaseManager.Execute(db, FIXTURES_TABLE);
            DatabaseManager.Execute(db, "BEGIN;");
            DatabaseManager.Execute(db, "DELETE FROM season_fixtures;");
            for (int i = 0; i < seasonData.Schedule.Count; ++i)
            {
                GameData game = seasonData.Schedule[i];
                DatabaseManager.Execute(db, "INSERT INTO season_fixtures (slot, date, week, gametype, tournament, homeid, awayid, stadiumid, homescore, awayscore, homeshootout," +
                    " awayshootout, hometries, awaytries, completed, lastleg, homehuman, awayhuman) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?);",
                    i, game.Date.ToString(DATE_FORMAT, CultureInfo.InvariantCulture), game.Week, (int)game.GameCondition, (int)game.TournamentCondition,
                    (game.HomeTeam != null) ? game.HomeTeam.id : -1, (game.AwayTeam != null) ? game.AwayTeam.id : -1, game.StadiumID,
                    game.HomeScore, game.AwayScore, game.HomeShootoutScore, game.AwayShootoutScore, game.GetHomeTriesFor(), game.GetAwayTriesFor(),
                    game.Completed, game.LastLeg, game.IsHomeTeamHumanControlled, game.IsAwayTeamHumanControlled);
            }
            DatabaseManager.Execute(db, "COMMIT;");
        }

        /// <summary>
        /// Loads the cup's save slot into the game database (when saves are kept), its squads into
        /// the team list, and the season saved with them; the bracket is rebuilt over it. Fires
        /// SeasonLoaded.
        /// </summary>
        public IEnumerator LoadSchedule(FrontEndDataManager.GameModes mode)
        {
            FrontEndDataManager frontEnd = FrontEndDataManager.GetInstance();
            SQLiteDB db = DatabaseManager.GetGameDatabase();
            if (GameDataManager.StorageAvailable)
            {
                // The save's tables are read into the game database's tables of the same names.
                DatabaseManager.Execute(db, SETTINGS_TABLE);
                DatabaseManager.Execute(db, POOLS_TABLE);
                DatabaseManager.Execute(db, FIXTURES_TABLE);
                yield return StartCoroutine(GameDataManager.LoadGameDatabaseFileForMode(db, frontEnd.GetSlotIdForMode()));
            }
            yield return StartCoroutine(frontEnd.LoadTeams());

            LoadSeason(frontEnd);

            // A custom cup's settings come from the profile (GameDataManager.LoadCCSettingsFromDB).
            if (mode != FrontEndDataManager.GameModes.CUSTOM_CUP && CompetitionDataManager.GetInstance() != null)
            {
                List<TeamData.LeagueInformation> leagues;
                GameData.TournamentType tournament;
                CompetitionData cup = GetCupSettings(mode, out leagues, out tournament);
                cup.teamCount = GetTeamList().Count;
                cup.teamsPerPool = cup.teamCount / cup.numberOfPools;
                CompetitionDataManager.GetInstance().SaveData(cup);
            }

            GameEventManager.Instance.FireEvent(new SeasonLoaded());
        }

        private void LoadSeason(FrontEndDataManager frontEnd)
        {
            SQLiteDB db = DatabaseManager.GetGameDatabase();
            seasonData = new SeasonData();
            if (!DatabaseManager.HasTable(db, "season_fixtures"))
            {
                return;
            }

            SQLiteQuery query = new SQLiteQuery(db, "SELECT * FROM season_settings;");
            if (query.Step())
            {
                seasonData.Name = query.GetString("name");
                seasonData.Date = DateTime.ParseExact(query.GetString("date"), DATE_FORMAT, CultureInfo.InvariantCulture);
                SetSettings(query.GetInteger("playoffplaces"), query.GetInteger("playofflegs"), (CompetitionData.PlayoffQualifyType)query.GetInteger("playoffqualify"),
                    (CompetitionData.PlayoffTieBreakType)query.GetInteger("playofftiebreak"), query.GetInteger("hasbronzefinal") != 0);
            }
            query.Release();

            query = new SQLiteQuery(db, "SELECT pool, teamid, userteam FROM season_pools ORDER BY pool, slot;");
            while (query.Step())
            {
                int pool = query.GetInteger("pool");
                while (seasonData.TeamsUIList.Count <= pool)
                {
                    seasonData.TeamsUIList.Add(new List<TeamUIData>());
                }
                TeamUIData team = new TeamUIData(frontEnd.GetTeamData(query.GetInteger("teamid")));
                team.mIsUserTeam = query.GetInteger("userteam") != 0;
                seasonData.TeamsUIList[pool].Add(team);
            }
            query.Release();

            query = new SQLiteQuery(db, "SELECT * FROM season_fixtures ORDER BY slot;");
            while (query.Step())
            {
                int homeId = query.GetInteger("homeid");
                int awayId = query.GetInteger("awayid");
                GameData game = new GameData((homeId != -1) ? frontEnd.GetTeamData(homeId) : null, (awayId != -1) ? frontEnd.GetTeamData(awayId) : null,
                    query.GetInteger("stadiumid"), DateTime.ParseExact(query.GetString("date"), DATE_FORMAT, CultureInfo.InvariantCulture), query.GetInteger("week"),
                    (GameData.GameType)query.GetInteger("gametype"), query.GetInteger("lastleg") != 0, query.GetInteger("homehuman") != 0, query.GetInteger("awayhuman") != 0);
                // A knock-out game with one team decided is no bye.
                game.GameCondition = (GameData.GameType)query.GetInteger("gametype");
                game.TournamentCondition = (GameData.TournamentType)query.GetInteger("tournament");
                game.HomeScore = query.GetInteger("homescore");
                game.AwayScore = query.GetInteger("awayscore");
                game.HomeShootoutScore = query.GetInteger("homeshootout");
                game.AwayShootoutScore = query.GetInteger("awayshootout");
                game.SetHomeTriesFor(query.GetInteger("hometries"));
                game.SetAwayTriesFor(query.GetInteger("awaytries"));
                game.Completed = query.GetInteger("completed") != 0;
                seasonData.Schedule.Add(game);
            }
            query.Release();

            CreatePlayoffs();
        }

        /// <summary>
        /// Rebuilds the game database from the shipped SQL and reloads the team list: without
        /// saves, the season's squad edits go with the season.
        /// </summary>
        public IEnumerator LoadGameDatabase()
        {
            yield return StartCoroutine(DatabaseManager.InitGameDatabase(this, Database.GameDatabasePath, null));
            if (FrontEndDataManager.Exists())
            {
                yield return StartCoroutine(FrontEndDataManager.GetInstance().LoadTeams());
            }
        }

        /// <summary>
        /// A new season's stats: a zeroed player_stats row for each player of the season's teams,
        /// and none for anyone else.
        /// </summary>
        public void InsertPlayersIntoStatsTable()
        {
            SQLiteDB db = DatabaseManager.GetGameDatabase();
            DatabaseManager.Execute(db, "DELETE FROM player_stats;");
            foreach (TeamData team in GetTeamList())
            {
                DatabaseManager.Execute(db, "INSERT OR IGNORE INTO player_stats (playerid) SELECT playerid FROM team_player_links WHERE teamid = ?;", team.id);
            }
        }

        #endregion
    }
}
