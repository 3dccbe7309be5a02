/*
 * Declares the exception type a test method should throw, with an optional exact message and the
 * text used for the failure. The two-argument constructor leaves Message null, so the executor
 * accepts any message from an exception of exactly that type. FailMessage becomes the message of
 * WrongException and WrongExceptionMessage failures.
 */
using System;

namespace uUnit {
    [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
    public class ExpectedExceptionAttribute : Attribute {
        private readonly Type _expected;
        private readonly string _exceptionMessage;
        private readonly string _failMessage;

        public ExpectedExceptionAttribute (Type expected, string failMessage) {
            _expected = expected;
            _failMessage = failMessage;
        }

        public ExpectedExceptionAttribute (Type expected, string exceptionMessage, string failMessage) {
            _expected = expected;
            _exceptionMessage = exceptionMessage;
            _failMessage = failMessage;
        }

        public string FailMessage {
            get {
                return _failMessage;
            }
        }

        public Type ExpectedExceptionType {
            get { return _expected; }
        }

        public string Message {
            get { return _exceptionMessage; }
        }
    }
}
