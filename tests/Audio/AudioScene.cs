using System;
using System.Collections.Generic;
using System.Reflection;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using Tests.FrontEnd;
using UnityEngine;
using Xunit;

namespace Tests.Audio
{
	// A match scene as far as its audio goes. The managers are those ManagerInitializer makes for a
	// match (the event manager, the speech trigger cache, AudioHelpers, GameManager with the fixture,
	// FrontEndDataManager, SpeechBankDefs); the scene's audio object holds AudioManager and
	// AudioPlayer; RugbyGame finds the referee by its tag and instantiates AudioManager's match audio
	// prefab (the speech system, the crowd, the match's sound effects), or its practice one. The
	// prefabs are assets, so their templates wait under an inactive holder, with their inspector
	// settings. The referee's own loading is stopped: the match stands as set here (two teams of 15
	// with their rosters, the ball, the clock), with the serialized and private fields that the scene
	// and the match set-up would fill.
	sealed class AudioScene : IDisposable
	{
		public const int HomeTeamId = 1, AwayTeamId = 2, FirstHomePlayer = 101, FirstAwayPlayer = 201;

		public readonly Referee Referee;
		public readonly Team Home, Away;
		public readonly Ball Ball;
		public readonly AudioPlayer AudioPlayer;
		public readonly GameObject Audio;
		public SpeechManager Speech { get; private set; }

		/// <summary>The crowd's bed volume curves (intensity 0 to 1).</summary>
		public static readonly AnimationCurve LowBed = Line(0f, 1f, 1f, 0f), HighBed = Line(0f, 0f, 1f, 1f);

		public AudioScene(bool awayIsHuman = false, bool practice = false)
		{
			EngineHost.Reset();
			GameEventManager.CreateInstance();
			SpeechTrigger.CreateTriggerCache();
			AudioHelpers.CreateInstance();
			AudioManager.RandomNumber = new System.Random(1);

			Home = MakeTeam("Home", HomeTeamId, FirstHomePlayer, 1);
			Away = MakeTeam("Away", AwayTeamId, FirstAwayPlayer, -1);
			Home.OtherTeam = Away;
			Away.OtherTeam = Home;

			GameObject managers = new GameObject("Managers");
			managers.AddComponent<GameManager>().SetGameData(new GameData(Home.Data, Away.Data, 0, DateTime.Now, 1,
				GameData.GameType.FRIENDLY_MATCH, false, !awayIsHuman, awayIsHuman));
			managers.AddComponent<FrontEndDataManager>().GameMode = practice ? FrontEndDataManager.GameModes.PRACTICE : FrontEndDataManager.GameModes.NONE;
			managers.AddComponent<SpeechBankDefs>();

			Audio = new GameObject("Audio");
			AudioManager audioManager = Audio.AddComponent<AudioManager>();
			AudioPlayer = Audio.AddComponent<AudioPlayer>();
			Transform assets = new GameObject("Assets").transform;
			assets.gameObject.SetActive(false);
			audioManager.BackendAudioPrefab = MatchAudio(assets);
			audioManager.PracticeAudioPrefab = PracticeAudio(assets);

			GameObject ballObject = new GameObject("Ball");
			ballObject.SetActive(false);
			ballObject.AddComponent<Rigidbody>();
			Ball = ballObject.AddComponent<Ball>();
			FrontEndWorld.Bind(Ball, "_cachedTransform", ballObject.transform);

			// The loading screen is in the scene, hidden: its object is inactive.
			GameObject loadingScreen = new GameObject("StaticLoadingScreen");
			loadingScreen.SetActive(false);
			SetStatic(typeof(StaticLoadingScreen), "instance", loadingScreen.AddComponent<StaticLoadingScreen>());

			GameObject refereeObject = new GameObject("Referee");
			refereeObject.tag = "Referee";
			Referee = refereeObject.AddComponent<Referee>();
			Referee.StopAllCoroutines();
			Referee.HomeTeam = Home;
			Referee.AwayTeam = Away;
			Referee.Ball = Ball;
			FrontEndWorld.Bind(Referee, "matchClock", new MatchClock());
			State = Referee.GameState.OpenPlay;
			Referee.PossessionTeam = Home;

			new GameObject("RugbyGame").AddComponent<RugbyGame>();
			Speech = UnityEngine.Object.FindObjectOfType<SpeechManager>();
		}

		static AnimationCurve Line(float x0, float y0, float x1, float y1)
		{
			return new AnimationCurve(new Keyframe(x0, y0), new Keyframe(x1, y1));
		}

		static GameObject MatchAudio(Transform assets)
		{
			GameObject prefab = FrontEndWorld.Node(assets, "MatchAudio");

			GameObject speech = FrontEndWorld.Node(prefab.transform, "Speech");
			SpeechManager speechManager = speech.AddComponent<SpeechManager>();
			SpeechContextManager contextManager = speech.AddComponent<SpeechContextManager>();
			FrontEndWorld.Bind(speechManager, "speechContextManager", contextManager);
			// Chance rolls are off, as the inspector allows, so that the lines are foreseeable.
			FrontEndWorld.Bind(contextManager, "ignoreChance", true);

			Crowd crowd = FrontEndWorld.Node(prefab.transform, "Crowd").AddComponent<Crowd>();
			FrontEndWorld.Bind(crowd, "crowdCurveBallPosition", Line(-50f, 0f, 50f, 30f));
			FrontEndWorld.Bind(crowd, "crowdCurveTimeRemaining", Line(0f, 0f, 1f, 20f));
			FrontEndWorld.Bind(crowd, "crowdCurveScoreDiff", Line(0f, 1f, 30f, 0f));
			FrontEndWorld.Bind(crowd, "crowdIntensityRise", Line(0f, 1f, 100f, 1f));
			FrontEndWorld.Bind(crowd, "crowdIntensityFalloff", Line(0f, 1f, 100f, 1f));
			FrontEndWorld.Bind(crowd, "crowdSpikeFalloff", Line(0f, 0f, 1f, 1f));
			FrontEndWorld.Bind(crowd, "lowCrowdBedVol", LowBed);
			FrontEndWorld.Bind(crowd, "medCrowdBedVol", Line(0f, 0.5f, 1f, 0.5f));
			FrontEndWorld.Bind(crowd, "highCrowdBedVol", HighBed);

			InGameSfx(prefab.transform);
			return prefab;
		}

		static GameObject PracticeAudio(Transform assets)
		{
			GameObject prefab = FrontEndWorld.Node(assets, "PracticeAudio");
			FrontEndWorld.Node(prefab.transform, "Ambience").AddComponent<PracticeAmbience>();
			InGameSfx(prefab.transform);
			return prefab;
		}

		static void InGameSfx(Transform prefab)
		{
			InGameSfxManager sfx = FrontEndWorld.Node(prefab, "InGameSfx").AddComponent<InGameSfxManager>();
			FrontEndWorld.Bind(sfx, "tackleImpactVolume", 0.8f);
			FrontEndWorld.Bind(sfx, "ballImpactCurve", Line(0f, 0f, 20f, 1f));
			FrontEndWorld.Bind(sfx, "playerCallCurve", Line(0f, 0.5f, 100f, 1f));
		}

		static Team MakeTeam(string name, int teamId, int firstPlayerId, int direction)
		{
			GameObject teamObject = new GameObject(name);
			teamObject.SetActive(false);
			Team team = teamObject.AddComponent<Team>();
			team.Data = new TeamData { id = teamId, Rank = teamId };
			team.TargetDirection = direction;
			Player[] players = new Player[15];
			for (int i = 0; i < players.Length; i++)
			{
				GameObject playerObject = new GameObject(name + i);
				playerObject.transform.parent = teamObject.transform;
				Player player = playerObject.AddComponent<Player>();
				player.PlayerId = firstPlayerId + i;
				player.Index = i;
				player.Team = team;
				player.TargetGoalDirection = direction;
				players[i] = player;
				team.Data.Roster.Add(new TeamPlayerLink { player = new PlayerData { id = player.PlayerId } });
			}
			FrontEndWorld.Bind(team, "players", players);
			return team;
		}

		public static void SetStatic(Type type, string field, object value)
		{
			type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
		}

		/// <summary>The referee's state, set as it stands (no state change is played out).</summary>
		public Referee.GameState State
		{
			get { return Referee.State; }
			set { FrontEndWorld.Bind(Referee, "gameState", value); }
		}

		public static void Fire<T>(T gameEvent) where T : PELRILOR.Event
		{
			GameEventManager.Instance.FireEvent(gameEvent);
		}

		/// <summary>
		/// The speech system ready: the sample list loaded, and the speech banks of the two teams
		/// filled when the referee reports Init (the lines that follow it are said).
		/// </summary>
		public void StartSpeech()
		{
			EngineHost.RunFrames(15);
			Fire(new GameStateChange { CurrentState = Referee.GameState.Init, NewState = Referee.GameState.Kickoff });
			Lines();
		}

		/// <summary>The speech sample playing now (null if none).</summary>
		public AudioObject Speaking
		{
			get { return AudioPlayer.SpeechReference.Get(); }
		}

		/// <summary>
		/// Frames until a speech sample plays (at most the given frames) and one more, in which the
		/// speech system notes it in its history; the sample or null.
		/// </summary>
		public AudioObject RunUntilSaid(int frames)
		{
			for (int i = 0; i < frames && Speaking == null; i++)
			{
				EngineHost.Frame();
			}
			EngineHost.Frame();
			return Speaking;
		}

		/// <summary>The sample ends, as a played clip does.</summary>
		public void EndLine(AudioObject line)
		{
			if (line != null)
			{
				line.Stop();
				EngineHost.RunFrames(2);
			}
		}

		/// <summary>
		/// The lines said, one after the other, until none follows within half a second: each the
		/// cue's name and its trigger. Each is checked against its cue: the sample is one of the cue's
		/// bank (for a multibank cue, with the cue's line style), in the speech category. Each line
		/// ends when the next frame has noted it, as a played clip does.
		/// </summary>
		public List<string> Lines()
		{
			List<string> lines = new List<string>();
			for (AudioObject line = RunUntilSaid(30); line != null; line = RunUntilSaid(30))
			{
				SpeechContextHistory said = Speech.ContextHistory[Speech.ContextHistory.Head];
				Assert.Equal(AudioCategories.Speech.ToString(), line.category.Name);
				SpeechContext cue = FindCue(said.ContextName);
				Assert.Equal(said.TriggerName, cue.TriggerName);
				BankDefEntry sample = Speech.MasterSampleDef.Find(entry => "EN/" + entry.SampleName == line.audioID);
				Assert.NotNull(sample);
				Assert.Equal(cue.OutputEvents, sample.BankName);
				if (cue.OutputEvents.StartsWith("MULTIBANK"))
				{
					Assert.Equal(SpeechContextManager.GetOutputParamString(cue.OutputParam), sample.Parameters[1]);
				}
				lines.Add(said.TriggerName + " " + said.ContextName);
				EndLine(line);
			}
			return lines;
		}

		SpeechContext FindCue(string name)
		{
			foreach (Context module in new Context[] { new IntroContext(), new PlayByPlayContext(), new PassiveContext(), new RefereeContext(), new TriesContext() })
			{
				module.CreateContextConditions(Speech);
				SpeechContext cue = module.GetContexts().Find(context => context.ContextName == name);
				if (cue != null)
				{
					return cue;
				}
			}
			throw new KeyNotFoundException(name);
		}

		public void Dispose()
		{
			EngineHost.Reset();
			SetStatic(typeof(StaticLoadingScreen), "instance", null);
			SpeechLog.Clear();
			SpeechTrigger.ClearTriggerCache();
			AudioHelpers.DestroyInstance();
			GameEventManager.DestroyInstance();
		}
	}
}
