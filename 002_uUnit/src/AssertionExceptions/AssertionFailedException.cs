/*
 * Exception thrown by Assert for a failed check; ToString shows the message, then the stack trace
 * passed through StackTraceHelper.TrimuUnitLinesFromStackTrace.
 */
using uUnit.Helpers;

namespace uUnit.AssertionExceptions {
    internal class AssertionFailedException : AssertionExceptionBase {
        private readonly string _message;

        public AssertionFailedException (string message) : base(message) {
            _message = message;
        }

        public override string ToString () {
            return string.Format("Assertion Failed : {0}\n\n{1}", _message, StackTraceHelper.TrimuUnitLinesFromStackTrace(this.StackTrace));
        }
    }
}
