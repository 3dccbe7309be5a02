/*
 * Builds a list of cloned roster entries for a menu. Each ConstructView method clears the list
 * first. Two of them drop entries whose position id is 24 or more, and one then applies the
 * roster's pending substitutions to the copy. Destroy sets the list to null, so it must be the
 * last call.
 */
using System.Collections.Generic;

namespace PELRILOR.Rugby.Menu {
	public class RosterView {
		private List<TeamPlayerLink> rosterPlayers;

		public List<TeamPlayerLink> RosterPlayers {
			get {
				return rosterPlayers;
			}
		}

		public int Count {
			get {
				return RosterPlayers.Count;
			}
		}

		#region Indexer

		public TeamPlayerLink this [int key] {
			get {
				return RosterPlayers [key];
			}
			set {
				RosterPlayers [key] = value;
			}
		}

		#endregion

		public RosterView ()
		{
			rosterPlayers = new List<TeamPlayerLink> (30);
		}

		public void Destroy ()
		{
			rosterPlayers.Clear ();
			rosterPlayers = null;
		}

		public void ConstructViewNoReserve (Roster roster)
		{
			rosterPlayers.Clear ();

			for (int i = 0; i < roster.Count; i++) {
				if (roster [i].position.id >= 24)
					continue;

				rosterPlayers.Add (roster [i].Clone ());
			}
		}

		public void ConstructViewSubsAppliedNoReserve (Roster roster)
		{
			rosterPlayers.Clear ();

			for (int i = 0; i < roster.Count; i++) {
				if (roster [i].position.id >= 24)
					continue;

				rosterPlayers.Add (roster [i].Clone ());
			}
			for (int i = 0; i < roster.PendingSubstitutions.Count; i++) {
				Roster.PendingSubstitution pendingSub = roster.PendingSubstitutions [i];

				// Both players must be in the filtered view. A replacement whose position id is 24
				// or more was skipped above, so its substitution is ignored.
				int index = FindPlayerIndex (rosterPlayers, pendingSub.PlayerToSub.id);
				int replacementIndex = FindPlayerIndex (rosterPlayers, pendingSub.Replacement.id);
				if (index < 0 || replacementIndex < 0) {
					//Replacement wasn't found within the roster. We don't want to do much replacement will NOT play.
					continue;
				}

				Position pos1 = rosterPlayers[index].position;
				Position pos2 = rosterPlayers[replacementIndex].position;

				// Swaps the entries, then gives each slot back its old position. If A sits at 3
				// with P3 and B at 20 with P20, afterwards B is at 3 with P3 and A is at 20 with
				// P20.
				TeamPlayerLink temp = rosterPlayers [index];
				rosterPlayers [index] = rosterPlayers [replacementIndex];
				rosterPlayers [replacementIndex] = temp;

				rosterPlayers [index].position = pos1;
				rosterPlayers [replacementIndex].position = pos2;

			}
		}

		/// <summary>
		/// Linear search by player id that returns the first match or -1.
		/// </summary>
		private int FindPlayerIndex (List<TeamPlayerLink> playerList, int playerID)
		{
			for (int i = 0; i < playerList.Count; i++) {
				if (playerList[i].player.id == playerID)
					return i;
			}
			return -1;
		}
		/// <summary>
		/// Unlike the other two methods, this one keeps every entry.
		/// </summary>
		public void ConstructViewWithReserve (Roster roster)
		{
			rosterPlayers.Clear ();

			for (int i = 0; i < roster.Count; i++) {
				rosterPlayers.Add (roster [i].Clone ());
			}
		}
	}
}
