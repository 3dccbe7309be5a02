/*
 * Marker for test classes; carries no data, one per class.
 */
using System;

namespace uUnit {
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TestFixtureAttribute : Attribute {
        public TestFixtureAttribute () {
        }
    }
}
