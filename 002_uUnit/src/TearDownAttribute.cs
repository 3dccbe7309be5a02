/*
 * Marker for per-test teardown methods; carries no data, one per method.
 */
using System;

namespace uUnit {
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class TearDownAttribute : Attribute {
        public TearDownAttribute () {
        }
    }
}
