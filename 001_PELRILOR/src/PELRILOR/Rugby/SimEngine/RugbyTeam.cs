using System.Collections.Generic;
using PELRILOR.Rugby.TeamManagement;

namespace PELRILOR.Rugby.SimEngine
{
	/// <summary>
	/// A team as the simulation sees it: its ratings and tactics from the teams table (read once,
	/// through FrontEndDataManager; defaults without one) and its match-day squad as
	/// PlayerInformation, in squad order.
	/// </summary>
	public class RugbyTeam
	{
		private TeamData					teamData;
		private TeamAttributes				teamAttributes	= new TeamAttributes();
		private TeamStrategy				teamStrategy	= new TeamStrategy();
		private List<PlayerInformation>		players			= new List<PlayerInformation>();

		public RugbyTeam(TeamData data)
		{
			teamData = data;

			if(FrontEndDataManager.Exists())
			{
				teamAttributes	= FrontEndDataManager.GetInstance().GetTeamAttributesFromDatabase(data.id);
				teamStrategy	= FrontEndDataManager.GetInstance().GetTeamStrategy(data.id);
			}
		}

		/// <summary>
		/// Builds the players of the match-day squad (TeamData.GetGameRoster): bio, ratings, and
		/// the place each one takes today.
		/// </summary>
		public void SetUpPlayers()
		{
			players.Clear();

			Roster gameRoster = teamData.GetGameRoster();
			for(int i = 0; i < gameRoster.Count; ++i)
			{
				PlayerInformation player = new PlayerInformation();
				player.SetPlayerBio(gameRoster[i].player.PlayerBio);
				player.SetPlayerAttributes(gameRoster[i].player.Attributes);
				player.GetPlayerBio().ID				= gameRoster[i].player.id;
				player.GetPlayerBio().CurrentPosition	= gameRoster[i].position;
				players.Add(player);
			}
		}

		public TeamData GetTeamData()
		{
			return teamData;
		}

		public TeamAttributes GetTeamAttributes()
		{
			return teamAttributes;
		}

		public TeamStrategy GetTeamStrategy()
		{
			return teamStrategy;
		}

		public List<PlayerInformation> GetPlayers()
		{
			return players;
		}
	}
}
