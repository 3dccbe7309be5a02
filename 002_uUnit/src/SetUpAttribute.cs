/*
 * Marker for per-test setup methods; carries no data, one per method.
 */
using System;

namespace uUnit {
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class SetUpAttribute : Attribute {
        public SetUpAttribute () {
        }
    }
}
