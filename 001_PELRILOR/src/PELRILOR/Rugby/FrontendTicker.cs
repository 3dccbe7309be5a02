/*
 * Produces the rotating line of text for a front-end ticker, mixing friend presence lines with the
 * local player's statistics. GetStat is the entry point: when friends are known it picks a friend
 * line two times in three, otherwise a local stat, and it counts how many lines in a row came from
 * the same source. Friend lines cycle through the friends list in order via currentFriend. Local
 * stats are drawn at random and filtered through a seven-entry history so that recent stats are
 * not picked again. Each local stat becomes text by reading player totals from AchievementManager
 * and passing them to LocalizedTextObject under a key built from the stat's name.
 */
using UnityEngine;
using PELRILOR.Rugby.Gameplay;
using System.Collections.Generic;

namespace PELRILOR.Rugby
{
	public class FrontendTicker
	{
		public enum FrontendTickerMode
		{
			All,
			FriendsOnly,
			StatsOnly,
			LongestKick,
			DropGoal,
			LongestTry,
			TriesMatch,
			PointsMatch,
			PenaltyGoalMatch,
			AverageKickGoal,
			AverageScoreMatch,
			AverageTimeTry,
			TimeMatches,
			WinDrawLoss,
			WinStreak,
			LoseStreak,
			WinEasy,
			WinMedium,
			WinHard
		}

		public FrontendTickerMode Mode { get; set; }
		
		/// <summary>
		/// Local statistics the ticker can show; each name, prefixed with FRONTEND_MANAGER_, is the
		/// localization key used by GetLocalStat. COUNT follows the sixteen real entries and is
		/// also the initial value of every history slot.
		/// </summary>
		public enum LocalStat
		{
			LONGESTKICK,
			DROPGOAL,
			LONGESTTRY,
			TRIESMATCH,
			POINTSMATCH,
			PENALTYGOALSMATCH,
			AVERAGEKICKGOAL,
			AVERAGESCOREMATCH,
			AVERAGETIMETRY,
			TIMEMATCHES,
			WINDRAWLOSS,
			WINSTREAK,
			LOSESTREAK,
			WINEASY,
			WINMEDIUM,
			WINHARD,
			COUNT
		}

		/// <summary>
		/// Number of recent local stats remembered by statHistory; a stat inside this window is
		/// rejected by GetRandomLocalStat.
		/// </summary>
		private const int STAT_HISTORY_SIZE = 7;
		/// <summary>
		/// Used twice by GetStat: as the exclusive upper bound of the friend-or-local roll, and as
		/// the run length after which displayingLocalStat is flipped.
		/// </summary>
		private const int MAX_TIMES_PER_TYPE = 3;

		/// <summary>
		/// Most recent local stats, newest at index 0, oldest at the end.
		/// </summary>
		private LocalStat[] statHistory;
		/// <summary>
		/// Which source the current run of lines came from; when GetStat switches source,
		/// statTypeCount restarts at zero.
		/// </summary>
		private bool displayingLocalStat;
		private int statTypeCount;
		/// <summary>
		/// Index of the next friend to show; GetRandomFriendStat wraps it to 0 once it passes the
		/// end of friends.
		/// </summary>
		private int currentFriend;
		private List<FriendPair> friends;
		private bool shouldUpdateFriends;
		private bool shouldUpdateFriendList;

	    public FrontendTicker()
	    {
			statTypeCount = 0;
			displayingLocalStat = true;
	        currentFriend = 0;
			friends = new List<FriendPair>();
			shouldUpdateFriends = false;
			shouldUpdateFriendList = false;
			Mode = FrontendTickerMode.All;
			// Every slot starts as COUNT, so no stat from LONGESTKICK to WINHARD is blocked at
			// first, and COUNT itself is rejected by CheckHistory until seven picks have pushed it
			// out.
			statHistory = new LocalStat[STAT_HISTORY_SIZE];
			for (int i = 0; i < STAT_HISTORY_SIZE; i ++)
			{
				statHistory[i] = LocalStat.COUNT;
			}
			UpdateFriendInfo();
	    }

		private void UpdateFriendInfo()
		{
		}

		/// <summary>
		/// Adds or updates a friend's presence by username. The scan does not stop at the first
		/// match, so if several entries share the name the last one is updated; a new entry, with
		/// its accountid, is appended only when none matches. Example: with friends [A, B], a call
		/// for B changes B's presence in place, while a call for C appends C as the third entry.
		/// </summary>
		private void SetPlayerPresence(ulong accountid, string username, string presence)
		{
			int index = -1;

			for (int i = 0; i < friends.Count; i ++)
			{
				if (friends[i].username == username)
				{
					index = i;
				}
			}

			if (index > -1)
			{
				// FriendPair is a class, so this changes the stored entry directly.
				friends[index].presence = presence;
			}
			else
			{
				FriendPair pair = new FriendPair();
				pair.username = username;
				pair.presence = presence;
				pair.accountid = accountid;
				friends.Add(pair);
			}
		}

		/// <summary>
		/// Renames every entry whose username equals oldusername, keeping presence and account id.
		/// Renaming onto a name already in the list leaves two entries with that name.
		/// </summary>
		private void ChangeAccountPlayerPresence(string oldusername, string newusername)
		{
			for (int i = 0; i < friends.Count; i ++)
			{
				if (friends[i].username == oldusername)
				{
					friends[i].username = newusername;
				}
			}
		}

		/// <summary>
		/// Returns the first matching entry, or a fresh pair with empty username and presence when
		/// none matches, so callers never receive null. A found entry is the stored object, so
		/// changes to it change the list.
		/// </summary>
		private FriendPair GetPlayerPresence(string username)
		{
			for (int i = 0; i < friends.Count; i ++)
			{
				if (friends[i].username == username)
				{
					return friends[i];
				}
			}

			return new FriendPair { presence = string.Empty, username = string.Empty };
		}

        //--------------------------------------------------------------------------------------------------------------------------
        private bool CheckHistory( LocalStat stat )
        {
            // Scans all seven slots; true means the stat was picked within the last seven local
            // picks.
            for ( int i = 0;i < statHistory.Length;i++ )
            {
                if ( statHistory[i] == stat )
                {
                    return true;
                }
            }
            return false;
        }
        //--------------------------------------------------------------------------------------------------------------------------
        private void PushHistory( LocalStat stat )
        {
			// Walks backwards so each entry is copied before its slot is overwritten; the oldest
			// entry at the last index drops off. Example: [A,B,C,D,E,F,G] pushed with H becomes
			// [H,A,B,C,D,E,F].
			for (int i = statHistory.Length-2; i >= 0; i --)
			{
				statHistory[i+1] = statHistory[i];
			}

            statHistory[0] = stat;
        }
        //--------------------------------------------------------------------------------------------------------------------------
        //--------------------------------------------------------------------------------------------------------------------------
        public string GetStat()
        {
            string tickerText = string.Empty;

			// UnityEngine's integer Random.Range excludes its maximum, so this draws 0, 1 or 2 and
			// a friend line wins two times in three whenever a friend is known; with an empty list
			// the local branch is always taken.
			if (friends.Count > 0 &&
				Random.Range(0, MAX_TIMES_PER_TYPE) != 0)
			{
				// Switching from local lines to friend lines restarts the run count.
				if (displayingLocalStat == true)
				{
					displayingLocalStat = false;
					statTypeCount = 0;
				}

				tickerText = GetRandomFriendStat();
			}
			else
			{
				// Switching from friend lines back to local lines restarts the run count.
				if (displayingLocalStat == false)
				{
					displayingLocalStat = true;
					statTypeCount = 0;
				}

				tickerText = GetRandomLocalStat();
			}
			
			// After the fourth line in a row (count 4 > 3) the flag is flipped; the next call
			// still picks its source by the roll, so the flip decides whether that call resets
			// statTypeCount.
			statTypeCount ++;
			if (statTypeCount > MAX_TIMES_PER_TYPE)
			{
				displayingLocalStat = !displayingLocalStat;
			}
			
			return tickerText;
        }
        //--------------------------------------------------------------------------------------------------------------------------
        public string GetRandomLocalStat()
        {
            // Draws a value from 0 up to and including COUNT, since the integer Range excludes its
            // upper bound of COUNT + 1.
            LocalStat flag = (LocalStat)Random.Range(0, (int)LocalStat.COUNT + 1);

            // Redraws until the value is absent from the history; of the seventeen possible values
            // at most seven are blocked, so at least ten always remain.
            while ( CheckHistory( flag ) )
            {
                flag = (LocalStat)Random.Range(0, (int)LocalStat.COUNT + 1);
            }

            // Recording the pick before formatting keeps it out of the next seven draws.
            PushHistory( flag );
            return GetLocalStat( flag );
        }
		//--------------------------------------------------------------------------------------------------------------------------
		public string GetRandomFriendStat()
		{
			// Returns friend lines in list order, wrapping after the last friend; an empty list
			// yields an empty string and leaves currentFriend unchanged.
			if (friends.Count > 0)
			{
				// The previous call's increment may have moved the index past the end, so it is
				// wrapped here before use rather than after the increment.
				if (currentFriend > friends.Count-1)
				{
					currentFriend = 0;
				}

				string tempString = GetFriendPresence(currentFriend);
				currentFriend ++;

				return tempString;
			}

			return string.Empty;

		}
        //--------------------------------------------------------------------------------------------------------------------------
		public string GetFriendPresence(int index)
		{
			// An index past the end gives an empty string; otherwise the username and presence are
			// joined by one space, so username u1 with presence online gives "u1 online".
			if (index < friends.Count)
			{
				FriendPair pair = friends[index];
                return string.Format("{0} {1}", pair.username, pair.presence);
			}
			return string.Empty;
		}
        //--------------------------------------------------------------------------------------------------------------------------
        public string GetLocalStat(LocalStat localstat)
        {
            // Each case reads totals from the AchievementManager singleton and passes them as
            // strings to LocalizedTextObject under FRONTEND_MANAGER_ plus the enum name, for
            // example FRONTEND_MANAGER_WINSTREAK.
            AchievementManager achievements = AchievementManager.GetInstance();
            string localstatMessage = string.Empty;

            switch (localstat)
            {
                case LocalStat.LONGESTTRY:
					localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()), 
                                                                            achievements.GetPlayerStat( PlayerStatData.Stats.LongestTry ).ToString( ));
                    break;
                case LocalStat.LONGESTKICK:
                {
                    // Rounded to the nearest whole number, unlike the stats passed straight
                    // through ToString in other cases.
                    int value = Mathf.RoundToInt(achievements.GetPlayerStat(PlayerStatData.Stats.LongestGoalKick));
                    localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()), value.ToString());
                } break;
                case LocalStat.WINDRAWLOSS:
                {
                    // Totals over all three difficulties; for example 2, 3 and 1 wins on easy,
                    // medium and hard give 6 wins.
                    float wins = 0;
                    wins += achievements.GetPlayerStat(PlayerStatData.Stats.EasyMatchWon);
                    wins += achievements.GetPlayerStat(PlayerStatData.Stats.MediumMatchWon);
                    wins += achievements.GetPlayerStat(PlayerStatData.Stats.HardMatchWon);

                    float draws = 0;
                    draws += achievements.GetPlayerStat(PlayerStatData.Stats.EasyMatchDraw);
                    draws += achievements.GetPlayerStat(PlayerStatData.Stats.MediumMatchDraw);
                    draws += achievements.GetPlayerStat(PlayerStatData.Stats.HardMatchDraw);

                    float losses = 0;
                    losses += achievements.GetPlayerStat(PlayerStatData.Stats.EasyMatchLost);
                    losses += achievements.GetPlayerStat(PlayerStatData.Stats.MediumMatchLost);
                    losses += achievements.GetPlayerStat(PlayerStatData.Stats.HardMatchLost);

                    List<string> parameters = new List<string>();
                    parameters.Add(wins.ToString());
                    parameters.Add(draws.ToString());
                    parameters.Add(losses.ToString());

                    localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()), parameters);
                    // The localized text is formatted once more with the same three totals,
                    // filling any {0}, {1} and {2} placeholders still in it.
                    localstatMessage = string.Format(localstatMessage, wins, draws, losses);
                } break;
                case LocalStat.WINEASY:
                {
                    float wins = achievements.GetPlayerStat(PlayerStatData.Stats.EasyMatchWon);
                    float draws = achievements.GetPlayerStat(PlayerStatData.Stats.EasyMatchDraw);
                    float losses = achievements.GetPlayerStat(PlayerStatData.Stats.EasyMatchLost);

                    // Win rate over all easy matches; a sum of zero keeps 0 and avoids division.
                    // Example: 3 wins, 1 draw, 0 losses gives 75.00, with "%" passed as a separate
                    // parameter.
                    float sum = wins + draws + losses;
                    float percent = 0;

                    if (sum > 0)
                    {
                        percent = (wins / sum)*100;
                    }

                    List<string> parameters = new List<string>();
                    parameters.Add(percent.ToString("0.00"));
                    parameters.Add("%");

                    localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()), parameters);

                } break;
                case LocalStat.WINMEDIUM:
                {
                    float wins = achievements.GetPlayerStat(PlayerStatData.Stats.MediumMatchWon);
                    float draws = achievements.GetPlayerStat(PlayerStatData.Stats.MediumMatchDraw);
                    float losses = achievements.GetPlayerStat(PlayerStatData.Stats.MediumMatchLost);

                    // Same calculation as WINEASY over medium matches.
                    float sum = wins + draws + losses;
                    float percent = 0;

                    if (sum > 0)
                    {
                        percent = (wins / sum)*100;
                    }


                    List<string> parameters = new List<string>();
                    parameters.Add(percent.ToString("0.00"));
                    parameters.Add("%");

                    localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()), parameters);

                } break;
                case LocalStat.WINHARD:
                {
                    float wins = achievements.GetPlayerStat(PlayerStatData.Stats.HardMatchWon);
                    float draws = achievements.GetPlayerStat(PlayerStatData.Stats.HardMatchDraw);
                    float losses = achievements.GetPlayerStat(PlayerStatData.Stats.HardMatchLost);

                    // Same calculation as WINEASY over hard matches.
                    float sum = wins + draws + losses;
                    float percent = 0;

                    if (sum > 0)
                    {
                        percent = (wins / sum)*100;
                    }

                    List<string> parameters = new List<string>();
                    parameters.Add(percent.ToString("0.00"));
                    parameters.Add("%");

                    localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()), parameters);

                } break;
                case LocalStat.WINSTREAK:
					localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()), 
                                                                            achievements.GetPlayerStat( PlayerStatData.Stats.LongestWinstreak ).ToString( ));
                    break;
                case LocalStat.LOSESTREAK:
					localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()), 
                                                                            achievements.GetPlayerStat( PlayerStatData.Stats.LongestLosestreak ).ToString( ));
                    break;
                case LocalStat.AVERAGESCOREMATCH:
                {
                    float wins = 0;
                    wins += achievements.GetPlayerStat(PlayerStatData.Stats.EasyMatchWon);
                    wins += achievements.GetPlayerStat(PlayerStatData.Stats.MediumMatchWon);
                    wins += achievements.GetPlayerStat(PlayerStatData.Stats.HardMatchWon);

                    float draws = 0;
                    draws += achievements.GetPlayerStat(PlayerStatData.Stats.EasyMatchDraw);
                    draws += achievements.GetPlayerStat(PlayerStatData.Stats.MediumMatchDraw);
                    draws += achievements.GetPlayerStat(PlayerStatData.Stats.HardMatchDraw);

                    float losses = 0;
                    losses += achievements.GetPlayerStat(PlayerStatData.Stats.EasyMatchLost);
                    losses += achievements.GetPlayerStat(PlayerStatData.Stats.MediumMatchLost);
                    losses += achievements.GetPlayerStat(PlayerStatData.Stats.HardMatchLost);

                    // Average tries per match across all difficulties, a ratio rather than a
                    // percentage despite the variable name; with no matches it stays 0. Example:
                    // 12 tries over 4 matches gives 3.00.
                    float sum = wins + draws + losses;
                    float tries = achievements.GetPlayerStat(PlayerStatData.Stats.NumberOfTries);
                    float percent = 0;

                    if (sum > 0)
                    {
                        percent = tries / sum;
                    }

                    localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()),
                                                                            percent.ToString("0.00"));
                } break;
                case LocalStat.TRIESMATCH:
					localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()), 
                                                                            achievements.GetPlayerStat( PlayerStatData.Stats.TriesMatch ).ToString( ));
                    break;
                case LocalStat.TIMEMATCHES:
                {
                    // The float total is truncated to whole seconds before building the Clock,
                    // whose hours, minutes and seconds become three parameters.
                    float time = achievements.GetPlayerStat(PlayerStatData.Stats.TimeInGame);
                    Clock timer = new Clock(0, 0, (int)time);

                    List<string> parameters = new List<string>();
                    parameters.Add(timer.Hours.ToString());
                    parameters.Add(timer.Minutes.ToString());
                    parameters.Add(timer.Seconds.ToString());

                    localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()),
                                                                            parameters);
                } break;
                case LocalStat.AVERAGETIMETRY:
                {
                    // Both stay 0 when there is no playing time or no tries, so the text then
                    // shows zero minutes and seconds.
                    int sec = 0;
                    int mins = 0;

                    float time = achievements.GetPlayerStat(PlayerStatData.Stats.TimeInGame);
                    Clock timer = new Clock(0, 0, (int)time);

                    if (timer.TotalSeconds > 0)
                    {
                        float tries = achievements.GetPlayerStat(PlayerStatData.Stats.NumberOfTries);

                        if (tries > 0)
                        {
                            // Average seconds per try, truncated to whole seconds for the Clock.
                            float avgTime = (float)timer.TotalSeconds / tries;

                            Clock avgTimer = new Clock(0, 0, (int)avgTime);
                            sec = avgTimer.Seconds;
                            mins = avgTimer.Minutes;

                            if (avgTimer.Hours > 0)
                            {
                                mins = 60*avgTimer.Hours;
                            }
                        }
                    }

                    List<string> parameters = new List<string>();
                    parameters.Add(mins.ToString());
                    parameters.Add(sec.ToString());

                    localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()),
                                                                            parameters);
                } break;
                case LocalStat.AVERAGEKICKGOAL:
                {
                    // Successful goal kicks as a percentage of attempts; with no attempts it stays
                    // 0. Example: 8 of 10 gives 80.00.
                    float kicks = achievements.GetPlayerStat(PlayerStatData.Stats.NumberOfGoalKicks);
                    float conversions = achievements.GetPlayerStat(PlayerStatData.Stats.NumberOfSuccessfulGoalKick);
                    float percent = 0;

                    if (kicks > 0)
                    {
                        percent = (conversions / kicks) * 100;
                    }

                    List<string> parameters = new List<string>();
                    parameters.Add(percent.ToString("0.00"));
                    parameters.Add("%");

                    localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()),
                                                                            parameters);
                } break;
                case LocalStat.DROPGOAL:
                {
                    // Rounded to a whole number, as for LONGESTKICK.
                    int value = Mathf.RoundToInt(achievements.GetPlayerStat(PlayerStatData.Stats.LongestDropGoal));
                    localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()), value.ToString());
                } break;
                case LocalStat.PENALTYGOALSMATCH:
					localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()), 
                                                                            achievements.GetPlayerStat( PlayerStatData.Stats.MostPenaltyGoals ).ToString( ));
                    break;
                case LocalStat.POINTSMATCH:
					localstatMessage = LocalizedTextObject.GetLocalizedText(string.Format("FRONTEND_MANAGER_{0}", localstat.ToString()), 
                                                                            achievements.GetPlayerStat( PlayerStatData.Stats.MostPointsMatch ).ToString( ));
                    break;
                default:
                    // Any value without a case here, such as COUNT, is shown as its enum name.
                    localstatMessage = localstat.ToString();
                    break;
            }

            return localstatMessage;
        }

        /// <summary>
        /// Per-friend record; as a reference type, entries taken from friends are changed in place.
        /// </summary>
        private class FriendPair
        {
			public ulong accountid;
            public string username;
            public string presence;

        }
	}
}
