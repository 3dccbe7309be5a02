/*
 * Result of one test run: its outcome, how long it took and, optionally, the assertion-style
 * exception that explains it; only Duration can be changed after construction.
 */
using System;
using uUnit.AssertionExceptions;

namespace uUnit.Core.Runner
{
    class TestExecutionOutcome
    {
        /// <summary>
        /// Used for outcomes that carry no exception, leaving Exception null.
        /// </summary>
        public TestExecutionOutcome(TestInstanceOutcome instanceOutcome, TimeSpan duration) : this(instanceOutcome, duration, null) { }
        public TestExecutionOutcome(TestInstanceOutcome instanceOutcome, TimeSpan duration, AssertionExceptionBase exception)
        {
            TestInstanceOutcome = instanceOutcome;
            Duration = duration;
            Exception = exception;
        }

        public TestInstanceOutcome TestInstanceOutcome { get; private set; }
        public TimeSpan Duration { get; set; }
        public AssertionExceptionBase Exception { get; private set; }
    }
}
