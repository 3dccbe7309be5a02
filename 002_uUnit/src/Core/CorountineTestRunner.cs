/*
 * Runs discovered tests one after another inside a single Unity coroutine and records outcome,
 * duration, start time and captured output on each TestInstance. Tests come from every type of the
 * given assemblies. The coroutine waits for AsyncStartTests and checks the cancel flag before each
 * test. Each test class gets one shared instance, created with its fixture setup on first use;
 * before a new class is created, the previous ToPreFixtureState class is torn down and cleaned up.
 * Unity logs and trace text go into the current test's output list. Afterwards, the remaining
 * fixture teardowns run and XML results are optionally written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine;
using uUnit.Core.LogCapture;
using uUnit.Core.Runner;

namespace uUnit.Core {
    internal class CorountineTestRunner : ITestRunner
    {
        private readonly bool _writeXml;
        private readonly string _unityVersion;
        private readonly DateTime _testStartTime;
        /// <summary>
        /// One entry per class instantiated, in creation order; the lookup by type and the
        /// LastOrDefault in RestorePreFixtureObjectInstances rely on that order.
        /// </summary>
        private readonly List<TestClassInstance> _createdClasses = new List<TestClassInstance>();

        private TestContext _testContext;
        private IInstanceExecutor _testExecutor;
        private bool _runTests;
        /// <summary>
        /// Instance IDs recorded before a ToPreFixtureState class is created; any object not listed
        /// is destroyed at cleanup.
        /// </summary>
        private List<int> _preFixtureSceneObjects;
        /// <summary>
        /// Set with each snapshot and cleared before the cleanup it triggers, so each snapshot is
        /// restored once.
        /// </summary>
        private bool _awaitingFixtureCleanup;

        public CorountineTestRunner(Assembly[] testAssembly, bool writeXml, string unityVersion, DateTime testStartTime)
        {
            _writeXml = writeXml;
            _unityVersion = unityVersion;
            _testStartTime = testStartTime;
            _testContext = new TestContext();
            _testExecutor = new StandardInstanceExecutor();

            ITestDiscoverer discoverer = new StandardTestDiscoverer();
            // Every type of every assembly goes to the discoverer, which decides what counts as a
            // test; run order follows assembly order, then type order, then each discovery result.
            foreach (var type in testAssembly.SelectMany(x => x.GetTypes()))
            {
                _testContext.TestStatuses.AddRange(discoverer.DiscoverTests(type));
            }
        }

        public void AsyncStartTests()
        {
            // Only sets the flag the coroutine polls; no test runs inside this call.
            _runTests = true;
        }

        public void StopTests()
        {
            _runTests = false;
            // Checked before each test, so the current test completes and the following ones stay
            // Pending.
            _testContext.CancelTests = true;
        }

        public void PipeDebugToTest(string message, string stack, LogType type)
        {
            // Adds to the current test's output list; messages before the first test starts go
            // to a list that no test keeps.
            _testContext.SetLogMessage(message, type, stack);
            //pipe debug logs to logasserter to ensure tests fail if unexpected error. 
            LogAssert.AddMessage(type, message, stack);
        }

        private void PipeTraceToTest(string message)
        {
            _testContext.SetTraceMessage(message);
        }

        public IEnumerable<TestInstance> TestStatuses
        {
            get { return _testContext.TestStatuses; }
        }

        /// <summary>
        /// One factory, for CoRountine_RunTests; the enumerator it builds does nothing until
        /// AsyncStartTests is called.
        /// </summary>
        public IEnumerable<Func<IEnumerator>> CoRountineToStart()
        {
            List<Func<IEnumerator>> toStart = new List<Func<IEnumerator>>();
            toStart.Add(CoRountine_RunTests);
            return toStart;
        }

        //For test fixture tidyup, we sore any pre-existing objects so we don't destroy them
        private void StorePreFixtureObjectInstances()
        {
            UnityEngine.Object[] status = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Object));
            _preFixtureSceneObjects = new List<int>();

            foreach (var obj in status)
            {
                _preFixtureSceneObjects.Add(obj.GetInstanceID());
            }

            _awaitingFixtureCleanup = true;
        }

        private void RestorePreFixtureObjectInstances()
        {
            // The finished fixture's teardown runs first, while the objects its setup made are
            // still there, and not again after the tests.
            TestClassInstance finished = _createdClasses.LastOrDefault();
            if (finished != null && finished.FixtureTearDown != null)
            {
                try
                {
                    finished.FixtureTearDown.Invoke(finished.ClassInstance, null);
                }
                catch (Exception ex)
                {
                    // MethodInfo.Invoke wraps whatever the invoked method throws in
                    // TargetInvocationException, so the inner exception is the one reported.
                    Exception inner = ex.InnerException ?? ex;
                    UnityEngine.Debug.LogWarning(string.Format("Exception during fixture teardown: {0}, {1}", inner.Message, inner.StackTrace));
                }
                finished.FixtureTearDown = null;
            }

            UnityEngine.Object[] current = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Object));

            foreach (var obj in current)
            {
                // Contains is a linear scan of the snapshot; objects made by fixture setup or by
                // tests have new IDs and are destroyed, with Unity deferring the actual
                // destruction.
                if (!_preFixtureSceneObjects.Contains(obj.GetInstanceID()))
                {
                    UnityEngine.Object.Destroy(obj);
                }
            }
        }



        private object GetTestClassInstance(Type testClassType, MethodInfo fixtureSetup, MethodInfo fixtureTearDown, TidyupType tidyup)
        {
            // Matched by exact type, so a class whose tests are not contiguous reuses its first
            // instance without another fixture setup.
            TestClassInstance current = _createdClasses.FirstOrDefault(x => x.MethodType == testClassType);

            if (current != null)
            {
                return current.ClassInstance;
            }
            
            // A new class means the last fixture is done, so it is torn down and its objects are
            // destroyed before this one records its state.
            if (_awaitingFixtureCleanup)
            {
                _awaitingFixtureCleanup = false;
                RestorePreFixtureObjectInstances();
            }
            if (tidyup == TidyupType.ToPreFixtureState)
            {
                StorePreFixtureObjectInstances();
            }

            // Needs a public parameterless constructor; otherwise it throws, and the caller logs
            // it like a setup failure.
            object newTestClass = Activator.CreateInstance(testClassType);

            if (fixtureSetup != null)
            {
                // An exception here is logged by the caller and the fixture's tests then abort.
                fixtureSetup.Invoke(newTestClass, null);
            }

            // Added only after setup succeeds, so when setup throws nothing is cached, and the
            // next test of that class makes a new instance and runs setup again.
            _createdClasses.Add(new TestClassInstance()
                {
                    ClassInstance=newTestClass,
                    FixtureSetUp = fixtureSetup,
                    FixtureTearDown = fixtureTearDown,
                    MethodType = testClassType
                });           


            return newTestClass;
        }

        private IEnumerator CoRountine_RunTests()
        {
            // Polls until AsyncStartTests; a wait this short resumes on a following frame.
            while (!_runTests)
            {
                yield return new WaitForSeconds(0.001f);
            }

            OuputTraceLogger listener = null;
            if (!Application.isWebPlayer)
            {
                // The string matches OuputTraceLogger.TraceListenerName, so a listener from an
                // earlier run is removed and trace text is not captured twice.
                if (Trace.Listeners["uUnit Trace Logger"] != null)
                    Trace.Listeners.Remove("uUnit Trace Logger");

                listener = new OuputTraceLogger(PipeTraceToTest);
                Trace.Listeners.Add(listener);
                Trace.AutoFlush = true;
            }

            foreach (var test in _testContext.TestStatuses)
            {
                if (_testContext.CancelTests)
                {
                    break;
                }

                Type testClass = test.TestMethod.DeclaringType;
                // The instance is fetched before the status check, so even non-Pending tests can
                // trigger fixture setup and cleanup.
                object classInstance = null;
                try
                {
                    classInstance = GetTestClassInstance(testClass, test.FixtureSetup, test.FixtureTearDown, test.TidyUp);
                }
                catch (Exception ex)
                {
                    Exception inner = ex.InnerException ?? ex;
                    UnityEngine.Debug.LogError(string.Format("Exception during fixture setup: {0}, {1}", inner.Message, inner.StackTrace));
                }

                // Only Pending tests run; tests already run or excluded are passed over.
                if (test.InstanceStatus == TestInstanceStatus.Pending)
                {
                    //set flags
                    test.InstanceStatus = TestInstanceStatus.Executing;
                    // A fresh list per test, so logs from its setups, body, tidyup and teardown
                    // land in its own output.
                    _testContext.StartingTest();

                    //execute test
                    DateTime start = DateTime.Now;
                    TestExecutionOutcome outcome = _testExecutor.Run(test.TestSetups, test.TestMethod, test.TestTearDown, classInstance, test.TidyUp);
                    // Replaces the executor's stopwatch time with wall-clock time that also covers
                    // tidyup and teardown.
                    outcome.Duration = (DateTime.Now - start);

                    if (!Application.isWebPlayer)
                    {
                        // Flushes text written by Trace.Write without a newline into this test's
                        // list before the list is read; on the web player the listener is null,
                        // hence the guard.
                        listener.TraceEnded();
                    }

                    //write the result to outcome
                    test.Output = _testContext.GetOutputFromStart();
                    test.InstanceOutcome = outcome.TestInstanceOutcome;
                    test.Duration = outcome.Duration;
                    test.AssertionException = outcome.Exception;
                    test.StartTime = start;
                    //set the test status
                    test.InstanceStatus = TestInstanceStatus.Run;
                }

                //wait for one frame after each test, so the runner doesn't appear locked
                yield return new WaitForSeconds(0.0001f);
            }

            // The last pre-fixture class has no later class to trigger its cleanup, so the cleanup
            // happens here.
            if (_awaitingFixtureCleanup)
            {
                _awaitingFixtureCleanup = false;
                RestorePreFixtureObjectInstances();
            }
            //Tests done.
            foreach (var tc in _createdClasses)
            {
                if (tc.FixtureTearDown != null)
                {
                    try
                    {
                        tc.FixtureTearDown.Invoke(tc.ClassInstance, null);
                    }
                    catch (Exception ex)
                    {
                        Exception inner = ex.InnerException ?? ex;
                        UnityEngine.Debug.LogWarning(string.Format("Exception during fixture teardown: {0}, {1}", inner.Message, inner.StackTrace));
                    }
                }
            }

            // Write failures are logged, with any inner exception, so the coroutine still ends
            // normally.
            try
            {
                // Process the test results here
                if (_writeXml)
                {
                    XmlWriter writer = new XmlWriter();
                    writer.WriteXMLOutput(_testContext.TestStatuses, _unityVersion, _testStartTime);
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(string.Format("Exception during Xml write: {0}, {1}", ex.Message, ex.StackTrace));
                if (ex.InnerException != null)
                {
                    UnityEngine.Debug.LogError(string.Format("Inner: {0}, {1}", ex.InnerException.Message, ex.InnerException.StackTrace));
                }
            }

        }

        /// <summary>
        /// Per-run state: the test list, the cancel flag and the output list of the test now
        /// running.
        /// </summary>
        private class TestContext
        {
            private List<ILoggableOutput> _output = new List<ILoggableOutput>();

            public TestContext()
            {
                TestStatuses = new List<TestInstance>();
            }

            public List<TestInstance> TestStatuses { get; set; }

            public bool CancelTests { get; set; }

            public void StartingTest()
            {
                // A new list instead of Clear, because the previous test's Output still holds the
                // old one.
                _output = new List<ILoggableOutput>();
            }

            public List<ILoggableOutput> GetOutputFromStart()
            {
                return _output;
            }

            public void SetLogMessage(string message, LogType type, string stackTrace)
            {
                _output.Add(new LogOutput(message, type, stackTrace));
            }

            public void SetTraceMessage(string message)
            {
                _output.Add(new TraceOutput(message));
            }

            public void SetConsoleMessage(string message)
            {
                _output.Add(new ConsoleOutput(message));
            }
        }
    }
}
