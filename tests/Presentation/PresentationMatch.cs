using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.AnimationTagging;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Tests.Presentation
{
	// A match as its scene holds it, with the presentation a match scene carries: the main camera
	// with the TV director (BroadcastController, its pans one second each) and the CameraManager
	// that picks it, a ball landing marker on the ball, the player model the texture loader hands
	// out, the back-end managers and the referee (tagged "Referee") with its teams and prefabs. The
	// referee starts the match itself; frames are pumped here.
	internal static class PresentationMatch
	{
		public static BroadcastController Camera { get; private set; }

		public static Referee Start(GameSettings.CameraSettings cameraSetting, Action beforeTheMatch = null)
		{
			EngineHost.Reset();
			UnityEngine.Random.seed = 10;

			new GameObject("UiSfxManager").AddComponent<UiSfxManager>();
			// The HUD's in-world meters and prompts, their parts as the HUD prefab gives them.
			GameObject hud = new GameObject("GameHud") { tag = "GameHud" };
			Add<FormationMeterManager>("FormationMeters", m => Tests.FrontEnd.FrontEndWorld.Fill(m)).transform.parent = hud.transform;
			Add<ButtonPromptManager>("ButtonPrompts", m => Tests.FrontEnd.FrontEndWorld.Fill(m)).transform.parent = hud.transform;
			Add<ManagerInitializer>("GlobalManagers", m => m.GameArea = ManagerInitializer.Area.Global);
			Add<ManagerInitializer>("BackendManagers", m => m.GameArea = ManagerInitializer.Area.BackendOnly);
			// The camera option the settings screen saved.
			GameManager.GetInstance().GetGameOptions().CurrentCameraSettings = cameraSetting;
			new GameObject("PlayerAccessories").AddComponent<PlayerAccessories>();
			Add<AudioManager>("AudioManager", a => { a.BackendAudioPrefab = new GameObject("BackendAudio"); a.PracticeAudioPrefab = a.BackendAudioPrefab; });
			new GameObject("TunablesManager").AddComponent<TunablesManager>();
			Add<PlayerTextureLoader>("PlayerTextureLoader", loader => Serialize(loader, "playerModel", PlayerModel()));
			Add<AnimationTagCollection>("AnimationTags", collection =>
			{
				// Where a kick's clip meets the ball and a pickup's clip reaches it.
				Tag(collection, "KickBall", "Kick.OpenPlayStandingPunt", "ContactBall", new Vector3(0f, 0.3f, 0.6f), 0.5f);
				Tag(collection, "PickupBall", "Pickup.PickupStandBH", "Pickup", new Vector3(0f, 0.1f, 0.5f), 0.5f);
				Tag(collection, "PickupBall", "Pickup.PickupScoopSprintQuick", "Pickup", new Vector3(0f, 0.1f, 1.5f), 0.5f);
			});

			Camera = Add<BroadcastController>("Main Camera", director =>
			{
				director.gameObject.tag = "MainCamera";
				Camera camera = director.gameObject.AddComponent<Camera>();
				CameraManager cameras = director.gameObject.AddComponent<CameraManager>();
				cameras.SelectableCameras = new List<Camera> { camera };
				cameras.SpecialCameras = new List<Camera>();
				SerializedDefaults(director);
				foreach (string presentation in new[] { "preGameParams", "endOfHalfParams", "gameOverParams" })
				{
					object pans = director.GetType().GetField(presentation, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(director);
					int i = 0;
					foreach (object pan in (IEnumerable)pans.GetType().GetField("cameraPans", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pans))
					{
						Serialize(pan, "panDuration", 1f);
						Serialize(pan, "startPosition", new Vector3(40f, 10f, -30f + 20f * i));
						Serialize(pan, "endPosition", new Vector3(40f, 10f, -20f + 20f * i));
						Serialize(pan, "startRotation", new Vector3(15f, -90f, 0f));
						Serialize(pan, "endRotation", new Vector3(15f, -90f, 0f));
						i++;
					}
				}
			});

			if (beforeTheMatch != null)
			{
				beforeTheMatch();
			}

			Referee referee = Add<Referee>("Referee", r =>
			{
				r.gameObject.tag = "Referee";
				r.HomeTeam = TeamObject("HomeTeam");
				r.AwayTeam = TeamObject("AwayTeam");
				r.Ball = Add<Ball>("Ball", b =>
				{
					b.gameObject.AddComponent<Rigidbody>();
					b.gameObject.AddComponent<Collider>();
					b.gameObject.AddComponent<MeshRenderer>();
					Serialize(b, "_cachedTransform", b.transform);
					Serialize(b, "ballShadow", Model(b.transform, null));
					b.BallLandingIndicator = Add<BallLandingIndicator>("BallLandingIndicator", i => Model(i.transform, i.gameObject));
					b.BallLandingIndicator.Ball = b;
				});
				r.PlayerIndicatorPrefab = Prefab<PlayerIndicator>((i, model) => { i.model = model; i.offBall = Model(i.transform, null); });
				r.FormationIndicatorPrefab = Prefab<FormationIndicator>((i, model) => i.model = model);
				r.LineoutIndicatorPrefab = Prefab<LineoutIndicator>((i, model) => i.model = model);
				r.FormationLocationPrefab = Prefab<FormationLocationRig>(null);
				r.DirectionalPassPrefab = Prefab<DirectionalPassIndicator>((i, model) => { i.model = model; i.playerNumber = Model(i.transform, null).AddComponent<TextMesh>(); });
				r.DirectionIndicatorPrefab = Prefab<DirectionIndicator>((i, model) => i.model = model);
			});
			new GameObject("RugbyGame").AddComponent<RugbyGame>();
			return referee;
		}

		// The player's profile (read in while the match loads) has seen the tutorial.
		public static void RunUntil(Func<bool> done, int maxFrames = 3600)
		{
			Tests.SetPieces.SetPieceMatch.RunUntil(() =>
			{
				GameManager.GetInstance().GetGameOptions().HasTutorialBeenDisplayed = true;
				return done();
			}, maxFrames);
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

		static Team TeamObject(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.AddComponent<TeamJersey>();
			Team team = go.AddComponent<Team>();
			Serialize(team, "tackleAnimationDatabse", ScriptableObject.CreateInstance<TackleAnimationDatabase>());
			go.SetActive(true);
			return team;
		}

		// A field the scene sets, as the serializer would.
		internal static void Serialize(object target, string field, object value)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (info != null)
				{
					info.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		// The settings objects a scene file holds for a component: every serialized field of a
		// [Serializable] class, and every element of an array of them, that the code left empty.
		internal static void SerializedDefaults(object target)
		{
			foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
				if (!type.IsClass || !type.IsDefined(typeof(SerializableAttribute), false) || typeof(Object).IsAssignableFrom(type) || type.Assembly == typeof(object).Assembly)
				{
					continue;
				}
				if (field.FieldType.IsArray)
				{
					Array array = (Array)field.GetValue(target);
					for (int i = 0; array != null && i < array.Length; i++)
					{
						if (array.GetValue(i) == null)
						{
							array.SetValue(Activator.CreateInstance(type, true), i);
						}
						SerializedDefaults(array.GetValue(i));
					}
				}
				else
				{
					if (field.GetValue(target) == null)
					{
						field.SetValue(target, Activator.CreateInstance(type, true));
					}
					SerializedDefaults(field.GetValue(target));
				}
			}
		}

		// The player model the texture loader hands out (a placeholder for the art): an animated
		// body whose deform root holds the first level of detail with its shirt.
		internal static GameObject PlayerModel()
		{
			GameObject model = new GameObject("PlayerModel");
			model.AddComponent<Animator>();
			Transform deform = new GameObject("Deform").transform;
			deform.parent = model.transform;
			Transform lod = new GameObject("Hero_Lod0").transform;
			lod.parent = deform;
			GameObject shirt = new GameObject("HeroShirt_Lod0");
			shirt.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
			shirt.transform.parent = lod;
			model.SetActive(false);
			return model;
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

		// Something to show: a renderer with a material (on owner, or a new child of parent).
		static GameObject Model(Transform parent, GameObject owner)
		{
			GameObject model = owner ?? new GameObject("Model");
			model.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
			if (owner == null)
			{
				model.transform.parent = parent;
			}
			return model;
		}

		// A prefab with its component and, where it shows something, a model to show.
		static GameObject Prefab<T>(Action<T, GameObject> bindModel) where T : Component
		{
			T component = Add<T>(typeof(T).Name + "Prefab", c =>
			{
				if (bindModel != null)
				{
					bindModel(c, Model(c.transform, null));
				}
			});
			return component.gameObject;
		}
	}
}
