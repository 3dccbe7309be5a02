/*
 * Builds and assigns the textures of a player's kit, skin and head. InitCompositors loads the
 * decal and base kit textures through the shared PlayerTextureLoader and runs each through a
 * CompositeTexture pass: begin, colour maps, decal sub-components, end. It caches the result in
 * the shirtTexture and shortsTexture fields, then unloads every source texture it fetched.
 * PreloadPlayerMaterials queues asynchronous loads, and SetPlayerMaterials later fetches and
 * applies them to each LOD's meshes; every Preload method pairs with a Set method that uses the
 * same texture type, function and blend keys. Running InitCompositors first makes the Set methods
 * use the composites; while a composite is null, they fall back to the raw shirt or shorts
 * texture. OnDestroy destroys the cached composites and empties the loader.
 */
using System;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// Unity component holding one team's kit settings, plus the two composited kit textures it
	/// owns and must destroy.
	/// </summary>
	public class TeamJersey : MonoBehaviour
	{
		/// <summary>
		/// Slot count for the decal arrays that JerseyInformation allocates. The inspector arrays
		/// ShirtDecals and ShortsDecals are not held to it; their own lengths drive the loops and
		/// the CreateBegin calls.
		/// </summary>
		public const int		MaximumJerseyDecal = 10;

		/// <summary>
		/// Contains all of the information for a single jersey decal.
		/// </summary>
		[Serializable]
		public class JerseyDecal
		{
			/// <summary>
			/// Decal texture id looked up in the loader under the Decal type. A negative value
			/// marks the slot as empty: InitCompositors neither loads nor unloads a texture for it.
			/// </summary>
			public int						Texture;
			/// <summary>
			/// Rotation, Position, Scale and AspectRatio are passed unchanged to
			/// CompositeTexture.CreateSubComponentDecal for this slot.
			/// </summary>
			public float					Rotation;
			public Vector2 					Position = Vector2.zero;
			public Vector2 					Scale = Vector2.one;
			public float					AspectRatio = 1.0f;
		}

		/// <summary>
		/// This contains all the color settings that can be set for a jersey.
		/// This includes the jersey color.
		/// </summary>
		[Serializable]
		public class JerseyColor
		{
			/// <summary>
			/// When true, CreateColors passes each colour's .linear value, which is Unity's
			/// gamma-to-linear conversion, instead of the stored colour.
			/// </summary>
			public bool						Linear;
			/// <summary>
			/// When false, CreateColors ignores every colour below and asks the compositor for its
			/// default maps.
			/// </summary>
			public bool						UseTransform = true;
			/// <summary>
			/// True selects the twelve-colour map, four entries per channel, and the Map12 shader
			/// for generic kits; it also lets InitCompositors shrink the composite. False uses only
			/// the 256 entries and ColorAlpha through CreateColorMap4.
			/// </summary>
			public bool						Color12 = true;
			/// <summary>
			/// The four entries of a channel go to CreateColorMapRed, Green or Blue in the order
			/// 64, 128, 192, 256. The defaults are quarter steps of full intensity, so ColorRed128
			/// starts as (0.5, 0, 0, 1).
			/// </summary>
			public Color					ColorRed64		=	new Color(0.25f, 0.0f, 0.0f, 1.0f);
			public Color					ColorRed128		=	new Color(0.5f, 0.0f, 0.0f, 1.0f);
			public Color					ColorRed192		=	new Color(0.75f, 0.0f, 0.0f, 1.0f);
			public Color					ColorRed256		=	new Color(1.0f, 0.0f, 0.0f, 1.0f);
			public Color					ColorGreen64   	=   new Color(0.0f ,0.25f, 0.0f, 1.0f);
			public Color					ColorGreen128  	=   new Color(0.0f ,0.5f, 0.0f, 1.0f);
			public Color					ColorGreen192  	=   new Color(0.0f ,0.75f, 0.0f, 1.0f);
			public Color					ColorGreen256  	=   new Color(0.0f ,1.0f, 0.0f, 1.0f);
			public Color					ColorBlue64    	=   new Color(0.0f ,0.0f, 0.25f, 1.0f);
			public Color					ColorBlue128   	=   new Color(0.0f ,0.0f, 0.5f, 1.0f);
			public Color					ColorBlue192   	=   new Color(0.0f ,0.0f, 0.75f, 1.0f);
			public Color					ColorBlue256   	=   new Color(0.0f ,0.0f, 1.0f, 1.0f);
			/// <summary>
			/// Goes to CreateColorMapAlpha on the twelve-colour path, or as the fourth argument of
			/// CreateColorMap4 on the four-colour path.
			/// </summary>
			public Color					ColorAlpha 		=   new Color(0.0f, 0.0f, 0.0f, 1.0f);
		}

		/// <summary>
		/// Holds a set of kit ids together with per-kit decal and colour data. Every id starts at
		/// INVALID_ID until it is assigned.
		/// </summary>
		public class JerseyInformation
		{
			public const int				INVALID_ID = -1;
			
			public int						ShirtDecalsLinkId = INVALID_ID;
			public int						ShortDecalsLinkId = INVALID_ID;
			public int						ShirtColorsId = INVALID_ID;
			public int						ShortColorsId = INVALID_ID;
			public int						ShortId = INVALID_ID;
			public int						ShirtId = INVALID_ID;
			public int						NumbersId = INVALID_ID;
			
			/// <summary>
			/// Each array starts with MaximumJerseyDecal null entries. Loops over decal arrays in
			/// this component skip null slots, so an array that is only partly filled is valid
			/// input.
			/// </summary>
			public JerseyDecal[] 			shirtDecals = new JerseyDecal[MaximumJerseyDecal];
			public JerseyDecal[] 			shortDecals = new JerseyDecal[MaximumJerseyDecal];
			
			/// <summary>
			/// Each instance gets its own JerseyColor objects, so editing one JerseyInformation's
			/// colours does not change another's.
			/// </summary>
			public JerseyColor				ShirtColors = new JerseyColor();
			public JerseyColor				ShortColors = new JerseyColor();	
		}
		
		/// <summary>
		/// Id of the shirt base texture, used as a TemplateShirt id when GenericShirt is set and as
		/// a UniqueTeam id otherwise. InitCompositors clamps negative values to 0.
		/// </summary>
		public	int					AssetShirt;	
		public	int					AssetShorts;	
		/// <summary>
		/// Id passed as the KitNumbers texture id when the jersey's numbers texture is preloaded
		/// and applied.
		/// </summary>
		public	int					AssetNumbers;
		/// <summary>
		/// Chooses the template path, a template recoloured by ShirtColors, over the UniqueTeam
		/// texture. With GenericShirt false, CreateColors ignores ShirtColors and uses default
		/// colours.
		/// </summary>
		public	bool				GenericShirt;	
		public	bool				GenericShorts;		
		
		// Composite shaders.
		public	Material			CompositorMap4Shader;
		/// <summary>
		/// The 12-colour shader is used only when the kit is generic and its colours have Color12
		/// set; every other composite uses CompositorMap4Shader.
		/// </summary>
		public	Material			CompositorMap12Shader;
		public	Material			CompositorDecalShader;

		/// <summary>
		/// The LOD index is appended to each name root: at LOD 2, SetPlayerMaterials looks for a
		/// direct child named "HeroShirt_Lod2". A null root skips that part of the body.
		/// </summary>
		public	string				ShirtNameRoot = "HeroShirt_Lod";
		public	string				ShortsNameRoot = "HeroShortsSocks_Lod";
		public	string				HeadNameRoot = "HeroHead_Lod";
		public	string				SkinNameRoot = "HeroSkin_Lod";

		/// <summary>
		/// InitCompositors does nothing if either decal array is null. The array length is also the
		/// decal count given to CreateBegin.
		/// </summary>
		public JerseyDecal[]		ShirtDecals;
		public JerseyDecal[]		ShortsDecals;
		
		/// <summary>
		/// Passed to CreateColors for the composite. Its Color12 flag also decides the shader and
		/// whether the texture size is reduced.
		/// </summary>
		public JerseyColor			ShirtColors;
		public JerseyColor			ShortsColors;

		// Textures are cached out so we can free them when a team stops being usable.
		private	Texture				shirtTexture;
		/// <summary>
		/// Typed as Texture because it holds either a Texture2D copy or the RenderTexture itself,
		/// depending on whether composite copy is supported.
		/// </summary>
		private	Texture				shortsTexture;

#region UTILITY METHODS
		/// <summary>
		/// Adjusts a head model and skin tone in place to a pairing the ranges below allow. Example
		/// with 3 unique heads: model 5 and tone 6 becomes model 0 with validHead set; tone 6 is
		/// above 5, so the model becomes 1 and tone 6 is kept. Model 0 given directly with tone 6
		/// instead stays model 0 with tone 5.
		/// </summary>
		public static void GetValidSkinTone(ref int headModel, ref int headSkinTone)
		{
			int maxHeads = GraphicsSettings.GetMaximumUniqueHeads();
			bool validHead = false;

			// Out-of-range models, and every model when only one unique head exists, are reset to
			// model 0. validHead records that reset so a high tone can move the head to model 1
			// instead of being clamped.
			if (headModel >= maxHeads || maxHeads == 1)
			{
                headModel = 0;
				validHead = true;
			}
            
            // Model 0 accepts tones 1 to 5. A tone of 0 or less becomes 1.
            if (headModel == 0) //basic face
			{
				if (headSkinTone < 1)
				{
					headSkinTone = 1;
				}
                else if(headSkinTone > 5)
                {
					// Only a model that was reset above moves to model 1 here. A model 0 that was
					// passed in keeps its model and has its tone capped at 5.
					if (validHead)
					{
						headModel = 1;
					}
					else
					{
						headSkinTone = 5;
					}
                }
                
			}
			else if (headModel == 1)
            {
                // Model 1 accepts tones 3 to 7, so tone 2 becomes 3.
                if (headSkinTone < 3)
                {
                    headSkinTone = 3;
                }
                else if (headSkinTone > 7)
                {
                    headSkinTone = 7;
                }
            }
			else if (headModel == 4)
			{
				// Model 4 accepts tones 1 to 4, so tone 6 becomes 4.
				if (headSkinTone < 1)
				{
					headSkinTone = 1;
				}
				else if (headSkinTone > 4)
				{
					headSkinTone = 4;
				}
			}
			else
			{
				// Every other model accepts tones 1 to 7.
				if (headSkinTone < 1)
				{
					headSkinTone = 1;
				}
				else if (headSkinTone > 7)
				{
					headSkinTone = 7;
				}
			}

		}
		
		/// <summary>
		/// Creates the sub components.
		/// </summary>
		/// <param name="compositor">Target compositor</param>
		/// <param name="textures">Array of decal textures.</param>
		/// <param name="transforms">Array of associated transforms that decals will use to position between the textures and the base texture.</param>
		public static void CreateSubComponents(CompositeTexture compositor, Texture2D[] textures, JerseyDecal[] transforms)
		{
			// Only indices present in both arrays are visited: with 10 textures and 8 transforms,
			// slots 0 to 7 are used and the last two textures are ignored.
			int atmin = System.Math.Min(textures.Length, transforms.Length);
			for (int atdx = 0; atdx < atmin; atdx++)
			{
				// A slot needs both a transform and a loaded texture. The slot index atdx is
				// passed as the decal index, so a gap leaves that index unused rather than
				// shifting later decals down.
				if (transforms[atdx] != null)
				{
					if (textures[atdx] != null)
					{
						// Composites a single decal into its slot, taking its placement and size
						// straight from that slot's JerseyDecal settings.
						compositor.CreateSubComponentDecal(atdx, textures[atdx], transforms[atdx].Position, transforms[atdx].Scale, transforms[atdx].Rotation, transforms[atdx].AspectRatio);
					}
				}
			}
		}
		
		/// <summary>
		/// Creates the colors that are within the compositing pipeline.
		/// </summary>
		/// <param name="compositor">Target compositor.</param>
		/// <param name="color">Color mapping.</param>
		public static void CreateColors(CompositeTexture compositor, JerseyColor color, bool useGeneric)
		{
			// Non-generic kits get the compositor's four default colours whatever the JerseyColor
			// holds.
			if (useGeneric == false)
			{
				compositor.CreateColorMapDefaultColors4();
			}
			else if (color.UseTransform == true)
			{
				// Generic kit with custom colours: Color12 chooses between the twelve-colour maps
				// and the four-colour map, and Linear chooses whether each colour is converted
				// first.
				if (color.Color12 == true)
				{
					if (color.Linear == false)
					{
						// One map per channel, plus alpha, each built from that channel's four
						// colour steps.
						compositor.CreateColorMapRed(color.ColorRed64, color.ColorRed128, color.ColorRed192, color.ColorRed256);
						compositor.CreateColorMapGreen(color.ColorGreen64, color.ColorGreen128, color.ColorGreen192, color.ColorGreen256);
						compositor.CreateColorMapBlue(color.ColorBlue64, color.ColorBlue128, color.ColorBlue192, color.ColorBlue256);
                        compositor.CreateColorMapAlpha(color.ColorAlpha);
					}
					else
					{
						// Same maps as the gamma branch, but each colour is converted with .linear
						// before it is passed in.
						compositor.CreateColorMapRed(color.ColorRed64.linear, color.ColorRed128.linear, color.ColorRed192.linear, color.ColorRed256.linear);
						compositor.CreateColorMapGreen(color.ColorGreen64.linear, color.ColorGreen128.linear, color.ColorGreen192.linear, color.ColorGreen256.linear);
						compositor.CreateColorMapBlue(color.ColorBlue64.linear, color.ColorBlue128.linear, color.ColorBlue192.linear, color.ColorBlue256.linear);
                        compositor.CreateColorMapAlpha(color.ColorAlpha.linear);
					}
				}
				else
				{
					// Four-colour map: only the 256 entry of each channel and ColorAlpha are used;
					// the 64, 128 and 192 entries are ignored.
					if (color.Linear == false)
					{
						compositor.CreateColorMap4(color.ColorRed256, color.ColorGreen256, color.ColorBlue256, color.ColorAlpha);
					}
					else
					{
						compositor.CreateColorMap4(color.ColorRed256.linear, color.ColorGreen256.linear, color.ColorBlue256.linear, color.ColorAlpha.linear);
					}
				}
			}
			else
			{
				// Generic kit without custom colours: the default map matches the Color12 setting,
				// so it lines up with the shader chosen in InitCompositors.
				if (color.Color12)
				{
					compositor.CreateColorMapDefaultColors();
				}
				else
				{
					compositor.CreateColorMapDefaultColors4();
				}
			}
		}
#endregion

#region MONOBEHAVIOUR METHODS
        /// <summary>
        /// Initializes the composites with the correct key generation on single or multi-texture.
        /// This will use the player texture loader to bring in all relevant textures and cache
        /// out unused ones before composition.
        /// </summary>
        public void InitCompositors()
        {
            // Leaves both composites null when any shader, the loader, either decal array or
            // composite support is missing. The Set methods then fall back to the raw base
            // textures.
            if (CompositorMap4Shader == null || CompositorMap12Shader == null || CompositorDecalShader == null || PlayerTextureLoader.GetInstance() == null || ShirtDecals == null || ShortsDecals == null || GraphicsSettings.IsCompositeSupported() == false)
            {
                return;
            }

            // aCopy decides whether each composite is copied into a new Texture2D, releasing the
            // render target, or whether the render target is kept as the result. aCompress is only
            // used on the copy path.
            bool aCopy = GraphicsSettings.IsCompositeCopySupported();
            bool aCompress = GraphicsSettings.IsCompositeCompressionSupported();
            
            // Negative asset ids are clamped to 0 before they are used as loader keys, so the
            // later unload calls use the same clamped id.
            if (this.AssetShirt < 0)
            {
                this.AssetShirt = 0;
            }
            
            if (this.AssetShorts < 0)
            {
                this.AssetShorts = 0;
            }
            
            // Fetches a texture for each filled decal slot, keeping its slot index. shirtCount
            // counts them: decals at slots 0 and 3 with all other slots empty or negative gives a
            // count of 2, with textures only at indices 0 and 3.
            int shirtCount = 0;
            Texture2D[] shirtTextures = new Texture2D[this.ShirtDecals.Length];
            for (int i = 0; i < shirtTextures.Length; i++)
            {
                if (this.ShirtDecals[i] != null && this.ShirtDecals[i].Texture >= 0)
                {
                    shirtTextures[i] = PlayerTextureLoader.GetInstance().GetTexture(
                        PlayerTextureLoader.PlayerTextureType.Decal, 
                        this.ShirtDecals[i].Texture,
                        PlayerTextureLoader.PlayerTextureFunction.Generic, 0, 0);
                    
                    shirtCount++;
                }
            }
            
            // Same decal gathering as for the shirt, applied to the shorts decal slots.
            int shortsCount = 0;
            Texture2D[] shortsTextures = new Texture2D[this.ShortsDecals.Length];
            for (int i = 0; i < shortsTextures.Length; i++)
            {
                if (this.ShortsDecals[i] != null && this.ShortsDecals[i].Texture >= 0)
                {
                    shortsTextures[i] = PlayerTextureLoader.GetInstance().GetTexture(
                        PlayerTextureLoader.PlayerTextureType.Decal, 
                        this.ShortsDecals[i].Texture,
                        PlayerTextureLoader.PlayerTextureFunction.Generic, 0, 0);
                    
                    shortsCount++;
                }
            }
            
            // These locals shadow the cached fields of the same names. They hold the loader's
            // source textures, while this.shirtTexture and this.shortsTexture receive the
            // composited results.
            Texture2D shirtTexture = null;
            Texture2D shortsTexture = null;
            
            // A generic shirt always loads its template. A unique shirt loads its UniqueTeam
            // texture only when it has at least one decal; with no decals it gets no composite and
            // is drawn from the raw texture later.
            if (this.GenericShirt == true)
            {
                shirtTexture = PlayerTextureLoader.GetInstance().
                    GetTexture(PlayerTextureLoader.PlayerTextureType.TemplateShirt, this.AssetShirt, PlayerTextureLoader.PlayerTextureFunction.Generic, 0, 0);
            }
            else if (shirtCount > 0)
            {
                shirtTexture = PlayerTextureLoader.GetInstance().
                    GetTexture(PlayerTextureLoader.PlayerTextureType.UniqueTeam, this.AssetShirt, PlayerTextureLoader.PlayerTextureFunction.Color, 0, 0);
            }
            
            // Shorts follow the shirt's rules but use the Color2 function for the UniqueTeam
            // texture.
            if (this.GenericShorts == true)
            {
                shortsTexture = PlayerTextureLoader.GetInstance().
                    GetTexture(PlayerTextureLoader.PlayerTextureType.TemplateShorts, this.AssetShorts, PlayerTextureLoader.PlayerTextureFunction.Generic, 0, 0);
            }
            else if (shortsCount > 0)
            {
                shortsTexture = PlayerTextureLoader.GetInstance().
                    GetTexture(PlayerTextureLoader.PlayerTextureType.UniqueTeam, this.AssetShorts, PlayerTextureLoader.PlayerTextureFunction.Color2, 0, 0);
            }

            // The reduction factor applies only to Color12 kits, whether or not they are generic.
            // Other kits composite at full size.
            int divisor = 1;
            int divisor2 = 1;

            if (ShirtColors.Color12 == true)
            {
                divisor = GraphicsSettings.GetPlayerTextureReduction();
            }
            if (ShortsColors.Color12 == true)
            {
                divisor2 = GraphicsSettings.GetPlayerTextureReduction();
            }

            if (shirtTexture != null)
            {
                if (aCopy)
                {
                    // Integer division sizes the copy target: a 1024 by 512 source with a
                    // reduction of 2 gives a 512 by 256 RGB24 texture with mipmaps.
                    this.shirtTexture = new Texture2D(shirtTexture.width / divisor, shirtTexture.height / divisor, TextureFormat.RGB24, true);
                }

                // The render target that CreateEndWithTexture draws into, created with the same
                // divisor and copy mode as the Texture2D above.
                RenderTexture compositeTarget = CompositeTexture.PreCreateCompositeTexture(shirtTexture, true, divisor, aCopy);

                CompositeTexture comp = new CompositeTexture();
                
                // The sample offset is set only on the twelve-colour path, right after CreateBegin
                // and before any colours or decals are added.
                if (this.ShirtColors.Color12 == true && this.GenericShirt == true)
                {
                    comp.CreateBegin(shirtTexture, this.CompositorMap12Shader, this.CompositorDecalShader, this.ShirtDecals.Length);
					comp.CreateTextureSampleOffset(2.0f);
                }
                else
                {
                    comp.CreateBegin(shirtTexture, this.CompositorMap4Shader, this.CompositorDecalShader, this.ShirtDecals.Length);   
                }
               
                // The order of calls matters: CreateBegin sets up the base texture and shaders,
                // colour maps and decals are added next, and CreateEndWithTexture renders them all
                // into compositeTarget.
                CreateColors(comp, this.ShirtColors, this.GenericShirt);                
                CreateSubComponents(comp, shirtTextures, this.ShirtDecals);
                
                comp.CreateEndWithTexture(compositeTarget, true);

                // On the copy path the render target is released once its pixels are in
                // this.shirtTexture, so only the Texture2D stays alive.
                if (aCopy)
                {
                    comp.CopyCompositeToTexture((Texture2D)this.shirtTexture, aCompress, true);
                    CompositeTexture.ReleasePreCreateTexture(compositeTarget, aCopy);
                    compositeTarget = null;
                }
                else
                {
                    // Without copy support the render target becomes the cached texture, and
                    // OnDestroy must destroy it.
                    this.shirtTexture = compositeTarget;
                }

                // Frees the compositor's own resources now that the result lives in a cached
                // field.
                comp.OnDestroy();
                comp = null;
            }

            // Same pipeline as the shirt, using the shorts textures, the shorts colours and
            // divisor2.
            if (shortsTexture != null)
            {
                if (aCopy)
                {
                    this.shortsTexture = new Texture2D(shortsTexture.width / divisor2, shortsTexture.height / divisor2, TextureFormat.RGB24, true);
                }

                RenderTexture compositeTarget = CompositeTexture.PreCreateCompositeTexture(shortsTexture, true, divisor2, aCopy);

                CompositeTexture comp = new CompositeTexture();

                if (this.ShortsColors.Color12 == true && this.GenericShorts == true)
                {
                    comp.CreateBegin(shortsTexture, this.CompositorMap12Shader, this.CompositorDecalShader, this.ShortsDecals.Length);
                    comp.CreateTextureSampleOffset(2.0f);
                }
                else
                {
                    comp.CreateBegin(shortsTexture, this.CompositorMap4Shader, this.CompositorDecalShader, this.ShortsDecals.Length);
                }
                
                CreateColors(comp, this.ShortsColors, this.GenericShorts);
                CreateSubComponents(comp, shortsTextures, this.ShortsDecals);
                
                comp.CreateEndWithTexture(compositeTarget, true);
                if (aCopy)
                {
                    comp.CopyCompositeToTexture((Texture2D)this.shortsTexture, aCompress, true);
                    CompositeTexture.ReleasePreCreateTexture(compositeTarget, aCopy);
                    compositeTarget = null;
                }
                else
                {
                    this.shortsTexture = compositeTarget;
                }
                
                comp.OnDestroy();
                comp = null;
            }

            // Each unload mirrors the branch that loaded the texture, with identical type, id and
            // function, so no source fetched above stays loaded and nothing that was not fetched
            // is unloaded.
            if (this.GenericShirt == true)
            {
                PlayerTextureLoader.GetInstance().UnloadTexture(PlayerTextureLoader.PlayerTextureType.TemplateShirt, this.AssetShirt, PlayerTextureLoader.PlayerTextureFunction.Generic, 0, 0);
            }
            else if (shirtCount > 0)
            {
                PlayerTextureLoader.GetInstance().UnloadTexture(PlayerTextureLoader.PlayerTextureType.UniqueTeam, this.AssetShirt, PlayerTextureLoader.PlayerTextureFunction.Color, 0, 0);
            }
            
            if (this.GenericShorts == true)
            {
                PlayerTextureLoader.GetInstance().UnloadTexture(PlayerTextureLoader.PlayerTextureType.TemplateShorts, this.AssetShorts, PlayerTextureLoader.PlayerTextureFunction.Generic, 0, 0);
            }
            else if (shortsCount > 0)
            {
                PlayerTextureLoader.GetInstance().UnloadTexture(PlayerTextureLoader.PlayerTextureType.UniqueTeam, this.AssetShorts, PlayerTextureLoader.PlayerTextureFunction.Color2, 0, 0);
            }
            
            // Unloads decal textures using the same slot test that loaded them, and clears the
            // local array entries.
            for (int i = 0; i < shirtTextures.Length; i++)
            {
                if (this.ShirtDecals[i] != null && this.ShirtDecals[i].Texture >= 0)
                {
                    PlayerTextureLoader.GetInstance().UnloadTexture(PlayerTextureLoader.PlayerTextureType.Decal, this.ShirtDecals[i].Texture, PlayerTextureLoader.PlayerTextureFunction.Generic, 0, 0);
                }
                
                shirtTextures[i] = null;
            }
            shirtTextures = null;
            
            for (int i = 0; i < shortsTextures.Length; i++)
            {
                if (this.ShortsDecals[i] != null && this.ShortsDecals[i].Texture >= 0)
                {
                    PlayerTextureLoader.GetInstance().UnloadTexture(PlayerTextureLoader.PlayerTextureType.Decal, this.ShortsDecals[i].Texture, PlayerTextureLoader.PlayerTextureFunction.Generic, 0, 0);
                }
                
                shortsTextures[i] = null;
            }
            shortsTextures = null;
            // Forces a collection after the source textures and local arrays are dropped.
            GC.Collect();
        }

        /// <summary>
        /// Cleanup when the Unity engine unloads the game object. This destroys the
        /// composited textures and unloads all loaded player textures.
        /// </summary>
        public void OnDestroy()
        {
            // DestroyImmediate frees the composite, whether it is a copied Texture2D or a kept
            // RenderTexture. The fields are nulled so the null checks in the Set and Preload
            // methods see them as gone.
            if (null != shirtTexture)
            {
                DestroyImmediate(shirtTexture);
                shirtTexture = null;
            }
            
            if (null != shortsTexture)
            {
                DestroyImmediate(shortsTexture);
                shortsTexture = null;
            }
            
            if (PlayerTextureLoader.GetInstance() != null)
            {
                // UnloadAll is called on the shared GetInstance loader, not on a loader belonging
                // to this team.
                PlayerTextureLoader.GetInstance().UnloadAll();
            }
        }
#endregion

#region PUBLIC METHODS
        /// <summary>
        /// This will setup a mesh's attributes that don't use compositing.
        /// </summary>
        public void ConfigureMeshAttributes(GameObject playerObject, int blendAverage, int blendThick)
        {
            // Returns early when dirt, blend shapes and light probes are all off, because nothing
            // below would change.
            if (GraphicsSettings.UsePlayerDirt() == false && 
                GraphicsSettings.UsePlayerBlendShapes() == false && 
                GraphicsSettings.UsePlayerLightProbes() == false)
            {
                return;
            }
            
            Texture2D dirtTexture = null;
            if (GraphicsSettings.UsePlayerDirt() == true)
            {
				if ( PlayerTextureLoader.Exists() )
				{
					// The dirt texture is keyed by the blend values passed in here.
					// PreloadPlayerMaterials sets both to 0 when blend shapes are off, so the two
					// keys can differ.
					dirtTexture = PlayerTextureLoader.GetInstance().GetTexture(PlayerTextureLoader.PlayerTextureType.Dirt, 1, 
																	   PlayerTextureLoader.PlayerTextureFunction.Color, blendAverage, blendThick);
				}
            }
            
            // Without the includeInactive argument, GetComponentsInChildren only returns renderers
            // on active objects.
            SkinnedMeshRenderer[] meshRenderers = playerObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer mesh in meshRenderers)
            {
                // Child objects named "ShadowModel" keep their own blend shapes, light probe
                // settings and materials.
                if (mesh == null || mesh.gameObject.name.Equals("ShadowModel"))
                {
                    continue;
                }
                
                // Shape indices 0 and 1 are written, so the mesh needs more than one blend shape.
                // The int arguments are used directly as Unity weights.
                if (GraphicsSettings.UsePlayerBlendShapes() == true && mesh.sharedMesh.blendShapeCount > 1)
                {
                    mesh.SetBlendShapeWeight(0, blendAverage);
                    mesh.SetBlendShapeWeight(1, blendThick);
                }
                if (GraphicsSettings.UsePlayerLightProbes() == true)
                {
                    mesh.useLightProbes = true;
                    // Every renderer samples light probes at the player's root, not at its own
                    // position.
                    mesh.lightProbeAnchor = playerObject.transform;
                }
                // Reading .material gives this renderer its own material instance, so setting the
                // dirt texture does not change other players that share the same material.
                if (mesh.material)
                {
                    if (GraphicsSettings.UsePlayerDirt() == true && dirtTexture != null)
                    {
                        if (mesh.material.HasProperty("_DirtColor"))
                        {
                            mesh.material.SetTexture("_DirtColor", dirtTexture);
                        }
                    }
                }
            }
            
        }
        
        /// <summary>
        /// Preload all of the textures used by player models.
        /// </summary>
        /// <param name='headModel'>
        /// Head model identifcation.
        /// </param>
        /// <param name='skinTone'>
        /// Skin tone identification.
        /// </param>
        /// <param name='underArmor'>
        /// Under armor identification.
        /// </param>
        /// <param name='blendAverage'>
        /// Blend average percentage.
        /// </param>
        /// <param name='blendThick'>
        /// Blend pressence percentage.
        /// </param>
        public void PreloadPlayerMaterials(int headModel, int skinTone, int underArmor, int blendAverage, int blendThick)
        {
            // Out-of-range ids are reset to 0 here, and SetPlayerMaterials resets them the same
            // way, so both build identical loader keys.
            if (headModel >= GraphicsSettings.GetMaximumUniqueHeads())
            {
                headModel = 0;
            }
            
            if (skinTone >= GraphicsSettings.GetMaximumSkinTones())
            {
                skinTone = 0;
            }

            // The adjusted pair is used for the skin and the head. The raw headModel and skinTone
            // are not used after this point.
            int headSkinTone = skinTone;
            int headHeadModel = headModel;
            GetValidSkinTone(ref headHeadModel, ref headSkinTone);

            // With blend shapes off, both blend values become 0, so every texture key below uses 0
            // and 0; SetPlayerMaterials does the same.
            if (GraphicsSettings.UsePlayerBlendShapes() == false)
            {
                blendAverage = 0;
                blendThick = 0;
            }
            
            if (GraphicsSettings.UsePlayerDirt() == true)
            {
                PlayerTextureLoader.GetInstance().PreloadTextureAsync(PlayerTextureLoader.PlayerTextureType.Dirt, 1, PlayerTextureLoader.PlayerTextureFunction.Color, blendAverage, blendThick);
            }

            // The shirt and shorts textures are keyed by the AssetShirt and AssetShorts fields,
            // not by the method's arguments.
            PreloadJerseyMaterials(AssetShirt, blendAverage, blendThick);
            PreloadShortsMaterials(AssetShorts, blendAverage, blendThick);
            PreloadSkinToneMaterials(PlayerTextureLoader.PlayerTextureType.Skin, headSkinTone, underArmor, blendAverage, blendThick);
            PreloadHeadMaterials(PlayerTextureLoader.PlayerTextureType.Head, headHeadModel, headSkinTone, blendAverage, blendThick);
        }
        
        /// <summary>
        /// Set the player base materials relative to the requested deformation model and skin tone.
        /// </summary>
        /// <param name='headModel'>
        /// Head model identifcation.
        /// </param>
        /// <param name='skinTone'>
        /// Skin tone identification.
        /// </param>
        /// <param name='underArmor'>
        /// Under armor identification.
        /// </param>
        /// <param name='blendAverage'>
        /// Blend average percentage.
        /// </param>
        /// <param name='blendThick'>
        /// Blend pressence percentage.
        /// </param>
        public void SetPlayerMaterials(GameObject playerObject, int headModel, int skinTone, int underArmor, int blendAverage, int blendThick)
        {
            // Needs a loader and a deform root. If either is missing, no material changes.
            if (PlayerTextureLoader.Exists() == false)
            {
                return;
            }
            
            Transform deformRoot = Util.GetDeformRoot(playerObject);
            if (deformRoot == null)
            {
                return;
            }
            
            if (headModel >= GraphicsSettings.GetMaximumUniqueHeads())
            {
                headModel = 0;
            }
            
            if (skinTone >= GraphicsSettings.GetMaximumSkinTones())
            {
                skinTone = 0;
            }

            int headSkinTone = skinTone;
            int headHeadModel = headModel;
            GetValidSkinTone(ref headHeadModel, ref headSkinTone);

            if (GraphicsSettings.UsePlayerBlendShapes() == false)
            {
                blendAverage = 0;
                blendThick = 0;
            }
            
            // Both LOD bounds are inclusive. An LOD without a root transform is skipped, and the
            // others are still processed.
            int firstLOD = Player.GetFirstLOD();
            int lastLOD = Player.GetLastLOD();
            
            for (int i = firstLOD; i <= lastLOD; i++)
            {
                Transform lodRoot = Util.GetLODRoot(deformRoot, i);
                if (lodRoot != null)
                {
                    if (this.ShirtNameRoot != null)
                    {
                        // Builds the child name from the root and the LOD index, for example
                        // "HeroShirt_Lod" and 0 give "HeroShirt_Lod0".
                        SetJerseyMaterials(lodRoot, this.ShirtNameRoot + i, AssetShirt, blendAverage, blendThick);
                    }
                    if (this.ShortsNameRoot != null)
                    {
                        SetShortsMaterials(lodRoot, this.ShortsNameRoot + i, AssetShorts, blendAverage, blendThick);
                    }
                    if (this.SkinNameRoot != null)
                    {
                        SetSkinToneMaterials(lodRoot, this.SkinNameRoot + i, PlayerTextureLoader.PlayerTextureType.Skin, headSkinTone, underArmor, blendAverage, blendThick);
                    }
                    if (this.HeadNameRoot != null)
                    {
                        SetHeadMaterials(lodRoot, this.HeadNameRoot + i, PlayerTextureLoader.PlayerTextureType.Head, headHeadModel, headSkinTone, blendAverage, blendThick);
                    }
                }
            }
        }
#endregion
        
#region PROTECTED METHODS
        /// <summary>
        /// Handles all actual texture sets to a given material.
        /// </summary>
        /// <param name='meshRenderer'>
        /// Skinned mesh to set.
        /// </param>
        /// <param name='meshTexture'>
        /// 2D Texture.
        /// </param>
        /// <param name='textureName'>
        /// Associted shader texture keyword.
        /// </param>
        protected void SetMaterialTexture(SkinnedMeshRenderer meshRenderer, Texture meshTexture, string textureName)
        {
            // Unity's implicit bool conversion treats destroyed objects as null. A missing
            // texture, renderer, material or shader property makes the call do nothing instead of
            // throwing.
            if (meshTexture && meshRenderer && meshRenderer.material && meshRenderer.material.HasProperty(textureName))
            {
                // When GraphicsSettings.HackOffAOContrast is on, setting the AO texture also sets
                // _AmbientContrast to 1.0 on the same material.
                if ((GraphicsSettings.HackOffAOContrast() == true) && (textureName == "_AmbientOcclusionTex"))
                {
                    meshRenderer.material.SetFloat("_AmbientContrast",1.0f);
                }
                
                meshRenderer.material.SetTexture(textureName, meshTexture);
            }
        }

        /// <summary>
        /// Handles all actual texture clears to a given material.
        /// </summary>
        /// <param name='meshRenderer'>
        /// Skinned mesh to set.
        /// </param>
        /// <param name='textureName'>
        /// Associted shader texture keyword.
        /// </param>
        protected void ClearMaterialTexture(SkinnedMeshRenderer meshRenderer, string textureName)
        {
            // Clears the texture slot only when the renderer, its material and the named property
            // all exist.
            if (meshRenderer && meshRenderer.material && meshRenderer.material.HasProperty(textureName))
            {
                meshRenderer.material.SetTexture(textureName, null);
            }
        }

        protected void PreloadJerseyMaterials(int team, int blendAverage, int blendThick)
        {
            // The base shirt texture is preloaded only when SetJerseyMaterials will need it: when
            // no composite exists or compositing is unsupported.
            if (this.shirtTexture == null || GraphicsSettings.IsCompositeSupported() == false)
            {
                if (this.GenericShirt == true)
                {
                    PlayerTextureLoader.GetInstance().PreloadTextureAsync(PlayerTextureLoader.PlayerTextureType.TemplateShirt, team, PlayerTextureLoader.PlayerTextureFunction.Generic, blendAverage, blendThick);
                }
                else
                {
                    PlayerTextureLoader.GetInstance().PreloadTextureAsync(PlayerTextureLoader.PlayerTextureType.UniqueTeam, team, PlayerTextureLoader.PlayerTextureFunction.Color, blendAverage, blendThick);
                }
            }
            
            // Shirts use the Normal and Spec functions of the shared kit maps; shorts use Normal2
            // and Spec2 instead.
            if (GraphicsSettings.AreShadersUsingNormalMaps() == true)
            {
                PlayerTextureLoader.GetInstance().PreloadTextureAsync(PlayerTextureLoader.PlayerTextureType.KitNormals, 0, PlayerTextureLoader.PlayerTextureFunction.Normal, blendAverage, blendThick);
                PlayerTextureLoader.GetInstance().PreloadTextureAsync(PlayerTextureLoader.PlayerTextureType.KitSpec, 0, PlayerTextureLoader.PlayerTextureFunction.Spec, blendAverage, blendThick);
            }                

            PlayerTextureLoader.GetInstance().PreloadTextureAsync(PlayerTextureLoader.PlayerTextureType.KitAO, 0, PlayerTextureLoader.PlayerTextureFunction.AO, blendAverage, blendThick);
            // Only the shirt has a numbers texture; the shorts methods neither preload nor set
            // one.
            PlayerTextureLoader.GetInstance().PreloadTextureAsync(PlayerTextureLoader.PlayerTextureType.KitNumbers, AssetNumbers, PlayerTextureLoader.PlayerTextureFunction.Numbers, blendAverage, blendThick);
        }

        protected void SetJerseyMaterials(Transform lodLevel, string geometryName, int team, int blendAverage, int blendThick)
        {
            if (PlayerTextureLoader.Exists() == false)
            {
                return;
            }

            SkinnedMeshRenderer meshRenderer = null;

            // An empty name leaves meshRenderer null. Textures are still fetched from the loader,
            // but every SetMaterialTexture call then does nothing.
            bool emptyName = geometryName == string.Empty;
            if (emptyName == false)
            {
                // The name is looked up among lodLevel's direct children. A missing child ends the
                // method before any texture is fetched.
                Transform geoTransform = lodLevel.transform.FindChild(geometryName);
                if (geoTransform == null)
                {
                    return;
                }

                meshRenderer = geoTransform.GetComponent<SkinnedMeshRenderer>();
            }

            // The composite takes priority when it exists. Otherwise the raw template or
            // UniqueTeam texture is fetched with the same keys PreloadJerseyMaterials used.
            if (this.shirtTexture != null && GraphicsSettings.IsCompositeSupported() == true)
            {    
                SetMaterialTexture(meshRenderer, shirtTexture, "_MainTex");
            }
            else
            {
                if (this.GenericShirt == true)
                {
                    SetMaterialTexture(meshRenderer, 
                                       PlayerTextureLoader.GetInstance().GetTexture(PlayerTextureLoader.PlayerTextureType.TemplateShirt, team, 
                                                                        PlayerTextureLoader.PlayerTextureFunction.Generic, blendAverage, blendThick),
                                       "_MainTex");
                }
                else
                {
                    SetMaterialTexture(meshRenderer, 
                                       PlayerTextureLoader.GetInstance().GetTexture(PlayerTextureLoader.PlayerTextureType.UniqueTeam, team, 
                                                                        PlayerTextureLoader.PlayerTextureFunction.Color, blendAverage, blendThick), 
                                       "_MainTex");
                }
            }

            if (GraphicsSettings.AreShadersUsingNormalMaps() == true)
            {
                SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(PlayerTextureLoader.PlayerTextureType.KitNormals, 0, 
                                   PlayerTextureLoader.PlayerTextureFunction.Normal, blendAverage, blendThick), "_NormalTex");
                SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(PlayerTextureLoader.PlayerTextureType.KitSpec, 0, 
                                   PlayerTextureLoader.PlayerTextureFunction.Spec, blendAverage, blendThick), "_GlossTex");
            }
            SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(PlayerTextureLoader.PlayerTextureType.KitAO, 0, 
                               PlayerTextureLoader.PlayerTextureFunction.AO, blendAverage, blendThick), "_AmbientOcclusionTex");
            SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(PlayerTextureLoader.PlayerTextureType.KitNumbers, AssetNumbers, 
                               PlayerTextureLoader.PlayerTextureFunction.Numbers, blendAverage, blendThick), "_NumbersTex");
        }

        /// <summary>
        /// Mirrors PreloadJerseyMaterials with the shorts texture functions Color2, Normal2, Spec2
        /// and AO2, and without a numbers texture.
        /// </summary>
        protected void PreloadShortsMaterials(int team, int blendAverage, int blendThick)
        {
            if (this.shortsTexture == null || GraphicsSettings.IsCompositeSupported() == false)
            {
                if (this.GenericShorts == true)
                {
                    PlayerTextureLoader.GetInstance().PreloadTextureAsync(PlayerTextureLoader.PlayerTextureType.TemplateShorts, team, 
                                                            PlayerTextureLoader.PlayerTextureFunction.Generic, blendAverage, blendThick);
                }
                else
                {
                    PlayerTextureLoader.GetInstance().PreloadTextureAsync(PlayerTextureLoader.PlayerTextureType.UniqueTeam, team, 
                                                            PlayerTextureLoader.PlayerTextureFunction.Color2, blendAverage, blendThick);
                }
            }

            if (GraphicsSettings.AreShadersUsingNormalMaps() == true)
            {
                PlayerTextureLoader.GetInstance().PreloadTextureAsync(PlayerTextureLoader.PlayerTextureType.KitNormals, 0, 
                                                        PlayerTextureLoader.PlayerTextureFunction.Normal2, blendAverage, blendThick);
                PlayerTextureLoader.GetInstance().PreloadTextureAsync(PlayerTextureLoader.PlayerTextureType.KitSpec, 0,
                                                        PlayerTextureLoader.PlayerTextureFunction.Spec2, blendAverage, blendThick);
            }
            
            PlayerTextureLoader.GetInstance().PreloadTextureAsync(PlayerTextureLoader.PlayerTextureType.KitAO, 0, PlayerTextureLoader.PlayerTextureFunction.AO2, blendAverage, blendThick);
        }
        
        /// <summary>
        /// Same lookup and fallback as SetJerseyMaterials, using the shorts composite and the
        /// shorts functions, so it matches PreloadShortsMaterials.
        /// </summary>
        protected void SetShortsMaterials(Transform lodLevel, string geometryName, int team, int blendAverage, int blendThick)
        {
            if (PlayerTextureLoader.Exists() == false)
            {
                return;
            }

            SkinnedMeshRenderer meshRenderer = null;

            bool emptyName = geometryName == string.Empty;
            if (emptyName == false)
            {
                Transform geoTransform = lodLevel.transform.FindChild(geometryName);
                if (geoTransform == null)
                {
                    return;
                }
                
                meshRenderer = geoTransform.GetComponent<SkinnedMeshRenderer>();
            }

            // The composited shorts texture is used when it exists and compositing is supported.
            // Otherwise the raw template or UniqueTeam shorts texture is fetched.
            if (this.shortsTexture != null && GraphicsSettings.IsCompositeSupported() == true)
            {
                SetMaterialTexture(meshRenderer, shortsTexture, "_MainTex");
            }
            else
            {
                if (this.GenericShorts == true)
                {
                    SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(PlayerTextureLoader.PlayerTextureType.TemplateShorts, team, 
                                                                            PlayerTextureLoader.PlayerTextureFunction.Generic, blendAverage, blendThick), "_MainTex");
                }
                else
                {
                    SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(PlayerTextureLoader.PlayerTextureType.UniqueTeam, team, 
                                                                            PlayerTextureLoader.PlayerTextureFunction.Color2, blendAverage, blendThick), "_MainTex");
                }
            }

            if (GraphicsSettings.AreShadersUsingNormalMaps() == true)
            {
                SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(PlayerTextureLoader.PlayerTextureType.KitNormals, 0, 
                                   PlayerTextureLoader.PlayerTextureFunction.Normal2, blendAverage, blendThick), "_NormalTex");
                SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(PlayerTextureLoader.PlayerTextureType.KitSpec, 0, 
                                   PlayerTextureLoader.PlayerTextureFunction.Spec2, blendAverage, blendThick), "_GlossTex");
            }
            SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(PlayerTextureLoader.PlayerTextureType.KitAO, 0, 
                               PlayerTextureLoader.PlayerTextureFunction.AO2, blendAverage, blendThick), "_AmbientOcclusionTex");
        }
        
        protected void PreloadSkinToneMaterials(PlayerTextureLoader.PlayerTextureType geometryType, int skinTone, int underArmor, 
                                                int blendAverage, int blendThick)
        {
            // The skin function is found by offsetting from ColorIndex0 by the tone, so tone values must
            // line up with the enum members from ColorIndex0. For example, tone 3 selects ColorIndex0 +
            // 3. Callers pass a tone already clamped by GetValidSkinTone.
            PlayerTextureLoader.PlayerTextureFunction function = PlayerTextureLoader.PlayerTextureFunction.ColorIndex0 + skinTone;
            // Skin textures always use id 0; only the function, chosen by the tone, varies.
            PlayerTextureLoader.GetInstance().PreloadTextureAsync(geometryType, 0, function, blendAverage, blendThick);
            PlayerTextureLoader.GetInstance().PreloadTextureAsync(geometryType, 0, PlayerTextureLoader.PlayerTextureFunction.AO, blendAverage, blendThick);
            
            // An underArmor value of 0 or less means no under-armour texture. Any positive value
            // is used as the KitUnderArmorColor id.
            if (underArmor > 0)
            {
                PlayerTextureLoader.GetInstance().PreloadTextureAsync(PlayerTextureLoader.PlayerTextureType.KitUnderArmorColor, underArmor, PlayerTextureLoader.PlayerTextureFunction.Color, blendAverage, blendThick);
            }
            
            if (GraphicsSettings.AreShadersUsingNormalMaps() == true)
            {
                if (underArmor > 0)
                {
                    PlayerTextureLoader.GetInstance().PreloadTextureAsync(PlayerTextureLoader.PlayerTextureType.KitUnderArmorColor, underArmor, 
                                                            PlayerTextureLoader.PlayerTextureFunction.Normal, blendAverage, blendThick);
                    // The under-armour gloss map is always KitUnderArmor id 1, whatever the
                    // underArmor value.
                    PlayerTextureLoader.GetInstance().PreloadTextureAsync(PlayerTextureLoader.PlayerTextureType.KitUnderArmor, 1, 
														    PlayerTextureLoader.PlayerTextureFunction.Spec, blendAverage, blendThick);                    
                }
                else
                {
                    // Without under armour, the normal and gloss maps come from the skin geometry
                    // type itself.
                    PlayerTextureLoader.GetInstance().PreloadTextureAsync(geometryType, 0, PlayerTextureLoader.PlayerTextureFunction.Normal, blendAverage, blendThick);
                    PlayerTextureLoader.GetInstance().PreloadTextureAsync(geometryType, 0, PlayerTextureLoader.PlayerTextureFunction.Spec, blendAverage, blendThick);
                }
            }
            
        }
        
        /// <summary>
        /// Applies the skin textures preloaded by PreloadSkinToneMaterials, using the same keys for
        /// each branch.
        /// </summary>
        protected void SetSkinToneMaterials(Transform lodLevel, string geometryName, PlayerTextureLoader.PlayerTextureType geometryType, 
                                            int skinTone, int underArmor, int blendAverage, int blendThick)
        {
            if (PlayerTextureLoader.Exists() == false)
            {
                return;
            }

            SkinnedMeshRenderer meshRenderer = null;

            bool emptyName = geometryName == string.Empty;
            if (emptyName == false)
            {
                Transform geoTransform = lodLevel.transform.FindChild(geometryName);
                if (geoTransform == null)
                {
                    return;
                }
                
                meshRenderer = geoTransform.GetComponent<SkinnedMeshRenderer>();
            }

            // Same ColorIndex0 offset as in PreloadSkinToneMaterials, so the texture fetched here is the
            // one that was preloaded.
            PlayerTextureLoader.PlayerTextureFunction function = PlayerTextureLoader.PlayerTextureFunction.ColorIndex0 + skinTone;

            SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(geometryType, 0, function, blendAverage, blendThick), "_MainTex");
            SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(geometryType, 0, PlayerTextureLoader.PlayerTextureFunction.AO, blendAverage, blendThick), "_AmbientOcclusionTex");
            
            // Clearing _DecalTex when there is no under armour keeps a renderer from holding an
            // under-armour texture set by an earlier call.
            if (underArmor > 0)
            {
                SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(PlayerTextureLoader.PlayerTextureType.KitUnderArmorColor, underArmor, 
                                   PlayerTextureLoader.PlayerTextureFunction.Color, blendAverage, blendThick), "_DecalTex");
            }
            else
            {
                ClearMaterialTexture(meshRenderer, "_DecalTex");
            }

            // With normal maps on, under armour replaces the skin's own normal and gloss maps.
            // Otherwise the skin's maps are used.
            if (GraphicsSettings.AreShadersUsingNormalMaps() == true)
            {
                if (underArmor > 0)
                {
                    SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(PlayerTextureLoader.PlayerTextureType.KitUnderArmorColor, underArmor, 
                                       PlayerTextureLoader.PlayerTextureFunction.Normal, blendAverage, blendThick), "_NormalTex");
                    SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(PlayerTextureLoader.PlayerTextureType.KitUnderArmor, 1, 
                                       PlayerTextureLoader.PlayerTextureFunction.Spec, blendAverage, blendThick), "_GlossTex");
                }
                else
                {
                    SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(geometryType, 0, PlayerTextureLoader.PlayerTextureFunction.Normal, blendAverage, blendThick), "_NormalTex");
                    SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(geometryType, 0, PlayerTextureLoader.PlayerTextureFunction.Spec, blendAverage, blendThick), "_GlossTex");
                }
            }
        }
        
        /// <summary>
        /// Head textures are keyed by the head model id, unlike skin textures, which always use id
        /// 0. The tone still selects the colour function.
        /// </summary>
        protected void PreloadHeadMaterials(PlayerTextureLoader.PlayerTextureType geometryType, int headModel, int skinTone, int blendAverage, int blendThick)
        { 
            PlayerTextureLoader.PlayerTextureFunction function = PlayerTextureLoader.PlayerTextureFunction.ColorIndex0 + skinTone;
            PlayerTextureLoader.GetInstance().PreloadTextureAsync(geometryType, headModel, function, blendAverage, blendThick);
            PlayerTextureLoader.GetInstance().PreloadTextureAsync(geometryType, headModel, PlayerTextureLoader.PlayerTextureFunction.AO, blendAverage, blendThick);
            if (GraphicsSettings.AreShadersUsingNormalMaps() == true)
            {
                PlayerTextureLoader.GetInstance().PreloadTextureAsync(geometryType, headModel, PlayerTextureLoader.PlayerTextureFunction.Normal, blendAverage, blendThick);
                PlayerTextureLoader.GetInstance().PreloadTextureAsync(geometryType, headModel, PlayerTextureLoader.PlayerTextureFunction.Spec, blendAverage, blendThick);
            }
        }
        
        /// <summary>
        /// Applies the head textures with the same keys PreloadHeadMaterials used, so each one can
        /// come from the preloaded set.
        /// </summary>
        protected void SetHeadMaterials(Transform lodLevel, string geometryName, PlayerTextureLoader.PlayerTextureType geometryType, 
                                        int headModel, int skinTone, int blendAverage, int blendThick)
        {
            if (PlayerTextureLoader.Exists() == false)
            {
                return;
            }

            SkinnedMeshRenderer meshRenderer = null;

            bool emptyName = geometryName == string.Empty;
            if (emptyName == false)
            {
                Transform geoTransform = lodLevel.transform.FindChild(geometryName);
                if (geoTransform == null)
                {
                    return;
                }
                
                meshRenderer = geoTransform.GetComponent<SkinnedMeshRenderer>();
            }
            
            // Same ColorIndex0 offset as in PreloadHeadMaterials.
            PlayerTextureLoader.PlayerTextureFunction function = PlayerTextureLoader.PlayerTextureFunction.ColorIndex0 + skinTone;

            // The head's colour and AO maps are applied first; normal and gloss maps follow only
            // when the shaders use normal maps.
            SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(geometryType, headModel, function, blendAverage, blendThick), "_MainTex");
            SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(geometryType, headModel, PlayerTextureLoader.PlayerTextureFunction.AO, blendAverage, blendThick), "_AmbientOcclusionTex");
            if (GraphicsSettings.AreShadersUsingNormalMaps() == true)
            {
                SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(geometryType, headModel, PlayerTextureLoader.PlayerTextureFunction.Normal, blendAverage, blendThick), "_NormalTex");
                SetMaterialTexture(meshRenderer, PlayerTextureLoader.GetInstance().GetTexture(geometryType, headModel, PlayerTextureLoader.PlayerTextureFunction.Spec, blendAverage, blendThick), "_GlossTex");
            }            
        }
#endregion
    }   
}
