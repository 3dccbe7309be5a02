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
		// The engine's log of errors and exceptions since the match started.
		public static readonly System.Collections.Generic.List<string> errors = new System.Collections.Generic.List<string>();

		public static Referee Start()
		{
			EngineHost.Reset();
			UnityEngine.Random.seed = 10;
			errors.Clear();
			Application.RegisterLogCallback((condition, stackTrace, type) =>
			{
				if (type == LogType.Exception || type == LogType.Error)
				{
					errors.Add(condition + "\n" + stackTrace);
				}
			});

			new GameObject("UiSfxManager").AddComponent<UiSfxManager>();
			new GameObject("GameHud") { tag = "GameHud" };
			Add<ManagerInitializer>("GlobalManagers", m => m.GameArea = ManagerInitializer.Area.Global);
			Add<ManagerInitializer>("BackendManagers", m => m.GameArea = ManagerInitializer.Area.BackendOnly);
			Add<AudioManager>("AudioManager", a => { a.BackendAudioPrefab = new GameObject("BackendAudio"); a.PracticeAudioPrefab = a.BackendAudioPrefab; });
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			// The pitch: the ball's bounces are collisions with the "Ground".
			new GameObject("Pitch") { tag = "Ground" }.AddComponent<Collider>();
			new GameObject("PlayerAccessories").AddComponent<PlayerAccessories>();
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
					b.BallLandingIndicator = Add<BallLandingIndicator>("BallLandingIndicator", i =>
					{
						i.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
						i.Ball = b;
					});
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
				throw new TimeoutException("The match did not get there in " + maxFrames + " frames." + " Errors: " + Errors());
			}
		}

		// The errors logged so far, for a failing assertion to show.
		public static string Errors()
		{
			return string.Join(" | ", errors.ConvertAll(e => string.Join(" ", e.Split('\n'), 0, Math.Min(4, e.Split('\n').Length))).ToArray());
		}

		// Frames in which these players follow only the actions they are given, not their AI.
		public static void Frames(int count, params Player[] held)
		{
			for (int i = 0; i < count; i++)
			{
				foreach (Player player in held)
				{
					player.BehaviourLogic.WaitForActionsToFinish = true;
				}
				EngineHost.Frame();
			}
		}

		// The kicker's clip reaches the ball: it drops, bounces (drop kicks) and is met.
		public static void Kick(Player kicker)
		{
			Action hold = () => kicker.BehaviourLogic.WaitForActionsToFinish = kicker.Actions.Count > 0;
			RunUntil(() => kicker.KickLogic.StageOfKick == KickLogic.KickStage.StartingKick, 600, hold);
			kicker.KickDropBallEvent();
			Frames(5, kicker);
			kicker.KickBallBounceEvent();
			Frames(5, kicker);
			kicker.KickBallContactEvent();
			RunUntil(() => kicker.KickLogic.StageOfKick == KickLogic.KickStage.Invalid, 60, hold);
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
			// As the behaviour logic readies movement for an action, but moving by speed, not clips.
			player.MovementLogic.SpeedMatch = null;
			player.MovementLogic.DesiredSpeed = player.Attributes.GetMaxSpeed();
			player.MovementLogic.IgnoreAnimationForMovement = true;
			player.SetAction(action);
			float closest = float.MaxValue;
			for (int i = 0; i < frames; i++)
			{
				// The behaviour tree would replace the action (and movement's settings) with its own.
				player.BehaviourLogic.WaitForActionsToFinish = player.Actions.Count > 0;
				EngineHost.Frame();
				foreach (Player other in others)
				{
					closest = Mathf.Min(closest, player.Position.DistXZ(other.Position));
				}
			}
			return closest;
		}

		// The pickup clip's part: a player bending for the ball gathers it.
		public static void PickingUp(Referee referee)
		{
			foreach (Team team in new[] { referee.HomeTeam, referee.AwayTeam })
			{
				foreach (Player player in team.Players)
				{
					if (player.State == Player.PlayerState.PickupBall || player.State == Player.PlayerState.PickupBallStanding || player.State == Player.PlayerState.DivingOnBall)
					{
						player.HoldBallEvent();
					}
				}
			}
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
			Tests.SetPieces.SetPieceMatch.End();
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
			Bone(model, HumanBodyBones.Head, new Vector3(0f, 1.75f, 0f));
			Bone(model, HumanBodyBones.Chest, new Vector3(0f, 1.3f, 0f));
			Bone(model, HumanBodyBones.RightHand, new Vector3(0.3f, 1.1f, 0.2f));
			Bone(model, HumanBodyBones.LeftHand, new Vector3(-0.3f, 1.1f, 0.2f));
			Bone(model, HumanBodyBones.RightFoot, new Vector3(0.15f, 0.05f, 0f));
			Bone(model, HumanBodyBones.LeftFoot, new Vector3(-0.15f, 0.05f, 0f));
			model.SetActive(false);
			return model;
		}

		static void Bone(GameObject model, HumanBodyBones bone, Vector3 position)
		{
			GameObject go = new GameObject(bone.ToString());
			go.transform.parent = model.transform;
			go.transform.localPosition = position;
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
