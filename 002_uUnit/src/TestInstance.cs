/*
 * Mutable record for one discovered test: where it lives, the reflected methods to call around it,
 * its tidy-up setting and, once run, its outcome, timing, captured output and any assertion
 * exception. Discovery fills the first part and the runner updates status and results in place.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using uUnit.AssertionExceptions;
using uUnit.Core.LogCapture;
using UnityEngine;

namespace uUnit
{
    class TestInstance
    {
        public TestInstance()
        {
            // Starts empty so discovery can add ignore messages; the runner replaces the list when
            // the test runs.
            Output = new List<ILoggableOutput>();
        }

        public string Namespace { get; set; }
        public string ClassName { get; set; }
        public string MethodName { get; set; }
        public TestInstanceOutcome InstanceOutcome { get; set; }
        public TestInstanceStatus InstanceStatus { get; set; }
        public MethodInfo FixtureSetup { get; set; }
        public List<MethodInfo> TestSetups { get; set; }
        public MethodInfo TestMethod { get; set; }
        public MethodInfo TestTearDown { get; set; }
        public MethodInfo FixtureTearDown { get; set; }
        public TidyupType TidyUp { get; set; }
        public DateTime StartTime { get; set; }
        public TimeSpan Duration { get; set; }
        public List<ILoggableOutput> Output { get; set; }
        public Rect DisplayRect { get; set; }
        public AssertionExceptionBase AssertionException { get; set; }
    }
}
