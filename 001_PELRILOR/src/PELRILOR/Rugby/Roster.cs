/*
 * Keeps a team's current line-up as a list of player links, along with a queue of substitutions
 * waiting to be applied. Callers add links or enqueue swaps, look players up by id, and can copy
 * another roster's whole state into this one. Pending swaps are checked by the id of the player
 * going off or the player coming on.
 */
using System.Collections.Generic;
using System.Text;

using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby
{
    public class Roster
    {
        private List<PendingSubstitution> pendingSubstitutions = null;
        private List<TeamPlayerLink> current = null;
        /// <summary>
        /// One queued swap: the player to take off and the one to bring on, both held by reference.
        /// </summary>
        public class PendingSubstitution
        {
            public PendingSubstitution(PlayerData playerToSub, PlayerData replacement)
            {
                PlayerToSub = playerToSub;
                Replacement = replacement;

            }

            public PlayerData PlayerToSub { get; set; }

            public PlayerData Replacement { get; set; }
        }

        #region Constructors

        public Roster()
        {
            current = new List<TeamPlayerLink>();

			//this eliminates declarations in the Add methods which are called every time you switch something
			//you are allocating a static 23 so that no allocations happen after the list is made
            pendingSubstitutions = new List<PendingSubstitution>(23);
        }

        /// <summary>
        /// The capacity only presizes the line-up list; the pending list gets the same fixed
        /// starting size as in the parameterless constructor.
        /// </summary>
        public Roster(int capacity)
        {
            current = new List<TeamPlayerLink>(capacity);

			//this eliminates declarations in the Add methods which are called every time you switch something
			//you are allocating a static 23 so that no allocations happen after the list is made
            pendingSubstitutions = new List<PendingSubstitution>(23);
        }

        public List<PendingSubstitution> PendingSubstitutions
        {
            get { return pendingSubstitutions; }
            set { pendingSubstitutions = value; }
        }

        public List<TeamPlayerLink> Current
        {
            get { return current; }
            set { current = value; }
        }

        public int Count
        {
            get { return Current.Count; }
        }

        public TeamPlayerLink this[int key]
        {
            get { return Current[key]; }
            set { Current[key] = value; }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Replaces this roster's state with other's. Links are added as the same references. Each
        /// pending swap gets a new wrapper object that still points at the same two players, so
        /// later changes to other's lists don't show up here.
        /// </summary>
        public void Copy(Roster other)
        {
            Current.Clear();
            for (int i = 0; i < other.Current.Count; ++i)
                Current.Add(other.Current[i]);

            PendingSubstitutions.Clear();
            for (int i = 0; i < other.PendingSubstitutions.Count; ++i)
                PendingSubstitutions.Add(new PendingSubstitution(other.PendingSubstitutions[i].PlayerToSub, other.PendingSubstitutions[i].Replacement));
        }

        /// <summary>
        /// Empties only the line-up; queued substitutions are kept.
        /// </summary>
        public void Clear()
        {
            Current.Clear();
        }

        /// <summary>
        /// Returns the first link whose player id matches, or the type's default if none does.
        /// </summary>
        public TeamPlayerLink FindPlayer(int playerID)
        {
            return current.Find(x => x.player.id == playerID);
        }

        /// <summary>
        /// Gives -1 when no link matches.
        /// </summary>
        public int FindPlayerIndex(int playerID)
        {
            return current.FindIndex(x => x.player.id == playerID);
        }

        public void Add(TeamPlayerLink player)
        {
            current.Add(player);
        }

        public void EnqueueSubstitution(PlayerData toSub, PlayerData replacement)
        {
            PendingSubstitutions.Add(new PendingSubstitution(toSub, replacement));
        }

        /// <summary>
        /// Compares each queued player's id with the PlayerId of the given Player.
        /// </summary>
        public bool ContainsToSub(Player toSub)
        {
            return PendingSubstitutions.Exists(pending => pending.PlayerToSub.id == toSub.PlayerId);
        }

        public bool ContainsAsReplacement(PlayerData replacement)
        {
            return PendingSubstitutions.Exists(pending => pending.Replacement.id == replacement.id);
        }

        #endregion

        /// <summary>
        /// Writes "player = position," for each link in order, so the text ends with a comma; an
        /// empty roster gives an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < current.Count; ++i)
            {
                builder.AppendFormat("{0} = {1},", current[i].player, current[i].position);
            }

            return builder.ToString();
        }
    }
}
