/*
 * Holds one pool's teams together with a cursor, mIndex, that steps forward and back, wrapping
 * when Loop is set and clamping at the ends otherwise. Every removal and every step re-runs
 * KeepIndexInBounds, so the cursor ends on an existing team, or at 0 when the pool has at most one
 * team. Lookups by index return null rather than throwing when the index is out of range.
 */
using UnityEngine;
using System.Collections.Generic;
using PELRILOR.Rugby;

namespace PELRILOR.Rugby
{
    public class PoolUIData
    {
		//If Loop is Active mIndex increases and decrease same way as arrays with invalid negative and passed the end
		//as well as how to handle if the pool is only empty or has 1 entry

        public int mIndex;
		public bool mIsLooped;

		public List<TeamUIData> mTeams = new List<TeamUIData>();

		public PoolUIData()
        {}

		public bool Loop
		{
			get{ return mIsLooped;} 
			set{ mIsLooped = value;}
		}

		public int Index
		{
			get {return mIndex;}
			set {mIndex = value;}
		}

		public TeamUIData GetCurrentTeam()
        {
			return GetTeam(mIndex);
        }

        public TeamUIData GetTeam(int index)
        {
			if ( index < mTeams.Count && index >= 0)
			{
				return mTeams[index];
			}
			return null;
        }

		public void AddTeam(TeamUIData team)
        {
			mTeams.Add(team);
        }

		/// <summary>
		/// List.Insert throws when index is beyond Count, and the cursor is not adjusted, so it can
		/// end up pointing at a different team.
		/// </summary>
		public void AddTeam(TeamUIData team, int index)
		{
			mTeams.Insert(index, team);
        }

		public void RemoveTeam(TeamUIData team)
        {
			mTeams.Remove(team);
			KeepIndexInBounds();
        }

		public void RemoveTeam(int index)
		{	
			if ( index < mTeams.Count && index >= 0)
			{
				mTeams.RemoveAt(index);
			}
			KeepIndexInBounds();
		}

		public void RemoveTeam()
        {
			RemoveTeam(mIndex);
        }

		/// <summary>
		/// Returns true only when the cursor moved, so it returns false at the end of an unlooped
		/// pool or in a pool with one team or none.
		/// </summary>
		public bool NextTeam()
		{
			int oldIndex = mIndex;
			mIndex++;
			KeepIndexInBounds();
			return oldIndex != mIndex;
		}

		public bool PreviousTeam()
        {
			int oldIndex = mIndex;
			mIndex --;
			KeepIndexInBounds();
			return oldIndex != mIndex;
        }

		/// <summary>
		/// Example with 5 teams: -1 becomes 4 when looped and 0 otherwise, and 5 becomes 0 when
		/// looped and 4 otherwise. Any negative value and any value at or past the end is mapped
		/// the same way, however far out it is.
		/// </summary>
		public void KeepIndexInBounds()
		{
			if (mTeams.Count <= 1)
			{
				mIndex = 0;
				return;
			}

			if (mIndex < 0)
			{
				if (mIsLooped)
				{
					mIndex = mTeams.Count - 1;
				}
				else
				{
					mIndex = 0;
				}
			}
			else if (mIndex >= mTeams.Count)
			{
				if (mIsLooped)
				{
					mIndex = 0;
				}
				else
				{
					mIndex = mTeams.Count - 1;
				}
			}
		}

		public List<TeamUIData> GetTeamList()
        {
			return mTeams;
        }

		public void ToggleUserPlayer(int index)
        {
			if (IsIndexValid(index))
			{
				//invert the flag for player controlled
				mTeams[index].mIsUserTeam = !mTeams[index].mIsUserTeam;
			}
        }

		private bool IsIndexValid(int index)
        {
			return ( index >=0 && index < mTeams.Count );
        }
    }

}
