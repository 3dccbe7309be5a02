/*
 * Keeps an ordered list of up to a fixed number of players inside a pool of wrapper objects that
 * are all created in the constructor and then reused, so adding and removing moves wrappers around
 * instead of allocating new ones. Slots 0 to Count-1 hold the live entries. A removal rotates the
 * freed wrapper to the end and resets it. Each add, insert, remove or clear that succeeds calls
 * the optional change callback.
 */
using System;

using UnityEngine;

using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// T needs a parameterless constructor because the constructor fills every slot with a new
	/// wrapper up front.
	/// </summary>
	public class ArrayBackedPlayerList<T>
		where T : PlayerWrapper, new()
	{
		public ArrayBackedPlayerList( int size, CollectionChanged onCollectionChanged = null )
		{
			playerList = new T[size];
			for ( int i = 0; i < playerList.Length; i++ )
			{
				playerList[i] = new T();
			}
			Count = 0;
			OnCollectionChanged = onCollectionChanged;
		}

		public void NotifyChange()
		{
			if ( OnCollectionChanged != null )
				OnCollectionChanged();
		}

		//it's impossible to disconnect an event handler that has been registered as an anonymous method
		//therefore we make that handler null to undo it
		public void ReleaseResources()
		{
			// Afterwards the array is null, so the list can't be used again after this.
			for ( int i = 0; i < playerList.Length; i++ )
			{
				playerList[i].ReleaseResources();
				playerList[i] = null;
			}
			playerList = null;
			OnCollectionChanged = null;
		}

		public void Clear()
		{
			// Only the live slots are reset; wrappers past Count are left untouched.
			for ( int i = 0; i < Count; ++i )
			{
				playerList[i].Reset();
			}

			Count = 0;

			NotifyChange();
		}

		public void Add( Player player )
		{
			// When all slots are full, the player is dropped without any error and no change is
			// reported.
			if ( Count < playerList.Length )
			{
				playerList[Count].SetPlayer( player );
				Count++;
				NotifyChange();
			}
			else
			{
			}
		}

		public void Insert( int index, Player player )
		{
			if ( Count < playerList.Length )
			{
				if ( index < Count )
				{
					// The spare wrapper just past the end is reused for the new entry: the loop
					// shifts wrappers up one slot, then the spare lands at index; for example
					// [A,B,C,spare] with index 1 becomes [A,spare,B,C].
					var tempHolder = playerList[Count];

					for ( int i = Count; i > index; --i )
					{
						playerList[i] = playerList[i - 1];
					}

					playerList[index] = tempHolder;

					playerList[index].SetPlayer( player );
					Count++;
				}
				else
				{
					// An index at or past Count appends instead.
					Add( player );
				}

				NotifyChange();
			}
			else
			{
			}
		}

		//WARNING: Contents of entire list are invalidated after remove!
		public void RemoveAt( int index )
		{
			if ( index < Count )
			{
				// Wrappers after index shift down one slot, and the removed wrapper moves to the
				// old last slot and is reset, so the pool size never changes; for example [A,B,C]
				// with index 0 becomes [B,C,reset A] and Count 2.
				Count--;

				var tempHolder = playerList[index];
				for ( int i = index; i < Count; ++i )
				{
					playerList[i] = playerList[i + 1];
				}

				playerList[Count] = tempHolder;
				playerList[Count].Reset();

				NotifyChange();
			}
			else
			{

			}
		}
		//WARNING: Contents of entire list are invalidated after remove!
		public bool Remove( Player player )
		{
			for ( int i = 0; i < Count; i++ )
			{
				// Matches by reference, so only the first slot holding this exact Player object is
				// removed.
				if ( object.ReferenceEquals( playerList[i].Player, player ) )
				{
					RemoveAt( i );
					return true;
				}
			}

			return false;
		}

		public int FindIndex( Player player )
		{
			for ( int i = 0; i < Count; i++ )
			{
				if ( object.ReferenceEquals( playerList[i].Player, player ) )
				{
					return i;
				}
			}

			return -1;
		}

		public bool Contains( Player player )
		{
			return FindIndex( player ) >= 0;
		}

		public T this[ int index ]
		{
			get
			{
				// Returns the wrapper, not the Player; an index at or past Count but below the
				// array length returns a pooled wrapper without error.
				return playerList[index];
			}
		}

		public void SortPlayersByPositionAlongXAscending()
		{
			// see http://en.wikipedia.org/wiki/Bubble_sort (optimization 2)
			int modifiedBubbleSortStart = 0;
			// Sorts every slot up to the array length, not just up to Count, and moves wrappers
			// whose Player is null after all others; each pass restarts just before the first swap
			// of the previous pass, so if a pass first swaps at j = 3, the no-swap step at j = 2
			// sets the next start to 1.
			bool swapped = true;
			while ( swapped )
			{
				swapped = false;
				for ( int j = modifiedBubbleSortStart; j < ( playerList.Length - 1 ); j++ )
				{
					if ( ComparePlayersByPositionAlongXAscending( playerList[j], playerList[j + 1] ) > 0 )
					{
						T temp = playerList[j];
						playerList[j] = playerList[j + 1];
						playerList[j + 1] = temp;

						swapped = true;
					}
					else if ( !swapped )
					{
						modifiedBubbleSortStart = ( j == 0 ) ? 0 : j - 1;
					}
				}
			}
		}

		public void SortPlayersByPositionAlongXDescending()
		{
			// see http://en.wikipedia.org/wiki/Bubble_sort (optimization 2)
			int modifiedBubbleSortStart = 0;
			// Uses the same pass structure as the ascending sort; a pair is swapped when the
			// comparer returns below zero, which puts larger x first and still moves null players
			// to the end.
			bool swapped = true;
			while ( swapped )
			{
				swapped = false;
				for ( int j = modifiedBubbleSortStart; j < ( playerList.Length - 1 ); j++ )
				{
					if ( ComparePlayersByPositionAlongXDescending( playerList[j], playerList[j + 1] ) < 0 )
					{
						T temp = playerList[j];
						playerList[j] = playerList[j + 1];
						playerList[j + 1] = temp;

						swapped = true;
					}
					else if ( !swapped )
					{
						modifiedBubbleSortStart = ( j == 0 ) ? 0 : j - 1;
					}
				}
			}
		}

		// this function handles the null objects in the players
		// in the PlayerWrappers
		public int ComparePlayersByPositionAlongXAscending( PlayerWrapper a, PlayerWrapper b )
		{
			// A null Player compares as greater than any real one, so the ascending sort places it
			// last.
			if ( a.Player == null && b.Player != null )
			{
				return 1;
			}
			if ( a.Player != null && b.Player == null )
			{
				return -1;
			}
			if ( a.Player == null && b.Player == null )
			{
				return 0;
			}

			return a.Player.Position.x.CompareTo( b.Player.Position.x );
		}

		// this function handles the null objects in the players
		// in the PlayerWrappers
		public int ComparePlayersByPositionAlongXDescending( PlayerWrapper a, PlayerWrapper b )
		{
			// The null ordering is flipped here but the x comparison is not, which matches the
			// descending sort's below-zero swap test.
			if ( a.Player == null && b.Player != null )
			{
				return -1;
			}
			if ( a.Player != null && b.Player == null )
			{
				return 1;
			}
			if ( a.Player == null && b.Player == null )
			{
				return 0;
			}

			return a.Player.Position.x.CompareTo( b.Player.Position.x );
		}

		public delegate void CollectionChanged();

		public CollectionChanged OnCollectionChanged;

		private T[] playerList;

		public int Count;
	}
}
