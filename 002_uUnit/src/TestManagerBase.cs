using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using uUnit;

/// <summary>
/// Runs the tests as coroutines on this MonoBehaviour, sends engine log messages to the runner, and
/// draws the results in OnGUI.
/// </summary>
public abstract class TestManagerBase : MonoBehaviour
{
	private ITestRunner _runner;
	private IResultRenderer _renderer;
	
	// assembly loading is a nightmare workaround, since unity loads UnityScript
	// *usually* at Assembly-UnityScript, but not always. Which means we need an error resistant
	// assembly loader. I'm avoiding looking for interfaces because there's no way
	// to control which assembly is loaded first, and that may result in x assemblies that
	// do not resolve
	protected virtual Assembly[] TestAssembly
	{
		// Each assembly that fails to load is skipped, so the array may hold zero, one or both
		// entries, in this order.
		get
		{
			var firstPass = TryLoadAsm("Assembly-UnityScript");
			var secondPass = TryLoadAsm("Assembly-CSharp");
			var assemblies = new List<Assembly>();
			if(firstPass != null)
			{
				assemblies.Add(firstPass);
			}
			if(secondPass != null)
			{
				assemblies.Add(secondPass);
			}
			return assemblies.ToArray();
		}
	}
	private Assembly TryLoadAsm(string assemblyName)
	{
		try
		{
			return Assembly.Load(assemblyName);
		}
		catch //for some reason unbeknownst to me you cannot just catch the file not found exception.
		{
		}
		return null;
	}
	void Awake()
	{
		_renderer = new uUnit.Renderer.StandardRenderer();
	}
	void OnEnable()
	{
		// Registered in OnEnable, before Start creates the runner; PipeDebugToTest checks for null
		// to cover messages in that window.
		Application.RegisterLogCallbackThreaded(PipeDebugToTest);
	}
	// Use this for initialization
	void Start ()
	{
		// Set when in the editor, or when the command line asks to run tests or gives an XML
		// output file name.
		var isEditor = Application.isEditor || CommandLineHelper.ShouldRunTests() ||
			!string.IsNullOrEmpty(CommandLineHelper.XmlOuputFilename());
		_runner = new uUnit.Core.CorountineTestRunner(TestAssembly, isEditor, Application.unityVersion, DateTime.Now);
		// The runner's coroutines start before AsyncStartTests, so they are already on this
		// MonoBehaviour once tests begin.
		foreach(var test in _runner.CoRountineToStart())
		{
			//this won't hurt anything to repeat, as we have an assumption of a singleton
			StartCoroutine(test());
		}
		_runner.AsyncStartTests();
	}
	void OnDestroy()
	{
		//so that destruction of the manager doesn't mean that debug messages are not reported.
		Application.RegisterLogCallbackThreaded((Application.LogCallback)null);
		// If Start never ran, _runner is still null here.
		_runner.StopTests();
	}

	void PipeDebugToTest(string message, string stackTrace, LogType type)
	{
		if(_runner != null)
			_runner.PipeDebugToTest(message, stackTrace, type);
	}
	
	
	void OnGUI()
	{
		// OnGUI can fire before Start has made the runner.
		if(_runner == null)
		{
			return;
		}
		if(_renderer == null)
		{
			return;
		}
		_renderer.Render(_runner.TestStatuses);
	}
}
