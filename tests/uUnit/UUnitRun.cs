/*
 * Runs the uUnit test manager once on the engine host, with the process arguments swapped so its
 * XML results go to a fresh temporary directory. It frames until the manager's coroutines end,
 * then keeps the first and last frames' labels, the runner's test statuses and the names of the
 * GameObjects left. The lazy Shared instance makes every test read this same run. ProcessArgs
 * replaces Environment's private argument field and puts the saved value back when disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using uUnit;

namespace uUnitTests
{
	/// <summary>
	/// Hosts a TestManagerBase on the engine stand-in, as the example does, over the fixtures in
	/// Fixtures.cs, once for all the tests: frames run until the runner's coroutine ends.
	/// </summary>
	public class UUnitRun
	{
		public class Manager : TestManagerBase
		{
			protected override Assembly[] TestAssembly { get { return new[] { typeof(Manager).Assembly }; } }
		}

		static readonly Lazy<UUnitRun> shared = new Lazy<UUnitRun>(() => new UUnitRun());
		public static UUnitRun Shared { get { return shared.Value; } }

		public readonly string XmlFile = Path.Combine(Directory.CreateTempSubdirectory("uunit").FullName, "uUnitResult.xml");
		internal List<TestInstance> Tests;
		public List<string> FirstFrameLabels, LastFrameLabels, ObjectsLeft;
		public int Frames;

		UUnitRun()
		{
			EngineHost.Reset();
			using (ProcessArgs.Set("/opt/player", "/RunTests", "/Work:" + Path.GetDirectoryName(XmlFile), "/Output:uUnitResult.xml"))
			{
				var host = new GameObject("uUnit");
				var manager = host.AddComponent<Manager>();
				EngineHost.Frame();
				FirstFrameLabels = DrawnText.LastFrame.ToList();
				// Frames starts at 1 for the frame already run and then counts every frame run;
				// the cap of 200 ends a runner whose coroutine never finishes.
				for (Frames = 1; EngineHost.HasRunningCoroutines(manager) && Frames < 200; Frames++)
					EngineHost.Frame();
				LastFrameLabels = DrawnText.LastFrame.ToList();
				// The runner sits in a non-public field, so it is read by reflection.
				var runner = (ITestRunner)typeof(TestManagerBase).GetField("_runner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
				Tests = runner.TestStatuses.ToList();
				ObjectsLeft = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Select(x => x.name).ToList();
			}
			EngineHost.Reset();
		}

		internal TestInstance Test(string method)
		{
			// Single throws when no test, or more than one, has that method name.
			return Tests.Single(x => x.MethodName == method);
		}
	}

	/// <summary>
	/// Sets what Environment.GetCommandLineArgs returns (CommandLineHelper reads nothing else) until
	/// disposed.
	/// </summary>
	public sealed class ProcessArgs : IDisposable
	{
		static readonly FieldInfo args = typeof(Environment).GetField("s_commandLineArgs", BindingFlags.NonPublic | BindingFlags.Static);
		/// <summary>
		/// Captured at construction, before Set overwrites the field, so Dispose restores the
		/// arguments from before.
		/// </summary>
		readonly object saved = args.GetValue(null);

		public static ProcessArgs Set(params string[] arguments)
		{
			var commandLine = new ProcessArgs();
			args.SetValue(null, arguments);
			return commandLine;
		}

		public void Dispose()
		{
			args.SetValue(null, saved);
		}
	}
}
