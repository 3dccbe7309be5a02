/*
 * Marker for a class's one-time teardown method; carries no data.
 */
using System;

namespace uUnit {
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class TestFixtureTearDownAttribute : Attribute {
        public TestFixtureTearDownAttribute () {
        }
    }
}
