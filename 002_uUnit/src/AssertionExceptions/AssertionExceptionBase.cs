/*
 * Common Exception base for every assertion result; only the message constructor is reachable.
 */
using System;

namespace uUnit.AssertionExceptions {
    internal class AssertionExceptionBase : Exception {
        //Make sure this isnt used
        private AssertionExceptionBase () {}

        public AssertionExceptionBase (string message) : base(message) {
        }
    }
}
