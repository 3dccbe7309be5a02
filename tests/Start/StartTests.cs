using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.AdBoards;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Gameplay.BehaviourTree;
using PELRILOR.Rugby.Menu;
using PELRILOR.Rugby.SimEngine;
using PELRILOR.SystemEvents;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Start
{
	// The start as the Player builds it: the boot scene, then frames.
	public class StartTests : System.IDisposable
	{
		public StartTests()
		{
			EngineHost.Reset();
		}

		public void Dispose()
		{
			EngineHost.Reset();
			EngineHost.Frame();
			FontManager.DestroyInstance();
			GenericPopUpViewController.ReleaseGenericPopupPrefab();
			ManagerInitializer.StaticPrefab = null;
			ManagerInitializer.enteredTitleScene = false;
			ManagerInitializer.managersInitialized = false;
		}

		[Fact]
		public void BootFlowWalksToTheTitleScene()
		{
			BootFlow boot = Program.BuildBootScene(true);
			EngineHost.Run(2f);

			Assert.True(Language.WasSetupCalled());
			Assert.True(FontManager.GetInstance().IsLoaded());
			Assert.True(AudioController.Instance.enabled);
			// Done: the title scene is asked for, and the boot scene goes as it loads; the managers
			// are the title scene's to make.
			Assert.Equal(new[] { "LoadLevelAsync Title" }, EngineHost.LevelRequests);
			Assert.True(boot == null);
			Assert.Null(Object.FindObjectOfType<ManagerInitializer>());
		}

		[Fact]
		public void ManagerInitializerMakesAndTearsDownEachAreasManagers()
		{
			// Global, made by the boot flow; it then waits for the Static prefab, which is not there.
			Program.BuildBootScene(false);
			EngineHost.Run(2f);
			ManagerInitializer global = Object.FindObjectOfType<ManagerInitializer>();
			Assert.Equal(ManagerInitializer.Area.Global, global.GameArea);
			Assert.True(GameManager.GetInstance() != null && GameDataManager.IsValid() && FrontEndDataManager.GetInstance() != null);
			Assert.True(AchievementManager.Exists() && CompetitionDataManager.GetInstance() != null && SeasonDataManager.GetInstance() != null);
			Assert.True(PlayoffsDataManager.GetInstance() != null && UserManager.Exists() && SystemUIManager.GetInstance() != null);
			Assert.True(CardManager.GetInstance != null && InjuryManager.GetInstance != null && FontManager.DoesInstanceExist());
			Assert.True(SpeechTrigger.CacheExists() && WeightResult.CacheExists() && PeripheralManager.DoesExist());
			Assert.True(GlobalControllerManager.GetInstance() != null && PlayerPresence.GetInstance() != null && ManagedSteam.Steam.Instance != null);
			Assert.NotNull(Object.FindObjectOfType<SpeechBankDefs>());
			Assert.True(ManagerInitializer.enteredTitleScene);
			Assert.False(ManagerInitializer.managersInitialized);

			// Front end: the simulation and the sign-out listener, for as long as its scene lasts.
			int listeners = GameEventManager.Instance.GetListenerCount();
			ManagerInitializer frontEnd = Area(ManagerInitializer.Area.FrontendOnly);
			Assert.NotNull(SimulationManager.GetInstance());
			Assert.Equal(listeners + 1, GameEventManager.Instance.GetListenerCount());
			Assert.True(AchievementManager.GetInstance().ShouldUpdateTicker);
			Object.Destroy(frontEnd.gameObject);
			EngineHost.Frame();
			Assert.Null(SimulationManager.GetInstance());
			Assert.Equal(listeners, GameEventManager.Instance.GetListenerCount());

			// Back end: the match managers, for as long as its scene lasts.
			ManagerInitializer backEnd = Area(ManagerInitializer.Area.BackendOnly);
			Assert.True(FieldConstants.Structures != null && BehaviourTreeData.Exists() && FrameUpdateManager.Exists() && AdBoardManager.Exists);
			Assert.True(GameplayTransitionManager.Exists() && InGameHUDManager.Exists() && ReplayManager.Exists() && AudioHelpers.Instance != null);
			Assert.True(Scrum.Exists() && Ruck.Exists() && Maul.Exists() && Lineout.Exists());
			Object.Destroy(backEnd.gameObject);
			EngineHost.Frame();
			Assert.False(FieldConstants.Structures != null || BehaviourTreeData.Exists() || FrameUpdateManager.Exists() || AdBoardManager.Exists);
			Assert.False(GameplayTransitionManager.Exists() || InGameHUDManager.Exists() || ReplayManager.Exists() || AudioHelpers.Instance != null);
			Assert.False(Scrum.Exists() || Ruck.Exists() || Maul.Exists() || Lineout.Exists());
			Assert.Equal(listeners, GameEventManager.Instance.GetListenerCount());

			// The global owner takes the rest with it.
			Object.Destroy(global.gameObject);
			EngineHost.Frame();
			Assert.False(GameEventManager.Exists() || UserManager.Exists() || FontManager.DoesInstanceExist() || PeripheralManager.DoesExist());
			Assert.False(SpeechTrigger.CacheExists() || WeightResult.CacheExists() || ManagedSteam.Steam.Instance != null);
			Assert.True(GameManager.GetInstance() == null && CardManager.GetInstance == null && SystemUIManager.GetInstance() == null);
		}

		// An initializer as a scene holds it: its area set before it wakes.
		static ManagerInitializer Area(ManagerInitializer.Area area)
		{
			GameObject go = new GameObject(area.ToString());
			go.SetActive(false);
			ManagerInitializer initializer = go.AddComponent<ManagerInitializer>();
			initializer.GameArea = area;
			go.SetActive(true);
			return initializer;
		}
	}
}
