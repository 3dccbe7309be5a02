/*
 * Exception from Assert.Inconclusive; its ToString prints only the message, with no stack trace.
 */
namespace uUnit.AssertionExceptions {
    internal class AssertionInconclusiveException : AssertionExceptionBase {
        public AssertionInconclusiveException(string message) : base(message) {
        }

        public override string ToString()
        {
            return string.Format("Assertion Inconclusive : {0}", Message);
        }
    }
}
