/*
 * Marker for a class's one-time setup method; carries no data.
 */
using System;

namespace uUnit {
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class TestFixtureSetUpAttribute : Attribute {
        public TestFixtureSetUpAttribute () {
        }
    }
}
