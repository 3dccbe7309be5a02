/*
 * Runs discovered tests on a thread-pool thread. Each constructor fills a TestContext with
 * TestInstance records from StandardTestDiscoverer, for one type or for every type in an assembly,
 * and AsyncStartTests hands that context to RunTests. RunTests creates one object per test class
 * on first use, runs each pending test through RunTest, and copies the result and the output
 * captured through PipeDebugToTest back into its record. Afterwards it runs fixture teardowns, may
 * write XML results and may quit the application. TestContext, the static LogAssert list and
 * GameObjectHost are shared between the worker and callers of PipeDebugToTest and StopTests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using uUnit.AssertionExceptions;
using uUnit.Core;
using uUnit.Core.LogCapture;
using uUnit.Core.Runner;
using uUnit.Helpers;
using UnityEngine;

namespace uUnit
{
    class ThreadedTestRunner : ITestRunner
    {
        /// <summary>
        /// Supplies the editor flag, version, start time and component callbacks the worker needs.
        /// </summary>
        private readonly MainThreadObjects _mainThreadObjects;
        private readonly TestContext _testContext;
        /// <summary>
        /// One entry per instantiated test class, in creation order; reused for later tests of the
        /// same class and walked once for fixture teardowns.
        /// </summary>
        private List<TestClassInstance> _createdClasses = new List<TestClassInstance>();

        public ThreadedTestRunner(Type fixtureClass, MainThreadObjects mainThreadObjects)
        {
            _mainThreadObjects = mainThreadObjects;
            _testContext = new TestContext(mainThreadObjects);

            ITestDiscoverer testDiscoverer = new StandardTestDiscoverer();
            // Discovery happens here, before any run starts; an invalid fixture contributes no
            // tests.
            _testContext.TestStatuses.AddRange(testDiscoverer.DiscoverTests(fixtureClass));
        }

        public ThreadedTestRunner(Assembly testAssembly, MainThreadObjects mainThreadObjects)
        {
            _mainThreadObjects = mainThreadObjects;
            _testContext = new TestContext(mainThreadObjects);

            ITestDiscoverer testDiscoverer = new StandardTestDiscoverer();
            // Every type is scanned, and types without [TestFixture] add nothing.
            foreach (var type in testAssembly.GetTypes())
            {
                _testContext.TestStatuses.AddRange(testDiscoverer.DiscoverTests(type));
            }
        }

        public void AsyncStartTests()
        {
            // Returns at once; results show up in TestStatuses as each record moves from Pending
            // to Executing to Run.
            ThreadPool.QueueUserWorkItem(RunTests, _testContext);
        }

        public void StopTests()
        {
            // Checked only before each test, so a running test finishes; cancelling also returns
            // before the fixture teardowns, the XML write and the quit check.
            _testContext.CancelTests = true;
        }

        public void PipeDebugToTest(string message, string stack, LogType type)
        {
            // Messages logged before the first test starts go to a list that StartingTest then
            // replaces.
            _testContext.SetLogMessage(message, type, stack);
            // The same message also goes to LogAssert, whose list each test clears before its
            // set-up.
            LogAssert.AddMessage(type, message, stack);
        }

        /// <summary>
        /// Adds a trace entry to whichever output list is current, without touching LogAssert.
        /// </summary>
        void PipeTraceToTest(string message)
        {
            _testContext.SetTraceMessage(message);
        }

        private void RunTests(object state)
        {
            TestContext testContext = (TestContext)state;
            List<TestInstance> testInstances = testContext.TestStatuses;

            // Hooks GameObjectHost to the component creator and destroyer from MainThreadObjects
            // before any test can create components.
            GameObjectHost.SetComponentCreatorFunc(testContext.ComponentCreator);
            GameObjectHost.SetComponentDestroyedCallback(testContext.ComponentDestroyer);

            foreach (var test in testInstances)
            {
                if (testContext.CancelTests)
                    return;

                var type = test.TestMethod.DeclaringType;
                object classInstance;
                try
                {
                    // Runs for ignored tests too, so the first test of a class, ignored or not,
                    // triggers construction and fixture set-up. A failed construction or set-up is
                    // not recorded, so the next test of that class tries again.
                    classInstance = GetTestClassInstance(type, test.FixtureSetup, test.FixtureTearDown);
                }
                catch (Exception e)
                {
                    Exception inner = e.InnerException ?? e;
                    Debug.LogError(string.Format("Exception during fixture setup: {0}, {1}", inner.Message, inner.StackTrace));
                    classInstance = null;
                }

                // Only Pending records run; Ignored ones keep the outcome and output set at
                // discovery.
                if (test.InstanceStatus == TestInstanceStatus.Pending)
                {
                    test.InstanceStatus = TestInstanceStatus.Executing;
                    // Swaps in a fresh output list so messages piped from now on belong to this
                    // test.
                    testContext.StartingTest();

                    DateTime testStartTime = DateTime.Now;
                    TestExecutionOutcome outcome = RunTest(test.TestSetups, test.TestMethod, test.TestTearDown, classInstance);

                    // The record keeps a reference to the live list, so any messages piped after
                    // this point, until the next StartingTest, are appended to this test's output
                    // as well.
                    test.Output = testContext.GetOutputFromStart();
                    test.InstanceOutcome = outcome.TestInstanceOutcome;
                    test.Duration = outcome.Duration;
                    test.AssertionException = outcome.Exception;
                    // StartTime is wall-clock time taken before RunTest, while Duration comes from
                    // RunTest's stopwatch.
                    test.StartTime = testStartTime;

                    test.InstanceStatus = TestInstanceStatus.Run;
                }
            }

            // Fixture teardowns run only after all tests, in class creation order; an exception
            // here is logged and the remaining teardowns still run.
            foreach (var createdClass in _createdClasses)
            {
                if (createdClass.FixtureTearDown != null)
                {
                    try
                    {
                        createdClass.FixtureTearDown.Invoke(createdClass.ClassInstance, new object[] { });
                    }
                    catch (Exception e)
                    {
                        Exception inner = e.InnerException ?? e;
                        Debug.LogWarning(string.Format("Exception during fixture teardown: {0}, {1}", inner.Message, inner.StackTrace));
                    }
                }
            }

            try
            {
                // Results are written in the editor, when the command line asks for a test run, or
                // when it names an XML output file; an exception here is logged and the run still
                // reaches the quit check.
                if (_mainThreadObjects.IsEditor || CommandLineHelper.ShouldRunTests() || !string.IsNullOrEmpty(CommandLineHelper.XmlOuputFilename()))
                {
                    var writer = new XmlWriter();
                    writer.WriteXMLOutput(_testContext.TestStatuses, _mainThreadObjects.UnityVersion, _mainThreadObjects.TestStartTime);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("Exception during Xml write: {0}, {1}", e.Message, e.StackTrace));
                if (e.InnerException != null)
                {
                    Debug.LogError(string.Format("Inner: {0}, {1}", e.InnerException.Message, e.InnerException.StackTrace));
                }
            }

            // Quits only when the command line asks for it, after results have been written.
            if (CommandLineHelper.ExitWhenFinished())
            {
                Application.Quit();
            }
        }

        private object GetTestClassInstance(Type testClassType, MethodInfo fixtureSetup, MethodInfo fixtureTearDown )
        {
            // Matches the exact type, so a derived class and its base get separate objects.
            var existingClass = _createdClasses.FirstOrDefault(x => x.MethodType == testClassType);
            if (existingClass != null)
            {
                return existingClass.ClassInstance;
            }
            // Needs a public parameterless constructor; an exception here, or from fixture setup,
            // is logged by the caller and the fixture's tests then abort.
            var instance = Activator.CreateInstance(testClassType);

            if (fixtureSetup != null)
            {
                fixtureSetup.Invoke(instance, new object[] { });
            }

            // Recorded only after construction and fixture set-up have both succeeded.
            _createdClasses.Add(new TestClassInstance
            {
                ClassInstance = instance,
                FixtureSetUp = fixtureSetup,
                FixtureTearDown = fixtureTearDown,
                MethodType = testClassType,
            });

            return instance;
        }

        /// <summary>
        /// The live record list, updated in place by the worker thread while tests run.
        /// </summary>
        public IEnumerable<TestInstance> TestStatuses { get { return _testContext.TestStatuses; } }

        public IEnumerable<Func<System.Collections.IEnumerator>> CoRountineToStart()
        {
            // Always an empty list; tests here run on the pool thread instead.
            return new List<Func<System.Collections.IEnumerator>>();
        }

        /// <summary>
        /// Runs one test's set-ups, body and teardown on the given object and maps what happens to
        /// an outcome. A method without a directly declared [Test] gives Inconclusive with zero
        /// duration before anything is invoked.
        /// </summary>
        TestExecutionOutcome RunTest(List<MethodInfo> setups, MethodInfo testMethod, MethodInfo tearDown, object testClassInstance)
        {
            var attributes = testMethod.GetCustomAttributes(typeof (TestAttribute), false);
            if (attributes.FirstOrDefault() == null)
            {
                return new TestExecutionOutcome(TestInstanceOutcome.Inconclusive, TimeSpan.Zero);
            }

            // Read with inheritance; only the first such attribute is used below.
            var expectedExceptionAttributes = testMethod.GetCustomAttributes(typeof(ExpectedExceptionAttribute), true);
            var handle = new System.Diagnostics.Stopwatch();

            try
            {
                handle.Start();
                // Destroys leftover components and clears LogAssert before set-up, so both start
                // empty for this test.
                GameObjectHost.DestroyAllComponents();
                LogAssert.ResetMessages();

                if (setups != null)
                {
                    // Set-ups run base first, as collected by discovery; a throw from one skips
                    // the remaining set-ups and the test body.
                    foreach (MethodInfo setup in setups)
                    {
                        setup.Invoke(testClassInstance, new object[] { });
                    }
                }

                testMethod.Invoke(testClassInstance, new object[] { });

                // Reaching here means the body returned normally, so a declared expected exception
                // was not thrown and the test fails.
                if (expectedExceptionAttributes.Length > 0)
                {
                    ExpectedExceptionAttribute attribute = (ExpectedExceptionAttribute)expectedExceptionAttributes[0];
                    return new TestExecutionOutcome(TestInstanceOutcome.Fail, handle.Elapsed, new ExpectedExceptionNotThrownException(attribute.Message, attribute.ExpectedExceptionType));
                }
                
                handle.Stop();
                return new TestExecutionOutcome(TestInstanceOutcome.Success, handle.Elapsed);
            }
            catch (TargetInvocationException targetInvocationException)
            {
                handle.Stop();
                var innerException = targetInvocationException.InnerException;
                if (innerException != null)
                {
                    if (innerException is AssertionInconclusiveException)
                    {
                        return new TestExecutionOutcome(TestInstanceOutcome.Inconclusive, handle.Elapsed, innerException as AssertionInconclusiveException);
                    }

                    if (innerException is AssertionFailedException)
                    {
                        return new TestExecutionOutcome(TestInstanceOutcome.Fail, handle.Elapsed, innerException as AssertionFailedException);
                    }

                    if (expectedExceptionAttributes.Length > 0)
                    {
                        ExpectedExceptionAttribute attribute = (ExpectedExceptionAttribute)expectedExceptionAttributes.First();
                        // The type match is exact: expecting ArgumentException when
                        // ArgumentNullException is thrown gives a WrongExceptionException failure.
                        // When the attribute has a non-empty message, the thrown message must also
                        // equal it exactly.
                        if (attribute.ExpectedExceptionType == innerException.GetType())
                        {
                            if (!string.IsNullOrEmpty( attribute.Message ) )
                            {
                                if (attribute.Message != innerException.Message)
                                {
                                    return new TestExecutionOutcome(TestInstanceOutcome.Fail, handle.Elapsed, new WrongExceptionException(attribute.FailMessage, attribute.ExpectedExceptionType, innerException));
                                }
                            }
                            return new TestExecutionOutcome(TestInstanceOutcome.Success, handle.Elapsed);
                        }
                        return new TestExecutionOutcome(TestInstanceOutcome.Fail, handle.Elapsed, new WrongExceptionException(attribute.FailMessage, attribute.ExpectedExceptionType, innerException));
                    }

                    return new TestExecutionOutcome(TestInstanceOutcome.Fail, handle.Elapsed, new UnhandledExceptionException("Unhandled exception thrown during test.", innerException));
                }
                // With no inner exception, the original exception leaves RunTest once the finally
                // block has run.
                throw;
            }
            catch (Exception e)
            {
                handle.Stop();
                return new TestExecutionOutcome(TestInstanceOutcome.Aborted, handle.Elapsed, new UnhandledExceptionException("Unhandled exception from testrunner.", e));
            }
            finally
            {
                // Teardown runs on every path that has a fixture instance, including failures and
                // the return for the expected exception not being thrown.
                if (tearDown != null && testClassInstance != null)
                {
                    try
                    {
                        tearDown.Invoke(testClassInstance, new object[] { });
                    }
                    catch (TargetInvocationException targetInvocationException)
                    {
                        Exception innerException = targetInvocationException.InnerException;
                        Debug.LogWarning(string.Format("Unhandled exception caught during test TearDown.\nMessage: {0}\nStack Trace: {1}", innerException.Message, StackTraceHelper.TrimuUnitLinesFromStackTrace( innerException.StackTrace ) ) );
                    }
                }
                // Components are destroyed again after teardown, so none outlive the test.
                GameObjectHost.DestroyAllComponents();
            }
        }

        /// <summary>
        /// Shared state between the runner and its worker thread; the per-test output list is
        /// replaced by each StartingTest.
        /// </summary>
        class TestContext
        {
            /// <summary>
            /// Replaced, not cleared, by StartingTest, so lists already handed to earlier records
            /// stay intact.
            /// </summary>
            List<ILoggableOutput> _output = new List<ILoggableOutput>();
            private readonly MainThreadObjects _mainThreadObjects;

            public TestContext( MainThreadObjects mainThreadObjects )
            {
                _mainThreadObjects = mainThreadObjects;
                TestStatuses = new List<TestInstance>();
                CancelTests = false;
            }

            /// <summary>
            /// Both forward to MainThreadObjects and are handed to GameObjectHost when a run
            /// starts.
            /// </summary>
            public Action<Action> ComponentDestroyer { get { return _mainThreadObjects.ComponentDestroyer; } }
            public Action<Type, Action<Component>> ComponentCreator { get { return _mainThreadObjects.ComponentBuilder; } }

            public List<TestInstance> TestStatuses { get; set; }
            public bool CancelTests { get; set; }

            public void StartingTest()
            {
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

            /// <summary>
            /// Adds a console entry to the same current list as log and trace messages.
            /// </summary>
            public void SetConsoleMessage(string message)
            {
                _output.Add(new ConsoleOutput(message));
            }
        }
    }
}
