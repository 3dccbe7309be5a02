/*
 * Contract for finding the test instances that a given type provides.
 */
using System;
using System.Collections.Generic;

namespace uUnit.Core
{
    interface ITestDiscoverer
    {
        IEnumerable<TestInstance> DiscoverTests(Type inType);
    }
}
