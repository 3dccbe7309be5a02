/*
 * Runs a single test by reflection and turns what happens into a TestExecutionOutcome. Run
 * optionally snapshots scene objects, invokes the setup methods in list order and then the test.
 * It classifies any exception in order: Assert's inconclusive and failed exceptions first, then a
 * match against ExpectedExceptionAttribute, then anything else as an unhandled failure. Its
 * finally block destroys objects created since the snapshot when tidying to ToPreTestState, and
 * then invokes the teardown. The snapshot lives in a field that each tidied run overwrites.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine;
using uUnit.AssertionExceptions;
using uUnit.Helpers;


namespace uUnit.Core.Runner {
    internal class StandardInstanceExecutor : IInstanceExecutor 
    {
        private System.Collections.Generic.List<int> _preTestSceneObjects;

        /// <summary>
        /// Records the instance ID of every object FindObjectsOfType returns; the list is replaced
        /// on each call.
        /// </summary>
        private void StorePreTestObjectInstances()
        {
            UnityEngine.Object[] status = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Object));
            _preTestSceneObjects = new System.Collections.Generic.List<int>();

            foreach (var obj in status)
            {
                _preTestSceneObjects.Add(obj.GetInstanceID());
            }
        }

        private void RestorePreTestObjectInstances()
        {
            UnityEngine.Object[] current = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Object));

            foreach (var obj in current)
            {
                // Anything absent from the snapshot was created after it, by setups or the test,
                // and is destroyed.
                if (!_preTestSceneObjects.Contains(obj.GetInstanceID()))
                {
                    UnityEngine.Object.Destroy(obj);
                }
            }
        }

        public TestExecutionOutcome Run(System.Collections.Generic.List<MethodInfo> setups, MethodInfo testMethod, MethodInfo tearDown, object testClassInstance, TidyupType tidyupType)
        {
            // A missing method, or one without a directly declared TestAttribute (inherit false),
            // gives Inconclusive with zero duration and runs nothing.
            if (testMethod == null || testMethod.GetCustomAttributes(typeof(TestAttribute), false).FirstOrDefault() == null)
            {
                return new TestExecutionOutcome(TestInstanceOutcome.Inconclusive, TimeSpan.Zero);
            }
            // Read with inherit true; only the first attribute is ever used.
            var exceptedException = testMethod.GetCustomAttributes(typeof(ExpectedExceptionAttribute), true);
            System.Diagnostics.Stopwatch runWatch = new Stopwatch();

            try
            {
                runWatch.Start();
                LogAssert.ResetMessages();

                if (tidyupType == TidyupType.ToPreTestState)
                {
                    StorePreTestObjectInstances();
                }

                //Run Setup methods
                if (setups != null)
                {
                    foreach (var sup in setups)
                    {
                        // Setup exceptions also arrive wrapped in TargetInvocationException and
                        // are classified like the test's own, so an Assert.Fail in a setup makes
                        // the test Fail without running it.
                        sup.Invoke(testClassInstance, null);
                    }
                }

                //Execute the test
                testMethod.Invoke(testClassInstance, null);

                if (exceptedException.Length > 0)
                {
                    ExpectedExceptionAttribute expectedException = (ExpectedExceptionAttribute)exceptedException[0];
                    // The test returned normally although an exception was expected; the failure
                    // carries the attribute's expected exception message, not its FailMessage.
                    return new TestExecutionOutcome(TestInstanceOutcome.Fail, runWatch.Elapsed, new ExpectedExceptionNotThrownException(expectedException.Message, expectedException.ExpectedExceptionType));
                }

                runWatch.Stop();
                return new TestExecutionOutcome(TestInstanceOutcome.Success, runWatch.Elapsed, null);
            }
            catch (TargetInvocationException exception)
            {   
                runWatch.Stop();
                var inner = exception.InnerException;

                if (inner != null)
                {
                    // Assertion exceptions are checked first, so they decide the outcome even when
                    // the test declares an expected exception.
                    if (inner is AssertionInconclusiveException)
                    {
                        return new TestExecutionOutcome(TestInstanceOutcome.Inconclusive, runWatch.Elapsed, inner as AssertionInconclusiveException);
                    }
                    if (inner is AssertionFailedException)
                    {
                        return new TestExecutionOutcome(TestInstanceOutcome.Fail, runWatch.Elapsed , inner as AssertionFailedException);
                    }
                    if (exceptedException.Length > 0)
                    {
                        ExpectedExceptionAttribute expectedException = (ExpectedExceptionAttribute)exceptedException.First();
                        // Exact type match: expecting ArgumentException but getting
                        // ArgumentNullException gives WrongExceptionException.
                        if (expectedException.ExpectedExceptionType == inner.GetType())
                        {
                            // The message is compared only when the attribute has a non-empty one,
                            // and then it must match exactly.
                            if (!string.IsNullOrEmpty(expectedException.Message) && (expectedException.Message != inner.Message))
                            {
                                return new TestExecutionOutcome(TestInstanceOutcome.Fail, runWatch.Elapsed, new WrongExceptionMessageException(expectedException.FailMessage, expectedException.Message, inner));
                            }
                            return new TestExecutionOutcome(TestInstanceOutcome.Success, runWatch.Elapsed, null);                                
                        }
                        return new TestExecutionOutcome(TestInstanceOutcome.Fail, runWatch.Elapsed, new WrongExceptionException(expectedException.FailMessage, expectedException.ExpectedExceptionType, inner));
                    }
                    return new TestExecutionOutcome(TestInstanceOutcome.Fail, runWatch.Elapsed, new UnhandledExceptionException("Unhandled exception thrown during test.", inner));
                }
                // Rethrown when there is no inner exception; the finally block still runs first.
                throw;
            }
            catch (Exception se)
            {
                runWatch.Stop();
                return new TestExecutionOutcome(TestInstanceOutcome.Aborted, runWatch.Elapsed, new UnhandledExceptionException("Unhandled exception from testrunner.", se));
            }
            finally
            {
                // Objects are destroyed before teardown runs, so teardown sees them already passed
                // to Destroy.
                if (tidyupType == TidyupType.ToPreTestState)
                {
                    RestorePreTestObjectInstances();
                }
                if (tearDown != null && testClassInstance != null)
                {
                    try
                    {
                        tearDown.Invoke(testClassInstance, null);
                    }
                    catch (TargetInvocationException exception)
                    {
                        var inner = exception.InnerException;
                        UnityEngine.Debug.LogWarning(string.Format("Unhandled exception caught during test TearDown.\nMessage: {0}\nStack Trace: {1}",inner.Message, StackTraceHelper.TrimuUnitLinesFromStackTrace(inner.StackTrace)));
                    }
                }
            }
        }
    }
}
