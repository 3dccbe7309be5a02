/*
 * Holds the game's graphics quality choices in static fields that any code can query, and fills
 * them from this component's serialized fields. On Awake the component marks the settings as
 * initialized. Unless OverridePlatformDefaults is set, it then derives presets from Unity's
 * current quality level through SetupForPC, and it copies each category into its static through
 * the Update methods, which also push shader LOD and MSAA into Unity. The static queries combine
 * categories, so shadow, particle and head results depend on the player asset level as well as
 * their own. Until an Awake runs, queries see the static field defaults; after that, the most
 * recent component to wake decides.
 */
using UnityEngine;

/// <summary>
/// This class lets us control the default behaviors in Unity. Since we want dynamic options to control graphics,
/// we've modified the behavior of certain builtin elements.
/// </summary>

[AddComponentMenu("Field/Graphics Settings")]
public class GraphicsSettings : MonoBehaviour
{
	/////////////////////////////////////////////////////////
	// Shader Settings
	/////////////////////////////////////////////////////////
	public enum ShaderQualityLevel
	{
		/// <summary>
		/// Members are compared by order as well as by value: AreShadersUsingNormalMaps,
		/// AreShadersUsingReflections, IsDegradationEnabled, UsePlayerDirt and ConvertTextureBias
		/// use &gt;, &gt;= or &lt;, so a level inserted in the middle shifts which features it
		/// turns on.
		/// </summary>
		Minimum = 0,
		Low,
		Medium,
		MediumExtended,
		High,
		Extreme,
		Max
	}

	/////////////////////////////////////////////////////////
	// Post-Processing Settings
	/////////////////////////////////////////////////////////
	public enum PostProcessingQualityLevel
	{
		Off = 0,
		Low,
		Medium,
		High
	}

	/////////////////////////////////////////////////////////
	// Anti-Aliasing Settings
	/////////////////////////////////////////////////////////
	public enum AntiAliasingQualityLevel
	{
		/// <summary>
		/// Awake replaces Default with the MSAA member matching Unity's current count, or with Off,
		/// before applying it. Both FXAA members give an MSAA count of 0.
		/// </summary>
		Default = 0,  // Given by system
        Off,
		MSAAx2,
		MSAAx4,
		MSAAx8,
		FXAA_Color,
        FXAA_Depth
	}

	/////////////////////////////////////////////////////////
	// Reflection Settings
	/////////////////////////////////////////////////////////
	public enum ReflectionQualityLevel
	{
		/// <summary>
		/// Off gives a size of 0 from GetReflectionTextureSize and false from
		/// UsingReflectionTextures. Minimum gives a fixed 16-pixel size instead of a fraction of
		/// the target.
		/// </summary>
		Off = 0,
		Minimum,
		QuarterResolution,
		HalfResolution,
		Full
	}

	/////////////////////////////////////////////////////////
	// Field Degradation Settings
	/////////////////////////////////////////////////////////
	public enum FieldDegradationQualityLevel
	{
		Off = 0,
		QuarterResolution,
		HalfResolution,
		Full,
	}

	/////////////////////////////////////////////////////////
	// Shadow Settings
	/////////////////////////////////////////////////////////
	public enum ShadowQualityLevel
	{
		/// <summary>
		/// GetShadowQuality lowers the first three when the player assets lack a shadow model.
		/// AreUnityShadowsSupported is false for Off, Blob, Directional, Projected and
		/// UnityAsDirectional and true for the rest. Only Accurate turns UseDeferredRendering on.
		/// </summary>
		DefaultLow = 0,
		DefaultMedium,
		DefaultHigh,
    	ForceUnity,
        Off,
        Blob,
		Directional,
        Projected,
        UnityAsDirectional,
		Accurate, // Deferred only
	}

	/////////////////////////////////////////////////////////
	// Dynamic Particle Settings
	/////////////////////////////////////////////////////////
	public enum ParticlesQualityLevel
	{
		/// <summary>
		/// WeatherOnly keeps weather but makes AreParticlesEnabled and AreStadiumFlagsEnabled
		/// false. Both Off and WeatherOnly make UseLowSpecWeather true.
		/// </summary>
		Off = 0,
		WeatherOnly,
		Full
	}

    /////////////////////////////////////////////////////////
    // Player Asset Settings
    /////////////////////////////////////////////////////////
    public enum PlayerAssetsQualityLevel
    {
        /// <summary>
        /// High and VeryHigh both count as the high quality player model, which gates degradation,
        /// particles and unique heads. Only VeryHigh turns on UseMaximumLODBias, and only Low lacks
        /// a shadow model, so only Low triggers the GetShadowQuality fallback.
        /// </summary>
        Low = 0,
        Medium,
        High,
        VeryHigh,
    }

    public enum PlayerAccessoriesQualityLevel
    {
        /// <summary>
        /// In declaration order, GetPlayerAccessoryCount maps these to 0, 1, 2 and 99.
        /// </summary>
        Off = 0,
        HeadOnly,
        Limited,
        Full
    }

    public enum PlayerHeadQualityLevel
    {
        /// <summary>
        /// BaseOnly limits skin tones to one. Only Full, and only together with the high quality
        /// player model, raises the unique head limit above one.
        /// </summary>
        BaseOnly = 0,
        BaseWithTones,
        Full
    }

    /////////////////////////////////////////////////////////
    // Constants
    /////////////////////////////////////////////////////////
    public const int ShaderQualityLODMinimum = 201;
    public const int ShaderQualityLODLow = 401;
    public const int ShaderQualityLODMedium = 601;
    public const int ShaderQualityLODMediumExtended = 651;
    public const int ShaderQualityLODHigh = 801;
    public const int ShaderQualityLODExtreme = 1001;
    /// <summary>
    /// int.MaxValue puts no ceiling on Shader.globalMaximumLOD, so every subshader stays eligible.
    /// The other constants are the LODs that ConvertShaderQualityToLOD gives each level; for
    /// example, Medium gives 601.
    /// </summary>
    public const int ShaderQualityLODMax = int.MaxValue;

    // Values
    private const int ReflectionMinimumTextureSize = 16;

	/////////////////////////////////////////////////////////
	// Dynamic Variables
	/////////////////////////////////////////////////////////
	private static ShaderQualityLevel globalShaderLevel = ShaderQualityLevel.Max;
	/// <summary>
	/// Shared state read by every static query. These defaults hold until a component's Awake
	/// copies its serialized fields in, so before then GetShaderLOD returns int.MaxValue, because
	/// the level starts at Max even though the serialized default is High.
	/// </summary>
	private static ParticlesQualityLevel globalParticlesLevel = ParticlesQualityLevel.Full;
	private static PostProcessingQualityLevel globalPostProcessingLevel = PostProcessingQualityLevel.High;
	private static ReflectionQualityLevel globalReflectionLevel = ReflectionQualityLevel.Full;
	private static FieldDegradationQualityLevel globalFieldDegradationLevel = FieldDegradationQualityLevel.Full;
	private static ShadowQualityLevel globalShadowLevel = ShadowQualityLevel.DefaultHigh;
	private static AntiAliasingQualityLevel globalAntiAliasingLevel = AntiAliasingQualityLevel.Default;
	private static PlayerAssetsQualityLevel globalPlayerAssetsLevel = PlayerAssetsQualityLevel.VeryHigh;
	private static PlayerAccessoriesQualityLevel globalPlayerAccessoriesLevel = PlayerAccessoriesQualityLevel.Full;
	private static PlayerHeadQualityLevel globalPlayerHeadLevel = PlayerHeadQualityLevel.Full;
	private static bool globalAllowDebugFeatures = true;
	private static bool globalOverridePlatformDefaults = false;
    private static bool globalForceInverted = false;
    /// <summary>
    /// Written only by UpdateStaticStates from the instance's dirtyFrame and reset by OnDestroy.
    /// AreSettingsDirty reports it.
    /// </summary>
    private static bool globalDirtyFrame = false;
    /// <summary>
    /// Set at the start of Awake and not cleared by OnDestroy, so it stays true once any component
    /// has woken.
    /// </summary>
    private static bool globalSettingsInitialized = false;

	/////////////////////////////////////////////////////////
	// Static Utilities
	/////////////////////////////////////////////////////////
	public static int ConvertShaderQualityToLOD(ShaderQualityLevel quality)
	{
		// Any unlisted value, including Max and an out-of-range cast, falls to
		// ShaderQualityLODMax, so an unknown level lifts the LOD ceiling rather than lowering it.
		// For example, Extreme gives 1001 and Max gives int.MaxValue.
		switch (quality)
		{
		case ShaderQualityLevel.Minimum: return ShaderQualityLODMinimum;
		case ShaderQualityLevel.Low: return ShaderQualityLODLow;
		case ShaderQualityLevel.Medium: return ShaderQualityLODMedium;
		case ShaderQualityLevel.MediumExtended: return ShaderQualityLODMediumExtended;
		case ShaderQualityLevel.High: return ShaderQualityLODHigh;
		case ShaderQualityLevel.Extreme: return ShaderQualityLODExtreme;
		default: return ShaderQualityLODMax;
		}
	}
	
	/////////////////////////////////////////////////////////
	// Shader Queries
	/////////////////////////////////////////////////////////
	public static int GetShaderLOD()
	{
		// Recomputes the LOD from the stored level on each call. After UpdateShaderQuality it
		// equals the value that method wrote to Shader.globalMaximumLOD.
		return ConvertShaderQualityToLOD(globalShaderLevel);
	}

	/////////////////////////////////////////////////////////
	// Composite Queries
	/////////////////////////////////////////////////////////
	public static bool IsCompositeSupported()
	{
		// Depends only on the device's render texture support and not on any quality level.
		return SystemInfo.supportsRenderTextures;
	}

	public static bool IsCompositeCopySupported()
	{
		// default returns true, but leaving this here in case we discover exceptions for particular platforms
		return true;
	}

	public static bool IsCompositeCompressionSupported()
	{
		// default returns true, but leaving this here in case we discover exceptions for particular platforms
		return true;
	}
	
	/////////////////////////////////////////////////////////
	// Shader Queries
	/////////////////////////////////////////////////////////
	public static bool AreShadersUsingNormalMaps()
	{
		// The check is strictly above Medium, so MediumExtended, High, Extreme and Max use normal
		// maps, while Minimum, Low and Medium do not.
		return globalShaderLevel > ShaderQualityLevel.Medium;
	}

    public static bool AreShadersUsingReflections()
    {
        // True only for High, Extreme and Max. MediumExtended still gets normal maps but no
        // reflections.
        return globalShaderLevel >= ShaderQualityLevel.High;
    }

	/////////////////////////////////////////////////////////
	// Reflection Queries
	/////////////////////////////////////////////////////////
	public static bool UsingReflectionTextures()
	{
		// The shader check comes first, so a Full reflection level still yields false when shaders
		// are below High.
		if (!AreShadersUsingReflections())
			return false;
		if (globalReflectionLevel == ReflectionQualityLevel.Off)
			return false;
		return true;
	}

	public static int GetReflectionTextureSize(int targetSize)
	{
		// When shaders cannot sample reflections, this returns 0, the same size that Off gives.
		if (!AreShadersUsingReflections())
			return 0;

		int textureWidth = Screen.width;
		int textureHeight = Screen.height;

		// The target is clamped to the smaller screen side before scaling. A target of 1024 on a
		// 1920x1080 screen stays 1024, and HalfResolution gives 512. On an 800x600 screen the
		// target becomes 600, and QuarterResolution gives 150.
		targetSize = Mathf.Min(targetSize, Mathf.Min(textureWidth, textureHeight));
		
		switch (globalReflectionLevel)
		{
		case ReflectionQualityLevel.Full: return targetSize;
		case ReflectionQualityLevel.HalfResolution: return targetSize / 2;
		case ReflectionQualityLevel.QuarterResolution: return targetSize / 4;
		// Minimum ignores the target and the screen, so it can exceed the quarter size: a target
		// of 32 gives 8 at QuarterResolution but 16 here.
		case ReflectionQualityLevel.Minimum: return ReflectionMinimumTextureSize;
		// Reached for Off, giving 0.
		default: return 0;
		}
	}

	/////////////////////////////////////////////////////////
	// Field Degradation Queries
	/////////////////////////////////////////////////////////
	public static FieldDegradationQualityLevel GetFieldDegradationQualityLevel()
	{
		return globalFieldDegradationLevel;
	}

	public static bool IsDegradationEnabled()
	{
		// All three conditions must hold: a level other than Off, High or VeryHigh player assets,
		// and shaders at MediumExtended or above.
		if (globalFieldDegradationLevel == FieldDegradationQualityLevel.Off ||
            !DoesPlayerModelHaveSpecialTransforms())
			return false;
		return globalShaderLevel >= ShaderQualityLevel.MediumExtended;
	}

	public static int GetDegradationTextureSize(int targetSize)
	{
		// Scales by the degradation level only and does not consult IsDegradationEnabled. Integer
		// division truncates, so 1023 at QuarterResolution gives 255; Off gives 0.
		switch (globalFieldDegradationLevel)
		{
		case FieldDegradationQualityLevel.Full: return targetSize;
		case FieldDegradationQualityLevel.HalfResolution: return targetSize / 2;
		case FieldDegradationQualityLevel.QuarterResolution: return targetSize / 4;
		default: return 0;
		}
	}

	/////////////////////////////////////////////////////////
	// Anti-Aliasing Queries
	/////////////////////////////////////////////////////////
	public static int GetMsaaValueForQuality()
	{
		switch (globalAntiAliasingLevel)
		{
		// Default reports the count Unity is currently using rather than a fixed number.
		case AntiAliasingQualityLevel.Default: return QualitySettings.antiAliasing;
		case AntiAliasingQualityLevel.MSAAx8: return 8;
		case AntiAliasingQualityLevel.MSAAx4: return 4;
		case AntiAliasingQualityLevel.MSAAx2: return 2;
		// Off and both FXAA levels land here, so FXAA runs with an MSAA count of 0.
		default: return 0;
		}
	}

    public static AntiAliasingQualityLevel GetAntiAliasingQualityLevel()
    {
        return globalAntiAliasingLevel;
    }

	public static AntiAliasingQualityLevel GetMsaaQualityForValue(int value)
	{
		// The inverse of GetMsaaValueForQuality for 2, 4 and 8. Any other count, including 0 and
		// 1, maps to Off, never to Default or an FXAA level.
		switch (value)
		{
		case 8: return AntiAliasingQualityLevel.MSAAx8;
		case 4: return AntiAliasingQualityLevel.MSAAx4;
		case 2: return AntiAliasingQualityLevel.MSAAx2;
		default: return AntiAliasingQualityLevel.Off;
		}
	}
	
	public static bool IsChangingMsaa()
	{
		// Only Default leaves QualitySettings.antiAliasing alone. Off and the FXAA levels count as
		// a change because they write 0.
		return globalAntiAliasingLevel != AntiAliasingQualityLevel.Default;
	}

	public static bool IsUsingFXAA()
	{
		return globalAntiAliasingLevel == AntiAliasingQualityLevel.FXAA_Color ||
            globalAntiAliasingLevel == AntiAliasingQualityLevel.FXAA_Depth;
	}

    public static bool FXAAUsesDepthTexture()
    {
        // Only FXAA_Depth needs a depth texture; FXAA_Color works from color alone.
        switch (globalAntiAliasingLevel)
        {
            case AntiAliasingQualityLevel.FXAA_Depth: return true;
            default: return false;
        }
    }

    /////////////////////////////////////////////////////////
    // Post-Processing Queries
    /////////////////////////////////////////////////////////
	public static bool DofUsesDepthTexture()
	{
		// Every post-processing level except Off runs depth of field, and IsUsingPostDof returns
		// this same result.
		return globalPostProcessingLevel != PostProcessingQualityLevel.Off;
	}

    /// <summary>
    /// Tilt shift doesn't use a near blur, so low keeps it off.
    /// </summary>
    public static bool DofHasNearPlane()
    {
        return globalPostProcessingLevel == PostProcessingQualityLevel.High ||
            globalPostProcessingLevel == PostProcessingQualityLevel.Medium;
    }

    public static bool IsUsingPostDof()
    {
        return DofUsesDepthTexture();
    }

    public static bool PostUsesDepthTexture()
    {
        // True when either consumer needs depth. For example, post-processing Off with FXAA_Depth
        // still returns true.
        return FXAAUsesDepthTexture() || DofUsesDepthTexture();
    }

    public static PostProcessingQualityLevel GetPostProcessingQualityLevel()
    {
        return globalPostProcessingLevel;
    }

    public static bool UseStadiumBoxBlur()
    {
        return globalPostProcessingLevel != PostProcessingQualityLevel.Off &&
            !IsUsingPostDof();
    }

    public static bool IsPostProcessingEnabled()
    {
        return globalPostProcessingLevel != PostProcessingQualityLevel.Off;
    }

    public static bool UseHighPostProcessing()
    {
        return globalPostProcessingLevel == PostProcessingQualityLevel.High;
    }

    public static bool UseMediumPostProcessing()
    {
        return globalPostProcessingLevel == PostProcessingQualityLevel.Medium;
    }

	/////////////////////////////////////////////////////////
	// Shadow Queries
	/////////////////////////////////////////////////////////
	public static bool UseDeferredRendering()
    {
		// Deferred rendering is selected by the shadow level alone, and only by Accurate.
		return globalShadowLevel == ShadowQualityLevel.Accurate;
	}

	public static ShadowQualityLevel GetShadowQuality()
	{	
		// the player model has high definition shadows
		// need to do this because, unlike the rest of the environment,
		// the player cannot be blob shadowed		
		if (DoesPlayerModelHaveShadowModel())
			return globalShadowLevel;

		// we know that this player model doesn't have accurate shadows
		// so fallback to the lowest default
		if (globalShadowLevel == GraphicsSettings.ShadowQualityLevel.DefaultHigh ||
			globalShadowLevel == GraphicsSettings.ShadowQualityLevel.DefaultMedium)
		{
            // With Low player assets, DefaultHigh and DefaultMedium both come back as DefaultLow.
            return GraphicsSettings.ShadowQualityLevel.DefaultLow;
		}	
		
        // fallback to blob
		if (globalShadowLevel == GraphicsSettings.ShadowQualityLevel.Directional ||
            globalShadowLevel == GraphicsSettings.ShadowQualityLevel.Projected)
        {
            // For example, a stored Projected with Low assets comes back as Blob.
            return GraphicsSettings.ShadowQualityLevel.Blob;
        }

        // DefaultLow, ForceUnity, Off, Blob, UnityAsDirectional and Accurate pass through
        // unchanged even without a shadow model.
        return globalShadowLevel;
	}

	public static bool AreUnityShadowsSupported()
	{
        // Reads the stored level, not GetShadowQuality, so the player-model fallback has no effect
        // here: a stored DefaultHigh stays true even with Low assets.
        switch (globalShadowLevel)
        {
            case ShadowQualityLevel.Off:
            case ShadowQualityLevel.Blob:
            case ShadowQualityLevel.Directional:
            case ShadowQualityLevel.Projected:
            case ShadowQualityLevel.UnityAsDirectional:
                return false;
            default:
                return true;
        }
	}

    /////////////////////////////////////////////////////////
    // Particle Queries
    /////////////////////////////////////////////////////////
    public static bool AreParticlesEnabled()
    {
        // Needs both Full particles and High or VeryHigh player assets. Full particles with Medium
        // assets turn particles off while weather stays on.
        return (globalParticlesLevel == ParticlesQualityLevel.Full && DoesPlayerModelHaveSpecialTransforms());
    }

    public static bool IsWeatherEnabled()
    {
        return globalParticlesLevel == ParticlesQualityLevel.Full || 
               globalParticlesLevel == ParticlesQualityLevel.WeatherOnly;
    }

    public static bool UseLowSpecWeather()
    {
        // True for Off as well as WeatherOnly.
        return globalParticlesLevel != ParticlesQualityLevel.Full;
    }

    public static bool AreStadiumFlagsEnabled()
	{
        // Since UseLowDetailEnvironments returns false, this equals whether particles are Full.
        return ((globalParticlesLevel == ParticlesQualityLevel.Full) && !UseLowDetailEnvironments());
	}

    /////////////////////////////////////////////////////////
    // Players Queries
    /////////////////////////////////////////////////////////
    public static bool DoesPlayerModelHaveSpecialTransforms()
    {
        // Special transforms exist only at High or VeryHigh assets. Every feature gated on this
        // call (degradation, particles, unique heads) therefore turns off at Low or Medium.
        return (UseHighQualityPlayerModel());
    }

    public static bool DoesPlayerModelHaveShadowModel()
    {
        // Medium has a shadow model even without special transforms, so only Low makes
        // GetShadowQuality fall back.
        return UseHighQualityPlayerModel() || UseMediumQualityPlayerModel();
    }

    public static bool UseLowQualityPlayerModel()
    {
        return globalPlayerAssetsLevel == PlayerAssetsQualityLevel.Low;
    }

    public static bool UseMediumQualityPlayerModel()
    {
        return globalPlayerAssetsLevel == PlayerAssetsQualityLevel.Medium;
    }

    public static bool UseHighQualityPlayerModel()
    {
        return globalPlayerAssetsLevel == PlayerAssetsQualityLevel.High ||
            globalPlayerAssetsLevel == PlayerAssetsQualityLevel.VeryHigh;
    }

    public static bool UseMaximumLODBias()
    {
        // Among these queries, this is the only one that tells VeryHigh apart from High.
        return globalPlayerAssetsLevel == PlayerAssetsQualityLevel.VeryHigh;
    }

    public static PlayerAssetsQualityLevel GetPlayerAssetQuality()
    {
        return globalPlayerAssetsLevel;
    }

    public static int GetPlayerTextureReduction()
    {
        // Fixed at 1, whatever the levels are.
        return 1;
    }

    public static int GetPlayerAccessoryCount()
    {
        // Off reaches the default case and returns 0.
        switch (globalPlayerAccessoriesLevel)
        {
            case PlayerAccessoriesQualityLevel.Full: return 99;
            case PlayerAccessoriesQualityLevel.Limited: return 2;
            case PlayerAccessoriesQualityLevel.HeadOnly: return 1;
            default: return 0;
        }
    }

    public static int GetMaximumUniqueHeads()
    {
        // Both conditions are needed: Full heads with Medium player assets still give 1.
        if (globalPlayerHeadLevel == PlayerHeadQualityLevel.Full && DoesPlayerModelHaveSpecialTransforms())
            return 999;
        else
            return 1;
    }

    public static int GetMaximumSkinTones()
    {
        // BaseWithTones and Full both allow 999 tones; only BaseOnly restricts to 1.
        switch (globalPlayerHeadLevel)
        {
            case PlayerHeadQualityLevel.BaseOnly: return 1;
            default: return 999;
        }
    }

    public static bool UseLowDetailEnvironments()
    {
        // Constant false. UsePlayerLightProbes, UseSimpleLightmaps and AreStadiumFlagsEnabled all
        // derive from it.
        return false;
    }

    /////////////////////////////////////////////////////////
	// Asset Queries
	/////////////////////////////////////////////////////////
	public static bool IsMeshOptimized()
	{
		return true;
	}
	
	public static bool DestroyUnusedAccessories()
	{
		return true;
	}

    /////////////////////////////////////////////////////////
    // Fixups
    /////////////////////////////////////////////////////////
    public static bool TextureCoordinatesAreInverted()
    {
        /// Reminder:
        /// This isn't inversion where we need to flip for someone's preference.
        /// This is inversion where a platform wants textures to be
        /// upside down, and we need to flip to undo this.
        return (false);
    }

    public static bool HackOffAOContrast()
    {
        return false;
    }

	/////////////////////////////////////////////////////////
	// Rendering Queries
	/////////////////////////////////////////////////////////
	public static bool UsePlayerDirt()
	{
		// Uses the same threshold as the shader check in IsDegradationEnabled: MediumExtended and
		// up.
		return globalShaderLevel >= ShaderQualityLevel.MediumExtended;
	}
	
	public static bool UsePlayerLightProbes()
	{
		return !UseLowDetailEnvironments();
	}

	public static bool UseSimpleLightmaps()
	{
		return UseLowDetailEnvironments();
	}
	
	public static bool UsePlayerBlendShapes()
	{
		// default for now, but leaving here in case we need to change it
		return true;
	}

    public static bool UseSimpleAnimations()
    {
        return false;
    }
	
	public static float ConvertTextureBias(float desiredBias)
	{
		// Below Medium (Minimum and Low), the requested bias is dropped to 0. A bias of -0.5 at
		// Low returns 0, while at Medium it stays -0.5.
		if (globalShaderLevel >= ShaderQualityLevel.Medium)
			return desiredBias;

		return 0;
	}

	/////////////////////////////////////////////////////////
	// Debug Queries
	/////////////////////////////////////////////////////////
	public static bool AreDebugFeaturesEnabled()
	{
		return false;
	}

    public static bool ShouldForceInverted()
    {
        // We XOR with normal inversion! Good work.
        if (TextureCoordinatesAreInverted())
            return !globalForceInverted;
        // While TextureCoordinatesAreInverted returns false, the result is simply
        // globalForceInverted. If it returned true, a ForceInverted of true would cancel it and
        // the result would be false.
        return globalForceInverted;
    }
	
	/////////////////////////////////////////////////////////
	// Update Queries
	/////////////////////////////////////////////////////////
	
	// return true only for the single frame the settings needs to be updated
	public static bool AreSettingsDirty()
	{
		// Holds whatever UpdateStaticStates last copied from dirtyFrame. Awake copies false, and
		// OnDestroy resets it to false.
		return globalDirtyFrame;
	}
	
	public static bool AreSettingsInitialized()
	{
		// True from the start of the first Awake onward, so callers can tell static defaults from
		// configured values.
		return globalSettingsInitialized;
	}
	
	
	
	/////////////////////////////////////////////////////////
	// Code Below is Instance Utilities
	/////////////////////////////////////////////////////////
	[SerializeField] public ShaderQualityLevel ShaderLevel = ShaderQualityLevel.High;
	/// <summary>
	/// These serialized fields, with ShaderLevel above, are the per-instance copy of each category.
	/// Changing one at runtime does not affect the static queries until the matching Update method
	/// copies it across.
	/// </summary>
	[SerializeField] public PostProcessingQualityLevel PostProcessingLevel = PostProcessingQualityLevel.High;
	[SerializeField] public ReflectionQualityLevel ReflectionLevel = ReflectionQualityLevel.Full;
	[SerializeField] public FieldDegradationQualityLevel FieldDegradationLevel = FieldDegradationQualityLevel.Full;
	[SerializeField] public ShadowQualityLevel ShadowLevel = ShadowQualityLevel.DefaultHigh;
	[SerializeField] public ParticlesQualityLevel ParticlesLevel = ParticlesQualityLevel.Full;
    [SerializeField] public PlayerAssetsQualityLevel PlayerAssetsLevel = PlayerAssetsQualityLevel.VeryHigh;
    [SerializeField] public PlayerAccessoriesQualityLevel PlayerAccessoriesLevel = PlayerAccessoriesQualityLevel.Full;
    [SerializeField] public PlayerHeadQualityLevel PlayerHeadLevel = PlayerHeadQualityLevel.Full;
	[SerializeField] public AntiAliasingQualityLevel AntiAliasingLevel = AntiAliasingQualityLevel.Default;
	[SerializeField] public bool OverridePlatformDefaults = false;
	[SerializeField] public bool AllowDebugFeatures = true;
    [SerializeField] public bool ForceInverted = false;
    /// <summary>
    /// UpdateStaticStates copies this into the static dirty flag.
    /// </summary>
    private bool dirtyFrame = false;
	
	/////////////////////////////////////////////////////////
	// Update Methods
	/////////////////////////////////////////////////////////
	public void UpdateShaderQuality()
	{
		globalShaderLevel = ShaderLevel;
		// Also writes Unity's global shader LOD, so subshaders above the chosen level are skipped;
		// Medium, for example, writes 601.
		Shader.globalMaximumLOD = ConvertShaderQualityToLOD(ShaderLevel);
	}
	
	public void UpdateReflectionQuality()
	{
		globalReflectionLevel = ReflectionLevel;
	}
	
	public void UpdateFieldDegradationQuality()
	{
		globalFieldDegradationLevel = FieldDegradationLevel;
	}
	
	public void UpdateShadowQuality()
	{
		globalShadowLevel = ShadowLevel;
	}
	
	public void UpdateParticlesQuality()
	{
        globalParticlesLevel = ParticlesLevel;
    }

    public void UpdatePlayerAssetsQuality()
    {
        globalPlayerAssetsLevel = PlayerAssetsLevel;
    }

    public void UpdatePlayerAccessoriesQuality()
    {
        globalPlayerAccessoriesLevel = PlayerAccessoriesLevel;
    }

    public void UpdatePlayerHeadQuality()
    {
        globalPlayerHeadLevel = PlayerHeadLevel;
    }

	public void UpdateAntiAliasingQuality()
	{
		globalAntiAliasingLevel = AntiAliasingLevel;
		// The static is set first because IsChangingMsaa and GetMsaaValueForQuality read it.
		// Default leaves QualitySettings untouched; MSAAx4 writes 4, and Off or FXAA writes 0.
		if (IsChangingMsaa())
			QualitySettings.antiAliasing = GetMsaaValueForQuality();
	}
	
	public void UpdatePostProcessingQuality()
	{
		globalPostProcessingLevel = PostProcessingLevel;
	}
	
	public void UpdateStaticStates()
	{
		// Copies the flags that the per-category methods do not handle; Awake calls this last.
		globalOverridePlatformDefaults = OverridePlatformDefaults;
		globalAllowDebugFeatures = AllowDebugFeatures;
        globalForceInverted = ForceInverted;
        globalDirtyFrame = dirtyFrame;
    }
	
	/////////////////////////////////////////////////////////
	// Installation Methods
	/////////////////////////////////////////////////////////
	private void SetupForVita()
	{
        // Shader
        ShaderLevel = ShaderQualityLevel.Low;

        // Anti-aliasing
        AntiAliasingLevel = AntiAliasingQualityLevel.Default;

        // Post-Processing
        PostProcessingLevel = PostProcessingQualityLevel.Off;

        // Reflection
        ReflectionLevel = ReflectionQualityLevel.Off;

        // Field Degradation 
        FieldDegradationLevel = FieldDegradationQualityLevel.Off;

        // Shadows
        ShadowLevel = ShadowQualityLevel.Blob;

        // Particles
        ParticlesLevel = ParticlesQualityLevel.WeatherOnly;

        // Players
        PlayerAssetsLevel = PlayerAssetsQualityLevel.Low;
        PlayerAccessoriesLevel = PlayerAccessoriesQualityLevel.HeadOnly;
        PlayerHeadLevel = PlayerHeadQualityLevel.BaseWithTones;
	}

	/// <summary>
	/// Like the other fixed presets, this writes only the serialized fields. The statics and
	/// Unity's settings change only when the Update methods run afterwards.
	/// </summary>
	private void SetupForPs3()
	{
		// Shader
		ShaderLevel = ShaderQualityLevel.Medium;
		
		// Anti-aliasing
		AntiAliasingLevel = AntiAliasingQualityLevel.Default;
		
		// Post-Processing
		PostProcessingLevel = PostProcessingQualityLevel.Off;
		
		// Reflection
		ReflectionLevel = ReflectionQualityLevel.Off;
		
		// Field Degradation 
		FieldDegradationLevel = FieldDegradationQualityLevel.Off;
		
		// Shadows
		ShadowLevel = ShadowQualityLevel.Blob;
		
		// Particles
		ParticlesLevel = ParticlesQualityLevel.WeatherOnly;
		
		// Players
		PlayerAssetsLevel = PlayerAssetsQualityLevel.Low;
		PlayerAccessoriesLevel = PlayerAccessoriesQualityLevel.HeadOnly;
		PlayerHeadLevel = PlayerHeadQualityLevel.BaseWithTones;
	}

    private void SetupForPs4()
    {
        // Shader
        ShaderLevel = ShaderQualityLevel.High;

        // Anti-aliasing
        AntiAliasingLevel = AntiAliasingQualityLevel.Default;

        // Post-Processing
        PostProcessingLevel = PostProcessingQualityLevel.High;

        // Reflection
        ReflectionLevel = ReflectionQualityLevel.Full;

        // Field Degradation 
        FieldDegradationLevel = FieldDegradationQualityLevel.Full;

        // Shadows
        ShadowLevel = ShadowQualityLevel.DefaultHigh;

        // Particles
        ParticlesLevel = ParticlesQualityLevel.Full;

        // Players
        PlayerAssetsLevel = PlayerAssetsQualityLevel.VeryHigh;
        PlayerAccessoriesLevel = PlayerAccessoriesQualityLevel.Full;
        PlayerHeadLevel = PlayerHeadQualityLevel.Full;
    }

	/// <summary>
	/// UnityAsDirectional makes AreUnityShadowsSupported false, and Medium assets keep a shadow
	/// model, so GetShadowQuality returns that level unchanged.
	/// </summary>
	private void SetupForXbox360()
	{
		// Shader
		ShaderLevel = ShaderQualityLevel.Medium;
		
		// Anti-aliasing
		AntiAliasingLevel = AntiAliasingQualityLevel.Default;
		
		// Post-Processing
		PostProcessingLevel = PostProcessingQualityLevel.Off;
		
		// Reflection
		ReflectionLevel = ReflectionQualityLevel.Off;
		
		// Field Degradation 
		FieldDegradationLevel = FieldDegradationQualityLevel.Off;
		
		// Shadows
		ShadowLevel = ShadowQualityLevel.UnityAsDirectional;
		
		// Particles
		ParticlesLevel = ParticlesQualityLevel.WeatherOnly;
		
		// Players
		PlayerAssetsLevel = PlayerAssetsQualityLevel.Medium;
		PlayerAccessoriesLevel = PlayerAccessoriesQualityLevel.HeadOnly;
		PlayerHeadLevel = PlayerHeadQualityLevel.BaseWithTones;
	}

    /// <summary>
    /// Differs from the preset above in Medium post-processing, HalfResolution reflections and High
    /// rather than VeryHigh assets, so UseMaximumLODBias is false here.
    /// </summary>
    private void SetupForXboxOne()
    {
        // Shader
        ShaderLevel = ShaderQualityLevel.High;

        // Anti-aliasing
        AntiAliasingLevel = AntiAliasingQualityLevel.Default;

        // Post-Processing
        PostProcessingLevel = PostProcessingQualityLevel.Medium;

        // Reflection
        ReflectionLevel = ReflectionQualityLevel.HalfResolution;

        // Field Degradation 
        FieldDegradationLevel = FieldDegradationQualityLevel.Full;

        // Shadows
        ShadowLevel = ShadowQualityLevel.DefaultHigh;

        // Particles
        ParticlesLevel = ParticlesQualityLevel.Full;

        // Players
        PlayerAssetsLevel = PlayerAssetsQualityLevel.High;
        PlayerAccessoriesLevel = PlayerAccessoriesQualityLevel.Full;
        PlayerHeadLevel = PlayerHeadQualityLevel.Full;
    }

	private void SetupForPC()
	{
        string[] names = QualitySettings.names;

		int quality = QualitySettings.GetQualityLevel();
		int minimum = 0;
		// Tiers come from the count of quality names. With six names, medium is 3 and maximum is
		// 5: level 0 takes the minimum branch, 1 and 2 the low branch, 3 the medium branch, 4 the
		// MediumExtended branch and 5 the top branch.
		int medium = names.Length / 2;
		// With only two names, medium and maximum are both 1, so level 1 takes the quality ==
		// medium branch and the upper branches are never reached.
		int maximum = names.Length - 1;

        // Default lets Awake take the MSAA count from Unity's selected quality level instead of
        // forcing one.
        AntiAliasingLevel = AntiAliasingQualityLevel.Default;

		// Using <= means level 0 lands here even when there is only one quality name and medium is
		// also 0.
		if (quality <= minimum)
		{
            // Shader
            ShaderLevel = ShaderQualityLevel.Minimum;

            // Post-Processing
            PostProcessingLevel = PostProcessingQualityLevel.Off;

            // Reflection
            ReflectionLevel = ReflectionQualityLevel.Off;

            // Field Degradation 
            FieldDegradationLevel = FieldDegradationQualityLevel.Off;

			// Shadows
			ShadowLevel = ShadowQualityLevel.Off;

            // Particles
            ParticlesLevel = ParticlesQualityLevel.Off;

            // Players
            PlayerAssetsLevel = PlayerAssetsQualityLevel.Low;
            PlayerAccessoriesLevel = PlayerAccessoriesQualityLevel.Off;
            PlayerHeadLevel = PlayerHeadQualityLevel.BaseWithTones;
		}
		else if (quality < medium)
		{
            // Shader
            ShaderLevel = ShaderQualityLevel.Medium;

			// Post-Processing
			PostProcessingLevel = PostProcessingQualityLevel.Off;
			
			// Reflection
			ReflectionLevel = ReflectionQualityLevel.Off;
			
			// Field Degradation 
			FieldDegradationLevel = FieldDegradationQualityLevel.Off;
            
			// Shadows
            ShadowLevel = ShadowQualityLevel.Blob;

            // Particles
            ParticlesLevel = ParticlesQualityLevel.WeatherOnly;

            // Players
            PlayerAssetsLevel = PlayerAssetsQualityLevel.Low;
            PlayerAccessoriesLevel = PlayerAccessoriesQualityLevel.HeadOnly;
            PlayerHeadLevel = PlayerHeadQualityLevel.BaseWithTones;
		}
        else if (quality == medium)
        {
            // Shader
            ShaderLevel = ShaderQualityLevel.Medium;

            // Post-Processing
            PostProcessingLevel = PostProcessingQualityLevel.Low;

            // Reflection
            ReflectionLevel = ReflectionQualityLevel.Off;

            // Field Degradation 
            FieldDegradationLevel = FieldDegradationQualityLevel.Off;

            // Shadows
            ShadowLevel = ShadowQualityLevel.DefaultHigh;

            // Particles
            ParticlesLevel = ParticlesQualityLevel.WeatherOnly;

            // Players
            PlayerAssetsLevel = PlayerAssetsQualityLevel.Medium;
            PlayerAccessoriesLevel = PlayerAccessoriesQualityLevel.HeadOnly;
            PlayerHeadLevel = PlayerHeadQualityLevel.BaseWithTones;
        }
		else
		{
			// Only the highest index gets High shaders, Full reflections, High post-processing and
			// VeryHigh assets. The settings after this if/else apply to both upper tiers.
			if (quality < maximum)
			{
                // Shader
                ShaderLevel = ShaderQualityLevel.MediumExtended;

                // Reflection
                ReflectionLevel = ReflectionQualityLevel.Off;

                // Post-Processing
                PostProcessingLevel = PostProcessingQualityLevel.Medium;

                // Players
                PlayerAssetsLevel = PlayerAssetsQualityLevel.High;
			}
			else
			{
                // Shader
                ShaderLevel = ShaderQualityLevel.High;

                // Reflection
                ReflectionLevel = ReflectionQualityLevel.Full;

                // Post-Processing
                PostProcessingLevel = PostProcessingQualityLevel.High;

                // Players
                PlayerAssetsLevel = PlayerAssetsQualityLevel.VeryHigh;
			}
			
			// Field Degradation 
			FieldDegradationLevel = FieldDegradationQualityLevel.Full;
	
			// Shadows
			ShadowLevel = ShadowQualityLevel.DefaultHigh;
			
			// Particles
			ParticlesLevel = ParticlesQualityLevel.Full;
			
			// Players
			PlayerAccessoriesLevel = PlayerAccessoriesQualityLevel.Full;
			PlayerHeadLevel = PlayerHeadQualityLevel.Full;
		}
		
	}

	/////////////////////////////////////////////////////////
	// MonoBehaviour Methods
	/////////////////////////////////////////////////////////
	private void Awake () 
	{		
		// Set our static behaviors where they are accessible
		globalSettingsInitialized = true;
		
		// Update PC Defaults
		if (!OverridePlatformDefaults)
			SetupForPC();
		
		// Feed settings to our static utilities
		UpdateShaderQuality();
		// Each Update method copies one serialized field to its static. They run after SetupForPC,
		// so the stored values are the derived presets, or the inspector values when
		// OverridePlatformDefaults is true.
		UpdateReflectionQuality();
		UpdateFieldDegradationQuality();
		UpdateShadowQuality();
		UpdateParticlesQuality();
        UpdatePlayerAssetsQuality();
        UpdatePlayerAccessoriesQuality();
        UpdatePlayerHeadQuality();

		// Update anti-aliasing quality, save unity default so we dont disturb anything.
		if (AntiAliasingLevel == AntiAliasingQualityLevel.Default)
			AntiAliasingLevel = GetMsaaQualityForValue(QualitySettings.antiAliasing);
		// By this point Default has become the member matching Unity's current MSAA count. For
		// example, 4 becomes MSAAx4, so this call writes 4 back, and later queries see MSAAx4
		// rather than Default.
		UpdateAntiAliasingQuality();

        // Update post processing quality
        UpdatePostProcessingQuality();

		// Should overall field quality need to change later, we can allow this.
        dirtyFrame = false;

        // Runs last so that the dirty flag copied into the static is the false set just above.
        UpdateStaticStates();
	}

	private void OnDestroy()
	{
		// Only the dirty flag is reset. The quality statics and the initialized flag keep their
		// last values after the component is gone.
		globalDirtyFrame = false;
	}
}
