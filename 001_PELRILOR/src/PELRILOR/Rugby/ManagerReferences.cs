/*
 * Holds the player's options and the per-match settings for a rugby match. GameOptions is a plain
 * bag of volume, rule, HUD and tutorial values. GameSettings stores the match choices, maps game
 * controller slots to system controllers, and resolves the chosen time, weather and wind into
 * current values. The generate methods depend on call order: GenerateWeather reads the current
 * time and may change it, and GenerateWind reads the AI difficulty. So the time should be
 * generated before the weather, and the difficulty should be set before the wind. RefreshWind is
 * then ticked every frame to vary the wind speed around its nominal value.
 */
namespace PELRILOR.Rugby
{
  using UnityEngine;
  using PELRILOR.Rugby.Gameplay;
  using PELRILOR.Rugby.TeamManagement;

  /// <summary>
  /// Values are stored exactly as given, with no range checks. The constructor sets every volume to
  /// 1 and every toggle to true. The tutorial flag and the two preferred team IDs keep their
  /// defaults of false and 0.
  /// </summary>
  public class GameOptions
  {
    // Sound options
    private float m_fcommentaryVolume;
    private float m_fmusicVolume;
    private float m_sfxVolume;

    // Rule enabled/disabled options
    private bool m_bKnockOnsEnabled;
    private bool m_bForwardPassingEnabled;
    private bool m_bOffsidesEnabled;
    private bool m_bFatigueEnabled;
    private bool m_bInjuryEnabled;

    // Pass options
    private bool m_bUseDirectionalPassing;

    // HUD options
    private bool m_bOffsideMarkersEnabled;
    private bool m_bPlayerNameTagsEnabled;
    private bool m_bPlayerInfoBarsEnabled;
    private bool m_bControlHelpPromptsEnabled;
    private bool m_bRadarEnabled;

    // Miscellaneous
    private bool m_bControllerVibration;
    private GameSettings.CameraSettings m_currentCameraSettings;

    //Tutorial
    private bool m_bTutorialDisplayed;

    //Friendly Match
    private int m_iPreferredFriendlyMatchHomeTeamID;
    private int m_iPreferredFriendlyMatchAwayTeamID;

    public GameOptions()
    {
      // The camera is set explicitly even though SIDE_ON is 0, the field's default.
      CurrentCameraSettings = GameSettings.CameraSettings.SIDE_ON;

      CommentaryVolume = 1.0f;
      MusicVolume = 1.0f;
      SFXVolume = 1.0f;

      KnockOnsEnabled = true;
      ForwardPassingEnabled = true;
      OffsidesEnabled = true;
      FatigueEnabled = true;
      InjuriesEnabled = true;

      UseDirectionalPassing = true;

      OffsideMarkersEnabled = true;
      PlayerNameTagsEnabled = true;
      PlayerInfoBarsEnabled = true;
      ControlHelpPromptsEnabled = true;
      RadarEnabled = true;
      VibrationEnabled = true;
    }

    public float CommentaryVolume
    {
      get { return m_fcommentaryVolume; }
      set { m_fcommentaryVolume = value; }
    }

    public float MusicVolume
    {
      get { return m_fmusicVolume; }
      set { m_fmusicVolume = value; }
    }

    public float SFXVolume
    {
      get { return m_sfxVolume; }
      set { m_sfxVolume = value; }
    }

    public bool KnockOnsEnabled
    {
      get { return m_bKnockOnsEnabled; }
      set { m_bKnockOnsEnabled = value; }
    }

    public bool ForwardPassingEnabled
    {
      get { return m_bForwardPassingEnabled; }
      set { m_bForwardPassingEnabled = value; }
    }

    public bool OffsidesEnabled
    {
      get { return m_bOffsidesEnabled; }
      set { m_bOffsidesEnabled = value; }
    }

    public bool FatigueEnabled
    {
      get { return m_bFatigueEnabled; }
      set { m_bFatigueEnabled = value; }
    }

    public bool InjuriesEnabled
    {
      get { return m_bInjuryEnabled; }
      set { m_bInjuryEnabled = value; }
    }

    public bool UseDirectionalPassing
    {
      get { return m_bUseDirectionalPassing; }
      set { m_bUseDirectionalPassing = value; }
    }

    public bool OffsideMarkersEnabled
    {
      get { return m_bOffsideMarkersEnabled; }
      set { m_bOffsideMarkersEnabled = value; }
    }

    public bool PlayerNameTagsEnabled
    {
      get { return m_bPlayerNameTagsEnabled; }
      set { m_bPlayerNameTagsEnabled = value; }
    }

    public bool PlayerInfoBarsEnabled
    {
      get { return m_bPlayerInfoBarsEnabled; }
      set { m_bPlayerInfoBarsEnabled = value; }
    }

    public bool ControlHelpPromptsEnabled
    {
      get { return m_bControlHelpPromptsEnabled; }
      set { m_bControlHelpPromptsEnabled = value; }
    }

    public bool RadarEnabled
    {
      get { return m_bRadarEnabled; }
      set { m_bRadarEnabled = value; }
    }

    public bool VibrationEnabled
    {
      get { return m_bControllerVibration; }
      set { m_bControllerVibration = value; }
    }

    public GameSettings.CameraSettings CurrentCameraSettings
    {
      get { return m_currentCameraSettings; }
      set { m_currentCameraSettings = value; }
    }

    public bool HasTutorialBeenDisplayed
    {
      get { return m_bTutorialDisplayed; }
      set { m_bTutorialDisplayed = value; }
    }

    public int PreferredFriendlyMatchHomeTeamID
    {
      get{ return m_iPreferredFriendlyMatchHomeTeamID; }
      set{ m_iPreferredFriendlyMatchHomeTeamID = value; }
    }

    public int PreferredFriendlyMatchAwayTeamID
    {
      get{ return m_iPreferredFriendlyMatchAwayTeamID; }
      set{ m_iPreferredFriendlyMatchAwayTeamID = value; }
    }
  }

  public class GameSettings
  {
    public enum CameraSettings
    {
      SIDE_ON = 0,
      END_ON
    }

    public enum AIDifficulty
    {
      AI_DIFFICULTY_EASY = 0,
      AI_DIFFICULTY_MEDIUM,
      AI_DIFFICULTY_HARD,
      MAX,
    }

    /// <summary>
    /// MAX is 4 and counts the four listed lengths. HALF_LENGTH_THIRTY_SECOND is 5, past MAX, so
    /// any loop bounded by MAX never reaches it.
    /// </summary>
    public enum HalfLength
    {
      HALF_LENGTH_FIVE_MINUTES = 0,
      HALF_LENGTH_TEN_MINUTES,
      HALF_LENGTH_TWENTY_MINUTES,
      HALF_LENGTH_FOURTY_MINUTES,
      MAX,

      // Not in the list
      HALF_LENGTH_THIRTY_SECOND = 5,
    }

    public enum PitchType
    {
      PITCH_TYPE_00 = 0,
      PITCH_TYPE_01,
      PITCH_TYPE_02,
      PITCH_TYPE_03,
      PITCH_TYPE_04,
      PITCH_TYPE_05,
      PITCH_TYPE_06,
      PITCH_TYPE_07,
      PITCH_TYPE_08,
      PITCH_TYPE_09,
      PITCH_TYPE_10,
      MAX,
    }
    public enum SettingsTypes
    {
      PLAY_MATCH = 0,
      SQUAD_MANAGEMENT,
      SETTINGS,

      //Sub Settings

      WINDTYPE,
      TIME,
      WEATHER,
      CONTROLLER_SETTINGS,
      HALF_LENGTH,
      AI_DIFFICULTY,
      PITCH_TYPE,
      TIEBREAK_SETTINGS,
      ENABLE_RULES,
      STADIUM,

      MAX,
    }

    /// <summary>
    /// Numbering starts at 2, so STADIUM1 to STADIUM3 are 2 to 4 and MAX is 5. The field's default
    /// of 0 matches no member, which is why the constructor sets STADIUM1.
    /// </summary>
    public enum Stadiums
    {
      STADIUM1 = 2,
      STADIUM2,
      STADIUM3,
      MAX,
    }

    public enum TieBreakSettings
    {
      TIEBREAK_SETTINGS_NONE = 0,
      TIEBREAK_SETTINGS_EXTRA_TIME,
      TIEBREAK_SETTINGS_EXTRA_TIME_PLUS_SUDDEN_DEATH,
      TIEBREAK_SETTINGS_SUDDEN_DEATH,
      MAX,
    }

    public enum EnableRules
    {
      ENABLED = 0,
      DISABLED,
      MAX,
    }

    public enum ControllerSettings
    {
      UNASSIGNED = 0,
      HOME,
      AWAY,
      MAX,
    }

    /// <summary>
    /// RANDOM is 0 in this enum and in the time and weather enums. An unset chosen value therefore
    /// means random, and Random.Range(1, MAX) picks only real members.
    /// </summary>
    public enum WindType
    {
      RANDOM = 0,
      WINDTYPE_NONE,
      WINDTYPE_LIGHT,
      WINDTYPE_MODERATE,
      WINDTYPE_STRONG,
      MAX,
    }
    public enum TimeType
    {
      RANDOM = 0,
      TIME_DAY,
      TIME_AFTERNOON,
      TIME_NIGHT,
      MAX,
    }
    public enum WeatherType
    {
      RANDOM = 0,
      CONDITIONS_CLEAR,
      CONDITIONS_OVERCAST,
      CONDITIONS_RAIN,
      MAX,
    }

    /// <summary>
    /// Sizes the controller status array. It is also the only map length that
    /// SetActiveControllerIdxMap accepts.
    /// </summary>
    public const int MAX_CONTROLLERS = 4;

    private HalfLength m_halfLength;
    private AIDifficulty m_aiDifficulty;
    private TieBreakSettings m_tieBreakSetting;
    private PitchType m_pitchType;
    private EnableRules m_enableRulesCondition;
    private Stadiums m_stadiumType;
    private StadiumData m_stadiumData;

    /// <summary>
    /// Each Chosen field holds the player's pick, which may be RANDOM. Each Current field holds
    /// what the Generate methods resolved; those have private setters and are written directly.
    /// </summary>
    private WindType m_ChosenWindType;
    private WindType m_CurrentWindType;
    private TimeType m_ChosenTime;
    private TimeType m_CurrentTime;
    private WeatherType m_ChosenWeather;
    private WeatherType m_CurrentWeather;

    /// <summary>
    /// Indexed by GameControllerIndex.GameIndex. It starts as four UNASSIGNED entries, because
    /// UNASSIGNED is 0.
    /// </summary>
    private ControllerSettings[] m_controllers;
    private ActiveControllerMap m_activeControllerMapping = new ActiveControllerMap();

    /// <summary>
    /// The nominal velocity is the average set through Wind. The actual velocity is the one
    /// RefreshWind varies around it, and the direction field caches the actual velocity's angle.
    /// </summary>
    private Vector3 m_nominalWindVelocity = Vector3.zero;
    private Vector3 m_actualWindVelocity;
    private float m_fWindDirection;

    /// <summary>
    /// Seconds accumulated since the last wind variation. RefreshWind compares it against
    /// UPDATE_INTERVAL.
    /// </summary>
    private float m_fUpdateTimer;
    /// <summary>
    /// This is the half-width of the speed band. For example, a nominal 5 m/s varies between 4.5
    /// and 5.5 m/s.
    /// </summary>
    static readonly private float WIND_DYNAMIC_RANGE = 0.5f; // metres per second
    static readonly private float UPDATE_INTERVAL = 5f; // seconds

    public GameSettings()
    {
      // Set explicitly because 0 is not a Stadiums member.
      CurrentStadiumType = Stadiums.STADIUM1;

      m_controllers = new ControllerSettings[MAX_CONTROLLERS];
    }

    public HalfLength CurrentHalfLength
    {
      get { return m_halfLength; }
      set { m_halfLength = value; }
    }

    public AIDifficulty CurrentAIDifficulty
    {
      get { return m_aiDifficulty; }
      set { m_aiDifficulty = value; }
    }

    public TieBreakSettings CurrentTieBreakSetting
    {
      get { return m_tieBreakSetting; }
      set { m_tieBreakSetting = value; }
    }

    public PitchType CurrentPitchType
    {
      get { return m_pitchType; }
      set { m_pitchType = value; }
    }

    public EnableRules CurrentRulesCondition
    {
      get { return m_enableRulesCondition; }
      set { m_enableRulesCondition = value; }
    }
    public StadiumData CurrentStadiumData
    {
      get { return m_stadiumData; }
      set { m_stadiumData = value; }
    }
    public Stadiums CurrentStadiumType
    {
      get { return m_stadiumType; }
      set { m_stadiumType = value; }
    }
    public TimeType ChosenTime
    {
      get { return m_ChosenTime; }
      set { m_ChosenTime = value; }
    }
    public WeatherType ChosenWeather
    {
      get { return m_ChosenWeather; }
      set { m_ChosenWeather = value; }
    }
    public WindType ChosenWind
    {
      get { return m_ChosenWindType; }
      set { m_ChosenWindType = value; }
    }
    public WindType CurrentWindType
    {
      get { return m_CurrentWindType; }
      private set { m_CurrentWindType = value; }
    }
    public TimeType CurrentTime
    {
      get { return m_CurrentTime; }
      private set { m_CurrentTime = value; }
    }
    public WeatherType CurrentWeather
    {
      get { return m_CurrentWeather; }
      private set { m_CurrentWeather = value; }
    }
    
    public SystemControllerIndex GetSystemIndexForGameIndex( GameControllerIndex controllerIdx )
    {
      return m_activeControllerMapping.GetSystemIndexForGameIndex( controllerIdx );
    }

    public GameControllerIndex GetGameIndexForSystemIndex( SystemControllerIndex systemIdx )
    {
      return m_activeControllerMapping.GetGameIndexForSystemIndex( systemIdx );
    }

    public ControllerSettings[] GetControllerStatus()
    {
      // Returns the internal array itself, so writes made by the caller change these settings.
      return m_controllers;
    }

    public ControllerSettings GetControllerStatus( GameControllerIndex index )
    {
      // The index must lie within the current array, which holds four entries unless
      // SetControllerStatus replaced it.
      return m_controllers[ index.GameIndex ];
    }

    public void SetControllerStatus( ControllerSettings[] newSettings )
    {
      // Keeps the caller's array reference and accepts any length.
      m_controllers = newSettings;
    }

    public ActiveControllerMap GetActiveControllerIdxMap()
    {
      return m_activeControllerMapping;
    }

    public void SetActiveControllerIdxMap( SystemControllerIndex[] newMap )
    {
      // A map of any other length is ignored without error. Otherwise entry i becomes the system
      // controller for game slot i.
      if( newMap.Length == MAX_CONTROLLERS )
      {
        for( int i = 0; i < newMap.Length; ++i )
        {
          m_activeControllerMapping.SetSystemController( new GameControllerIndex( i ), newMap[ i ] );
        }
      }
    }
        
    /// <summary>
    /// The wind is usually dynamic, varying randomly (by a controlled amount) about its nominal (average) value from time to time
    /// </summary>
    public Vector3 Wind
    {
      get
      {
        // While the debug override flag is set, every wind getter reports the override instead of
        // the simulated wind.
        if ( DebugFlags.GetInstance().OverrideWindSpeed )
        {
          return DebugFlags.GetInstance().OverrideWindVelocity;
        }
        else
        {
          return m_actualWindVelocity;
        }
      }
      set
      {
        // Assigning resets both nominal and actual velocity to the same vector, discarding any
        // dynamic variation, and then recaches the direction.
        m_actualWindVelocity = m_nominalWindVelocity = value;
        m_fWindDirection = Util.GetAngleOfVector( m_actualWindVelocity );
      }
    }

    /// <summary>
    /// The wind's average (nominal) value, not subject to dynamic variation
    /// </summary>
    public Vector3 NominalWind
    {
      get
      {
        return m_nominalWindVelocity;
      }
    }

    public float WindSpeed
    {
      get
      {
        if ( DebugFlags.GetInstance().OverrideWindSpeed )
        {
          return DebugFlags.GetInstance().OverrideWindVelocity.magnitude;
        }
        else
        {
          return m_actualWindVelocity.magnitude;
        }
      }
    }

    public float WindDirection
    {
      get
      {
        // The override's angle is recomputed on every read, while the normal path returns the
        // angle cached by the last set or refresh.
        if ( DebugFlags.GetInstance().OverrideWindSpeed )
        {
          return Util.GetAngleOfVector( DebugFlags.GetInstance().OverrideWindVelocity );
        }
        else
        {
          return m_fWindDirection;
        }
      }
    }


    public void GenerateTimeOfDay()
    {
      GenerateTimeOfDay(ChosenTime);
    }

    public void GenerateTimeOfDay(TimeType timeType)
    {
      if(timeType == TimeType.RANDOM)
      {
        // Range with int arguments excludes its upper bound. This yields 1 to 3, meaning day,
        // afternoon or night, and never RANDOM or MAX.
        timeType = (TimeType)UnityEngine.Random.Range(1, (int)TimeType.MAX);
      }

      // ChosenTime is left unchanged, so a later call with RANDOM draws again.
      m_CurrentTime = timeType;
    }

    public void GenerateWeather()
    {
      GenerateWeather(ChosenWeather);
    }
    /// <summary>
    /// Depends on m_CurrentTime, so run GenerateTimeOfDay first. An afternoon that ends up overcast
    /// is switched to day here.
    /// </summary>
    public void GenerateWeather(WeatherType weatherType)
    {
      //generate the Weather
      if(weatherType == WeatherType.RANDOM)
      {
        float rainChance = 0;
        // RANDOM time falls to the default branch, as night does.
        switch(m_CurrentTime)
        {
          case TimeType.TIME_DAY:
          case TimeType.TIME_AFTERNOON:
            rainChance = 0.3f;
            break;
          case TimeType.TIME_NIGHT:
          default:
            rainChance = 0.2f;
            break;
        }

        //first generate the weather type
        float randomRoll = UnityEngine.Random.Range(0f, 1f);
        // A roll above rainChance gives clear, otherwise overcast. In the day rainChance is 0.3,
        // so a roll of 0.25 gives overcast and 0.6 gives clear. An overcast result then continues
        // into the block below.
        if (randomRoll > rainChance)
          weatherType = WeatherType.CONDITIONS_CLEAR;
        else
          weatherType = WeatherType.CONDITIONS_OVERCAST;
      }


      // This runs for a chosen overcast as well as a randomly reached one.
      if (weatherType == WeatherType.CONDITIONS_OVERCAST)
      {
        float rainChance = 0;
        switch (m_CurrentTime)
        {
          case TimeType.TIME_DAY:
            rainChance = 0.33f;
            break;
          case TimeType.TIME_AFTERNOON:
            // Changing the current time here means the time seen before this call may differ
            // afterwards.
            m_CurrentTime = TimeType.TIME_DAY;
            rainChance = 0.33f;
            break;
          case TimeType.TIME_NIGHT:
          default:
            // With -1, every roll from the 0 to 1 range exceeds it. So at night, or with an unset
            // time, every overcast result becomes rain.
            rainChance = -1;
            break;
        }

        float randomRoll = UnityEngine.Random.Range(0f, 1f);
        // A roll above the threshold turns overcast into rain. By day a roll of 0.5 gives rain,
        // while 0.2 leaves it overcast.
        if (randomRoll > rainChance)
          weatherType = WeatherType.CONDITIONS_RAIN;

      }

      m_CurrentWeather = weatherType;
    }

    public void GenerateWind()
    {
      GenerateWind(ChosenWind);
    }
    /// <summary>
    /// A fresh random direction is drawn on every call, even when the wind type is chosen.
    /// </summary>
    public void GenerateWind(WindType windType)
    {
      //direction first, it's 100% random
      float randomDirection = UnityEngine.Random.Range(0, Mathf.PI * 2);

      //then, the strength, modified by difficulty
      float windStrength = 0;
      if (windType == WindType.RANDOM)
      {
        // Only the three difficulty members are handled. With any other value, m_CurrentWindType
        // keeps whatever it held before.
        switch (CurrentAIDifficulty)
        {
            case AIDifficulty.AI_DIFFICULTY_EASY:
            float randomRoll = UnityEngine.Random.Range(0f, 1f);
            // The thresholds are cumulative. A roll up to 0.2 gives none (20%), up to 0.8 gives
            // light (60%), and anything higher gives moderate (20%). Strong never occurs on easy.
            if (randomRoll <= 0.2f)
              m_CurrentWindType = WindType.WINDTYPE_NONE;
            else if (randomRoll <= 0.8f)
              m_CurrentWindType = WindType.WINDTYPE_LIGHT;
            else
              m_CurrentWindType = WindType.WINDTYPE_MODERATE;
            break;
          case AIDifficulty.AI_DIFFICULTY_MEDIUM:
            float randomRoll2 = UnityEngine.Random.Range(0f, 1f);
            // The bands are 10% none, 45% light, 35% moderate and 10% strong.
            if (randomRoll2 <= 0.1f)
              m_CurrentWindType = WindType.WINDTYPE_NONE;
            else if (randomRoll2 <= 0.55f)
              m_CurrentWindType = WindType.WINDTYPE_LIGHT;
            else if (randomRoll2 <= 0.9f)
              m_CurrentWindType = WindType.WINDTYPE_MODERATE;
            else
              m_CurrentWindType = WindType.WINDTYPE_STRONG;
            break;
          case AIDifficulty.AI_DIFFICULTY_HARD:
            float randomRoll3 = UnityEngine.Random.Range(0f, 1f);
            // The bands are 5% none, 45% light, 35% moderate and 15% strong.
            if (randomRoll3 <= 0.05f)
              m_CurrentWindType = WindType.WINDTYPE_NONE;
            else if (randomRoll3 <= 0.5f)
              m_CurrentWindType = WindType.WINDTYPE_LIGHT;
            else if (randomRoll3 <= 0.85f)
              m_CurrentWindType = WindType.WINDTYPE_MODERATE;
            else
              m_CurrentWindType = WindType.WINDTYPE_STRONG;
            break;
        }
      }
      else
      {
        // If its not random, then its the same as what the player has chosen
        m_CurrentWindType = windType;
      }

      // The ranges are in km/h, and dividing by 3.6 gives m/s. For example, light draws 2 to 12
      // km/h, about 0.56 to 3.33 m/s. Any other value, such as RANDOM, leaves the strength at 0.
      switch (m_CurrentWindType)
      {
          case WindType.WINDTYPE_NONE:
            windStrength = UnityEngine.Random.Range(0f, 2f)/3.6f;
          break;
          case WindType.WINDTYPE_LIGHT:
            windStrength = UnityEngine.Random.Range(2f, 12f)/3.6f;
          break;
        case WindType.WINDTYPE_MODERATE:
            windStrength = UnityEngine.Random.Range(12f, 22f)/3.6f;
          break;
        case WindType.WINDTYPE_STRONG:
            windStrength = UnityEngine.Random.Range(22f, 34f)/3.6f;
          break;
      }

      // Assigning through Wind sets the nominal and actual velocity and the cached direction
      // together, and the next RefreshWind varies around this value.
      Wind = windStrength * Util.GetUnitVectorAtAngleFast( randomDirection );
    }

    /// <summary>
    /// Called once per frame. Every few seconds, vary the magnitude of the wind around its nominal
    /// value by a small amount to make it feel more realistic.
    /// </summary>
    /// <param name="delta">Frame Delta</param>
    public void RefreshWind( float delta )
    {
      // Frame deltas accumulate until they pass 5 seconds. The speed is then redrawn uniformly
      // within 0.5 m/s of nominal, in the nominal direction. A nominal 3 m/s, for example, yields
      // 2.5 to 3.5 m/s.
      m_fUpdateTimer += delta;

      if( m_fUpdateTimer > UPDATE_INTERVAL )
      {
        float nominalWindSpeed = m_nominalWindVelocity.magnitude;

        // A zero nominal wind leaves the actual velocity as it is. If the nominal speed is below
        // 0.5 m/s, the drawn value can be negative, which points the actual wind opposite to
        // nominal.
        if( nominalWindSpeed > 0.0f )
        {
          m_actualWindVelocity = m_nominalWindVelocity.normalized * UnityEngine.Random.Range( nominalWindSpeed - WIND_DYNAMIC_RANGE, nominalWindSpeed + WIND_DYNAMIC_RANGE );
          m_fWindDirection = Util.GetAngleOfVector( m_actualWindVelocity );
        }

        // The timer is reset to zero rather than reduced by the interval, so any time beyond 5
        // seconds is dropped.
        m_fUpdateTimer = 0f; 
      }
    }
  }
}
