// A plain stand-in for the Unity engine, not the real one. EngineHost is the stand-in's own host loop, not Unity API:
// the start, the uUnit example and the tests pump frames through it and feed it input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<Object> pendingDestroys = new List<Object>();
		static readonly List<KeyValuePair<AsyncOperation, bool>> pendingLevels = new List<KeyValuePair<AsyncOperation, bool>>();
		static readonly List<string> levelRequests = new List<string>();
		static string resourcesFolder;
		static bool quitMessagesSent;

		/// <summary>Behind Application.isEditor (and platform: WindowsEditor instead of WindowsPlayer).</summary>
		public static bool IsEditor { get; set; }

		/// <summary>Set by Application.Quit; Run and RunFrames stop after that frame.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Where Resources.Load looks: the first "001_PELRILOR/Resources" found walking up from the current
		/// folder, then from the program's folder (null if none).</summary>
		public static string ResourcesFolder
		{
			get { return resourcesFolder ?? (resourcesFolder = FindUp(Directory.GetCurrentDirectory()) ?? FindUp(AppContext.BaseDirectory)); }
		}

		/// <summary>Behind Application.persistentDataPath; by default a folder under the system's temp folder.</summary>
		public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn", "persistent");

		/// <summary>Every LoadLevelAsync / LoadLevelAdditiveAsync request, in order: "LoadLevelAsync Title".</summary>
		public static IList<string> LevelRequests { get { return levelRequests.AsReadOnly(); } }

		public static bool HasRunningCoroutines(MonoBehaviour behaviour) { return Coroutine.AnyRunning(behaviour); }

		/// <summary>An engine asset (a prefab...) that Resources.Load finds at the path, as the project's asset files would give it; Reset
		/// clears it. A prefab kept under an inactive parent stays asleep; the copies Instantiate makes of it wake.</summary>
		public static void SetAsset(string path, Object asset) { Resources.assets[path] = asset; }

		/// <summary>A load already done, holding its asset (Resources.LoadAsync; a toolkit's InitializeAsync in another assembly).</summary>
		public static ResourceRequest FinishedRequest(Object asset) { return new ResourceRequest { asset = asset, isDone = true }; }

		/// <summary>Once per fixed step, before the FixedUpdate messages (physics goes here).</summary>
		internal static event Action<float> FixedStepHook;

		/// <summary>Once per frame after Update and its coroutines, before LateUpdate (animation goes here).</summary>
		internal static event Action<float> AnimationHook;

		/// <summary>One frame: Starts, fixed steps (FixedUpdate), Update, coroutines, animation, LateUpdate, deferred destroys,
		/// OnGUI (Layout, Repaint), end-of-frame coroutines, scene loads, destroys.</summary>
		public static void Frame(float seconds = 1f / 60)
		{
			Time.frameCount++;
			Time.realtimeSinceStartup += seconds;
			Time.frameDeltaTime = Math.Min(seconds, Time.maximumDeltaTime) * Time.timeScale;
			Time.frameTime += Time.frameDeltaTime;
			RunStarts();
			while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.frameTime)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try
				{
					Hook(FixedStepHook, Time.fixedDeltaTime);
					Send("FixedUpdate");
				}
				finally
				{
					Time.inFixedStep = false;
				}
			}
			Send("Update");
			Coroutine.ResumeAll(false);
			Hook(AnimationHook, Time.deltaTime);
			Send("LateUpdate");
			DestroyPending();
			SendGUI();
			Coroutine.ResumeAll(true);
			FinishLevelLoads();
			DestroyPending();
			Input.EndFrame();
			if (QuitRequested && !quitMessagesSent)
			{
				quitMessagesSent = true;
				foreach (MonoBehaviour mb in Behaviours()) mb.Call("OnApplicationQuit");
			}
		}

		/// <summary>Frames of frameSeconds until the game time has advanced by seconds, or Application.Quit was called.</summary>
		public static void Run(float seconds, float frameSeconds = 1f / 60)
		{
			for (float elapsed = 0f; elapsed < seconds && !QuitRequested; elapsed += frameSeconds) Frame(frameSeconds);
		}

		public static void RunFrames(int frames, float frameSeconds = 1f / 60)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) Frame(frameSeconds);
		}

		/// <summary>Destroys every object (OnDisable, OnDestroy), then clears coroutines, log callbacks, time, input, screen, scene
		/// requests, loaded resources, the quit state and IsEditor, and sets Random.seed back to 0.</summary>
		public static void Reset()
		{
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (go.transform.parent == null) go.DestroyTree();
			}
			pendingDestroys.Clear();
			pendingLevels.Clear();
			levelRequests.Clear();
			Coroutine.StopEverything();
			Application.logCallback = Application.threadedLogCallback = null;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Resources.Reset();
			Random.seed = 0;
			Event.current = null;
			QuitRequested = quitMessagesSent = IsEditor = false;
		}

		/// <summary>Holds a key down (true) or lets it go (false); GetKeyDown / GetKeyUp answer true until the end of the next frame.</summary>
		public static void SetKey(KeyCode key, bool held)
		{
			if (held ? Input.keys.Add(key) : Input.keys.Remove(key)) (held ? Input.keysDown : Input.keysUp).Add(key);
		}

		public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }

		public static void SetButton(string buttonName, bool held)
		{
			if (held) Input.namedButtons.Add(buttonName);
			else Input.namedButtons.Remove(buttonName);
		}

		public static void SetJoystickNames(params string[] names) { Input.joystickNames = (string[])names.Clone(); }

		/// <summary>Sends a message (OnCollisionEnter, OnAnimatorMove...) to every script on an active GameObject.</summary>
		internal static void SendToBehaviours(GameObject go, string message, object arg = null)
		{
			if (!go.activeInHierarchy) return;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
			{
				if (!mb.destroyed) mb.Call(message, arg);
			}
		}

		internal static AsyncOperation RequestLevel(string levelName, bool additive)
		{
			levelRequests.Add((additive ? "LoadLevelAdditiveAsync " : "LoadLevelAsync ") + levelName);
			var operation = new AsyncOperation();
			pendingLevels.Add(new KeyValuePair<AsyncOperation, bool>(operation, additive));
			return operation;
		}

		internal static void DestroyLater(Object obj)
		{
			if (!pendingDestroys.Contains(obj)) pendingDestroys.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null) go.DestroyTree();
			else if (component is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (component != null) component.gameObject.Detach(component);
			else obj.destroyed = true;
		}

		/// <summary>Live GameObjects and components of the type, on active GameObjects unless includeInactive; typed as asked.</summary>
		internal static Object[] FindObjects(Type type, bool includeInactive)
		{
			var found = new List<Object>();
			foreach (GameObject go in gameObjects)
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				found.AddRange(go.components.Where(type.IsInstanceOfType));
			}
			Object[] result = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
			found.CopyTo(result);
			return result;
		}

		/// <summary>Start, once, for each awake, enabled script on an active GameObject that has not had it; again for any a Start adds.</summary>
		static void RunStarts()
		{
			for (bool any = true; any; )
			{
				any = false;
				foreach (MonoBehaviour mb in Behaviours())
				{
					if (mb.started || !mb.awoken || !mb.enabled || mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
					mb.started = true;
					any = true;
					mb.Call("Start");
				}
			}
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) mb.Call(message);
			}
		}

		static void SendGUI()
		{
			foreach (EventType type in new[] { EventType.Layout, EventType.Repaint })
			{
				Event.current = new Event { type = type };
				Send("OnGUI");
			}
			Event.current = null;
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return gameObjects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();
		}

		static void Hook(Action<float> hook, float seconds)
		{
			if (hook == null) return;
			try { hook(seconds); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static void DestroyPending()
		{
			while (pendingDestroys.Count > 0)
			{
				Object obj = pendingDestroys[0];
				pendingDestroys.RemoveAt(0);
				if (!obj.destroyed) DestroyNow(obj);
			}
		}

		/// <summary>A non-additive load destroys every root not kept with DontDestroyOnLoad, as the old scene goes.</summary>
		static void FinishLevelLoads()
		{
			foreach (KeyValuePair<AsyncOperation, bool> level in pendingLevels.ToArray())
			{
				if (!level.Value)
				{
					foreach (GameObject go in gameObjects.ToArray())
					{
						if (go.transform.parent == null && !go.keepOnLoad) go.DestroyTree();
					}
				}
				level.Key.isDone = true;
				pendingLevels.Remove(level);
			}
		}

		static string FindUp(string folder)
		{
			for (DirectoryInfo dir = new DirectoryInfo(folder); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "001_PELRILOR", "Resources");
				if (Directory.Exists(candidate)) return candidate;
			}
			return null;
		}
	}
}
