/*
 * Defines an abstract achievement interface and a Steam-backed implementation. Initialize chooses
 * the implementation by platform. On the Windows player or editor it builds a
 * SteamAchievementSystem and calls Init on it. On any other platform it returns null, so callers
 * must handle a null system. Unlocking sends the achievement's enum name to Steam, but only for
 * the primary user's controller.
 */
namespace PELRILOR.Rugby
{
  public abstract class IAchievementSystem
  {
    /// <summary>
    /// Each member's name is sent as the Steam achievement id, so renaming a member changes which
    /// achievement gets unlocked.
    /// </summary>
    public enum AchievementKeys
    {
      FirstTry,
      BreakOnThrough,
      BonusWorthy,
      WithTheBreeze,
      PlaceKickPerfection,
      BigTouchFinder,
      TeamWork,
      LongDroppie,
      HundredMetreDash,
      BestBehaviour,
      RuckRaider,
      SeriousRugger,
      TryHaul,
      WinningStreak,
      WorldChampions,
      MaximumPoints,
      NewTriesRecord,
      NewPointsRecord,
      Customary,
      SerialPest,
    }

    public abstract void Init();
    public abstract void Update();
    public abstract void UpdateProgress( SystemControllerIndex controllerid, AchievementKeys achievement );
    public abstract void Destroy();

    public static IAchievementSystem Initialize()
    {
      IAchievementSystem system = null;

      if( UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer ||
          UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor )
      {
        system = new SteamAchievementSystem();
      }

      if( system != null )
      {
        system.Init();
      }

      return system;
    }
  }

  internal class SteamAchievementSystem : IAchievementSystem
  {
    public override void Init()
    {
      // Readiness is reported to AchievementManager only when a Steam instance exists, so without
      // Steam, Init does nothing.
      if( ManagedSteam.Steam.Instance != null )
      {
        AchievementManager.GetInstance().OnAchievementSystemReady();
      }
    }

    public override void Update()
    {
    }

    public override void Destroy()
    {
    }

    public override void UpdateProgress( SystemControllerIndex controllerid, AchievementKeys achievement )
    {
      if( ManagedSteam.Steam.Instance != null &&
          UserManager.GetInstance().GetPrimaryUser().controllerIndex == controllerid )
      {
        ManagedSteam.Steam.Instance.Stats.SetAchievement( achievement.ToString() );
        // Stats are stored right after each unlock, not batched.
        ManagedSteam.Steam.Instance.Stats.StoreStats();
      }
    }
  }
}
