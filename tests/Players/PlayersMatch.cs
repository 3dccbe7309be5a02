using System;
using System.Reflection;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.AnimationTagging;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Tests.Players
{
	// A match as its scene holds it, with what the players need of the scene: each team's tackle
	// clips (the Team's serialized database), the animation tags the kicks and pickups read, the
	// back-end managers, the referee (tagged "Referee") with its teams, ball and prefabs. Team.Init1
	// and Init2 build the sides when the referee starts; frames are pumped here. Clips are engine
	// assets, so what their events and transitions would do is done by the tests.
	internal static class PlayersMatch
	{
		public static Referee Start(GameData match = null)
		{
			EngineHost.Reset();
			UnityEngine.Random.seed = 10;

			new GameObject("UiSfxManager").AddComponent<UiSfxManager>();
			new GameObject("GameHud") { tag = "GameHud" };
			Add<ManagerInitializer>("GlobalManagers", m => m.GameArea = ManagerInitializer.Area.Global);
			Add<ManagerInitializer>("BackendManagers", m => m.GameArea = ManagerInitializer.Area.BackendOnly);
			Add<AudioManager>("AudioManager", a => { a.BackendAudioPrefab = new GameObject("BackendAudio"); a.PracticeAudioPrefab = a.BackendAudioPrefab; });
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			new GameObject("PlayerAccessories").AddComponent<PlayerAccessories>();
			if (match != null)
			{
				GameManager.GetInstance().SetGameData(match);
			}
			foreach (MonoBehaviour tunables in new GameObject("TunablesManager").AddComponent<TunablesManager>().GetComponents<MonoBehaviour>())
			{
				SerializeDefaults(tunables);
			}
			Add<PlayerTextureLoader>("PlayerTextureLoader", loader => Serialize(loader, "playerModel", PlayerModel()));
			Tags();

			Referee referee = Add<Referee>("Referee", r =>
			{
				r.gameObject.tag = "Referee";
				r.HomeTeam = TeamObject("HomeTeam", 1);
				r.AwayTeam = TeamObject("AwayTeam", -1);
				r.Ball = Add<Ball>("Ball", b =>
				{
					b.gameObject.AddComponent<Rigidbody>();
					b.gameObject.AddComponent<Collider>();
					b.gameObject.AddComponent<MeshRenderer>();
					Serialize(b, "_cachedTransform", b.transform);
					Serialize(b, "ballShadow", Model(b.transform));
				});
				r.PlayerIndicatorPrefab = Prefab<PlayerIndicator>((i, model) => { i.model = model; i.offBall = Model(i.transform); });
				r.FormationIndicatorPrefab = Prefab<FormationIndicator>((i, model) => i.model = model);
				r.LineoutIndicatorPrefab = Prefab<LineoutIndicator>((i, model) => i.model = model);
				r.FormationLocationPrefab = Prefab<FormationLocationRig>(null);
				r.DirectionalPassPrefab = Prefab<DirectionalPassIndicator>((i, model) => { i.model = model; i.playerNumber = Model(i.transform).AddComponent<TextMesh>(); });
				r.DirectionIndicatorPrefab = Prefab<DirectionIndicator>((i, model) => i.model = model);
			});
			new GameObject("RugbyGame").AddComponent<RugbyGame>();

			// The player's profile has seen the tutorial. When the pre-game pan would end, the home
			// side kicks off.
			RunUntil(() =>
			{
				GameManager.GetInstance().GetGameOptions().HasTutorialBeenDisplayed = true;
				return referee.State == Referee.GameState.PreGame;
			}, 3600);
			referee.ResetToKickoff(referee.HomeTeam);
			EngineHost.Frame();
			return referee;
		}

		public static void RunUntil(Func<bool> done, int maxFrames = 600, Action eachFrame = null)
		{
			for (int frame = 0; frame < maxFrames && !done(); frame++)
			{
				if (eachFrame != null)
				{
					eachFrame();
				}
				EngineHost.Frame();
			}
			if (!done())
			{
				throw new TimeoutException("The match did not get there in " + maxFrames + " frames.");
			}
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				EngineHost.Frame();
			}
		}

		// The kicker's clip reaches the ball: it drops, bounces (drop kicks) and is met.
		public static void Kick(Player kicker)
		{
			RunUntil(() => kicker.KickLogic.StageOfKick == KickLogic.KickStage.StartingKick, 600);
			kicker.KickDropBallEvent();
			Frames(5);
			kicker.KickBallBounceEvent();
			Frames(5);
			kicker.KickBallContactEvent();
			RunUntil(() => kicker.KickLogic.StageOfKick == KickLogic.KickStage.Invalid, 60);
		}

		// The opening kick-off is taken, putting the ball in open play.
		public static void KickOff(Referee referee)
		{
			Kick(referee.Ball.HoldingPlayer);
			RunUntil(() => referee.State == Referee.GameState.OpenPlay, 60);
		}

		// Puts a player on the spot, standing, his own logic held off.
		public static void Place(Player player, Vector3 position)
		{
			player.BehaviourLogic.WaitForActionsToFinish = true;
			player.ClearActions();
			player.Position = position;
			player.MovementLogic.Target = position;
			player.MovementLogic.ForwardSpeed = 0f;
		}

		// Runs the player's action, moving him by his own speed (the clips give no root motion),
		// and gives the nearest he came to any of the others.
		public static float Run(Player player, System.Collections.IEnumerator action, int frames, params Player[] others)
		{
			player.MovementLogic.IgnoreAnimationForMovement = true;
			player.SetAction(action);
			float closest = float.MaxValue;
			for (int i = 0; i < frames; i++)
			{
				EngineHost.Frame();
				foreach (Player other in others)
				{
					closest = Mathf.Min(closest, player.Position.DistXZ(other.Position));
				}
			}
			return closest;
		}

		// The controller's part in a catch: once the catch is triggered the arms play the catch.
		public static void Catching(Player catcher)
		{
			if (catcher.Animator.GetBool(PlayerAnimator.MaskCatch))
			{
				catcher.Animator.Play(PlayerAnimator.MaskedCatchState, (int)PlayerAnimator.Layers.ARMS, 0f);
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

		static Team TeamObject(string name, int targetDirection)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.AddComponent<TeamJersey>();
			Team team = go.AddComponent<Team>();
			Serialize(team, "tackleAnimationDatabse", TackleClips.Database());
			Serialize(team, "targetDirection", targetDirection);
			go.SetActive(true);
			return team;
		}

		// The tags of the kick and pickup states: where the ball is dropped, bounced and met.
		static void Tags()
		{
			Add<AnimationTagCollection>("AnimationTags", collection =>
			{
				foreach (string kick in new[] { "OpenPlayStandingPunt", "OpenPlayRunningPunt", "OpenPlaySprintingPunt", "OpenPlayGrubberHard", "OpenPlayChip",
				                                "OpenPlayStandingUpUnder", "OpenPlayRunningUpUnder", "OpenPlayStandingDropGoal", "OpenPlayRunningDropGoal" })
				{
					Tag(collection, "KickBall", "Kick." + kick, "DropBall", new Vector3(0f, 1f, 0.4f), 0.3f);
					Tag(collection, "KickBall", "Kick." + kick, "ContactBall", new Vector3(0f, 0.3f, 0.6f), 0.5f);
					Tag(collection, "KickBall", "Kick." + kick, "BounceBall", new Vector3(0f, 0f, 0.6f), 0.45f);
				}
				Tag(collection, "PickupBall", "Pickup.PickupStandBH", "Pickup", new Vector3(0f, 0.1f, 0.5f), 0.5f);
				Tag(collection, "PickupBall", "Pickup.PickupScoopSprintQuick", "Pickup", new Vector3(0f, 0.1f, 1.5f), 0.5f);
			});
		}

		static void Tag(AnimationTagCollection collection, string category, string state, string name, Vector3 point, float time)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = collection.transform;
			go.transform.position = point;
			AnimationTag tag = go.AddComponent<AnimationTag>();
			tag.Category = category;
			tag.State = state;
			tag.TimeStamp = time;
		}

		// The player model the loader hands out: an animated body (a placeholder for the art).
		static GameObject PlayerModel()
		{
			GameObject model = Add<Animator>("PlayerModel", a => { }).gameObject;
			model.SetActive(false);
			return model;
		}

		// As the serializer leaves them: no field of a serializable class, nor element of an array
		// of them, is null.
		static void SerializeDefaults(object target)
		{
			foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				Type type = field.FieldType;
				if (type.IsArray && Serializable(type.GetElementType()))
				{
					Array array = (Array)field.GetValue(target);
					for (int i = 0; array != null && i < array.Length; i++)
					{
						if (array.GetValue(i) == null)
						{
							array.SetValue(Activator.CreateInstance(type.GetElementType()), i);
						}
						SerializeDefaults(array.GetValue(i));
					}
				}
				else if (Serializable(type) && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
				{
					if (field.GetValue(target) == null)
					{
						field.SetValue(target, Activator.CreateInstance(type));
					}
					SerializeDefaults(field.GetValue(target));
				}
			}
		}

		static bool Serializable(Type type)
		{
			return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null;
		}

		// A private field the scene sets, as the serializer would.
		static void Serialize(object component, string field, object value)
		{
			component.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(component, value);
		}

		static GameObject Model(Transform parent)
		{
			GameObject model = new GameObject("Model");
			model.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
			model.transform.parent = parent;
			return model;
		}

		// A prefab with its component and, where it shows something, a model to show.
		static GameObject Prefab<T>(Action<T, GameObject> bindModel) where T : Component
		{
			T component = Add<T>(typeof(T).Name + "Prefab", c =>
			{
				if (bindModel != null)
				{
					bindModel(c, Model(c.transform));
				}
			});
			return component.gameObject;
		}
	}
}
