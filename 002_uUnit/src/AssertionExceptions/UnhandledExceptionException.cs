/*
 * Wraps an exception that escaped a test, or a reflection call, with a fixed message; ToString
 * adds the wrapped exception's type name, message and StackTraceHelper-trimmed stack trace.
 */
using System;
using uUnit.Helpers;

namespace uUnit.AssertionExceptions {
    internal class UnhandledExceptionException : AssertionExceptionBase {
        private readonly Exception _unhandled;

        public UnhandledExceptionException (string message, Exception unhandled) : base(message) {
            _unhandled = unhandled;
        }

        public Exception Unhandled {
            get {
                return _unhandled;
            }
        }

        public override string ToString () {
            return string.Format("Unhandled Exception : {0}\n{1} : {2}\n{3}", Message, Unhandled.GetType().Name, Unhandled.Message, StackTraceHelper.TrimuUnitLinesFromStackTrace(Unhandled.StackTrace));
        }
    }
}
