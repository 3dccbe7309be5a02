/*
 * Failure raised when a test's ExpectedExceptionAttribute names one type but the test threw
 * another; it keeps the expected Type and the caught exception.
 */
using System;
using uUnit.Helpers;

namespace uUnit.AssertionExceptions {
    internal class WrongExceptionException : AssertionExceptionBase {
        private readonly Type _expectedExceptionType;
        private readonly Exception _actualException;

        public WrongExceptionException (string message, Type expectedExceptionType, Exception actualException) : base(message) {
            _expectedExceptionType = expectedExceptionType;
            _actualException = actualException;
        }

        public Exception ActualException {
            get {
                return _actualException;
            }
        }

        public Type ExpectedExceptionType {
            get {
                return _expectedExceptionType;
            }
        }

        public override string ToString () {
            // Format indices: 1 is the expected type name, 2 the caught type name (used twice), 3
            // its stack trace after StackTraceHelper.TrimuUnitLinesFromStackTrace, and 4 its
            // message.
            return string.Format("Wrong exception thrown : {0}\nExpected '{1}' but caught '{2}'\nCaught Exception: {2} : {4}\n{3}", Message, ExpectedExceptionType.Name, ActualException.GetType().Name, StackTraceHelper.TrimuUnitLinesFromStackTrace(ActualException.StackTrace), ActualException.Message);
        }
    }
}
