using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Menu;
using PELRILOR.Rugby.SimEngine;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.FrontEnd
{
	// A front-end scene as the game joins it: the NGUI root "Anchor", the event manager, what
	// ManagerInitializer sets up for the menus (the strings, the data managers, the controller, card
	// and injury managers), and the overlay stack. Screens are built as their prefab files would be
	// (a root with the view controller, the widgets its fields bind) and handed to the stack's
	// cache, which then pushes copies of them.
	public class FrontEndWorld : IDisposable
	{
		public readonly WidgetOverlayStack Stack;
		public readonly GameObject Managers;
		readonly GameObject prefabs;

		readonly string savedDataPath = EngineHost.PersistentDataPath;
		readonly string dataPath = Path.Combine(Path.GetTempPath(), "frontend-" + Guid.NewGuid());

		public FrontEndWorld()
		{
			EngineHost.Reset();
			EngineHost.PersistentDataPath = dataPath;
			// No pads: a device an earlier test left would still hold its last readings.
			InputLib.GameInput.Controller = null;
			// The root, the managers and the prefabs live through scene loads, as the Static
			// prefab, the global managers and the prefab files do.
			Object.DontDestroyOnLoad(new GameObject("Anchor"));
			Language.Setup();
			GameEventManager.CreateInstance();
			Managers = new GameObject("Managers");
			Object.DontDestroyOnLoad(Managers);
			Managers.AddComponent<GameManager>();
			Managers.AddComponent<GameDataManager>();
			Managers.AddComponent<FrontEndDataManager>();
			GlobalControllerManager.Create();
			GlobalControllerManager.GetInstance().Init();
			PELRILOR.Rugby.Gameplay.CardManager.CreateInstance();
			PELRILOR.Rugby.Gameplay.InjuryManager.CreateInstance();
			Stack = new GameObject("WidgetOverlayStack").AddComponent<WidgetOverlayStack>();
			// Under an inactive parent the prefabs never wake; the copies the stack makes do.
			prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			Object.DontDestroyOnLoad(prefabs);
		}

		// Screen prefabs for the stack of a scene made elsewhere (a match); nothing is reset, and
		// the scene's own end takes them away.
		public FrontEndWorld(WidgetOverlayStack stack)
		{
			Stack = stack;
			prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
		}

		public void Dispose()
		{
			GenericPopUpViewController.ClearMessageQueue();
			GenericPopUpViewController.ReleaseGenericPopupPrefab();
			TutorialViewController.TutorialCompleteCallback = null;
			EngineHost.Reset();
			EngineHost.Frame();
			GlobalControllerManager.Destroy();
			PELRILOR.Rugby.Gameplay.CardManager.DestroyInstance();
			PELRILOR.Rugby.Gameplay.InjuryManager.DestroyInstance();
			GameEventManager.DestroyInstance();
			EngineHost.PersistentDataPath = savedDataPath;
			if (Directory.Exists(dataPath))
			{
				Directory.Delete(dataPath, true);
			}
		}

		// A screen prefab: its root holds an NGUI panel and T (and a WidgetPanel when panel is true).
		public T Screen<T>(RUGBY_SCREENS screen, ViewController.PanelType type = ViewController.PanelType.FULL_SCREEN_PANEL, bool panel = true) where T : ViewController
		{
			GameObject root = new GameObject(screen.ToString());
			root.transform.parent = prefabs.transform;
			// Every screen draws in an NGUI panel, whose depth the stack raises over the screens below.
			root.AddComponent<UIPanel>();
			T view = root.AddComponent<T>();
			view.panelType = type;
			if (panel)
			{
				root.AddComponent<WidgetPanel>();
			}
			Stack.AddWidgetPrefab(screen, root);
			return view;
		}

		// A screen whose own behaviour the test does not look at: somewhere the flow can go.
		public ViewController Placeholder(RUGBY_SCREENS screen, ViewController.PanelType type = ViewController.PanelType.FULL_SCREEN_PANEL)
		{
			return Screen<ViewController>(screen, type, false);
		}

		public static GameObject Node(Component parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}

		// Gives every part a view binds and does not have yet its own child, as a prefab file does:
		// GameObjects and Widgets (a Button on those named as buttons, which the views register
		// on), UI toolkit widgets (labels with a LocalizedTextObject that leaves the text the view
		// sets alone at start), the game's own panels and views (filled the same way), and empty
		// arrays.
		public static T Fill<T>(T view) where T : Component
		{
			for (Type type = view.GetType(); type != null && type.Assembly == typeof(Widget).Assembly; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((field.IsPrivate && !field.IsDefined(typeof(SerializeField), false)) || field.GetValue(view) != null)
					{
						continue;
					}
					Type part = field.FieldType;
					if (part == typeof(GameObject))
					{
						GameObject go = Node(view, field.Name);
						if (field.Name.EndsWith("Button", StringComparison.OrdinalIgnoreCase))
						{
							go.AddComponent<Button>();
						}
						field.SetValue(view, go);
					}
					else if (part.IsArray && typeof(Object).IsAssignableFrom(part.GetElementType()))
					{
						field.SetValue(view, Array.CreateInstance(part.GetElementType(), 0));
					}
					else if (part == typeof(Widget) && field.Name != "parentWidget")
					{
						// A selectable part the view registers its actions on.
						field.SetValue(view, Node(view, field.Name).AddComponent(field.Name.EndsWith("Button", StringComparison.OrdinalIgnoreCase) ? typeof(Button) : typeof(Widget)));
					}
					else if (typeof(MonoBehaviour).IsAssignableFrom(part) && !part.IsAbstract && part != typeof(Widget) && part != typeof(ViewController))
					{
						Component component = Node(view, field.Name).AddComponent(part);
						if (component is UILabel)
						{
							component.gameObject.AddComponent<LocalizedTextObject>().LocalizeOnStart = false;
						}
						else if (part.Assembly == typeof(Widget).Assembly)
						{
							Fill(component);
						}
						field.SetValue(view, component);
					}
				}
			}
			return view;
		}

		// A descendant of root by name, as a prefab's field finds its part.
		public static T Part<T>(Component root, string name) where T : Component
		{
			foreach (T part in root.GetComponentsInChildren<T>())
			{
				if (part.name == name)
				{
					return part;
				}
			}
			return null;
		}

		public static T Child<T>(Component parent, string name) where T : Component
		{
			return Node(parent, name).AddComponent<T>();
		}

		// Sets a field the prefab binds in the inspector, public or [SerializeField] private.
		public static void Bind(object target, string field, object value)
		{
			FieldInfo info = null;
			for (Type type = target.GetType(); info == null && type != null; type = type.BaseType)
			{
				info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			}
			info.SetValue(target, value);
		}

		public void Push(RUGBY_SCREENS screen)
		{
			Stack.StartCoroutine(Stack.PushPanel(screen));
			Frames();
		}

		public static void Frames(int count = 10)
		{
			EngineHost.RunFrames(count);
		}

		// One menu input, as GUIControl hands it to the screen in focus.
		public void Press(InputType type, int controller = 0)
		{
			Stack.GUIControl.SendInput(new InputData { type = type, controllerId = controller });
			Frames();
		}

		// Selects the named widget of a screen in the stack and presses A on it.
		public void Choose(RUGBY_SCREENS screen, string widget)
		{
			Widget live = Stack.GetPanelInStack(screen);
			live.GetComponent<WidgetPanel>().CurrentSelected = Part<Widget>(live, widget);
			Press(InputType.aButton);
		}

		public void Move(Vector2 axis, InputType type = InputType.dPad)
		{
			Stack.GUIControl.SendInput(new InputData { type = type, axis = axis, oldAxis = Vector2.zero });
			Frames();
		}

		public T Top<T>() where T : Component
		{
			Widget top = Stack.GetPanelInStack(Stack.GetTopScreen());
			return top != null ? top.GetComponent<T>() : null;
		}

		// The profile and the roster from the game database, as the title screen loads them.
		public void LoadRoster()
		{
			FrontEndDataManager.GetInstance().SetupProfileAndRoster(true);
			for (int i = 0; i < 600 && !FrontEndDataManager.GetInstance().ProfileAndRosterSetupComplete; i++)
			{
				EngineHost.Frame();
			}
			Assert.True(FrontEndDataManager.GetInstance().ProfileAndRosterSetupComplete);
		}

		// A World Cup whose first team is the user's, drawn as the cup set-up draws it.
		public void DrawWorldCup()
		{
			Managers.AddComponent<CompetitionDataManager>();
			Managers.AddComponent<SeasonDataManager>();
			Managers.AddComponent<PlayoffsDataManager>();
			Managers.AddComponent<SimulationManager>();
			LoadRoster();
			FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.WORLD_CUP;
			List<TeamUIData> teams = new List<TeamUIData>();
			foreach (TeamData team in FrontEndDataManager.GetInstance().GetTeamDataListForLeague(TeamData.LeagueInformation.INTERNATIONAL))
			{
				teams.Add(new TeamUIData(team));
			}
			teams[0].ToggleUserControlledTeam();
			SeasonDataManager.GetInstance().UpdateTeamUIListWithUserControlledTeam(teams);
			SeasonDataManager.GetInstance().StartCoroutine(SeasonDataManager.GetInstance().CreateCupRoster(FrontEndDataManager.GameModes.WORLD_CUP));
			EngineHost.Run(2f);
		}

		// The flow that Static starts, run up to its title screen (the splash screens on the way).
		public void StartAtTitle()
		{
			foreach (RUGBY_SCREENS screen in new[] { RUGBY_SCREENS.RugbylogoLogoSplash, RUGBY_SCREENS.UnityLogoSplash, RUGBY_SCREENS.PublisherLogoSplash,
				RUGBY_SCREENS.HBStudiosSplash, RUGBY_SCREENS.LegalSplash, RUGBY_SCREENS.TitleSplash })
			{
				Placeholder(screen);
			}
			new GameObject("Static").AddComponent<Static>();
			EngineHost.Run(12f);
			Assert.Equal(RUGBY_SCREENS.TitleSplash, Stack.GetTopScreen());
		}

		// The team selector: a 5 by 3 grid of team buttons and the arrows that scroll it.
		public TeamSelectorViewController TeamSelector()
		{
			TeamSelectorViewController selector = Screen<TeamSelectorViewController>(RUGBY_SCREENS.TeamSelector);
			UIAtlas atlas = Child<UIAtlas>(selector, "Logos");
			ScrollingGrid grid = Child<ScrollingGrid>(selector, "Grid");
			grid.TeamButtons = new ScrollingGridItem[15];
			for (int i = 0; i < grid.TeamButtons.Length; i++)
			{
				ScrollingGridItem item = Child<ScrollingGridItem>(grid, "Team" + i);
				item.gameObject.AddComponent<Button>();
				item.transform.localPosition = new Vector3(100f * (i / 3), -100f * (i % 3), 0f);
				item.smallTeamLogo = Child<UISprite>(item, "Logo");
				item.smallTeamLogo.atlas = atlas;
				item.NameOn = Child<UILabel>(item, "Name");
				item.UserIcon = Child<UISprite>(item, "User");
				item.Background = Child<UISprite>(item, "Background");
				grid.TeamButtons[i] = item;
			}
			selector.mGrid = grid;
			Bind(selector, "LeftArrow", Node(selector, "LeftArrow"));
			Bind(selector, "RightArrow", Node(selector, "RightArrow"));
			Bind(selector, "TeamReplaceButtonCalloutSprites", new GameObject[0]);
			Bind(selector, "TeamSelectButtonCalloutSprites", new GameObject[0]);
			return selector;
		}

		// The loading screen of the Static prefab: the logo it looks up and its background.
		public StaticLoadingScreen LoadingScreen()
		{
			StaticLoadingScreen loadingScreen = new GameObject("StaticLoadingScreen").AddComponent<StaticLoadingScreen>();
			Object.DontDestroyOnLoad(loadingScreen.gameObject);
			Child<UITexture>(loadingScreen, "background");
			Child<UISprite>(loadingScreen, "rugbyLogoSprite");
			Frames(1);
			return loadingScreen;
		}

		// The generic popup with the parts its view binds; its buttons come from the callout prefab.
		public GenericPopUpViewController PopUp()
		{
			GenericPopUpViewController popUp = Screen<GenericPopUpViewController>(RUGBY_SCREENS.GenericPopUp, ViewController.PanelType.POPUP, false);
			popUp.TitleLabel = Child<UILabel>(popUp, "Title");
			popUp.Background = Child<UISprite>(popUp, "Background");
			popUp.LoadingIconSpinner = Node(popUp, "Spinner");
			GenericPopUpButton button = Child<GenericPopUpButton>(popUp, "ButtonPrefab");
			button.ButtonTextLabel = Child<UILabel>(button, "Text");
			button.ButtonTextLabelHighlight = Child<UILabel>(button, "TextHighlight");
			button.ButtonImages = new UISprite[0];
			button.ButtonRollOvers = new UIWidget[0];
			popUp.GenericPopUpButtonPrefab = button.gameObject;

			// The callout prefab the popup loads from Resources at boot.
			GenericPopUpCallOut callOut = Child<GenericPopUpCallOut>(prefabs.transform, "GenericPopUpCallOut");
			Bind(callOut, "Image", Child<UISprite>(callOut, "Image"));
			UILabel text = Child<UILabel>(callOut, "Text");
			text.gameObject.AddComponent<LocalizedTextObject>();
			Bind(callOut, "Text", text);
			typeof(GenericPopUpViewController).GetField("genericPopUpCallOutPrefab", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, callOut.gameObject);
			return popUp;
		}
	}
}
