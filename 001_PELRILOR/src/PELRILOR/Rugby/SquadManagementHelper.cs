/*
 * Defines the position, statistic and nationality enums for squad management and a shared table
 * listing the statistics shown for each position. SetUpPlayerPositionPrimaryStatistics fills that
 * table and has to run before any lookup, because the lookups only walk it and add nothing while
 * it is empty. GetPositionStatistics and GetPrimaryStatisticsForPosition walk the same table in
 * the same order. One turns each statistic into a player's value through GetPlayerStatistic, the
 * other into display text through GetLocalizedTextForStat, so their result lists line up index by
 * index. ShortNameToEnum turns short position codes into PlayerPosition values.
 */
using UnityEngine;
using System.Collections.Generic;
using PELRILOR.Rugby.Menu;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Pairs a position with its ordered statistics; the list order is the order in which the
    /// lookups append values and names.
    /// </summary>
    public class PlayerPositionStats
    {
        public List<SquadManagementHelper.PlayerStatsEnum> Statistics;
        public SquadManagementHelper.PlayerPosition Position;
    }

    public class SquadManagementHelper
    {
        /// <summary>
        /// Values are not contiguous, so code must not treat every number below MAX as a named
        /// position. MAX is what ShortNameToEnum returns for an unrecognised code, and Captain has
        /// no short code there.
        /// </summary>
        public enum PlayerPosition
        {
            NULL = 0,
            PR = 1,
            HK = 2,
            SR = 4,
            FL = 6,
            N8 = 8,
            SH = 9,
            FH = 10,
            WG = 11,
            CT = 12,
            FB = 15,
            SB = 16,
            R = 24,
            Captain = 25, //Added for the SMC edit team
            MAX = 26,
        };

        /// <summary>
        /// Only Acceleration, Agility, Handling, Hooking, Passing, Strength, Kicking, Lineouts,
        /// Rucking, Scrummaging, Speed, Tackling, GoalKicking and KickingPower have cases in
        /// GetPlayerStatistic and GetLocalizedTextForStat. The rest come back as -1 and an empty
        /// string there. The position table uses Tackling and Scrummaging, not Tackling_Skill or
        /// Scrummager.
        /// </summary>
        public enum PlayerStatsEnum
        {
            Command = 1,
            Passer = 2,
            PlayMaker = 3,
            Scoring = 4,
            GoalKicker = 5,
            TacticalKicking = 6,
            CrashBall = 7,
            TackleBreaker = 8,
            Tackling_Skill = 9,
            BallWinner = 10,
            DefensiveOrganiser = 11,
            Scrummager = 12,
            Jumper = 13,
            Tackling	= 14,
            Strength = 15,
            Rucking = 16,
            Scrummaging	= 17,
            Lineouts = 18,
            Hooking	= 19,
            Speed = 20,
            Acceleration = 21,
            Handling = 22,
            Passing = 23,
            Kicking = 24,
            Agility = 25,
            GoalKicking = 26,
            KickingPower = 27,
            Discipline	= 28,
            Aggression = 29,
            FirstName = 30,
            LastName = 31,
            Nationality = 32,
            Height = 33,
            Weight = 34,
            PrimaryPosition = 35,
            SecondaryPosition = 36,
            AlternatePosition = 37,
            PreferredFoot = 38,
        };

        /// <summary>
        /// Returned by GetPlayerStatistic for any statistic without a case, so such a statistic
        /// shows up in GetPositionStatistics as -1.
        /// </summary>
        const int INVALID_PLAYER_STATISTIC = -1;
        public const int PLAYERS_WITHOUT_SUBS = 23;
        public const int PLAYERS_ON_FIELD = 15;

        /// <summary>
        /// The numbering skips 10, so the values do not form a dense range.
        /// </summary>
        public enum PlayerNationality
        {
            NewZealander = 1,
            French = 2,
            Tongan = 3,
            Canadian = 4,
            Japanese = 5,
            Argentinian = 6,
            English = 7,
            Scottish = 8,
            Georgian = 9,
            Australian = 11,
            Irish = 12,
            Italian = 13,
            Russian = 14,
            American = 15,
            SouthAfrican = 16,
            Welsh = 17,
            Fijian = 18,
            Samoan = 19,
            Namibian = 20,
            Uruguayan = 21,
            Portugese = 22,
            Romanian = 23,
            Spanish = 24,
            Kazakhstani = 25,
            Algerian = 26,
            Belgian = 27,
            Bosnian = 28,
            Cameroonian = 29,
            Chilean = 30,
            CookIslander = 31,
            Czech = 32,
            German = 33,
            Ivorian = 34,
            Kenyan = 35,
            Mexican = 36,
            Moldovan = 37,
            Moroccan = 38,
            Norwegian = 39,
            Senegalese = 40,
            Tunisian = 41,
            Ukrainian = 42,
            Zimbabwean = 43,
        };

        /// <summary>
        /// Shared by all callers and empty until SetUpPlayerPositionPrimaryStatistics runs. It is
        /// public and mutable, so entries added elsewhere are also walked by the lookups.
        /// </summary>
        public static List<PlayerPositionStats> PlayerPositionMainSats = new List<PlayerPositionStats>();

        // set up the primary statistics for each position (used in various places during team selection process)
        public static void SetUpPlayerPositionPrimaryStatistics()
        {
            // Clearing first makes a repeated call rebuild the table; otherwise each position
            // would have two entries, and the lookups, which act on every matching entry, would
            // append everything twice.
            PlayerPositionMainSats.Clear();
            // Thirteen entries follow: PR, HK, SR, FL, N8, SH, FH, CT, WG, FB, SB, R and Captain.
            // Entry order does not affect the lookups, but the order inside each Statistics list
            // is the display order.
            PlayerPositionMainSats.Add(new PlayerPositionStats()
            {
                Position = PlayerPosition.PR,
                Statistics = new List<PlayerStatsEnum>() {		PlayerStatsEnum.Tackling,
                    PlayerStatsEnum.Strength,
                    PlayerStatsEnum.Rucking,
                    PlayerStatsEnum.Scrummaging,
                    PlayerStatsEnum.Lineouts,
                },
            });
            // HK lists six statistics, with Hooking before Lineouts, so index 4 is Hooking here
            // but Lineouts for PR, SR, FL and N8.
            PlayerPositionMainSats.Add(new PlayerPositionStats()
            {
                Position = PlayerPosition.HK,
                Statistics = new List<PlayerStatsEnum>() {	PlayerStatsEnum.Tackling,
                    PlayerStatsEnum.Strength,
                    PlayerStatsEnum.Rucking,
                    PlayerStatsEnum.Scrummaging,
                    PlayerStatsEnum.Hooking,
                    PlayerStatsEnum.Lineouts,
                },
            });
            PlayerPositionMainSats.Add(new PlayerPositionStats()
            {
                Position = PlayerPosition.SR,
                Statistics = new List<PlayerStatsEnum>() {	PlayerStatsEnum.Tackling,
                    PlayerStatsEnum.Strength,
                    PlayerStatsEnum.Rucking,
                    PlayerStatsEnum.Scrummaging,
                    PlayerStatsEnum.Lineouts,
                },
            });
            PlayerPositionMainSats.Add(new PlayerPositionStats()
            {
                Position = PlayerPosition.FL,
                Statistics = new List<PlayerStatsEnum>() {	PlayerStatsEnum.Tackling,
                    PlayerStatsEnum.Strength,
                    PlayerStatsEnum.Rucking,
                    PlayerStatsEnum.Scrummaging,
                    PlayerStatsEnum.Lineouts,
                },
            });
            PlayerPositionMainSats.Add(new PlayerPositionStats()
            {
                Position = PlayerPosition.N8,
                Statistics = new List<PlayerStatsEnum>() {	PlayerStatsEnum.Tackling,
                    PlayerStatsEnum.Strength,
                    PlayerStatsEnum.Rucking,
                    PlayerStatsEnum.Scrummaging,
                    PlayerStatsEnum.Lineouts,
                },
            });
            // SH, FH, FB, SB and R list the same six statistics in the same order; CT and WG
            // instead put Agility third and drop Kicking.
            PlayerPositionMainSats.Add(new PlayerPositionStats()
            {
                Position = PlayerPosition.SH,
                Statistics = new List<PlayerStatsEnum>() {	PlayerStatsEnum.Speed,
                    PlayerStatsEnum.Acceleration,
                    PlayerStatsEnum.Handling,
                    PlayerStatsEnum.Passing,
                    PlayerStatsEnum.Kicking,
                    PlayerStatsEnum.Tackling,
                },
            });
            PlayerPositionMainSats.Add(new PlayerPositionStats()
            {
                Position = PlayerPosition.FH,
                Statistics = new List<PlayerStatsEnum>() {	PlayerStatsEnum.Speed,
                    PlayerStatsEnum.Acceleration,
                    PlayerStatsEnum.Handling,
                    PlayerStatsEnum.Passing,
                    PlayerStatsEnum.Kicking,
                    PlayerStatsEnum.Tackling,
                },
            });
            PlayerPositionMainSats.Add(new PlayerPositionStats()
            {
                Position = PlayerPosition.CT,
                Statistics = new List<PlayerStatsEnum>() {	PlayerStatsEnum.Speed,
                    PlayerStatsEnum.Acceleration,
                    PlayerStatsEnum.Agility,
                    PlayerStatsEnum.Handling,
                    PlayerStatsEnum.Passing,
                    PlayerStatsEnum.Tackling,
                },
            });
            PlayerPositionMainSats.Add(new PlayerPositionStats()
            {
                Position = PlayerPosition.WG,
                Statistics = new List<PlayerStatsEnum>() {	PlayerStatsEnum.Speed,
                    PlayerStatsEnum.Acceleration,
                    PlayerStatsEnum.Agility,
                    PlayerStatsEnum.Handling,
                    PlayerStatsEnum.Passing,
                    PlayerStatsEnum.Tackling,
                },
            });
            PlayerPositionMainSats.Add(new PlayerPositionStats()
            {
                Position = PlayerPosition.FB,
                Statistics = new List<PlayerStatsEnum>() {	PlayerStatsEnum.Speed,
                    PlayerStatsEnum.Acceleration,
                    PlayerStatsEnum.Handling,
                    PlayerStatsEnum.Passing,
                    PlayerStatsEnum.Kicking,
                    PlayerStatsEnum.Tackling,
                },
            });
            PlayerPositionMainSats.Add(new PlayerPositionStats()
            {
                Position = PlayerPosition.SB,
                Statistics = new List<PlayerStatsEnum>() {	PlayerStatsEnum.Speed,
                    PlayerStatsEnum.Acceleration,
                    PlayerStatsEnum.Handling,
                    PlayerStatsEnum.Passing,
                    PlayerStatsEnum.Kicking,
                    PlayerStatsEnum.Tackling,
                },
            });
            PlayerPositionMainSats.Add(new PlayerPositionStats()
            {
                Position = PlayerPosition.R,
                Statistics = new List<PlayerStatsEnum>() {	PlayerStatsEnum.Speed,
                    PlayerStatsEnum.Acceleration,
                    PlayerStatsEnum.Handling,
                    PlayerStatsEnum.Passing,
                    PlayerStatsEnum.Kicking,
                    PlayerStatsEnum.Tackling,
                },
            });
            // Captain has three statistics and is the only entry using KickingPower and
            // GoalKicking.
            PlayerPositionMainSats.Add(new PlayerPositionStats()
            {
                Position = PlayerPosition.Captain,
                Statistics = new List<PlayerStatsEnum>() {PlayerStatsEnum.Kicking,
                        PlayerStatsEnum.KickingPower,
                        PlayerStatsEnum.GoalKicking,
                },
            });
        }

        // get a list of statistics for a given position
        public static void GetPositionStatistics(TeamPlayerLink playerData, PlayerPosition position, ref List<float> stats)
        {
            // Appends to the caller's list without clearing it, so reusing one list across calls
            // accumulates values, each int widened to float. A position with no entry, such as
            // NULL or MAX, appends nothing. For HK it appends six values read from
            // playerData.player, in the order Tackling, Strength, Rucking, Scrummaging, Hooking,
            // Lineouts.
            foreach (PlayerPositionStats playerPosStat in PlayerPositionMainSats)
            {
                // found our position
                if (playerPosStat.Position == position)
                {
                    // add each of the statistics we need to the list
                    foreach (PlayerStatsEnum statistic in playerPosStat.Statistics)
                    {
                        stats.Add(GetPlayerStatistic(playerData.player, statistic));
                    }
                }
            }
        }

        // get a list of primary statistics for a given position, for populating string lists
        public static void GetPrimaryStatisticsForPosition(PlayerPosition position, ref List<string> localizedStatNames)
        {
            // Walks the table the same way as GetPositionStatistics, so for one position the i-th
            // name here labels the i-th value there; it also appends without clearing.
            foreach (PlayerPositionStats playerPosStat in PlayerPositionMainSats)
            {
                // found our position
                if (playerPosStat.Position == position)
                {
                    // add each of the statistics we need to the list
                    foreach (PlayerStatsEnum statistic in playerPosStat.Statistics)
                    {
                        localizedStatNames.Add(GetLocalizedTextForStat(statistic));
                    }
                }
            }
        }

        public static string GetLocalizedTextForStat(PlayerStatsEnum statistic)
        {
            // Covers all fourteen statistics the table uses, so every table entry gets a
            // localization key; any other statistic returns string.Empty.
            switch (statistic)
            {
                case PlayerStatsEnum.Acceleration:
                {
                    return LocalizedTextObject.GetLocalizedText("STR_ACCELERATION");
                }

                case PlayerStatsEnum.Agility:
                {
                    return LocalizedTextObject.GetLocalizedText("STR_AGILITY");
                }

                case PlayerStatsEnum.Handling:
                {
                    return LocalizedTextObject.GetLocalizedText("STR_HANDLING");
                }

                case PlayerStatsEnum.Hooking:
                {
                    return LocalizedTextObject.GetLocalizedText("STR_HOOKING");
                }

                case PlayerStatsEnum.Passing:
                {
                    return LocalizedTextObject.GetLocalizedText("STR_PASSING");
                }

                case PlayerStatsEnum.Strength:
                {
                    return LocalizedTextObject.GetLocalizedText("STR_STRENGTH");
                }

                case PlayerStatsEnum.Kicking:
                {
                    return LocalizedTextObject.GetLocalizedText("STR_KICKING");
                }

                case PlayerStatsEnum.Lineouts:
                {
                    return LocalizedTextObject.GetLocalizedText("STR_LINE_OUTS");
                }

                case PlayerStatsEnum.Rucking:
                {
                    return LocalizedTextObject.GetLocalizedText("STR_RUCKING");
                }

                case PlayerStatsEnum.Scrummaging:
                {
                    return LocalizedTextObject.GetLocalizedText("STR_SCRUMMAGING");
                }

                case PlayerStatsEnum.Speed:
                {
                    return LocalizedTextObject.GetLocalizedText("STR_SPEED");
                }

                case PlayerStatsEnum.Tackling:
                {
                    return LocalizedTextObject.GetLocalizedText("STR_TACKLING");
                }
                //Captain Stats
                case PlayerStatsEnum.GoalKicking:
                {
                    return LocalizedTextObject.GetLocalizedText("STR_GOAL_KICKING");
                }
                case PlayerStatsEnum.KickingPower:
                {
                    return LocalizedTextObject.GetLocalizedText("STR_KICKING_POWER");
                }
            }

            return string.Empty;
        }

        // Retrieve an individual statistic
        public static int GetPlayerStatistic(PlayerData playerData, PlayerStatsEnum statistic)
        {
            // Reads the matching field of playerData.Attributes. The cases are the same fourteen
            // as in GetLocalizedTextForStat, so every table statistic returns an attribute value,
            // while others such as FirstName or Height fall through to -1.
            switch (statistic)
            {
                case PlayerStatsEnum.Acceleration:
                {
                    return playerData.Attributes.Acceleration;
                }
                case PlayerStatsEnum.Agility:
                {
                    return playerData.Attributes.Agility;
                }
                case PlayerStatsEnum.Handling:
                {
                    return playerData.Attributes.Handling;
                }
                case PlayerStatsEnum.Hooking:
                {
                    return playerData.Attributes.Hooking;
                }
                case PlayerStatsEnum.Passing:
                {
                    return playerData.Attributes.Passing;
                }
                case PlayerStatsEnum.Strength:
                {
                    return playerData.Attributes.Strength;
                }
                case PlayerStatsEnum.Kicking:
                {
                    return playerData.Attributes.Kicking;
                }
                case PlayerStatsEnum.Lineouts:
                {
                    return playerData.Attributes.LineOuts;
                }
                case PlayerStatsEnum.Rucking:
                {
                    return playerData.Attributes.Rucking;
                }
                case PlayerStatsEnum.Scrummaging:
                {
                    return playerData.Attributes.Scrummaging;
                }
                case PlayerStatsEnum.Speed:
                {
                    return playerData.Attributes.Speed;
                }
                case PlayerStatsEnum.Tackling:
                {
                    return playerData.Attributes.Tackling;
                }
                //Captain Stats
                case PlayerStatsEnum.GoalKicking:
                {
                    return playerData.Attributes.GoalKicking;
                }
                case PlayerStatsEnum.KickingPower:
                {
                    return playerData.Attributes.KickingPower;
                }
            }

            return INVALID_PLAYER_STATISTIC;
        }

        public static PlayerPosition ShortNameToEnum(string shortname)
        {
            // Starts at MAX, which is returned for any code not matched below. That includes
            // lower-case forms such as "pr", because string switches compare case-sensitively, and
            // a null string, which goes to default.
            PlayerPosition position = PlayerPosition.MAX;

            switch (shortname)
            {
                case "PR":
                {
                    position = PlayerPosition.PR;
                    break;
                }
                case "HK":
                {
                    position = PlayerPosition.HK;
                    break;
                }
                case "SR":
                {
                    position = PlayerPosition.SR;
                    break;
                }
                case "FL":
                {
                    position = PlayerPosition.FL;
                    break;
                }
                case "N8":
                {
                    position = PlayerPosition.N8;
                    break;
                }
                case "SH":
                {
                    position = PlayerPosition.SH;
                    break;
                }
                case "FH":
                {
                    position = PlayerPosition.FH;
                    break;
                }
                case "WG":
                {
                    position = PlayerPosition.WG;
                    break;
                }
                case "CT":
                {
                    position = PlayerPosition.CT;
                    break;
                }
                case "FB":
                {
                    position = PlayerPosition.FB;
                    break;
                }
                // All eight substitute codes map to the single SB position, so the slot number is
                // not kept in the result.
                case "S1":
                case "S2":
                case "S3":
                case "S4":
                case "S5":
                case "S6":
                case "S7":
                case "S8":
                {
                    position = PlayerPosition.SB;
                    break;
                }
                // R maps to its own position, separate from SB.
                case "R":
                {
                    position = PlayerPosition.R;
                    break;
                }
                default:	// do nothing as it's already set to the default!
                {
                    break;
                }
            }

            return position;
        }
    }
}
