/*
 * Declares the status and outcome values of a test instance and the runner contract: start and
 * stop tests, route Unity log messages into tests, list statuses and supply coroutines to start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace uUnit
{

	enum TestInstanceStatus
	{
		Pending,
		Executing,
		Run,
		Ignored,
	}
	
	enum TestInstanceOutcome
	{
		Fail,
		Aborted,
		Inconclusive,
		Pending,
		Success,
		Ignored,
	}
	
	// Provides Render support to include IEnumerator coroutines
	interface ITestRunner
	{
		void AsyncStartTests();
		void StopTests();
		void PipeDebugToTest(string message, string stack, LogType type);
		IEnumerable<TestInstance> TestStatuses { get; }
		IEnumerable<System.Func<IEnumerator>> CoRountineToStart();
	}
}
