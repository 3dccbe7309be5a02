/*
 * Turns one type into a list of TestInstance records by reflection. DiscoverTests first rejects
 * types without [TestFixture], then scans public instance methods for conflicting or duplicated
 * fixture set-up, teardown and test markers, returning an empty list on the first conflict. A
 * second pass builds one record per parameterless [Test] method, marking ignored ones and choosing
 * a tidy-up setting. Set-up methods come from GetTestAttributeHierarchy, which walks the
 * base-class chain, and that single list object is handed to every record. BuildTestInstance fills
 * each record and adds ignore messages to its output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using uUnit.Core.LogCapture;
using UnityEngine;

namespace uUnit.Core
{
    class StandardTestDiscoverer : ITestDiscoverer
    {
        public IEnumerable<TestInstance> DiscoverTests(Type inType)
        {
            var returnValue = new List<TestInstance>();
            // Looked up without inheritance, so a class that only inherits [TestFixture] from a
            // base class yields no tests.
            var fixtureAttribute = inType.GetCustomAttributes(typeof (TestFixtureAttribute), false).FirstOrDefault();
            if (fixtureAttribute == null)
                return new List<TestInstance>();

            // This reads [TestFixtureSetUp] placed on the class itself, not on a method; more than
            // one such class-level attribute rejects the whole fixture.
            var fixtureSetups = inType.GetCustomAttributes(typeof (TestFixtureSetUpAttribute), true);
            if (fixtureSetups.Length > 1)
            {
                Debug.LogWarning(string.Format("Multiple [TestFixtureSetUp] attributes found on {0}", inType.Name));
                return new List<TestInstance>();
            }

            // A class-level [Ignore], inherited ones included, skips the whole validation loop
            // below and later marks every test Ignored.
            var ignored = inType.GetCustomAttributes(typeof(IgnoreAttribute), true).FirstOrDefault() as IgnoreAttribute;
            // When present, the class-level [TestTidyup] setting replaces any method-level setting
            // for every test that is not ignored.
            var fixtureTidyAttribute = inType.GetCustomAttributes(typeof(TestTidyupAttribute), true).FirstOrDefault() as TestTidyupAttribute;
            
            MethodInfo fixtureSetupMethod = null;
            MethodInfo fixtureTearDownMethod = null;
            MethodInfo tearDownMethod = null;
            // Set-up methods from the whole class chain, base first; unlike the other markers,
            // [SetUp] methods at several levels are allowed.
            var setupAttributeHeirarchy = GetTestAttributeHierarchy<SetUpAttribute>(inType);

            foreach (var method in inType.GetMethods(BindingFlags.Public| BindingFlags.Instance))
            {
                // The flags are reset for each method, so the [Test] conflict check only sees
                // markers on that same method.
                bool hasTestFixtureSetupAttribute = false;
                bool hasSetupAttribute = false;
                bool hasTestFixtureTearDownAttribute = false;
                bool hasTearDownAttribute = false;

                if (ignored == null)
                {
                    if (HasAttribute<SetUpAttribute>(method, true))
                    {
                        hasSetupAttribute = true;
                    }

                    if (HasAttribute<TestFixtureSetUpAttribute>(method, true))
                    {
                        // A second method carrying the same marker rejects the fixture, for
                        // example two [TestFixtureSetUp] methods give an empty list and a warning;
                        // the same rule holds below for fixture teardown and for teardown.
                        if (fixtureSetupMethod != null)
                        {
                            Debug.LogWarning(string.Format("Multiple methods with [TestFixtureSetUp] attribute applied in {0}", inType.Name));
                            return new List<TestInstance>();
                        }
                        hasTestFixtureSetupAttribute = true;
                        fixtureSetupMethod = method;
                    }
                    if (HasAttribute<TestFixtureTearDownAttribute>(method, true))
                    {
                        if (fixtureTearDownMethod != null)
                        {
                            Debug.LogWarning(string.Format("Multiple methods with [TestFixtureTearDown] attribute applied in {0}", inType.Name));
                            return new List<TestInstance>();
                        }
                        hasTestFixtureTearDownAttribute = true;
                        fixtureTearDownMethod = method;
                    }
                    if (HasAttribute<TearDownAttribute>(method, true))
                    {
                        if (tearDownMethod != null)
                        {
                            Debug.LogWarning(string.Format("Multiple methods with [TearDown] attribute applied in {0}", inType.Name));
                            return new List<TestInstance>();
                        }
                        hasTearDownAttribute = true;
                        tearDownMethod = method;
                    }
                    if (HasAttribute<TestAttribute>(method, true))
                    {
                        // A method that is both a test and any set-up or teardown method rejects
                        // the whole fixture, not just that method.
                        if (hasTestFixtureSetupAttribute || hasTestFixtureTearDownAttribute || hasSetupAttribute || hasTearDownAttribute)
                        {
                            Debug.LogWarning(string.Format("Method {0} has [Test] attribute and one of [SetUp],[TestFixtureSetUp],[TestFixtureTearDown],[TearDown] as well. Fixture will be excluded from tests.", inType.Name));
                            return new List<TestInstance>();
                        }
                    }
                    // Only a warning; the method's own setting is later replaced by the fixture's.
                    if (HasAttribute<TestTidyupAttribute>(method, true) && fixtureTidyAttribute != null)
                    {
                        Debug.LogWarning(string.Format("[TestTidyup] attribute applied to {0} will be ignored as the Fixture (class) already has the attribute applied.", method.Name));
                    }
                }
            }

            // This pass builds the records and also runs for an ignored fixture, which skipped the
            // validation pass.
            foreach (var method in inType.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                // Methods with parameters are skipped without a warning, even when marked [Test].
                if (method.GetParameters().Length > 0)
                    continue;

                // Only a [Test] declared on this method counts here; an override that does not
                // repeat the attribute is skipped.
                var attributes = method.GetCustomAttributes(typeof (TestAttribute), false);
                if (attributes.Length == 0)
                    continue;

                // A method-level or class-level [Ignore] gives an Ignored record with no tidy-up,
                // still carrying the set-up and teardown methods.
                if (HasAttribute<IgnoreAttribute>(method, true) || ignored != null)
                {
                    returnValue.Add(BuildTestInstance(fixtureSetupMethod, setupAttributeHeirarchy, method, tearDownMethod, fixtureTearDownMethod, TestInstanceStatus.Ignored, TidyupType.NoTidyUp));
                    continue;
                }

                // Precedence is default, then the method's [TestTidyup], then the fixture's; for
                // example a method set to NoTidyUp inside a fixture set to ToPreTestState ends up
                // ToPreTestState.
                TidyupType tidyUp = TidyupType.ToPreTestState;
                if (HasAttribute<TestTidyupAttribute>(method, true))
                {
                    tidyUp = ((TestTidyupAttribute)method.GetCustomAttributes(typeof (TestTidyupAttribute), true).First()).TidyupSetting;
                }

                if(fixtureTidyAttribute != null)
                {
                    tidyUp = fixtureTidyAttribute.TidyupSetting;
                }

                returnValue.Add(BuildTestInstance(fixtureSetupMethod, setupAttributeHeirarchy, method, tearDownMethod, fixtureTearDownMethod, TestInstanceStatus.Pending, tidyUp));
            }

            return returnValue;
        }

        /// <summary>
        /// Recurses to the root first, where the base type becomes null and yields an empty list,
        /// then appends at most one matching method per level because of the break, so the result
        /// runs base to derived. Example: Base declaring SetupA and Derived declaring SetupB gives
        /// [SetupA, SetupB]. If one level declares two matching methods, only whichever GetMethods
        /// returns first is kept, and reflection does not promise that order.
        /// </summary>
        static List<MethodInfo> GetTestAttributeHierarchy<TAttributeType>(Type childType) where TAttributeType : Attribute
        {
            if (childType == null)
            {
                return new List<MethodInfo>();
            }

            List<MethodInfo> returnVal = GetTestAttributeHierarchy<TAttributeType>(childType.BaseType);
            // This uses only the public instance and static members declared at each level, so a
            // base method is not listed again at the derived level.
            foreach (var method in childType.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
                if (HasAttribute<TAttributeType>(method, true))
                {
                    returnVal.Add(method);
                    break;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Attributes of the given type or any subclass of it count; with includeInherited the
        /// search also covers the attribute on overridden base methods.
        /// </summary>
        static bool HasAttribute<TAttributeType>(MethodInfo methodInfo, bool includeInherited) where TAttributeType : Attribute
        {
            var attributes = methodInfo.GetCustomAttributes(typeof(TAttributeType), includeInherited);
            return attributes.Length > 0;
        }

        /// <summary>
        /// Throws only for a null test method. Class name and namespace come from the method's
        /// declaring type, which for an inherited public test method is the base class rather than
        /// the scanned type.
        /// </summary>
        static TestInstance BuildTestInstance(MethodInfo fixtureSetup, List<MethodInfo> setups, MethodInfo testMethod, MethodInfo tearDown, MethodInfo fixtureTearDown, TestInstanceStatus initialInstanceStatus, TidyupType tidyup)
        {
            if (testMethod == null)
                throw new ArgumentNullException("testMethod", "Test method must not be null.");

            var ti = new TestInstance
            {
                MethodName = testMethod.Name,
                ClassName = testMethod.DeclaringType.Name,
                Namespace = testMethod.DeclaringType.Namespace,
                InstanceStatus = initialInstanceStatus,
                FixtureSetup = fixtureSetup,
                TestSetups = setups,
                TestMethod = testMethod,
                TestTearDown = tearDown,
                FixtureTearDown = fixtureTearDown,
                TidyUp = tidyup,
                InstanceOutcome = initialInstanceStatus == TestInstanceStatus.Ignored ? TestInstanceOutcome.Ignored : TestInstanceOutcome.Pending,
                Duration = TimeSpan.Zero
            };

            // A method-level [Ignore] wins: its message is added only when non-null, and a null
            // message adds nothing even if the fixture is also ignored. Only a fixture-level
            // ignore falls back to a fixed text.
            if (initialInstanceStatus == TestInstanceStatus.Ignored)
            {
                var methodIgnore = (IgnoreAttribute[])testMethod.GetCustomAttributes(typeof(IgnoreAttribute), true);
                if (methodIgnore.Length > 0)
                {
                    var message = methodIgnore[0].Message;
                    if (message != null)
                    {
                        ti.Output.Add(new FrameworkOutput(message));
                    }
                }
                else
                {
                    var fixtureIgnore = (IgnoreAttribute[])testMethod.DeclaringType.GetCustomAttributes(typeof(IgnoreAttribute), true);
                    if (fixtureIgnore.Length > 0)
                    {
                        var message = fixtureIgnore[0].Message;
                        if (message != null)
                        {
                            ti.Output.Add(new FrameworkOutput(message));
                        }
                        else
                        {
                            ti.Output.Add(new FrameworkOutput("[Test] was ignored due to [TestFixture] level ignore attribute."));
                        }
                    }
                }
            }

            return ti;
        }
    }
}
