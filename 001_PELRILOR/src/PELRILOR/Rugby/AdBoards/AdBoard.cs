using UnityEngine;
using System;

namespace PELRILOR.Rugby.AdBoards
{
	/// <summary>
	/// Advertiser data object
	/// </summary>
	public class AdBoard
	{
		/// <summary>
		/// Path to the file containing the image
		/// </summary>
		public string Path { get; set; }
		/// <summary>
		/// The name of this advertiser
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// The image as a texture after being loaded
		/// </summary>
		private Texture2D texture;
		/// <summary>
		/// An async object that represent the image file being loaded to Texture2D
		/// </summary>
		private ResourceRequest textureAsync;

		public Texture2D Texture
		{
			get {return this.texture;}
		}

		/// <summary>
		/// Request to Unity Load the texture asynchronously.
		/// </summary>
		public void LoadTexture()
		{
			// Once a texture is held, no new request is made; a request still pending is replaced
			// by a new one.
			if (this.texture == null)
			{
				String texturePath = Path;
				// Resources paths take no extension, e.g. "Ads/Logo.png" becomes "Ads/Logo"; a dot
				// at index 0 is kept.
				int extIndex = texturePath.LastIndexOf("."); // Remove the extension name
				if (extIndex > 0)
				{
					texturePath = texturePath.Substring(0, extIndex);
				}
				this.textureAsync = Resources.LoadAsync(texturePath, typeof(Texture2D));
			}
		}

		/// <summary>
		/// Determines whether the texture for this advertiser is loaded.
		/// </summary>
		/// <returns><c>true</c> if this instance is loaded; otherwise, <c>false</c>.</returns>
		public bool IsLoaded()
		{
			if (this.textureAsync != null)
			{
				if (this.textureAsync.isDone)
				{
					// The result is taken on the first poll after completion. If the asset is not
					// a Texture2D, this call still returns true but later calls return false.
					this.texture = this.textureAsync.asset as Texture2D;
					this.textureAsync = null;
					return true;
				}
				return false;
			}
			if (this.texture == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Frees the loaded texture for this advertiser
		/// </summary>
		public void ReleaseTexture()
		{
			// Drops references only; the loaded asset itself is not unloaded here.
			this.texture = null;
			this.textureAsync = null;
		}
	}
}
