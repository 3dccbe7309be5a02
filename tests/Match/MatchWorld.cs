using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.AnimationTagging;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Menu;
using UnityEngine;
using Event = PELRILOR.Event;
using Tests.FrontEnd;
using Object = UnityEngine.Object;

namespace Tests.Match
{
	// A match scene as the game loads it, and the match it starts. The scene holds what the started
	// code looks up and never makes: the UI sound manager, the back-end ManagerInitializer, the main
	// camera with its TV director, the pitch (the "Ground" the ball bounces on) and its offside
	// lines, the goal posts, the in-game menus, what the "Transition04" scene gives (the wipe's bars
	// and camera), the tunables, the player accessories, the texture loader, the animation tags, the
	// audio manager, the referee (tagged "Referee") with its teams, ball and prefabs, and RugbyGame.
	// The front end has left a friendly of the first two international sides. Prefabs are engine
	// assets: each is built here as the least its prefab file gives (the gameplay GUI root the
	// initializer loads, the HUD the referee pushes, the player model, the indicators), asleep under
	// an inactive root. The referee starts the match itself; a test runs frames until a condition
	// holds (an error the engine logs fails it at once), plays the parts of the clips the stand-in
	// has not (a kick meeting the ball, a catch, a pickup), and Dispose ends the match.
	internal sealed class MatchWorld : IDisposable
	{
		public const float FrameSeconds = 1f / 30;

		public Referee Referee { get; private set; }
		public Ball Ball { get { return Referee.Ball; } }
		public Team Home { get { return Referee.HomeTeam; } }
		public Team Away { get { return Referee.AwayTeam; } }

		// The engine's errors and exceptions since the scene loaded.
		public readonly List<string> Errors = new List<string>();

		GameObject prefabs;
		readonly string savedDataPath = EngineHost.PersistentDataPath;
		readonly string dataPath = Path.Combine(Path.GetTempPath(), "match-" + Guid.NewGuid());

		// Loads the scene and runs it until the referee waits in pre-game. settings are the match
		// settings the front end would leave (a friendly of the first two teams, 30-second halves,
		// unless the test says otherwise); practice loads the training scene; scene adds to the
		// scene before the referee wakes.
		public static MatchWorld Start(GameSettings settings = null, bool practice = false, Action<MatchWorld> scene = null)
		{
			MatchWorld world = new MatchWorld();
			try
			{
				world.Load(settings, practice, scene);
			}
			catch
			{
				world.Dispose();
				throw;
			}
			return world;
		}

		void Load(GameSettings settings, bool practice, Action<MatchWorld> scene)
		{
			EngineHost.Reset();
			EngineHost.PersistentDataPath = dataPath;
			UnityEngine.Random.seed = 10;
			Application.RegisterLogCallback((condition, stackTrace, type) =>
			{
				if (type == LogType.Exception || type == LogType.Error)
				{
					Errors.Add(condition + "\n" + stackTrace);
				}
			});
			prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			EngineHost.SetAsset("GUIPrefabs/StaticGameplay", GuiRoot());

			Add<UiSfxManager>("UiSfxManager", sfx => FrontEndWorld.Bind(sfx, "audioPlayer", sfx.gameObject.AddComponent<AudioPlayer>()));
			Add<ManagerInitializer>("BackendManagers", m => m.GameArea = ManagerInitializer.Area.BackendOnly);
			EngineHost.SetAsset(WidgetOverlayStack.GetInstance().GetResourcePath(RUGBY_SCREENS.GameHud), Hud());
			// As the front end leaves it: the profile and roster loaded, a friendly (or a training
			// session) of the first two international sides set up with the settings, and a profile
			// that has seen the tutorial.
			FrontEndDataManager frontEnd = FrontEndDataManager.GetInstance();
			frontEnd.SetupProfileAndRoster(true);
			RunUntil(() => frontEnd.ProfileAndRosterSetupComplete, 600);
			frontEnd.GameMode = practice ? FrontEndDataManager.GameModes.PRACTICE : FrontEndDataManager.GameModes.FRIENDLY_MATCH;
			List<TeamData> teams = frontEnd.GetTeamDataListForLeague(TeamData.LeagueInformation.INTERNATIONAL);
			GameManager manager = GameManager.GetInstance();
			manager.SetGameData(new GameData { HomeTeam = teams[0], AwayTeam = teams[1], GameCondition = practice ? GameData.GameType.PRACTICE : GameData.GameType.FRIENDLY_MATCH });
			settings = settings ?? new GameSettings();
			settings.CurrentHalfLength = GameSettings.HalfLength.HALF_LENGTH_THIRTY_SECOND;
			manager.SetGameSettings(settings);
			manager.GetGameOptions().HasTutorialBeenDisplayed = true;

			Add<BroadcastController>("Main Camera", Director);
			new GameObject("Pitch") { tag = "Ground" }.AddComponent<Collider>();
			new GameObject("GoalPostCollider1").transform.position = new Vector3(0f, 0f, FieldConstants.GoalLineZ);
			new GameObject("GoalPostCollider2").transform.position = new Vector3(0f, 0f, -FieldConstants.GoalLineZ);
			new GameObject("InGameMenus").AddComponent<InGameMenuManager>();
			// The pitch's offside lines, shown at rucks and mauls.
			Model(new GameObject("OffsideLineTop"));
			Model(new GameObject("OffsideLineBottom"));
			// What the additive scene "Transition04" gives: the diagonal bars and their camera.
			new GameObject("TransitionBars").AddComponent<TransitionBars>();
			new GameObject("TransitionSceneCamera").AddComponent<Camera>();
			new GameObject("PlayerAccessories").AddComponent<PlayerAccessories>();
			foreach (MonoBehaviour tunables in new GameObject("TunablesManager").AddComponent<TunablesManager>().GetComponents<MonoBehaviour>())
			{
				SerializedDefaults(tunables);
			}
			EngineHost.SetAsset("Players/PlayerModel", PlayerModel(Prefab("PlayerModel")));
			Add<PlayerTextureLoader>("PlayerTextureLoader", loader => loader.PlayerModelHigh = loader.PlayerModelMedium = loader.PlayerModelLow = "Players/PlayerModel");
			Add<AnimationTagCollection>("AnimationTags", Tags);
			Add<AudioManager>("AudioManager", a =>
			{
				a.BackendAudioPrefab = Prefab("BackendAudio");
				a.PracticeAudioPrefab = Prefab("PracticeAudio");
			});
			if (scene != null)
			{
				scene(this);
			}

			Referee = Add(practice ? typeof(PracticeReferee) : typeof(Referee), "Referee", r =>
			{
				Referee referee = (Referee)r;
				referee.gameObject.tag = "Referee";
				referee.HomeTeam = TeamObject("HomeTeam", 1);
				referee.AwayTeam = TeamObject("AwayTeam", -1);
				referee.Ball = BallObject();
				referee.PlayerIndicatorPrefab = Prefab<PlayerIndicator>((i, model) => { i.model = model; i.offBall = Model(i.transform); });
				referee.FormationIndicatorPrefab = Prefab<FormationIndicator>((i, model) => i.model = model);
				referee.LineoutIndicatorPrefab = Prefab<LineoutIndicator>((i, model) => i.model = model);
				referee.FormationLocationPrefab = Prefab<FormationLocationRig>(null);
				referee.DirectionalPassPrefab = Prefab<DirectionalPassIndicator>((i, model) => { i.model = model; i.playerNumber = Model(i.transform).AddComponent<TextMesh>(); });
				referee.DirectionIndicatorPrefab = Prefab<DirectionIndicator>((i, model) => i.model = model);
			}) as Referee;
			new GameObject("RugbyGame").AddComponent<RugbyGame>();

			RunUntil(() => manager.IsGameLoaded && Referee.State == Referee.GameState.PreGame, 3000);
		}

		// Frames until done holds; eachFrame plays a part the clips or the pads would (before each frame).
		public void RunUntil(Func<bool> done, int maxFrames = 600, Action eachFrame = null)
		{
			for (int frame = 0; frame < maxFrames && !done(); frame++)
			{
				if (eachFrame != null)
				{
					eachFrame();
				}
				Frame();
			}
			if (!done())
			{
				throw new TimeoutException("The match did not get there in " + maxFrames + " frames" + (Referee != null ? "; state " + Referee.State : ""));
			}
		}

		// One frame; an error or exception the engine logged in it fails the test.
		public void Frame()
		{
			EngineHost.Frame(FrameSeconds);
			if (Errors.Count > 0)
			{
				throw new InvalidOperationException("The match logged: " + ErrorSummary());
			}
		}

		// Frames in which these players follow only the actions they are given, not their AI.
		public void Frames(int count, params Player[] held)
		{
			for (int i = 0; i < count; i++)
			{
				foreach (Player player in held)
				{
					player.BehaviourLogic.WaitForActionsToFinish = true;
				}
				Frame();
			}
		}

		// The opening kick-off is taken, putting the ball in open play: the camera's pre-game pans
		// end, and the kicker's clip meets the ball. Gives the kicker.
		public Player KickOff()
		{
			RunUntil(() => Referee.State == Referee.GameState.Kickoff && Ball.HoldingPlayer != null);
			Player kicker = Ball.HoldingPlayer;
			Kick(kicker);
			RunUntil(() => Referee.State == Referee.GameState.OpenPlay, 60);
			return kicker;
		}

		// The team's full back waits where the kick comes down (the clips give no running) and
		// gathers it, on the full or off the bounce, unless a team-mate in its path gets there
		// first. Gives the one who has it.
		public Player Gather(Team team)
		{
			Player fullBack = team.GetPlayerByCurrentRole(PlayerRole.FullBack);
			Place(fullBack, Ball.GetNextBounce());
			fullBack.BehaviourLogic.WaitForActionsToFinish = false;
			RunUntil(() => Ball.HoldingPlayer != null && Ball.HoldingPlayer.Team == team, 300, () => { Catching(fullBack); PickingUp(); });
			return Ball.HoldingPlayer;
		}

		// The kicker's clip reaches the ball: it drops, bounces (drop kicks) and is met.
		public void Kick(Player kicker)
		{
			Action hold = () => kicker.BehaviourLogic.WaitForActionsToFinish = kicker.Actions.Count > 0;
			RunUntil(() => kicker.KickLogic.StageOfKick == KickLogic.KickStage.StartingKick, 600, hold);
			kicker.KickDropBallEvent();
			Frames(3, kicker);
			kicker.KickBallBounceEvent();
			Frames(3, kicker);
			kicker.KickBallContactEvent();
			RunUntil(() => kicker.KickLogic.StageOfKick == KickLogic.KickStage.Invalid, 60, hold);
		}

		// Puts a player on the spot, standing (his animator back in its movement state, which a
		// clip the stand-in never ends may have left), his own logic held off.
		public static void Place(Player player, Vector3 position)
		{
			player.BehaviourLogic.WaitForActionsToFinish = true;
			player.ClearActions();
			player.Animator.Play(PlayerAnimator.MovementState);
			player.Position = position;
			player.MovementLogic.Target = position;
			player.MovementLogic.ForwardSpeed = 0f;
		}

		// The pickup clip's part: a player bending for the ball gathers it.
		public void PickingUp()
		{
			foreach (Team team in new[] { Home, Away })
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

		// The catch clip's part: once the catch is triggered the arms play the catch, and the right
		// hand reaches for the catcher's hand target as far as its weight says (the art's IK).
		public static void Catching(Player catcher)
		{
			if (catcher.Animator.GetBool(PlayerAnimator.MaskCatch))
			{
				catcher.Animator.Play(PlayerAnimator.MaskedCatchState, (int)PlayerAnimator.Layers.ARMS, 0f);
			}
			Transform hand = catcher.RightHand;
			hand.localPosition = Vector3.Lerp(RightHandRest, hand.parent.InverseTransformPoint(catcher.RightHandTarget), catcher.RightHandWeight);
		}

		// The events of the type fired from now on.
		public List<T> Record<T>() where T : Event
		{
			List<T> fired = new List<T>();
			GameEventManager.Instance.AddEventListener<T>(fired.Add);
			return fired;
		}

		// The errors logged, each cut to its first lines.
		string ErrorSummary()
		{
			return string.Join(" | ", Errors.ConvertAll(e => string.Join(" ", e.Split('\n'), 0, Math.Min(4, e.Split('\n').Length))).ToArray());
		}

		// The scene goes: every object is destroyed (the managers tear their singletons down), and
		// the game database and profile files with it.
		public void Dispose()
		{
			EngineHost.Reset();
			EngineHost.Frame();
			// As the process starts: the match scene set these (RugbyGame, the back-end managers).
			ManagerInitializer.enteredTitleScene = ManagerInitializer.enteredSplashScreens = ManagerInitializer.managersInitialized = false;
			DatabaseManager.CleanupGameDatabase();
			DatabaseManager.CleanupProfileDatabase();
			EngineHost.PersistentDataPath = savedDataPath;
			if (Directory.Exists(dataPath))
			{
				Directory.Delete(dataPath, true);
			}
		}

		// Scene objects get their serialized fields before they wake.
		public static T Add<T>(string name, Action<T> serialize) where T : Component
		{
			return (T)Add(typeof(T), name, c => serialize((T)c));
		}

		static Component Add(Type type, string name, Action<Component> serialize)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			Component component = go.AddComponent(type);
			serialize(component);
			go.SetActive(true);
			return component;
		}

		// The settings objects a scene file holds for a component: every serialized field of a
		// [Serializable] class, and every element of an array of them, that the code left empty.
		public static void SerializedDefaults(object target)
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
				else if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
				{
					if (field.GetValue(target) == null)
					{
						field.SetValue(target, Activator.CreateInstance(type, true));
					}
					SerializedDefaults(field.GetValue(target));
				}
			}
		}

		// The main camera with its TV director (BroadcastController) and the CameraManager that picks
		// it; the director's pre-game, end-of-half and game-over pans last a second each.
		static void Director(BroadcastController director)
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
				foreach (object pan in (System.Collections.IEnumerable)pans.GetType().GetField("cameraPans", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pans))
				{
					FrontEndWorld.Bind(pan, "panDuration", 1f);
					FrontEndWorld.Bind(pan, "startPosition", new Vector3(40f, 10f, -30f + 20f * i));
					FrontEndWorld.Bind(pan, "endPosition", new Vector3(40f, 10f, -20f + 20f * i));
					FrontEndWorld.Bind(pan, "startRotation", new Vector3(15f, -90f, 0f));
					FrontEndWorld.Bind(pan, "endRotation", new Vector3(15f, -90f, 0f));
					i++;
				}
			}
		}

		// The gameplay GUI root (GUIPrefabs/StaticGameplay): the NGUI anchor and the overlay stack.
		GameObject GuiRoot()
		{
			GameObject root = Prefab("StaticGameplay");
			new GameObject("Anchor").transform.parent = root.transform;
			root.AddComponent<WidgetOverlayStack>();
			return root;
		}

		// The in-game HUD screen the referee pushes, with the formation meters, button prompts and
		// kick meter it carries, each with the parts its fields bind.
		GameObject Hud()
		{
			GameObject hud = Prefab("GameHud");
			hud.tag = "GameHud";
			hud.AddComponent<UIPanel>();
			GameHudViewController view = FrontEndWorld.Fill(hud.AddComponent<GameHudViewController>());
			view.panelType = ViewController.PanelType.SCREEN;
			foreach (GameObject panel in new[] { view.LeftTeam, view.RightTeam })
			{
				panel.AddComponent<TweenPosition>();
				panel.AddComponent<TweenAlpha>();
			}
			Model(view.radar.PlayerDots.gameObject).AddComponent<MeshFilter>();
			// The score clock's two card slots of each colour on each side.
			ScoreClockViewController clock = view.ScoreClock;
			clock.leftYellowCards = CardSlots(clock, "LeftYellow");
			clock.leftRedCards = CardSlots(clock, "LeftRed");
			clock.rightYellowCards = CardSlots(clock, "RightYellow");
			clock.rightRedCards = CardSlots(clock, "RightRed");
			FormationMeterManager meters = FrontEndWorld.Fill(FrontEndWorld.Child<FormationMeterManager>(hud.transform, "FormationMeters"));
			meters.FormationMeter.gameObject.AddComponent<UIPanel>();
			meters.RuckClock.gameObject.AddComponent<UIPanel>();
			FrontEndWorld.Fill(FrontEndWorld.Child<ButtonPromptManager>(hud.transform, "ButtonPrompts"));
			// The place kick overlay, which the human's place kick controller finds by name, and
			// the kick meter it drives.
			FrontEndWorld.Child<ConversionKickOverlay>(hud.transform, "ConversionKickOverlay");
			KickMeter kickMeter = FrontEndWorld.Fill(FrontEndWorld.Child<KickMeter>(hud.transform, "KickMeter"));
			kickMeter.line = kickMeter.gameObject.AddComponent<LineRenderer>();
			return hud;
		}

		static UISprite[] CardSlots(Component clock, string name)
		{
			return new[] { FrontEndWorld.Child<UISprite>(clock, name + "0"), FrontEndWorld.Child<UISprite>(clock, name + "1") };
		}

		Team TeamObject(string name, int targetDirection)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.AddComponent<TeamJersey>();
			Team team = go.AddComponent<Team>();
			FrontEndWorld.Bind(team, "tackleAnimationDatabse", TackleClips.Database());
			FrontEndWorld.Bind(team, "targetDirection", targetDirection);
			go.SetActive(true);
			return team;
		}

		Ball BallObject()
		{
			return Add<Ball>("Ball", b =>
			{
				b.gameObject.AddComponent<Rigidbody>();
				b.gameObject.AddComponent<Collider>();
				b.gameObject.AddComponent<MeshRenderer>();
				FrontEndWorld.Bind(b, "ballShadow", Model(b.transform));
				b.BallLandingIndicator = Add<BallLandingIndicator>("BallLandingIndicator", i => Model(i.gameObject));
				b.BallLandingIndicator.Ball = b;
			});
		}

		// The tags of the kick and pickup states: where the clip drops, bounces and meets the ball,
		// and where a pickup reaches it.
		static void Tags(AnimationTagCollection collection)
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

		static readonly Vector3 RightHandRest = new Vector3(0.3f, 1.1f, 0.2f);

		// The player model the texture loader hands out (the art's placeholder): an animated body
		// with the bones the code finds, and a deform root holding the first level of detail with
		// its shirt; built on model.
		public static GameObject PlayerModel(GameObject model)
		{
			model.AddComponent<Animator>();
			Bone(model.transform, HumanBodyBones.Head, new Vector3(0f, 1.75f, 0f));
			Bone(model.transform, HumanBodyBones.Chest, new Vector3(0f, 1.3f, 0f));
			Bone(model.transform, HumanBodyBones.RightHand, RightHandRest);
			Bone(model.transform, HumanBodyBones.LeftHand, new Vector3(-0.3f, 1.1f, 0.2f));
			Bone(model.transform, HumanBodyBones.RightFoot, new Vector3(0.15f, 0.05f, 0f));
			Bone(model.transform, HumanBodyBones.LeftFoot, new Vector3(-0.15f, 0.05f, 0f));
			Transform lod = Bone(Bone(model.transform, "Deform", Vector3.zero), "Hero_Lod0", Vector3.zero);
			SkinnedMeshRenderer shirt = Bone(lod, "HeroShirt_Lod0", Vector3.zero).gameObject.AddComponent<SkinnedMeshRenderer>();
			shirt.sharedMaterial = new Material(Shader.Find("Diffuse"));
			shirt.sharedMesh = new Mesh();
			return model;
		}

		static Transform Bone(Transform parent, object name, Vector3 position)
		{
			GameObject go = new GameObject(name.ToString());
			go.transform.parent = parent;
			go.transform.localPosition = position;
			return go.transform;
		}

		// Something to show: a renderer with a material, on a new child of parent.
		static GameObject Model(Transform parent)
		{
			GameObject model = new GameObject("Model");
			model.transform.parent = parent;
			return Model(model);
		}

		public static GameObject Model(GameObject owner)
		{
			owner.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
			return owner;
		}

		// The transition bars' animator controller (an engine asset), in code: each "Transition"
		// trigger moves the bars between covering the screen and their start (not while the
		// animator is stopped).
		sealed class TransitionBars : MonoBehaviour
		{
			static readonly int Transition = Animator.StringToHash("Transition");
			Animator animator;

			void Awake()
			{
				animator = gameObject.AddComponent<Animator>();
			}

			void Update()
			{
				if (animator.GetBool(Transition) && animator.speed > 0f)
				{
					animator.ResetTrigger(Transition);
					animator.Play(animator.GetCurrentAnimatorStateInfo(0).IsName("OnScreenIdle") ? "StartIdle" : "OnScreenIdle");
				}
			}
		}

		// A prefab: asleep under the inactive root until Instantiate copies it.
		GameObject Prefab(string name)
		{
			GameObject prefab = new GameObject(name);
			prefab.transform.parent = prefabs.transform;
			return prefab;
		}

		// A prefab with its component and, where it shows something, a model to show.
		GameObject Prefab<T>(Action<T, GameObject> bindModel) where T : Component
		{
			GameObject prefab = Prefab(typeof(T).Name + "Prefab");
			T component = prefab.AddComponent<T>();
			if (bindModel != null)
			{
				bindModel(component, Model(prefab.transform));
			}
			return prefab;
		}
	}
}
