using UnityEngine;
using System.Collections;

namespace PELRILOR.Rugby.AdBoards
{
	/// <summary>
	/// A container object that stores a list of AdBoards as a configuration. 
	/// </summary>
	public class AdBoardConfiguration : IEnumerator
	{
		/// <summary>
		/// MoveNext increments before reading, so iteration starts one before index 0.
		/// </summary>
		const int INITIAL_POSITION = -1;

		/// <summary>
		/// The list of advertiser in this configuration.
		/// </summary>
		private AdBoard[] adBoards;

		/// <summary>
		/// A list of texture cached from the list of advertisers.  Used for faster try access when swapping material within an AdBoardController.
		/// </summary>
		private Texture2D[] textureCache;

		/// <summary>
		/// The configuration id
		/// </summary>
		public int ID { get; set; }

		/// <summary>
		/// The name of the configuration
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The transition effect to use on this configuration when switching adboard on an AdBoardController
		/// </summary>
		public TransitionType Effect { get; set; }

		/// <summary>
		/// The number of advertisers in this configuration
		/// </summary>
		/// <value>The length.</value>
		public int Length
		{
			get
			{
				if (this.adBoards != null) return this.adBoards.Length;
				return 0;
			}
			set
			{
				if (this.adBoards != null)
				{
					// Resize keeps entries up to the new length and adds null slots; a negative
					// value throws.
					System.Array.Resize(ref this.adBoards, value);
				}
				else
				{
					this.adBoards = new AdBoard[value];
				}
			}
		}

		/// <summary>
		/// Gets or sets the ad board at the specified i. Returns null if i is out-of-bound
		/// </summary>
		/// <value>The ad board.</value>
		public AdBoard this[int i]
		{
			get
			{
				if (this.adBoards != null && i >= 0 && i < this.adBoards.Length)
				{
					return this.adBoards[i];
				}
				return null;
			}
			set
			{
				if (this.adBoards != null && i >= 0 && i < this.adBoards.Length)
				{
					this.adBoards[i] = value;
				}
			}
		}

		/// <summary>
		/// Gets the textures from cache of the advertisers
		/// </summary>
		/// <value>The textures.</value>
		public Texture2D[] Textures
		{
			get {return this.textureCache;}
		}

		/// <summary>
		/// Caches the textures from the advertisers
		/// </summary>
		public void CacheTextures()
		{
			if (this.adBoards != null && this.adBoards.Length > 0)
			{
				// Reallocated only when the length changed; otherwise it is refilled in place, so
				// holders of the old array see the new textures.
				if (textureCache == null || textureCache.Length != this.adBoards.Length)
				{
					textureCache = new Texture2D[this.adBoards.Length];
				}
				for (int i = 0; i < this.adBoards.Length; i++)
				{
					// Requires every slot to hold an advertiser; entries are null for advertisers
					// still loading.
					this.textureCache[i] = this.adBoards[i].Texture;
				}
			}
		}

		/// <summary>
		/// Loads the textures, requesting ResourceManager to Load all the textures asynchronously. 
		/// Mainly for requesting the Loads textures earlier so we can prevent texture popping
		/// </summary>
		public void LoadTextures()
		{
			// Requires adBoards to be set (Length assigned) and every slot filled.
			for (int i = 0; i < this.adBoards.Length; i++)
			{
				this.adBoards[i].LoadTexture();
			}
		}
		/// <summary>
		/// Determines whether all the textures for advertisements from this configuration is loaded.
		/// </summary>
		/// <returns><c>true</c> if this instance is loaded; otherwise, <c>false</c>.</returns>
		public bool IsLoaded()
		{
			for (int i = 0; i < this.adBoards.Length; i++)
			{
				AdBoard adBoard = this.adBoards[i];
				// Null slots count as loaded. Polling also moves finished textures out of their
				// requests.
				if (adBoard != null && !adBoard.IsLoaded())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Releases resources (mainly texture2D)
		/// </summary>
		public void ReleaseResources()
		{
			if (this.adBoards != null)
			{
				for (int i = 0; i < this.adBoards.Length; i++)
				{
					if (this.adBoards[i] != null)
					{
						this.adBoards[i].ReleaseTexture();
					}
					this.adBoards[i] = null; // Clear the objects
				}
			}
			// After release, Length is 0 and must be set again before reuse.
			this.adBoards = null;
			if (this.textureCache != null)
			{
				for (int i = 0; i < this.textureCache.Length; i++)
				{
					this.textureCache[i] = null;
				}
			}
			this.textureCache = null;
		}

		#region IEnumerator for iterating the list of advertisers in a configuration
		private int position = INITIAL_POSITION;
		private AdBoard current;
		/// <summary>
		/// Enumeration state lives in the configuration itself, so only one pass can run at a time
		/// and Reset is needed before the next one.
		/// </summary>
		public bool MoveNext()
		{
			position++;
			// Position keeps rising past the end, so MoveNext stays false until Reset.
			bool result = (this.adBoards != null && position < this.adBoards.Length);
			if (result)
			{
				current = this.adBoards[position];
			}
			return result;
		}

		public void Reset()
		{
			position = INITIAL_POSITION;
			current = null;
		}

		/// <summary>
		/// After MoveNext returns false, Current still holds the last advertiser.
		/// </summary>
		public object Current
		{
			get { return current; }
		}
		#endregion
	}
}
