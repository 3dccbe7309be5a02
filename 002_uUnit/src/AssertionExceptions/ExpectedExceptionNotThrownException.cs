/*
 * Failure the executor raises when a test marked with ExpectedExceptionAttribute returns normally;
 * it keeps the expected Type, and ToString names that type after the message.
 */
using System;

namespace uUnit.AssertionExceptions {
    internal class ExpectedExceptionNotThrownException : AssertionExceptionBase {
        private readonly Type _expected;

        public ExpectedExceptionNotThrownException (string message, Type expected) : base(message) {
            _expected = expected;
        }

        public Type Expected {
            get {
                return _expected;
            }
        }

        public override string ToString () {
            return string.Format("Expected Exception Not Thrown : {0}\nThe expected exception of type '{1}' was not thrown.", Message, Expected.Name);
        }
    }
}
