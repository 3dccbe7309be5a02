/*
 * Marker for test methods; the executor returns Inconclusive for methods without it.
 */
using System;

namespace uUnit {
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class TestAttribute : Attribute {
        public TestAttribute () {}
    }
}
