using System.Collections.Generic;
using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// A team as the teams table holds it: names, kit colours (channels 0 to 255), the players
    /// chosen for the seven roles, its leagues and its squad. Name and NameAbb are the localised
    /// names, looked up from LocalizedName.
    /// </summary>
    public class TeamData
    {
        /// <summary>
        /// League ids as the team_league_links table stores them. The team selector pages through
        /// REGIONALPREM to INTERNATIONAL; ALL is every team and END the count.
        /// </summary>
        public enum LeagueInformation
        {
            ALL = 0,
            REGIONALPREM,
            AVIVA,
            TOP14,
            PROD2,
            PRO12,
            SOUTHERN15,
            ENGLAND_TEAMS,
            WALES_TEAMS,
            WORLD_CUP,
            INTERNATIONAL,
            END,
        }

        /// <summary>
        /// The team roles a player can hold, each with its id column in the teams table.
        /// </summary>
        public enum PlayerRole
        {
            NONE = 0,
            CAPTAIN,
            VICECAPTAIN,
            SHORTPUNTER,
            LONGPUNTER,
            SHORTGOALKICKER,
            LONGGOALKICKER,
            KICKOFFTAKER,
        }

        public int id;
        public string Name;
        public string NameAbb;
        public string LocalizedName;
        public string AssetName;
        public int Rank;
        public int Overall;
        public int StadiumDataId;
        public List<int> LeagueId = new List<int>();

        public int HomeRed;
        public int HomeGreen;
        public int HomeBlue;
        public int HomeAlpha;
        public int HomeColorGroup;
        public int AwayRed;
        public int AwayGreen;
        public int AwayBlue;
        public int AwayAlpha;
        public int AwayColorGroup;
        public bool UseAwayKitColors;

        public int CaptainId;
        public int ViceCaptainId;
        public int ShortPunterId;
        public int LongPunterId;
        public int ShortGoalKickerId;
        public int LongGoalKickerId;
        public int KickoffTakerId;

        public PlayerData Captain;
        public PlayerData ViceCaptain;
        public PlayerData ShortPunter;
        public PlayerData LongPunter;
        public PlayerData ShortGoalKicker;
        public PlayerData LongGoalKicker;
        public PlayerData KickOffTaker;

        /// <summary>
        /// The whole squad, ordered by position id.
        /// </summary>
        public Roster Roster = new Roster();

        public TeamScore TeamScore;

        public bool IsTeamInLeague(int leagueId)
        {
            return LeagueId.Contains(leagueId);
        }

        public string GetTeamName()
        {
            return Name;
        }

        public string GetTeamNameAbbreviation()
        {
            return NameAbb;
        }

        /// <summary>
        /// The colour of the kit the team wears now: the away kit when UseAwayKitColors is set.
        /// </summary>
        public Color GetTeamColor()
        {
            if (UseAwayKitColors)
            {
                return new Color(AwayRed / 255f, AwayGreen / 255f, AwayBlue / 255f, AwayAlpha / 255f);
            }
            return new Color(HomeRed / 255f, HomeGreen / 255f, HomeBlue / 255f, HomeAlpha / 255f);
        }

        public int GetTeamColorGroup()
        {
            return UseAwayKitColors ? AwayColorGroup : HomeColorGroup;
        }

        /// <summary>
        /// True when the kit this team wears now is in the given colour group, so the two sides
        /// could not be told apart.
        /// </summary>
        public bool DoesColorGroupClash(int colorGroup)
        {
            return GetTeamColorGroup() == colorGroup;
        }

        /// <summary>
        /// Reloads the squad from the game database (players, positions, shirt numbers) and the
        /// players in the seven roles. Nothing changes without a FrontEndDataManager.
        /// </summary>
        public void LoadRosterFromDB()
        {
            if (FrontEndDataManager.Exists())
            {
                TeamData team = this;
                FrontEndDataManager.GetInstance().GetTeamData(id, ref team);
            }
        }

        /// <summary>
        /// The match-day squad: the links on the 15 starting places and the replacement places
        /// after them, in squad order. The links are shared with Roster.
        /// </summary>
        public Roster GetGameRoster()
        {
            int gameRosterSize = Team.NumPlayers + Team.NumPotentialSubstitutes;
            Roster gameRoster = new Roster(gameRosterSize);

            for (int i = 0; i < Roster.Count; ++i)
            {
                if (Roster[i].position.id >= 1 && Roster[i].position.id <= gameRosterSize)
                {
                    gameRoster.Add(Roster[i]);
                }
            }

            return gameRoster;
        }

        /// <summary>
        /// The league whose teams a cup of that mode is played between. The international cups
        /// draw on the international sides; modes without a league of their own give ALL.
        /// </summary>
        public static LeagueInformation GetLeagueForGameMode(FrontEndDataManager.GameModes mode)
        {
            switch (mode)
            {
                case FrontEndDataManager.GameModes.AVIVA_CUP:
                    return LeagueInformation.AVIVA;
                case FrontEndDataManager.GameModes.TOP14_CUP:
                    return LeagueInformation.TOP14;
                case FrontEndDataManager.GameModes.PROD2_CUP:
                    return LeagueInformation.PROD2;
                case FrontEndDataManager.GameModes.PRO12_CUP:
                    return LeagueInformation.PRO12;
                case FrontEndDataManager.GameModes.SOUTHERN15_CUP:
                    return LeagueInformation.SOUTHERN15;
                case FrontEndDataManager.GameModes.WORLD_CUP:
                    return LeagueInformation.WORLD_CUP;
                case FrontEndDataManager.GameModes.FOUR_NATIONS_CUP:
                case FrontEndDataManager.GameModes.SIX_COUNTRIES_CUP:
                    return LeagueInformation.INTERNATIONAL;
                default:
                    return LeagueInformation.ALL;
            }
        }

        /// <summary>
        /// The short code the squad screens show for a role; SquadManagerLeftPanel turns the code
        /// back into the localised role name. NONE has no code.
        /// </summary>
        public static string GetTextForRole(PlayerRole role)
        {
            switch (role)
            {
                case PlayerRole.CAPTAIN:
                    return "C";
                case PlayerRole.VICECAPTAIN:
                    return "VC";
                case PlayerRole.SHORTPUNTER:
                    return "SP";
                case PlayerRole.LONGPUNTER:
                    return "LP";
                case PlayerRole.SHORTGOALKICKER:
                    return "SGK";
                case PlayerRole.LONGGOALKICKER:
                    return "LGK";
                case PlayerRole.KICKOFFTAKER:
                    return "K";
                default:
                    return string.Empty;
            }
        }
    }
}
