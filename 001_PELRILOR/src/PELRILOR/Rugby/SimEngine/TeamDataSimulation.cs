using UnityEngine;
using System.Collections.Generic;
using PELRILOR.Rugby.TeamManagement;

namespace PELRILOR.Rugby.SimEngine
{
	/// <summary>
	/// One side of a simulated match: the squad (the first fifteen of the match-day squad start,
	/// the rest wait on the bench), who is on the pitch, and the side's scores and cards. Players
	/// for events are drawn from those on the pitch with ratings from PlayerInformation.
	/// </summary>
	public class TeamDataSimulation
	{
		private const int						STARTING_PLAYERS	= 15;

		private RugbyTeam						rugbyTeam;
		private bool							isUserTeam;

		private List<PlayerInformation>			onField		= new List<PlayerInformation>();
		private List<PlayerInformation>			bench		= new List<PlayerInformation>();

		private int								triesScored;
		private int								conversions;
		private int								penaltyGoals;
		private int								dropGoals;
		private int								yellowCards;
		private int								redCards;
		private int								shootoutPenaltyKicks;

		public TeamDataSimulation(TeamData teamData, bool isUser)
		{
			rugbyTeam	= new RugbyTeam(teamData);
			isUserTeam	= isUser;
		}

		public void SetUpRoster()
		{
			rugbyTeam.SetUpPlayers();

			onField.Clear();
			bench.Clear();
			List<PlayerInformation> players = rugbyTeam.GetPlayers();
			for(int i = 0; i < players.Count; ++i)
			{
				if(i < STARTING_PLAYERS)
					onField.Add(players[i]);
				else
					bench.Add(players[i]);
			}
		}

		public RugbyTeam GetRugbyTeam()
		{
			return rugbyTeam;
		}

		public int GetTeamId()
		{
			return rugbyTeam.GetTeamData().id;
		}

		public bool GetIsUserTeam()
		{
			return isUserTeam;
		}

		/// <summary>
		/// Who an event happens to, among the players on the pitch who have not been sent off: a
		/// try goes to a runner (weighted by running rating), a penalty goal to the long goal kicker
		/// or the best goal kicker, a drop goal to the best kicker, a card more likely to the less
		/// disciplined, an injury to anyone.
		/// </summary>
		public int GetPlayerIdForEvent(int eventCode)
		{
			List<PlayerInformation> players = GetPlayersOnPitch();
			PlayerInformation player = null;

			switch(eventCode)
			{
				case 1:
				case 10:
				case 11:
					player = PickWeighted(players, eventCode);
					break;
				case 4:
					player = GetGoalKicker(rugbyTeam.GetTeamData().LongGoalKickerId);
					break;
				case 6:
					player = GetBest(players, candidate => candidate.GetKickingRating());
					break;
				default:
					player = players[Random.Range(0, players.Count)];
					break;
			}

			return player.GetPlayerBio().ID;
		}

		/// <summary>
		/// Any player of the squad, on the pitch or not; null for an id not in it.
		/// </summary>
		public PlayerInformation GetPlayerFromId(int playerId)
		{
			List<PlayerInformation> players = rugbyTeam.GetPlayers();
			for(int i = 0; i < players.Count; ++i)
			{
				if(players[i].GetPlayerBio().ID == playerId)
					return players[i];
			}
			return null;
		}

		/// <summary>
		/// The team's short goal kicker while he is on the pitch, else the best goal kicker there.
		/// </summary>
		public PlayerInformation GetShortGoalKicker()
		{
			return GetGoalKicker(rugbyTeam.GetTeamData().ShortGoalKickerId);
		}

		/// <summary>
		/// The shoot-out order: the players on the pitch, best goal kicker first, over and over
		/// until every slot is filled.
		/// </summary>
		public void FillPenaltyKickers(int[] kickers)
		{
			List<PlayerInformation> players = GetPlayersOnPitch();
			players.Sort((a, b) => b.GetPlayerAttributes().GoalKicking.CompareTo(a.GetPlayerAttributes().GoalKicking));

			for(int i = 0; i < kickers.Length; ++i)
			{
				kickers[i] = players[i % players.Count].GetPlayerBio().ID;
			}
		}

		public int GetAggressionRating()
		{
			return GetAverageOnField(player => player.GetPlayerAttributes().Aggression);
		}

		public int GetDisciplineRating()
		{
			return GetAverageOnField(player => player.GetPlayerAttributes().Discipline);
		}

		public int GetTempermentRating()
		{
			return GetAverageOnField(player => player.GetPlayerAttributes().Temperament);
		}

		/// <summary>
		/// The injured player leaves the pitch and the first player left on the bench takes his
		/// place; with the bench empty the side plays one short.
		/// </summary>
		public void UpdateForInjuredPlayer(int playerId, int time)
		{
			PlayerInformation injured = FindOnPitch(playerId);
			if(injured == null)
				return;

			int place = onField.IndexOf(injured);
			injured.GetGameStats().HasBeenSubbed = true;

			if(bench.Count > 0)
			{
				onField[place] = bench[0];
				bench.RemoveAt(0);
			}
			else
			{
				onField.RemoveAt(place);
			}
		}

		public void TryScored()
		{
			++triesScored;
		}

		public void ConversionScored()
		{
			++conversions;
		}

		public void PenaltyGoalScored()
		{
			++penaltyGoals;
		}

		public void DropGoalScored()
		{
			++dropGoals;
		}

		public void YellowCardAdded()
		{
			++yellowCards;
		}

		public void RedCardAdded()
		{
			++redCards;
		}

		public int GetTriesScored()
		{
			return triesScored;
		}

		public int GetConversions()
		{
			return conversions;
		}

		public int GetPenaltyGoals()
		{
			return penaltyGoals;
		}

		public int GetDropGoals()
		{
			return dropGoals;
		}

		public int GetShootoutPenaltyKicks()
		{
			return shootoutPenaltyKicks;
		}

		public void SetShootoutPenaltyKicks(int kicks)
		{
			shootoutPenaltyKicks = kicks;
		}

		/// <summary>
		/// The players on the pitch less those sent off.
		/// </summary>
		private List<PlayerInformation> GetPlayersOnPitch()
		{
			List<PlayerInformation> players = new List<PlayerInformation>();
			for(int i = 0; i < onField.Count; ++i)
			{
				if(onField[i].GetGameStats().RedCards == 0)
					players.Add(onField[i]);
			}
			return players;
		}

		private int GetAverageOnField(System.Func<PlayerInformation, int> rating)
		{
			int total = 0;
			for(int i = 0; i < onField.Count; ++i)
				total += rating(onField[i]);
			return onField.Count > 0 ? total / onField.Count : 0;
		}

		private PlayerInformation FindOnPitch(int playerId)
		{
			List<PlayerInformation> players = GetPlayersOnPitch();
			for(int i = 0; i < players.Count; ++i)
			{
				if(players[i].GetPlayerBio().ID == playerId)
					return players[i];
			}
			return null;
		}

		/// <summary>
		/// The kicker named by the team while he is on the pitch, else the best goal kicker there.
		/// </summary>
		private PlayerInformation GetGoalKicker(int kickerId)
		{
			PlayerInformation kicker = FindOnPitch(kickerId);
			if(kicker == null)
				kicker = GetBest(GetPlayersOnPitch(), candidate => candidate.GetPlayerAttributes().GoalKicking);
			return kicker;
		}

		/// <summary>
		/// The first of the players with the highest rating; null for none.
		/// </summary>
		private PlayerInformation GetBest(List<PlayerInformation> players, System.Func<PlayerInformation, int> rating)
		{
			PlayerInformation best = null;
			for(int i = 0; i < players.Count; ++i)
			{
				if(best == null || rating(players[i]) > rating(best))
					best = players[i];
			}
			return best;
		}

		/// <summary>
		/// A draw weighted for the event: running rating for a try, the lack of discipline for a
		/// card (every player keeps a chance).
		/// </summary>
		private PlayerInformation PickWeighted(List<PlayerInformation> players, int eventCode)
		{
			int[] weights = new int[players.Count];
			int total = 0;
			for(int i = 0; i < players.Count; ++i)
			{
				weights[i] = Mathf.Max(1, (eventCode == 1) ? players[i].GetRunningRating() : 100 - players[i].GetPlayerAttributes().Discipline);
				total += weights[i];
			}

			int roll = Random.Range(0, total);
			for(int i = 0; i < players.Count; ++i)
			{
				roll -= weights[i];
				if(roll < 0)
					return players[i];
			}
			return players[players.Count - 1];
		}
	}
}
