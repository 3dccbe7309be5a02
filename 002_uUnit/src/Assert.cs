/*
 * Static assertion helpers used inside tests. A passing check returns, a failing one throws
 * AssertionFailedException, and Inconclusive throws AssertionInconclusiveException; the executor
 * maps these to Fail and Inconclusive outcomes. Most checks fill in a default message when none is
 * given and then delegate to That. Throws runs the given action, compares the caught exception's
 * exact runtime type and optionally its message, and fails when nothing is thrown.
 */
using System;
using uUnit.AssertionExceptions;


namespace uUnit {
    public class Assert {

        /// <summary>
        /// Protected, so the class can't be created from outside but can still be subclassed; every
        /// member is static.
        /// </summary>
        protected Assert () {}

        /// <summary>
        /// Runs the condition once and throws AssertionFailedException with the given message,
        /// which may be null, when it returns false.
        /// </summary>
        public static void That (Func<bool> condition, string message = null) {
            if (condition()) {
            }
            else {
                throw new AssertionFailedException(message);
            }
        }

        public static void IsNull (object subject, string message = null) {
            // An empty message counts as missing here, unlike in Equals, which only replaces a
            // null one.
            if (string.IsNullOrEmpty(message)) {
                message = "IsNull assertion failed.";
            }
            That(() => {return subject == null;}, message);
        }

        public static void IsNotNull (object subject, string message = null) {
            if (string.IsNullOrEmpty(message)) {
                message = "IsNotNull assertion failed.";
            }
            That(() => {return subject != null;}, message);
        }

        public static void AreEqual (object expected, object actual, string message = null) {
            Equals(expected, actual, message);
        }

        public static void Equals (object expected, object actual, string message = null) {
            // The default text is built only when one side is a string, so other types fail with a
            // null message unless one is passed.
            if (message == null && (actual is string || expected is string)) {
                message = string.Format("Expected '{0}' but was '{1}'.", expected ?? "null", actual ?? "null");
            }
            if ((actual == null) && (expected == null)) {
                return;
            }
            if (actual == null) {
                Fail(message);
            }

            // The actual value's Equals override decides, so a boxed 1 (int) against 1L (long)
            // fails, because Int32.Equals rejects a long.
            That(() => {return actual.Equals(expected);}, message);
        }

        public static void IsType<TExpected> (object subject, string message = null) {
            if (subject == null) {
                if (string.IsNullOrEmpty(message)) {
                    message = string.Format("Expected an object of type '{0}' but was null.", typeof(TExpected).Name);
                }
                Fail(message);
            }
            // Uses is, so subclasses and interface implementations pass; a null subject has
            // already failed above.
            if (!(subject is TExpected)) {
                if (string.IsNullOrEmpty(message)) {
                    message = string.Format("Expected an object of type '{0}' but was '{1}'.", typeof(TExpected).Name, subject.GetType().Name);
                }
                Fail(message);
            }
        }

        public static void AreNotEqual (object expected, object actual, string message = null) {
            DoesNotEqual(expected, actual, message);
        }

        public static void DoesNotEqual (object expected, object actual, string message = null) {
            // Two nulls count as equal and fail; when only one side is null, the other side's
            // Equals decides.
            if (actual == null && expected == null) {
                if (string.IsNullOrEmpty(message)) {
                    message = "Expected non-null but was null.";
                }
                Fail(message);
            }
            if (actual != null) {
                That(() => {return !actual.Equals(expected);}, message);
            }
            else if (expected != null) {
                That(() => {return !expected.Equals(actual);}, message);
            }
        }

        public static void Throws<TExceptionType>(Action code, string message) {
            TryCodeExecution<TExceptionType>(code, null, message, true);
        }
        public static void Throws<TExceptionType>(Action code, string expectedExceptionMessage, string message) {
            TryCodeExecution<TExceptionType>(code, expectedExceptionMessage, message, false);
        }

        /// <summary>
        /// If code throws nothing the assertion fails.
        /// </summary>
        private static void TryCodeExecution<TExceptionType> (Action code, string expectedExceptionMessage, string message, bool ignoreMessageText) {
            try {
                code();
            }
            catch (Exception ex) {
                Type actualExceptionType = ex.GetType();
                Type expectedExceptionType = typeof(TExceptionType);

                // Types must match exactly: expecting ArgumentException and catching
                // ArgumentNullException fails as a wrong exception.
                if (expectedExceptionType != actualExceptionType) {
                    message = message ?? string.Format("Wrong exception thrown : Expected '{0}' but caught '{1}'", expectedExceptionType.Name, actualExceptionType.Name);
                }
                else if (!ignoreMessageText) {
                    message = message ?? string.Format("Wrong exception message : Expected '{0}', Actual '{1}'", expectedExceptionMessage, ex.Message);
                }


                // Throws from inside the catch when the type differs or, when text is checked,
                // when the message differs by ordinal comparison; a message passed in replaces
                // either default.
                That(() => {return (expectedExceptionType == actualExceptionType) && (ignoreMessageText || (ex.Message == expectedExceptionMessage));}, message);
                return;
            }
            Fail(message ?? string.Format("Expected exception '{0}' but none was thrown.", typeof(TExceptionType).Name));
        }

        public static void Inconclusive(string message = null) {
            throw new AssertionInconclusiveException(message);
        }

        public static void Fail(string message = null) {
            throw new AssertionFailedException(message);
        }
    }
}
