using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Audio;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part for the game. It builds the boot scene (BootFlow, the objects
/// its inspector fields bind, and the objects the started code looks up in its scene and never
/// creates), pumps frames for the seconds given, and prints the engine log and the scene loads asked for.
/// </summary>
public static class Program
{
	const string Usage = "Usage: Player [--seconds 10] [--advance-to-title true|false]";

	static int Main(string[] args)
	{
		float seconds = 10f;
		bool advanceToTitle = true;
		for (int i = 0; i < args.Length; i += 2)
		{
			string value = i + 1 < args.Length ? args[i + 1] : null;
			if (args[i] == "--seconds" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) continue;
			if (args[i] == "--advance-to-title" && bool.TryParse(value, out advanceToTitle)) continue;
			Console.Error.WriteLine(Usage);
			return 2;
		}

		BuildBootScene(advanceToTitle);
		EngineHost.Run(seconds);

		Console.WriteLine("Scene loads asked for: " + EngineHost.LevelRequests.Count);
		foreach (string level in EngineHost.LevelRequests)
		{
			Console.WriteLine("  " + level);
		}
		return 0;
	}

	/// <summary>The boot scene as the engine loads it: every object exists with its fields bound before any wakes.</summary>
	public static BootFlow BuildBootScene(bool advanceToTitle)
	{
		var roots = new List<GameObject>();

		GameObject camera = Root(roots, "Main Camera");
		camera.AddComponent<Camera>();

		// The NGUI root the widget stack puts its screens under, holding the loading label.
		GameObject loading = new GameObject("LoadingLabel");
		loading.transform.parent = Root(roots, "Anchor").transform;
		loading.SetActive(false);
		UILabel loadingLabel = loading.AddComponent<UILabel>();

		GameObject uiSfx = Root(roots, "UiSfxManager");
		Bind(uiSfx.AddComponent<UiSfxManager>(), "audioPlayer", uiSfx.AddComponent<AudioPlayer>());

		BootFlow boot = Root(roots, "BootFlow").AddComponent<BootFlow>();
		boot.MainCamera = camera;
		boot.AdvanceToTitle = advanceToTitle;
		Bind(boot, "loadingLabel", loadingLabel);

		foreach (GameObject root in roots)
		{
			root.SetActive(true);
		}
		return boot;
	}

	static GameObject Root(List<GameObject> roots, string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		roots.Add(go);
		return go;
	}

	// A private [SerializeField], set as the scene file sets it.
	static void Bind(object behaviour, string field, object value)
	{
		behaviour.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(behaviour, value);
	}
}
