using System;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Tests.SetPieces
{
	// A match as its scene holds it: the back-end managers, the game, the referee (tagged "Referee")
	// with its two teams, the ball and the prefabs the gameplay prefab scene hands it. The match
	// starts itself (Referee.Awake) and is run here, frame by frame, into open play.
	internal static class SetPieceMatch
	{
		public static Referee Start()
		{
			EngineHost.Reset();
			UnityEngine.Random.seed = 10;

			Add<ManagerInitializer>("GlobalManagers", m => m.GameArea = ManagerInitializer.Area.Global);
			Add<ManagerInitializer>("BackendManagers", m => m.GameArea = ManagerInitializer.Area.BackendOnly);
			Add<AudioManager>("AudioManager", a => { a.BackendAudioPrefab = new GameObject("BackendAudio"); a.PracticeAudioPrefab = a.BackendAudioPrefab; });
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

			Referee referee = Add<Referee>("Referee", r =>
			{
				r.gameObject.tag = "Referee";
				r.HomeTeam = TeamObject("HomeTeam");
				r.AwayTeam = TeamObject("AwayTeam");
				GameObject ball = new GameObject("Ball");
				ball.AddComponent<Rigidbody>();
				r.Ball = ball.AddComponent<Ball>();
				r.PlayerIndicatorPrefab = Prefab<PlayerIndicator>(null);
				r.FormationIndicatorPrefab = Prefab<FormationIndicator>((i, model) => i.model = model);
				r.LineoutIndicatorPrefab = Prefab<LineoutIndicator>((i, model) => i.model = model);
				r.FormationLocationPrefab = Prefab<FormationLocationRig>(null);
				r.DirectionalPassPrefab = Prefab<DirectionalPassIndicator>(null);
				r.DirectionIndicatorPrefab = Prefab<DirectionIndicator>(null);
			});
			new GameObject("RugbyGame").AddComponent<RugbyGame>();

			RunUntil(() => referee.State == Referee.GameState.OpenPlay || referee.State == Referee.GameState.Kickoff, 3600);
			return referee;
		}

		public static void RunUntil(Func<bool> done, int maxFrames = 600)
		{
			for (int frame = 0; frame < maxFrames && !done(); frame++)
			{
				EngineHost.Frame();
			}
			if (!done())
			{
				throw new TimeoutException("The match did not get there in " + maxFrames + " frames.");
			}
		}

		public static void End()
		{
			foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
			{
				Object.DestroyImmediate(go);
			}
			EngineHost.Reset();
		}

		// Scene objects get their serialized fields before they wake.
		static T Add<T>(string name, Action<T> serialize) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			T component = go.AddComponent<T>();
			serialize(component);
			go.SetActive(true);
			return component;
		}

		static Team TeamObject(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<TeamJersey>();
			return go.AddComponent<Team>();
		}

		// A prefab with its component and, where it shows something, a model to show.
		static GameObject Prefab<T>(Action<T, GameObject> bindModel) where T : Component
		{
			T component = Add<T>(typeof(T).Name + "Prefab", c =>
			{
				if (bindModel != null)
				{
					GameObject model = new GameObject("Model");
					model.AddComponent<MeshRenderer>();
					model.transform.parent = c.transform;
					bindModel(c, model);
				}
			});
			return component.gameObject;
		}
	}
}
