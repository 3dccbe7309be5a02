/*
 * Failure raised when the thrown exception has exactly the expected type but a message other than
 * the one in ExpectedExceptionAttribute; ToString shows both messages and the caught exception's
 * trimmed stack trace.
 */
using System;
using uUnit.Helpers;

namespace uUnit.AssertionExceptions {
    internal class WrongExceptionMessageException : AssertionExceptionBase {
        private readonly string _expectedMessage;
        private readonly Exception _actualException;

        /// <summary>
        /// message is the attribute's FailMessage and may be null; expectedMessage is the text that
        /// was compared.
        /// </summary>
        public WrongExceptionMessageException (string message, string expectedMessage, Exception actualException) : base(message) {
            _expectedMessage = expectedMessage;
            _actualException = actualException;
        }

        public Exception ActualException {
            get {
                return _actualException;
            }
        }

        public string ExpectedMessage {
            get {
                return _expectedMessage;
            }
        }

        public override string ToString () {
            return string.Format("Wrong exception message : {0}\nExpected '{1}' but was '{2}'\n{3}", Message, ExpectedMessage, ActualException.Message, StackTraceHelper.TrimuUnitLinesFromStackTrace(ActualException.StackTrace));
        }
    }
}
