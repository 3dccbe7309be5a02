/*
 * Record pairing one created fixture object with its class type and its fixture set-up and
 * teardown methods.
 */
using System;
using System.Reflection;

namespace uUnit.Core.Runner
{
    public class TestClassInstance
    {
        public MethodInfo FixtureSetUp { get; set; }
        public MethodInfo FixtureTearDown { get; set; }
        public Type MethodType { get; set; }
        public object ClassInstance { get; set; }
    }
}
