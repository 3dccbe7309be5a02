using System;
using System.Linq;

namespace uUnit.Helpers
{
    /// <summary>
    /// Drops uUnit's own frames from a stack trace so the report starts in the test's code.
    /// </summary>
    internal static class StackTraceHelper
    {
        public static string TrimuUnitLinesFromStackTrace(string stackTrace)
        {
            // An exception that was never thrown has no stack trace.
            if (string.IsNullOrEmpty(stackTrace))
                return stackTrace;

            var lines = stackTrace.Split(new[] { '\n' }).Where(x => !IsuUnitFrame(x.Trim()));
            return string.Join("\n", lines.ToArray());
        }

        // Frames read "at uUnit.Assert.That(...)" on .NET and "uUnit.Assert.That (...)" on Mono.
        private static bool IsuUnitFrame(string line)
        {
            if (line.StartsWith("at "))
                line = line.Substring(3);
            return line.StartsWith("uUnit.");
        }
    }
}
