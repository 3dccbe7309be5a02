/*
 * Contract for running one test method with its setups, teardown and tidy-up mode on an object.
 */
using System.Reflection;
using System.Collections.Generic;

using uUnit;

namespace uUnit.Core.Runner
{
    interface IInstanceExecutor
    {
       TestExecutionOutcome Run(List<MethodInfo> setups, MethodInfo testMethod, MethodInfo tearDown, object testClassInstance, TidyupType tidyupType)
          ;
    }
}
