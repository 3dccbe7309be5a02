/*
 * Loads player textures and the player model from Unity Resources on demand, and tracks them so
 * they can be preloaded, polled and released. Start builds one AssetTypeCollection per
 * PlayerTextureType. Each collection maps asset indices onto a small fixed number of slots, and
 * each slot holds a group of textures addressed by PlayerTextureFunction. The leaf textures are
 * DynamicLoadedTexture objects, or BlendShapeTexture wrappers that pick one of three body-shape
 * variants from two blend weights. Every leaf builds its path with GetTextureAssetPath and loads
 * either synchronously or through a ResourceRequest that CheckLoaded later collects. The static
 * instance and the static LoadedCount are shared by all of them.
 */
using UnityEngine;
using System;


public class PlayerTextureLoader : MonoBehaviour
{
	/// <summary>
	/// Threshold that a blend weight must exceed before BlendShapeTexture moves away from the Hero
	/// variant. A weight of exactly 50 does not pass it.
	/// </summary>
	public const int BlendShapeSwapPoint = 50;

	/// <summary>
	/// Each value indexes textureList and selects both a folder and file name in
	/// GetTextureAssetPath and a slot layout in AssetTypeCollection.Preinitialize. Max is the entry
	/// count, not a real type.
	/// </summary>
	public enum PlayerTextureType
	{
		Skin = 0,
		Head,
		KitAO,
		KitNormals,
		KitSpec,
		KitNumbers,
		KitUnderArmor,
		KitUnderArmorColor,
		UniqueTeam,
		TemplateShorts,
		TemplateShirt,
		Decal,
		Dirt,
		
		Max
	}
	
	/// <summary>
	/// Body-shape variant of a texture. Its name is inserted into the asset path just before the
	/// file name. Max means the texture has no variants, and it adds nothing to the path.
	/// </summary>
	public enum PlayerTextureBlendShape
	{
		Hero = 0,
		Average,
		Thick,
		Max
	}
	
	/// <summary>
	/// Role of a texture within one asset. For kit, template and team types, the first-set roles
	/// (Color, Normal, Spec, AO, Generic) resolve to Shirt files and all other roles resolve to
	/// ShortsSocks files. ColorIndex0 to ColorIndex9 become a two-digit column suffix.
	/// </summary>
	public enum PlayerTextureFunction
	{
		Color = 0,
		Normal,
		Spec,
		AO,
		Generic,
		Color2,
		Normal2,
		Spec2,
		AO2,
		Generic2,
		Numbers,
		ColorIndex0,
		ColorIndex1,
		ColorIndex2,
		ColorIndex3,
		ColorIndex4,
		ColorIndex5,
		ColorIndex6,
		ColorIndex7,
		ColorIndex8,
		ColorIndex9,
		
		Max
	}


	/// <summary>
	/// A single loadable texture. The blend weights matter only to implementations that have
	/// body-shape variants. Preload loads synchronously, PreloadAsync starts a request that
	/// CheckLoaded completes, and CheckLoaded returns true once nothing is pending.
	/// </summary>
	public interface IMaterialTexture
	{
		Texture2D GetTexture(int blendAverage, int blendThick);
		void Preload(int blendAverage, int blendThick);
		void PreloadAsync(int blendAverage, int blendThick);
		bool CheckLoaded();
		void UnloadTexture(int blendAverage, int blendThick);
		void Unload();
		PlayerTextureFunction GetTextureFunction();
	}

	/// <summary>
	/// Leaf texture for one asset, fixed by index, type, role and blend variant, loaded lazily from
	/// Resources. The blend weight arguments of its methods are ignored because the variant is set
	/// at construction.
	/// </summary>
	public class DynamicLoadedTexture : IMaterialTexture
	{
		/// <summary>
		/// Pending async load. It is non-null only between PreloadAsync and the CheckLoaded call
		/// that sees it finished.
		/// </summary>
		ResourceRequest		asyncRequest;
		Texture2D			textureAsset;
		int					assetIndex;
		PlayerTextureType	textureType = PlayerTextureType.Max;
		PlayerTextureBlendShape blendShapeType = PlayerTextureBlendShape.Max;
		PlayerTextureFunction functionType = PlayerTextureFunction.Max;

		public DynamicLoadedTexture( int index, PlayerTextureType type, PlayerTextureFunction texFunction, PlayerTextureBlendShape blend )
		{
			assetIndex = index;
			textureType = type;
			functionType = texFunction;
			blendShapeType = blend;
		}

		/// <summary>
		/// Variant-less constructor. Max makes GetTextureAssetPath leave the blend part of the path
		/// empty.
		/// </summary>
		public DynamicLoadedTexture( int index, PlayerTextureType type, PlayerTextureFunction texFunction )
		{
			assetIndex = index;
			textureType = type;
			functionType = texFunction;
			blendShapeType = PlayerTextureBlendShape.Max;
		}

		private DynamicLoadedTexture()
		{
			assetIndex = 0;
			textureType = PlayerTextureType.Max;
			functionType = PlayerTextureFunction.Max;
			blendShapeType = PlayerTextureBlendShape.Max;
		}

		/// <summary>
		/// Loads synchronously if needed, so the first call on an unloaded texture blocks. The
		/// result is null when Resources finds no Texture2D at the path.
		/// </summary>
		public Texture2D GetTexture( int blendAverage, int blendThick )
		{
			Preload( blendAverage, blendThick );

			return textureAsset;
		}

		public void Preload( int blendAverage, int blendThick )
		{
			// LoadedCount goes up each time a load starts here with no asset held. It goes down
			// only in Unload, and only when an asset is held.
			if ( textureAsset == null )
			{
				PlayerTextureLoader.LoadedCount++;
				
				textureAsset = PlayerTextureLoader.LoadTextureAsset( assetIndex, textureType, functionType, blendShapeType );
			}
		}

		public void PreloadAsync( int blendAverage, int blendThick )
		{
			// Skips when the asset is already held or a request is already in flight, so repeated
			// calls start only one request.
			if ( textureAsset == null && asyncRequest == null )
			{
				PlayerTextureLoader.LoadedCount++;

				asyncRequest = PlayerTextureLoader.LoadTextureAssetAsync( assetIndex, textureType, functionType, blendShapeType );
			}
		}
		
		/// <summary>
		/// Must be polled for an async load to take effect, because the asset is copied out of the
		/// request only here. Returns true when no request is pending, which includes a texture
		/// that was never requested.
		/// </summary>
		public bool CheckLoaded()
		{
			if ( asyncRequest != null )
			{
				if ( asyncRequest.isDone )
				{
					// The as-cast gives null if the loaded asset is of another type or nothing was
					// found at the path.
					textureAsset = asyncRequest.asset as Texture2D;
					
					asyncRequest = null;
					
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// A single-variant texture, so the weights make no difference and the whole texture is
		/// released.
		/// </summary>
		public void UnloadTexture( int blendAverage, int blendThick )
		{
			Unload();
		}

		/// <summary>
		/// Only drops references. An unfinished request is abandoned rather than cancelled, and a
		/// later GetTexture loads the texture again.
		/// </summary>
		public void Unload()
		{
			if ( textureAsset != null )
			{
				PlayerTextureLoader.LoadedCount--;
				
				textureAsset = null;
			}
			
			if ( asyncRequest != null )
			{
				asyncRequest = null;
			}
		}

		public PlayerTextureFunction GetTextureFunction()
		{
			return functionType;
		}
	}

	/// <summary>
	/// Texture with Hero, Average and Thick variants. Each variant is its own DynamicLoadedTexture
	/// sharing the same index, type and role, and the blend weights choose which one is read or
	/// loaded.
	/// </summary>
	public class BlendShapeTexture : IMaterialTexture
	{
		DynamicLoadedTexture	thickTex;
		DynamicLoadedTexture	heroTex;
		DynamicLoadedTexture	averageTex;

		int					assetIndex;
		PlayerTextureType	textureType = PlayerTextureType.Max;
		PlayerTextureFunction functionType = PlayerTextureFunction.Max;

		public BlendShapeTexture( int index, PlayerTextureType type, PlayerTextureFunction texFunction )
		{
			assetIndex = index;
			textureType = type;
			functionType = texFunction;

			thickTex = new DynamicLoadedTexture( assetIndex, textureType, functionType, 
			                                     PlayerTextureBlendShape.Thick );
			heroTex = new DynamicLoadedTexture( assetIndex, textureType, functionType, 
			                                    PlayerTextureBlendShape.Hero );
			averageTex = new DynamicLoadedTexture( assetIndex, textureType, functionType, 
			                                       PlayerTextureBlendShape.Average );
		}

		private BlendShapeTexture()
		{
			assetIndex = 0;
			textureType = PlayerTextureType.Max;
			functionType = PlayerTextureFunction.Max;
			
			thickTex = new DynamicLoadedTexture( assetIndex, textureType, functionType, 
			                                     PlayerTextureBlendShape.Thick );
			heroTex = new DynamicLoadedTexture( assetIndex, textureType, functionType, 
			                                    PlayerTextureBlendShape.Hero );
			averageTex = new DynamicLoadedTexture( assetIndex, textureType, functionType, 
			                                       PlayerTextureBlendShape.Average );
		}

		/// <summary>
		/// If blendAverage is above 50, Thick wins when blendThick is larger still, and Average
		/// otherwise. If blendAverage is 50 or less, Thick wins when blendThick is above 50, and
		/// Hero otherwise. Examples: (70, 80) gives Thick, (70, 60) gives Average, (30, 60) gives
		/// Thick, (30, 40) gives Hero, and (50, 50) gives Hero.
		/// </summary>
		public Texture2D GetTexture( int blendAverage, int blendThick )
		{
			if ( blendAverage > PlayerTextureLoader.BlendShapeSwapPoint )
			{
				if ( blendThick > blendAverage )
				{
					return ( thickTex.GetTexture( blendAverage, blendThick ) );
				}
				else
				{
					return ( averageTex.GetTexture( blendAverage, blendThick ) );
				}
			}
			else
			{
				if ( blendThick > PlayerTextureLoader.BlendShapeSwapPoint )
				{
					return( thickTex.GetTexture( blendAverage, blendThick ) );
				}
				else
				{
					return( heroTex.GetTexture( blendAverage, blendThick ) );
				}
			}
		}

		/// <summary>
		/// Loads only the variant that GetTexture would pick for the same weights. Keep these
		/// conditions in step with GetTexture, or a preload will warm a different file than the one
		/// later read.
		/// </summary>
		public void Preload( int blendAverage, int blendThick )
		{
			if ( blendAverage > PlayerTextureLoader.BlendShapeSwapPoint )
			{
				if ( blendThick > blendAverage )
				{
					thickTex.Preload( blendAverage, blendThick );
				}
				else
				{
					averageTex.Preload( blendAverage, blendThick );
				}
			}
			else
			{
				if ( blendThick > PlayerTextureLoader.BlendShapeSwapPoint )
				{
					thickTex.Preload( blendAverage, blendThick );
				}
				else
				{
					heroTex.Preload( blendAverage, blendThick );
				}
			}
		}

		/// <summary>
		/// Starts a request for the chosen variant only. Its result must still be collected through
		/// CheckLoaded.
		/// </summary>
		public void PreloadAsync( int blendAverage, int blendThick )
		{
			if ( blendAverage > PlayerTextureLoader.BlendShapeSwapPoint )
			{
				if ( blendThick > blendAverage )
				{
					thickTex.PreloadAsync( blendAverage, blendThick );
				}
				else
				{
					averageTex.PreloadAsync( blendAverage, blendThick );
				}
			}
			else
			{
				if ( blendThick > PlayerTextureLoader.BlendShapeSwapPoint )
				{
					thickTex.PreloadAsync( blendAverage, blendThick );
				}
				else
				{
					heroTex.PreloadAsync( blendAverage, blendThick );
				}
			}
		}

		/// <summary>
		/// All three variants are checked, but unrequested ones report true. In effect this waits
		/// only for variants that have a request in flight.
		/// </summary>
		public bool CheckLoaded()
		{
			if ( thickTex.CheckLoaded() 
				&& averageTex.CheckLoaded()
				&& heroTex.CheckLoaded() )
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Always releases Hero, and also releases Average whenever blendAverage is above 50, even
		/// when Thick was the chosen variant. Thick is released only under the same conditions that
		/// select it. For (70, 80) this unloads Thick, Average and Hero; for (30, 40) it unloads
		/// only Hero.
		/// </summary>
		public void UnloadTexture( int blendAverage, int blendThick )
		{
			if ( blendAverage > PlayerTextureLoader.BlendShapeSwapPoint )
			{
				if ( blendThick > blendAverage )
				{
					thickTex.Unload();
				}

				averageTex.Unload();
			}
			else
			{
				if ( blendThick > PlayerTextureLoader.BlendShapeSwapPoint )
				{
					thickTex.Unload();
				}
			}
			
			heroTex.Unload();
		}

		/// <summary>
		/// Releases all three variants regardless of the weights.
		/// </summary>
		public void Unload()
		{
			thickTex.Unload();
			heroTex.Unload();
			averageTex.Unload();
		}

		public PlayerTextureFunction GetTextureFunction()
		{
			return functionType;
		}
	}

	/// <summary>
	/// Group of textures belonging to one asset index, addressed by role.
	/// </summary>
	public interface IMaterialTextureCollection
	{
		Texture2D GetTexture( PlayerTextureFunction texFunction, int blendAverage, int blendThick );
		void Preload( PlayerTextureFunction texFunction, int blendAverage, int blendThick );
		void PreloadAsync( PlayerTextureFunction texFunction, int blendAverage, int blendThick );
		bool CheckLoaded();
		void UnloadTexture( PlayerTextureFunction texFunction, int blendAverage, int blendThick );
		void Unload();
		PlayerTextureType GetTextureType();
	}

	/// <summary>
	/// Fixed-size array of textures for one asset index, with each slot given its role once through
	/// SetTextureFunction. Lookups scan the slots in order and act on the first one whose role
	/// matches.
	/// </summary>
	public class TextureCollectionArray : IMaterialTextureCollection
	{
		protected IMaterialTexture[] 			textures;
		protected int							mainAssetIndex;
		protected PlayerTextureType				textureType = PlayerTextureType.Max;
		
		public TextureCollectionArray( int count, int assetIndex1, PlayerTextureType texType )
		{
			textureType = texType;

			mainAssetIndex = assetIndex1;

			textures = new PlayerTextureLoader.IMaterialTexture[count];
		}
		
		/// <summary>
		/// Ignores out-of-range indices and slots that are already set, so the first assignment to
		/// a slot wins. Passing blend creates a three-variant BlendShapeTexture instead of a single
		/// texture.
		/// </summary>
		public void SetTextureFunction( int index, PlayerTextureLoader.PlayerTextureFunction textureFunction, bool blend )
		{
			if ( index < 0 || index >= textures.Length )
			{
				return;
			}

			if ( textures[index] != null )
			{
				return;
			}

			if ( blend )
			{
				textures[index] = new BlendShapeTexture( mainAssetIndex, textureType, textureFunction );
			}
			else
			{
				textures[index] = new DynamicLoadedTexture( mainAssetIndex, textureType, textureFunction );
			}
		}

		/// <summary>
		/// Every slot before the match is read, so all slots need to be set first; Preinitialize
		/// fills each one. Returns null when no slot has the role, for example when a Head
		/// collection is asked for Color2.
		/// </summary>
		public Texture2D GetTexture( PlayerTextureFunction texFunction, int blendAverage, int blendThick )
		{
			for ( int i = 0; i < textures.Length; ++i )
			{
				if ( texFunction == textures[i].GetTextureFunction() )
				{
					return textures[i].GetTexture( blendAverage, blendThick );
				}
			}

			return null;
		}

		public void Preload( PlayerTextureFunction texFunction, int blendAverage, int blendThick )
		{
			for ( int i = 0; i < textures.Length; ++i )
			{
				if ( texFunction == textures[i].GetTextureFunction() )
				{
					textures[i].Preload( blendAverage, blendThick );

					return;
				}
			}
		}

		public void PreloadAsync( PlayerTextureFunction texFunction, int blendAverage, int blendThick )
		{
			for ( int i = 0; i < textures.Length; ++i )
			{
				if ( texFunction == textures[i].GetTextureFunction() )
				{
					textures[i].PreloadAsync( blendAverage, blendThick );

					return;
				}
			}
		}

		/// <summary>
		/// True only when every slot reports nothing pending.
		/// </summary>
		public bool CheckLoaded()
		{
			for ( int i = 0; i < textures.Length; ++i )
			{
				if ( !textures[i].CheckLoaded() )
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Only the first slot with the matching role is released; the others stay loaded.
		/// </summary>
		public void UnloadTexture( PlayerTextureFunction texFunction, int blendAverage, int blendThick )
		{
			for ( int i = 0; i < textures.Length; ++i )
			{
				if ( texFunction == textures[i].GetTextureFunction() )
				{
					textures[i].UnloadTexture( blendAverage, blendThick );

					return;
				}
			}
		}

		/// <summary>
		/// Null slots are skipped here, unlike in the lookup methods.
		/// </summary>
		public void Unload()
		{
			for ( int i = 0; i < textures.Length; ++i )
			{
				if ( textures[i] != null )
				{
					textures[i].Unload();
				}
			}
		}

		public PlayerTextureType GetTextureType()
		{
			return textureType;
		}
	}

	/// <summary>
	/// Collection of exactly one variant-less texture. The role argument is ignored on every
	/// method, so any role returns the same texture.
	/// </summary>
	public class SingleTextureCollection : IMaterialTextureCollection
	{
		protected DynamicLoadedTexture 		textureAsset;
		protected PlayerTextureType			textureType = PlayerTextureType.Max;
		
		public SingleTextureCollection( int assetIndex, PlayerTextureType texType, PlayerTextureFunction texFunction )
		{
			textureType = texType;

			textureAsset = new DynamicLoadedTexture( assetIndex, texType, texFunction );
		}

		private SingleTextureCollection()
		{
		}

		public Texture2D GetTexture( PlayerTextureFunction texFunction, int blendAverage, int blendThick )
		{
			return ( textureAsset.GetTexture( blendAverage, blendThick ) );
		}

		public void Preload( PlayerTextureFunction texFunction, int blendAverage, int blendThick )
		{
			textureAsset.Preload( blendAverage, blendThick );
		}

		public void PreloadAsync( PlayerTextureFunction texFunction, int blendAverage, int blendThick )
		{
			textureAsset.PreloadAsync( blendAverage, blendThick );
		}

		public bool CheckLoaded()
		{
			return ( textureAsset.CheckLoaded() );
		}

		public void UnloadTexture( PlayerTextureFunction texFunction, int blendAverage, int blendThick )
		{
			textureAsset.UnloadTexture( blendAverage, blendThick );
		}

		public void Unload()
		{
			textureAsset.Unload();
		}

		public PlayerTextureType GetTextureType()
		{
			return textureType;
		}
	}

	/// <summary>
	/// Per-type table that maps asset indices onto a limited number of slots. A claimed slot stores
	/// its asset index in subIndices and its texture collection at the same position in
	/// subCollections.
	/// </summary>
	public class AssetTypeCollection
	{
		/// <summary>
		/// Marks a free slot in subIndices, and is also the not-found result of GetArrayIndex.
		/// </summary>
		const int UnusedIndex = -1;

		IMaterialTextureCollection[]			subCollections;
		int[] 									subIndices;
		int										assetMinIndex;
		int										assetMaxIndex;
		PlayerTextureType						textureType = PlayerTextureType.Max;

		/// <summary>
		/// The slot count is maxIndex minus minIndex, or maxSimultaneous when that is positive. For
		/// example, Decal (0, 121, 20) gets 20 slots and Skin (0, 6, -1) gets 6. With a range of 0
		/// or less no arrays are created. The asset index itself is never checked against minIndex
		/// or maxIndex.
		/// </summary>
		public AssetTypeCollection( int minIndex, int maxIndex, int maxSimultaneous, PlayerTextureType type )
		{
			textureType = type;

			assetMinIndex = minIndex;
			assetMaxIndex = maxIndex;

			int range = assetMaxIndex - assetMinIndex;

			if ( range > 0 )
			{
				int maxCount = range;

				if ( maxSimultaneous > 0 )
				{
					maxCount = maxSimultaneous;
				}

				subCollections = new IMaterialTextureCollection[maxCount];
				subIndices = new int[maxCount];

				for ( int i = 0; i < maxCount; ++i )
				{
					subCollections[i] = null;
					subIndices[i] = UnusedIndex;
				}
			}
		}

		private AssetTypeCollection()
		{
		}

		/// <summary>
		/// Linear search for the slot claimed by assetIndex, returning -1 when no slot holds it.
		/// </summary>
		private int GetArrayIndex( int assetIndex )
		{
			for ( int i = 0; i < subIndices.Length; ++i )
			{
				if ( subIndices[i] == assetIndex )
				{
					return i;
				}
			}

			return UnusedIndex;
		}

		/// <summary>
		/// Claims a slot and builds its collection on first use, then delegates to it. Returns null
		/// when every slot already belongs to other asset indices.
		/// </summary>
		public Texture2D GetTexture( int assetIndex, PlayerTextureFunction functionType, int blendAverage, int blendThick )
		{
			Preinitialize( assetIndex );

			int index = GetArrayIndex( assetIndex );

			if ( index >= 0 && index < subCollections.Length )
			{
				return subCollections[index].GetTexture( functionType, blendAverage, blendThick );
			}
			else
			{

				return null;
			}
		}

		public void Preload( int assetIndex, PlayerTextureFunction functionType, int blendAverage, int blendThick )
		{
			Preinitialize( assetIndex );

			int index = GetArrayIndex( assetIndex );

			if ( index >= 0 && index < subCollections.Length )
			{
				subCollections[index].Preload( functionType, blendAverage, blendThick );
			}
		}

		public void PreloadAsync( int assetIndex, PlayerTextureFunction functionType, int blendAverage, int blendThick )
		{
			Preinitialize( assetIndex );

			int index = GetArrayIndex( assetIndex );

			if ( index >= 0 && index < subCollections.Length )
			{
				subCollections[index].PreloadAsync( functionType, blendAverage, blendThick );
			}
		}

		/// <summary>
		/// Empty slots count as loaded.
		/// </summary>
		public bool CheckLoaded()
		{
			for ( int i = 0; i < subCollections.Length; ++i )
			{
				if ( subCollections[i] != null && !subCollections[i].CheckLoaded() )
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Does not claim a slot. The slot's asset index stays recorded after unloading, so the
		/// slot is not freed for another index.
		/// </summary>
		public void UnloadTexture( int assetIndex, PlayerTextureFunction functionType, int blendAverage, int blendThick )
		{
			int index = GetArrayIndex( assetIndex );
			
			if ( index >= 0 && index < subCollections.Length && subCollections[index] != null )
			{
				subCollections[index].UnloadTexture( functionType, blendAverage, blendThick );
			}
		}

		/// <summary>
		/// For an unseen asset index, claims the first free slot, then builds this type's
		/// collection layout if the slot is still empty. When every slot is taken, the index stays
		/// -1 and nothing is built. Slots are never given back, so once all of them hold distinct
		/// indices (for example a 21st distinct decal), lookups for new indices return null.
		/// </summary>
		public void Preinitialize( int assetIndex )
		{
			int index = this.GetArrayIndex ( assetIndex );

			if ( index == UnusedIndex )
			{
				for ( int i = 0; i < subIndices.Length; ++i )
				{
					if ( subIndices[i] == UnusedIndex )
					{
						subIndices[i] = assetIndex;

						index = i;
						
						break;
					}
				}
			}

			if ( index >= 0 && index < subCollections.Length )
			{
				if ( subCollections[index] == null )
				{
					TextureCollectionArray textureArray = null;

					switch ( textureType )
					{
					case PlayerTextureType.Head:
						{
							// Head and Skin share one layout: a normal map with variants, single
							// spec and AO maps, and eight color-index layers in slots 3 to 10.
							textureArray = new TextureCollectionArray( 11, assetIndex, PlayerTextureLoader.PlayerTextureType.Head );
							textureArray.SetTextureFunction( 0, PlayerTextureFunction.Normal, true );
							textureArray.SetTextureFunction( 1, PlayerTextureFunction.Spec, false );
							textureArray.SetTextureFunction( 2, PlayerTextureFunction.AO, false );
							textureArray.SetTextureFunction( 3, PlayerTextureFunction.ColorIndex0, false );
							textureArray.SetTextureFunction( 4, PlayerTextureFunction.ColorIndex1, false );
							textureArray.SetTextureFunction( 5, PlayerTextureFunction.ColorIndex2, false );
							textureArray.SetTextureFunction( 6, PlayerTextureFunction.ColorIndex3, false );
							textureArray.SetTextureFunction( 7, PlayerTextureFunction.ColorIndex4, false );
							textureArray.SetTextureFunction( 8, PlayerTextureFunction.ColorIndex5, false );
							textureArray.SetTextureFunction( 9, PlayerTextureFunction.ColorIndex6, false );
							textureArray.SetTextureFunction( 10, PlayerTextureFunction.ColorIndex7, false );

							subCollections[index] = textureArray;
						}
						break;

					case PlayerTextureType.Skin:
						{
							textureArray = new TextureCollectionArray( 11, assetIndex, PlayerTextureLoader.PlayerTextureType.Skin );
							textureArray.SetTextureFunction( 0, PlayerTextureFunction.Normal, true );
							textureArray.SetTextureFunction( 1, PlayerTextureFunction.Spec, false );
							textureArray.SetTextureFunction( 2, PlayerTextureFunction.AO, false );
							textureArray.SetTextureFunction( 3, PlayerTextureFunction.ColorIndex0, false );
							textureArray.SetTextureFunction( 4, PlayerTextureFunction.ColorIndex1, false );
							textureArray.SetTextureFunction( 5, PlayerTextureFunction.ColorIndex2, false );
							textureArray.SetTextureFunction( 6, PlayerTextureFunction.ColorIndex3, false );
							textureArray.SetTextureFunction( 7, PlayerTextureFunction.ColorIndex4, false );
							textureArray.SetTextureFunction( 8, PlayerTextureFunction.ColorIndex5, false );
							textureArray.SetTextureFunction( 9, PlayerTextureFunction.ColorIndex6, false );
							textureArray.SetTextureFunction( 10, PlayerTextureFunction.ColorIndex7, false );

							subCollections[index] = textureArray;
						}
						break;
					
					case PlayerTextureType.KitAO:
						{
							// Kit maps have a shirt role and a second-set shorts role, and both
							// have body-shape variants.
							textureArray = new TextureCollectionArray( 2, assetIndex, PlayerTextureType.KitAO );
							textureArray.SetTextureFunction( 0, PlayerTextureFunction.AO, true );
							textureArray.SetTextureFunction( 1, PlayerTextureFunction.AO2, true );

							subCollections[index] = textureArray;
						}
						break;
					
					case PlayerTextureType.KitNormals:
						{
							textureArray = new TextureCollectionArray( 2, assetIndex, PlayerTextureType.KitNormals );
							textureArray.SetTextureFunction( 0, PlayerTextureFunction.Normal, true );
							textureArray.SetTextureFunction( 1, PlayerTextureFunction.Normal2, true );

							subCollections[index] = textureArray;
						}
						break;
					
					case PlayerTextureType.KitNumbers:
						{
							// Number textures are a single file per index with no variants.
							subCollections[index] = new SingleTextureCollection( assetIndex, PlayerTextureType.KitNumbers, PlayerTextureFunction.Numbers );
						}
						break;
					
					case PlayerTextureType.KitSpec:
						{
							textureArray = new TextureCollectionArray( 2, assetIndex, PlayerTextureType.KitSpec );
							textureArray.SetTextureFunction( 0, PlayerTextureFunction.Spec, true );
							textureArray.SetTextureFunction( 1, PlayerTextureFunction.Spec2, true );

							subCollections[index] = textureArray;
						}
						break;
					
					case PlayerTextureType.KitUnderArmor:
						{
							textureArray = new TextureCollectionArray( 1, assetIndex, PlayerTextureType.KitUnderArmor );
							textureArray.SetTextureFunction( 0, PlayerTextureFunction.Spec, true ); // color texture is in character material

							subCollections[index] = textureArray;
						}
						break;
					
					case PlayerTextureType.KitUnderArmorColor:
						{
							// Color has no variants, while Normal has body-shape variants.
							textureArray = new TextureCollectionArray( 2, assetIndex, PlayerTextureType.KitUnderArmorColor );
							textureArray.SetTextureFunction( 0, PlayerTextureFunction.Color, false );
							textureArray.SetTextureFunction( 1, PlayerTextureFunction.Normal, true );

							subCollections[index] = textureArray;
						}
						break;
					
					case PlayerTextureType.UniqueTeam:
						{
							// Shirt (Color) and shorts (Color2) color maps. GetTextureAssetPath
							// places both in the team's numbered folder.
							textureArray = new TextureCollectionArray( 2, assetIndex, PlayerTextureType.UniqueTeam );
							textureArray.SetTextureFunction( 0, PlayerTextureFunction.Color, false );
							textureArray.SetTextureFunction( 1, PlayerTextureFunction.Color2, false );
							
							subCollections[index] = textureArray;
						}
						break;
					
					case PlayerTextureType.TemplateShirt:
						{
							subCollections[index] = new SingleTextureCollection( assetIndex, PlayerTextureType.TemplateShirt, PlayerTextureFunction.Generic );
						}
						break;
					
					case PlayerTextureType.TemplateShorts:
						{
							subCollections[index] = new SingleTextureCollection( assetIndex, PlayerTextureType.TemplateShorts, PlayerTextureFunction.Generic2 );
						}
						break;
					
					case PlayerTextureType.Decal:
						{
							subCollections[index] = new SingleTextureCollection( assetIndex, PlayerTextureType.Decal, PlayerTextureFunction.Generic );
						}
						break;
					
					case PlayerTextureType.Dirt:
						{
							subCollections[index] = new SingleTextureCollection( assetIndex, PlayerTextureType.Dirt, PlayerTextureFunction.Color );
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Iterates only when the range is positive, matching the constructor, which leaves the
		/// arrays null otherwise. Asset index claims stay in place afterwards.
		/// </summary>
		public void Unload()
		{
			int range = assetMaxIndex - assetMinIndex;
			
			if ( range > 0 )
			{
				for ( int i = 0; i < subCollections.Length; ++i )
				{
					if ( subCollections[i] != null )
					{
						subCollections[i].Unload();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// One AssetTypeCollection per PlayerTextureType, indexed by the enum value. It is created in
	/// Start, so the texture methods need Start to have run first.
	/// </summary>
	PlayerTextureLoader.AssetTypeCollection[]	textureList;
	/// <summary>
	/// Resources paths of the three player model assets. Which one is used is decided by
	/// GraphicsSettings at load time.
	/// </summary>
	public string PlayerModelHigh			= string.Empty;
	public string PlayerModelMedium			= string.Empty;
	public string PlayerModelLow			= string.Empty;
	/// <summary>
	/// Loaded model asset. It is set either by CheckLoaded when the async request finishes, or by
	/// the synchronous load in InstantiatePlayer.
	/// </summary>
	UnityEngine.Object	playerModel;
	ResourceRequest playerLoadAsync;
	
	/// <summary>
	/// Loader set by the most recent Start. GetInstance and Exists read it, and OnDestroy clears
	/// it.
	/// </summary>
	static PlayerTextureLoader					instance = null;
	
	// debug
	static int									LoadedCount	= 0;
	
	void Start()
	{
		instance = this;

		// Sized by Max so every type gets an entry. The arguments are min index, max index and the
		// cap on simultaneous slots; -1 means no cap, giving max minus min slots.
		textureList = new PlayerTextureLoader.AssetTypeCollection[(int)PlayerTextureType.Max];

		textureList[(int)PlayerTextureType.Skin]	= 		new AssetTypeCollection( 0, 6, -1, PlayerTextureType.Skin );

		textureList[(int)PlayerTextureType.Head]	= 		new AssetTypeCollection( 0, 6, -1, PlayerTextureType.Head );

		textureList[(int)PlayerTextureType.KitAO] 			=	new AssetTypeCollection( 0, 1, -1, PlayerTextureType.KitAO );
		textureList[(int)PlayerTextureType.KitNormals] 		= 	new AssetTypeCollection( 0, 1, -1, PlayerTextureType.KitNormals );
		textureList[(int)PlayerTextureType.KitNumbers] 		= 	new AssetTypeCollection( 0, 6, -1, PlayerTextureType.KitNumbers );
		textureList[(int)PlayerTextureType.KitSpec] 		= 	new AssetTypeCollection( 0, 1, -1, PlayerTextureType.KitSpec );
		textureList[(int)PlayerTextureType.KitUnderArmor] 	= 	new AssetTypeCollection( 1, 2, -1, PlayerTextureType.KitUnderArmor );
		textureList[(int)PlayerTextureType.KitUnderArmorColor] 	= 	new AssetTypeCollection( 1, 4, -1, PlayerTextureType.KitUnderArmorColor );
		// Team indices span 0 to 185, but there are only 2 slots, so at most 2 distinct team
		// indices are ever claimed.
		textureList[(int)PlayerTextureType.UniqueTeam] 		= 	new AssetTypeCollection( 0, 186, 2, PlayerTextureType.UniqueTeam );
		textureList[(int)PlayerTextureType.TemplateShorts] 	= 	new AssetTypeCollection( 0, 20, 2, PlayerTextureType.TemplateShorts );
		textureList[(int)PlayerTextureType.TemplateShirt] 	= 	new AssetTypeCollection( 0, 20, 2, PlayerTextureType.TemplateShirt );
		textureList[(int)PlayerTextureType.Decal] 			= 	new AssetTypeCollection( 0, 121, 20, PlayerTextureType.Decal );
		textureList[(int)PlayerTextureType.Dirt] 			= 	new AssetTypeCollection( 1, 2, -1, PlayerTextureType.Dirt );
	}
	
	/// <summary>
	/// Releases textures before dropping the model references and the static instance.
	/// </summary>
	void OnDestroy()
	{
		UnloadAll();
		CleanupIntermediate();
		instance = null;
	}

	public void CleanupIntermediate()
	{
		playerModel = null;
		playerLoadAsync = null;
	}

	public static PlayerTextureLoader GetInstance()
	{
		return instance;
	}

	public static int LoadedTextureCount()
	{
		return LoadedCount;
	}
	
	public static bool Exists()
	{
		if ( instance == null )
		{
			return false;
		}
		else
		{
			return true;
		}
	}
	
	/// <summary>
	/// Also completes any finished async requests, because it goes through CheckLoaded.
	/// </summary>
	public bool IsLoading()
	{
		return ( ! CheckLoaded() );	
	}
	
	/// <summary>
	/// Builds the Resources path as prefix, then type folder, blend name, file name and role
	/// suffix, with no separator between the blend name and the file name. For example, Head index
	/// 3 with Normal and Average gives Artwork/Player/Textures/Head/Head03/AverageHead03_n. Skin
	/// index 1 with ColorIndex2 and Max gives
	/// Artwork/Player/Textures/Skin/SkinTone01/ArmsLegs01_02_d.
	/// </summary>
	protected static string GetTextureAssetPath( int index, PlayerTextureType type, 
                                                 PlayerTextureFunction texFunction, PlayerTextureBlendShape blend )
	{
		string prefixString = "Artwork/Player/Textures/";
		
		// transform the type enum into a child path of Texture
		string typeString = string.Empty;
		
		switch ( type )
		{
		case PlayerTextureType.Head:
			typeString = String.Format( "Head/Head{0:D2}/", index );
			break;
			
		case PlayerTextureType.Skin:
			typeString = String.Format( "Skin/SkinTone{0:D2}/", index );
			break;
			
		case PlayerTextureType.KitAO:
			typeString = "Teams/AO/";
			break;

		case PlayerTextureType.KitNormals:
			typeString = "Teams/Normals/";
			break;
		
		case PlayerTextureType.KitUnderArmor:
		case PlayerTextureType.KitUnderArmorColor:
			typeString = "Equipment/";
			break;

		case PlayerTextureType.KitNumbers:
			typeString = "Teams/Numbers/";
			break;
			
		case PlayerTextureType.KitSpec:
			typeString = "Teams/Spec/";
			break;

		case PlayerTextureType.UniqueTeam:
			// The D2 format pads to at least two digits, so team 5 becomes Team05 and team 120
			// becomes Team120.
			typeString = String.Format( "Teams/Team{0:D2}/", index );
			break;
			
		case PlayerTextureType.TemplateShirt:
			typeString = "Templates/Shirts/";
			break;
			
		case PlayerTextureType.TemplateShorts:
			typeString = "Templates/ShortsSocks/";
			break;
			
		case PlayerTextureType.Decal:
			typeString = "Decals/";
			break;

		case PlayerTextureType.Dirt:
			typeString = "Dirt/";
			break;
			
		default:
			break;
		}
		
		// transform the blendshape enum into a child path of type index
		string blendShapeString = string.Empty;
		
		switch ( blend )
		{
		case PlayerTextureBlendShape.Average:
			blendShapeString = "Average";
			break;
			
		case PlayerTextureBlendShape.Thick:
			blendShapeString = "Thick";
			break;
			
		case PlayerTextureBlendShape.Hero:
			blendShapeString = "Hero";
			break;
			
		default:
			break;
		}
		
		// name of texture files of this type
		string textureNameString = string.Empty;
		
		switch( type )
		{
		case PlayerTextureType.Head:
			textureNameString = String.Format( "Head{0:D2}", index );
			break;
			
		case PlayerTextureType.Skin:
			textureNameString = String.Format( "ArmsLegs{0:D2}", index );
			break;
			
		case PlayerTextureType.KitAO:
		case PlayerTextureType.KitNormals:
		case PlayerTextureType.KitSpec:
		case PlayerTextureType.TemplateShorts:
		case PlayerTextureType.TemplateShirt:
			// First-set roles select the shirt file and every other role selects the
			// shorts-and-socks file. KitAO index 0 with AO2 and Hero gives
			// Teams/AO/HeroShortsSocks00_a.
			if ( ( texFunction == PlayerTextureFunction.Color )
				  || ( texFunction == PlayerTextureFunction.Normal ) 
				  || ( texFunction == PlayerTextureFunction.Spec )
				  || ( texFunction == PlayerTextureFunction.AO )
				  || ( texFunction == PlayerTextureFunction.Generic ) )
			{
				textureNameString = String.Format( "Shirt{0:D2}", index );
			}
			else
			{
				textureNameString = String.Format( "ShortsSocks{0:D2}", index );
			}
			
			break;
			
		case PlayerTextureType.KitNumbers:
			textureNameString = String.Format( "ShirtNumbers{0:D2}", index );
			break;
			
		case PlayerTextureType.UniqueTeam:
			if ( ( texFunction == PlayerTextureFunction.Color )
				  || ( texFunction == PlayerTextureFunction.Normal ) 
				  || ( texFunction == PlayerTextureFunction.Spec )
				  || ( texFunction == PlayerTextureFunction.AO )
				  || ( texFunction == PlayerTextureFunction.Generic ) )
			{
				// The team folder already carries the index, so these file names have none.
				textureNameString = "Shirt";
			}
			else
			{
				textureNameString = "ShortsSocks";
			}
			
			break;
		
		case PlayerTextureType.KitUnderArmor:
			textureNameString = "UnderArmour";
			break;
		
		case PlayerTextureType.KitUnderArmorColor:
			textureNameString = String.Format( "UnderArmour{0:D2}", index );
			break;
			
		case PlayerTextureType.Decal:
			textureNameString = String.Format( "Decal{0:D2}", index );
			break;

		case PlayerTextureType.Dirt:
			textureNameString = String.Format( "Dirt{0:D2}", index );
			break;
			
		default:
			break;
		}
		
		// add suffix to indicate texture function
		string textureFunctionString = string.Empty;
		
		switch ( texFunction )
		{
		case PlayerTextureFunction.Color:
		case PlayerTextureFunction.Color2:
			textureFunctionString = "_d";
			break;
			
		case PlayerTextureFunction.Normal:
		case PlayerTextureFunction.Normal2:
			textureFunctionString = "_n";
			break;
			
		case PlayerTextureFunction.Spec:
		case PlayerTextureFunction.Spec2:
			textureFunctionString = "_s";
			break;

		case PlayerTextureFunction.AO:
		case PlayerTextureFunction.AO2:
			textureFunctionString = "_a";
			break;
			
		// These roles add no suffix.
		case PlayerTextureFunction.Generic:
		case PlayerTextureFunction.Generic2:
		case PlayerTextureFunction.Numbers:
			break;
			
		case PlayerTextureFunction.ColorIndex0:
		case PlayerTextureFunction.ColorIndex1:
		case PlayerTextureFunction.ColorIndex2:
		case PlayerTextureFunction.ColorIndex3:
		case PlayerTextureFunction.ColorIndex4:
		case PlayerTextureFunction.ColorIndex5:
		case PlayerTextureFunction.ColorIndex6:
		case PlayerTextureFunction.ColorIndex7:
		case PlayerTextureFunction.ColorIndex8:
		case PlayerTextureFunction.ColorIndex9:
			// The column is the offset from ColorIndex0, so ColorIndex2 gives 2, formatted as
			// _02_d.
			int column = (int)texFunction - (int)PlayerTextureFunction.ColorIndex0;
			
			textureFunctionString = String.Format ( "_{0:D2}_d", column );
			break;
			
		default:
			break;
		}

		return prefixString + typeString + blendShapeString + textureNameString + textureFunctionString;
	}
	
	protected static Texture2D LoadTextureAsset( int index, PlayerTextureType type, 
                                                 PlayerTextureFunction texFunction, PlayerTextureBlendShape blend )
	{
		string fullPathString = GetTextureAssetPath( index, type, texFunction, blend );
		
		// Resources.Load returns null when nothing exists at the path, and the cast gives null for
		// assets that are not textures.
		Texture2D textureAsset = Resources.Load( fullPathString ) as Texture2D;
		
		return textureAsset;
	}

	protected static ResourceRequest LoadTextureAssetAsync( int index, PlayerTextureType type, 
                                                 PlayerTextureFunction texFunction, PlayerTextureBlendShape blend )
	{
		string fullPathString = GetTextureAssetPath( index, type, texFunction, blend );
		
		// The request is returned unresolved; DynamicLoadedTexture.CheckLoaded reads its asset
		// once isDone is set.
		ResourceRequest request = Resources.LoadAsync( fullPathString, typeof ( Texture2D ) );
		
		return request;
	}
	
	public Texture2D GetTexture( PlayerTextureType type, 
                                 int assetIndex, 
                                 PlayerTextureFunction texFunction, 
                                 int blendAverage, 
                                 int blendThick )
	{
		int textureTypeIndex = (int)type;

		// Only the upper bound is checked, so a type of Max is rejected and yields null.
		if ( textureTypeIndex < textureList.Length )
		{
			AssetTypeCollection typeCollection = textureList[textureTypeIndex];

			if ( typeCollection != null )
			{
				return typeCollection.GetTexture( assetIndex, texFunction, blendAverage, blendThick );
			}
		}

		return null;
	}

	public void PreloadTextureAsync( PlayerTextureType type, 
                                 	 int assetIndex, 
                                     PlayerTextureFunction texFunction, 
                                     int blendAverage, 
                                     int blendThick )
	{
		int textureTypeIndex = (int)type;
		
		if ( textureTypeIndex < textureList.Length )
		{
			AssetTypeCollection typeCollection = textureList[textureTypeIndex];
			
			if ( typeCollection != null )
			{
				typeCollection.PreloadAsync( assetIndex, texFunction, blendAverage, blendThick );

				return;
			}
		}
	}

	/// <summary>
	/// Polling point for every async load. Walking the collections copies finished texture requests
	/// into their holders, and a finished player model request is stored in playerModel. Returns
	/// false at the first collection still waiting, so later collections are not polled on that
	/// call.
	/// </summary>
	public bool CheckLoaded()
	{
		for ( int i = 0; i < textureList.Length; ++i )
		{
			if ( textureList[i] != null )
			{
				if ( !textureList[i].CheckLoaded() )
				{
					return false;
				}
			}
		}

		// The model request is checked only after every texture collection reports done.
		if ( playerLoadAsync != null )
			{
			if ( playerLoadAsync.isDone )
				{
				playerModel = playerLoadAsync.asset;
				playerLoadAsync = null;
				}
			else
				{
				return false;
				}
			}

		return true;
	}
	
	public void UnloadTexture( PlayerTextureType type, 
                               int assetIndex, 
                               PlayerTextureFunction texFunction, 
                               int blendAverage, 
                               int blendThick )
	{
		int textureTypeIndex = (int)type;

		if ( textureTypeIndex < textureList.Length )
		{
			AssetTypeCollection typeCollection = textureList[textureTypeIndex];
			
			if ( typeCollection != null )
			{
				typeCollection.UnloadTexture( assetIndex, texFunction, blendAverage, blendThick );
				
				return;
			}
		}
		
		// Reached only when the type has no collection, for example PlayerTextureType.Max.
		Debug.LogError( "PlayerTextureLoader::UnloadTexture() - no entry for typeIndex " + textureTypeIndex );
	}
	
	public void UnloadAll()
	{
		if ( textureList != null )
		{
			for ( int i = 0; i < textureList.Length; ++i )
			{
				if ( textureList[i] != null )
				{
					textureList[i].Unload();
				}
			}
		}
	}

	/// <summary>
	/// Does nothing while a request is pending or the model is already held. The request completes
	/// only when CheckLoaded sees it finished.
	/// </summary>
	public void LoadPlayerAsync()
	{
		if ( playerLoadAsync == null && playerModel == null )
		{
			// Low quality is checked first, then medium, and the high-quality path is the
			// fallback.
			if ( GraphicsSettings.UseLowQualityPlayerModel() )
			{
				playerLoadAsync = Resources.LoadAsync( PlayerModelLow, typeof ( UnityEngine.Object ) );
			}
			else if ( GraphicsSettings.UseMediumQualityPlayerModel() )
			{
				playerLoadAsync = Resources.LoadAsync( PlayerModelMedium, typeof ( UnityEngine.Object ) );
			}
			else
			{
				playerLoadAsync = Resources.LoadAsync( PlayerModelHigh, typeof ( UnityEngine.Object ) );
			}
		}
	}

	/// <summary>
	/// Falls back to a blocking load whenever playerModel is still null. This includes an async
	/// request that has finished but has not yet been collected by CheckLoaded; that request stays
	/// pending until CheckLoaded stores its result.
	/// </summary>
	public UnityEngine.GameObject InstantiatePlayer()
	{
		// if asynch or sync load haven't been done, do a sync load now.
		if ( playerModel == null )
		{
			if ( GraphicsSettings.UseLowQualityPlayerModel() )
			{
				playerModel = Resources.Load( PlayerModelLow );
			}
			else if ( GraphicsSettings.UseMediumQualityPlayerModel() )
			{
				playerModel = Resources.Load( PlayerModelMedium );
			}
			else
			{
				playerModel = Resources.Load( PlayerModelHigh );
			}
		}

		if ( playerModel != null )
			{
			// Returns null if the asset is not a GameObject. Each call creates a new copy.
			return Instantiate( playerModel ) as UnityEngine.GameObject;
			}
		else
			{
			return null;
			}
	}
}
