using System;
using UnityEngine;

/// <summary>
/// Plays the engine's part for the example: puts the test manager on a GameObject, runs frames until
/// the runner's coroutine ends, and prints what the renderer drew in the last frame. As in the editor,
/// the runner writes TestResult.xml (see the /Work: and /Output: arguments).
/// </summary>
static class Program
{
	const int MaxFrames = 1000;

	static int Main()
	{
		EngineHost.IsEditor = true;
		var manager = new GameObject("uUnit").AddComponent<ExampleTestManager>();
		int frames = 0;
		do
		{
			EngineHost.Frame();
		}
		while (EngineHost.HasRunningCoroutines(manager) && ++frames < MaxFrames);

		Console.WriteLine(string.Join(Environment.NewLine, DrawnText.LastFrame));
		return EngineHost.HasRunningCoroutines(manager) ? 1 : 0;
	}
}
