using System;
using System.Collections.Generic;
using System.IO;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;
using Event = PELRILOR.Event;
using Object = UnityEngine.Object;

namespace Tests.MatchFlow
{
	// The match scene as the game sets it up (ManagerInitializer's back-end managers, then the
	// scene's RugbyGame, Referee with its two teams and ball, the goal posts and the tunables),
	// loaded by running frames until the Referee waits in pre-game. Two teams of the shipped
	// database play a friendly unless the test sets a fixture. No transition manager: each
	// transition's hidden task runs at once.
	internal sealed class MatchScene : IDisposable
	{
		public Referee Referee;
		public GameManager GameManager;
		public readonly List<Event> Events = new List<Event>();

		readonly string savedPersistentPath = EngineHost.PersistentDataPath;

		public static MatchScene Load(GameSettings settings = null, bool practice = false)
		{
			MatchScene scene = new MatchScene();
			scene.Build(settings ?? new GameSettings(), practice);
			return scene;
		}

		void Build(GameSettings settings, bool practice)
		{
			EngineHost.Reset();
			EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "matchflow-" + Guid.NewGuid());
			GameEventManager.CreateInstance();
			Record<ScoreChange>(); Record<MatchComplete>(); Record<Halftime>(); Record<Fulltime>();
			Record<ExtraTime>(); Record<SuddenDeath>(); Record<CardGiven>(); Record<PlayerInjured>();

			GameObject managers = new GameObject("Managers");
			GameManager = managers.AddComponent<GameManager>();
			settings.CurrentHalfLength = GameSettings.HalfLength.HALF_LENGTH_THIRTY_SECOND;
			GameManager.SetGameSettings(settings);
			GameManager.SetGameOptions(new GameOptions { HasTutorialBeenDisplayed = true });
			managers.AddComponent<FrameUpdateManager>();
			FrontEndDataManager frontEnd = managers.AddComponent<FrontEndDataManager>();
			frontEnd.GameMode = practice ? FrontEndDataManager.GameModes.PRACTICE : FrontEndDataManager.GameModes.FRIENDLY_MATCH;
			managers.AddComponent<ReplayManager>();
			CardManager.CreateInstance();
			InjuryManager.CreateInstance();
			FieldConstants.Initialize();
			PELRILOR.Rugby.Gameplay.BehaviourTree.BehaviourTreeData.CreateInstance();

			new GameObject("TunablesManager").AddComponent<TunablesManager>();
			AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
			audio.BackendAudioPrefab = new GameObject("BackendAudio");
			audio.PracticeAudioPrefab = new GameObject("PracticeAudio");
			new GameObject("GoalPostCollider1").transform.position = new Vector3(0, 0, FieldConstants.GoalLineZ);
			new GameObject("GoalPostCollider2").transform.position = new Vector3(0, 0, -FieldConstants.GoalLineZ);

			GameObject refereeObject = new GameObject("Referee");
			refereeObject.tag = "Referee";
			Referee = practice ? refereeObject.AddComponent<PracticeReferee>() : refereeObject.AddComponent<Referee>();
			Referee.HomeTeam = NewTeam("HomeTeam");
			Referee.AwayTeam = NewTeam("AwayTeam");
			Referee.Ball = new GameObject("Ball").AddComponent<Ball>();
			new GameObject("RugbyGame").AddComponent<RugbyGame>();

			RunUntil(() => GameManager.IsGameLoaded && Referee.State == Referee.GameState.PreGame, 3000);
			if (practice)
			{
				GameManager.GetGameData().GameCondition = GameData.GameType.PRACTICE;
			}
		}

		static Team NewTeam(string name)
		{
			GameObject team = new GameObject(name);
			team.AddComponent<TeamJersey>();
			return team.AddComponent<Team>();
		}

		void Record<T>() where T : Event
		{
			GameEventManager.Instance.AddEventListener<T>(e => Events.Add(e));
		}

		public List<T> Fired<T>() where T : Event
		{
			return Events.FindAll(e => e is T).ConvertAll(e => (T)e);
		}

		public void RunUntil(Func<bool> condition, int maxFrames = 600)
		{
			for (int frame = 0; frame < maxFrames && !condition(); frame++)
			{
				EngineHost.Frame(1f / 30);
			}
			if (!condition())
			{
				throw new TimeoutException("The match did not reach the expected point; state " + Referee.State);
			}
		}

		public void Frames(int count)
		{
			EngineHost.RunFrames(count, 1f / 30);
		}

		// The pre-game presentation is over: the opening team kicks off.
		public void KickOff()
		{
			Referee.PresentationFinished();
			RunUntil(() => Referee.State == Referee.GameState.Kickoff);
		}

		// The kick-off is taken: open play.
		public void KickOffIntoOpenPlay()
		{
			KickOff();
			GameEventManager.Instance.FireEvent(new BallKicked { KickType = Kicking.KickType.Kickoff, KickingPlayer = Referee.PossessionTeam.KickoffTaker });
		}

		// The ball is grounded by a player of the team in possession in the opponents' in-goal.
		public Player GroundTheBall()
		{
			Team team = Referee.PossessionTeam;
			Player scorer = team.Players[10];
			scorer.Position = new Vector3(0, 0, (FieldConstants.GoalLineZ + 3) * team.TargetDirection);
			Referee.Ball.SetHeldOverride(scorer);
			Referee.Ball.Position = scorer.Position + Vector3.up;
			GameEventManager.Instance.FireEvent(new BallTouchedDown { Player = scorer, Position = scorer.Position });
			return scorer;
		}

		// The place kicker goes through his steps and the ball flies over the bar (or wide).
		public void KickAtGoal(bool between)
		{
			RunUntil(() => Referee.ConversionKickState == Referee.ConversionState.PlaceBall ||
				Referee.ConversionKickState == Referee.ConversionState.Setup);
			Player kicker = Referee.PossessionTeam.PlaceKickTaker;
			GameEventManager.Instance.FireEvent(new PlaceKickPlayerMessage { PlaceKickStep = PlaceKicks.PlaceKickSignal.PositionBall, KickingPlayer = kicker });
			GameEventManager.Instance.FireEvent(new PlaceKickPlayerMessage { PlaceKickStep = PlaceKicks.PlaceKickSignal.ReadyToKick, KickingPlayer = kicker });
			Referee.Ball.KickedBy = kicker;
			GameEventManager.Instance.FireEvent(new PlaceKickPlayerMessage { PlaceKickStep = PlaceKicks.PlaceKickSignal.Kicked, KickingPlayer = kicker });
			float end = FieldConstants.GoalLineZ * Referee.PossessionTeam.TargetDirection;
			float x = between ? 0 : 10;
			Referee.Ball.Position = new Vector3(x, 6, end - Referee.PossessionTeam.TargetDirection);
			Frames(1);
			Referee.Ball.Position = new Vector3(x, 6, end + Referee.PossessionTeam.TargetDirection);
			Frames(1);
		}

		public void Dispose()
		{
			foreach (GameObject gameObject in Object.FindObjectsOfType<GameObject>())
			{
				Object.DestroyImmediate(gameObject);
			}
			CardManager.DestroyInstance();
			InjuryManager.DestroyInstance();
			FieldConstants.Release();
			DatabaseManager.CleanupGameDatabase();
			DatabaseManager.CleanupProfileDatabase();
			GameEventManager.DestroyInstance();
			EngineHost.Reset();
			EngineHost.PersistentDataPath = savedPersistentPath;
		}
	}
}
