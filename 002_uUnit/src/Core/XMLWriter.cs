using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using uUnit;
using uUnit.Core.LogCapture;
using uUnit.Xml;

namespace uUnit.Core
{
    /// <summary>
    /// Writes the results of a test run to an NUnit-style XML results file.
    /// </summary>
    internal class XmlWriter
    {
        public void WriteXMLOutput(List<TestInstance> testStatuses, string unityVersion, DateTime startTime)
        {
            // NOTE: The consumers of this software MUST check that the Date and Time are compliant
            // to the Xsd:Date and Xsd:Time namespaces respectively
            // If they are NOT, they will throw a parsing error

            var testresults = new testresults();
            testresults.date = startTime.Date.ToString("yyyy-MM-dd");                // Simply populating this so we have something for the XML parser
            // HH is the 24-hour clock.
            testresults.time = startTime.ToString("HH:mm:ss");                       // Simply populating this so we have something for the XML parser

            testresults.environment.unityversion = unityVersion;

            // Create a testsuite for all test instances / test cases
            // and add them to the testcase list. Iterate over the
            // output list and depending on the TestResult produce
            // output accordingly
            foreach (var test in testStatuses)
            {
                // <test-cases> //

                var testcase = new testcase();
                testcase.name = GetFullTestPath(test);

                // Was the test run?
                var status = test.InstanceStatus;

                // Any status other than Run is reported as not executed.
                if (status == TestInstanceStatus.Run)
                    testcase.executed = "True";
                else
                    testcase.executed = "False";

                // Pending has no case, so result and success stay unset for pending tests.
                switch (test.InstanceOutcome)
                {
                    case TestInstanceOutcome.Success:
                        testcase.result = "Success";
                        testcase.success = "True";
                        break;
                    case TestInstanceOutcome.Aborted:
                        testcase.result = "Aborted";
                        testcase.success = "False";
                        testcase.reason = PopulateAborted(test);
                        break;
                    case TestInstanceOutcome.Fail:
                        testcase.result = "Failure";
                        testcase.success = "False";
                        testcase.failure = PopulateFailure(test);
                        break;
                    case TestInstanceOutcome.Ignored:
                        testcase.result = "Ignored";
                        testcase.success = "False";
                        testcase.reason = PopulateIgnored(test);
                        break;
                    case TestInstanceOutcome.Inconclusive:
                        testcase.result = "Inconclusive";
                        testcase.success = "False";
                        testcase.reason = PopulateInconclusive(test);
                        break;
                }

                // We do not support Asserts yet
                testcase.asserts = "0";

                // The time element.
                testcase.time = (decimal)test.Duration.TotalSeconds;

                // Create and populate a suite if it does not exist, or just get a
                // reference to the 'bottom' suite and add test case.
                // Say that our test instance is MyGame.Tests.PlayerTests.Jumps().
                // We will create this suite hierarchy:
                // MyGame 
                //   Tests 
                //     PlayerTests 
                // ...and then the testcase added to this suite
                var testsuite = BuildHierarchy(testresults, test);
                // BuildHierarchy returns the class-level suite, and the cascade starts there and
                // rolls the outcome up to the Assembly suite.
                CascadeResult(testsuite, test);
                testsuite.results.Items.Add(testcase);
            }

            // On to writing the actual file and saving it.
            using (var memoryStream = new MemoryStream())
            {
                using (var writer = System.Xml.XmlWriter.Create(memoryStream))
                {
                    var serializer = new XmlSerializer(typeof(testresults));
                    serializer.Serialize(writer, testresults);
                    
                    var commandLineOutputPath = CommandLineHelper.XmlOutputFilePath();
                    var commandLineFilename = CommandLineHelper.XmlOuputFilename();
                    // When either command-line value is null, it falls back to the current
                    // directory or TestResult.xml.
                    var outputFile = Path.Combine(commandLineOutputPath ?? Environment.CurrentDirectory, commandLineFilename ?? "TestResult.xml");
                    var xml = StripEmptyTags(memoryStream);
                    xml.Save(outputFile);
                }
            }
        }

        // Please note: This method will add failure, ignored, reasons to parents suites.
        // If a test fails but the parent suite passes, the parent suite becomes failed!
        private void CascadeResult(testsuite parent, TestInstance test)
        {
            if (parent == null)
                return;

            // Suite precedence, highest first: Aborted, Failure, Inconclusive, Success, Ignored,
            // Pending. A lower outcome never overwrites a higher one, so one failed test marks
            // every ancestor suite as Failure.
            switch (test.InstanceOutcome)
            {
                case TestInstanceOutcome.Aborted:
                    // Only Aborted, Fail, Inconclusive and Success mark a suite executed; Ignored
                    // and Pending tests leave it untouched.
                    if (parent.executed == false)
                        parent.executed = true;

                    parent.result = "Aborted";
                    break;
                case TestInstanceOutcome.Fail:
                    if (parent.executed == false)
                        parent.executed = true;

                    // If nothing has been assigned, Fail
                    if (parent.result == null)
                        parent.result = "Failure";
                    // Failure overwrites everything except Aborted.
                    if (parent.result != "Aborted")
                        parent.result = "Failure";
                    break;
                case TestInstanceOutcome.Inconclusive:
                    if (parent.executed == false)
                        parent.executed = true;

                    // If nothing has been assigned, Inconclusive
                    if (parent.result == null)
                        parent.result = "Inconclusive";
                    if (new[] { "Aborted", "Failure" }.Contains(parent.result) == false)
                        parent.result = "Inconclusive";
                    break;
                case TestInstanceOutcome.Success:
                    if (parent.executed == false)
                        parent.executed = true;

                    // If nothing has been assigned, Success
                    if (parent.result == null)
                        parent.result = "Success";
                    if (new[] { "Aborted", "Failure", "Inconclusive" }.Contains(parent.result) == false)
                        parent.result = "Success";
                    break;
                case TestInstanceOutcome.Ignored:
                    // If nothing has been assigned, Ignored
                    if (parent.result == null)
                        parent.result = "Ignored";
                    // Ignored only replaces Pending or an unset result.
                    if (new[] { "Aborted", "Failure", "Inconclusive", "Success" }.Contains(parent.result) == false)
                        parent.result = "Ignored";
                    break;
                case TestInstanceOutcome.Pending:
                    // If nothing has been assigned, Pending
                    if (parent.result == null)
                        parent.result = "Pending";

                    // Pending only sets a result that is still unset.
                    if (new[] { "Aborted", "Ignored", "Failure", "Inconclusive", "Success" }.Contains(parent.result) == false)
                        parent.result = "Pending";
                    break;
                default:
                    break;
            }

            // Walks up through Parent links; the Assembly suite has no Parent set, so the
            // recursion stops there.
            CascadeResult(parent.Parent, test);
        }

        // The XmlSerializer will add empty tags on elements with 'Nullable' = false and 'EmitDefaultValue' = false
        // Instead of using overly complicated workarounds, the empty tags are removed after serialization
        private XmlDocument StripEmptyTags(MemoryStream memoryStream)
        {
            var doc = new XmlDocument();
            // Serialization leaves the stream positioned at its end, so Load would read nothing
            // without rewinding.
            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);  //Go back to beginning!
            doc.Load(memoryStream);

            // Returns a nodelist whose number of child nodes and attributes is zero.
            var xmlEmptyNodes = doc.SelectNodes("//*[count(child::node() | @*) = 0]");
            foreach (XmlNode xmlNode in xmlEmptyNodes)
            {
                if (xmlNode.ParentNode != null)
                    xmlNode.ParentNode.RemoveChild(xmlNode);
            }

            return doc;
        }

        // Recursively transverse test namespace and create test suites
        private testsuite BuildHierarchy(testresults root, TestInstance test)
        {
            var path = GetPathWithoutMethod(test);
            var splitPath = path.Split('.');

            testsuite startingNode;
            // Only the first test decides the Assembly suite's name; every later test is placed
            // under that same suite.
            if (root.testsuite.Root == null)
            {
                startingNode = new testsuite();
                var assembly = test.TestMethod.DeclaringType.Assembly;
                startingNode.type = "Assembly";
                startingNode.name = assembly.Location;
                // This property is not output in XML
                startingNode.Root = root;
                root.testsuite = startingNode;
            }
            else
                startingNode = root.testsuite;

            return BuildHierarchy2(startingNode, splitPath);
        }

        /// <summary>
        /// Consumes one name per level. For "MyGame.Tests.PlayerTests" it finds or creates MyGame,
        /// then Tests, then PlayerTests, and returns the PlayerTests suite.
        /// </summary>
        private testsuite BuildHierarchy2(testsuite root, string[] names)
        {
            bool exists = false;
            testsuite foundTestSuiteForName = null;

            // Find out if the testsuite already exists
            var current = names[0];
            foreach (var result in root.results.Items)
            {
                if (result is testsuite)
                {
                    var testsuite = result as testsuite;
                    if (testsuite.name == current)
                    {
                        exists = true;
                        foundTestSuiteForName = testsuite;
                        break;
                    }
                }
            }

            if (!exists)
            {
                var childsuite = new testsuite();
                // The class-level suite is typed "Namespace" as well.
                childsuite.type = "Namespace";
                childsuite.name = current;
                foundTestSuiteForName = childsuite;
                // This property is not output in XML
                childsuite.Parent = root;
                root.results.Items.Add(childsuite);
            }

            // Are there more names? If so, continue recursion
            if (names.Length > 1)
                return BuildHierarchy2(foundTestSuiteForName, names.Skip(1).ToArray());
            else
                return foundTestSuiteForName;
        }

        private string GetFullTestPath(TestInstance test)
        {
            var preNamespace = string.Empty;
            if (string.IsNullOrEmpty(test.Namespace) == false)
                preNamespace = string.Format("{0}.", test.Namespace);

            // With no namespace the leading dot is dropped, e.g. "PlayerTests.Jumps".
            return string.Format("{0}{1}.{2}", preNamespace, test.ClassName, test.MethodName);
        }

        private string GetPathWithoutMethod(TestInstance test)
        {
            // If this test has no namespace, and is within Assembly-CSharp (i.e a Unity class), skip the namespace
            var preNamespace = string.Empty;
            if (string.IsNullOrEmpty(test.Namespace) == false)
                preNamespace = string.Format("{0}.", test.Namespace);

            // Same as GetFullTestPath without the method, e.g. "MyGame.Tests.PlayerTests".
            return string.Format("{0}{1}", preNamespace, test.ClassName);
        }

        private failure PopulateFailure(TestInstance test)
        {
            var failure = new failure();

            // With no exception, the failure element carries neither message nor stacktrace.
            if (test.AssertionException != null)
            {
                // Reports the wrapped exception's message and trace rather than the wrapper's.
                if (test.AssertionException is uUnit.AssertionExceptions.UnhandledExceptionException)
                {
                    var upException = test.AssertionException as uUnit.AssertionExceptions.UnhandledExceptionException;
                    failure.message = upException.Unhandled.Message;
                    failure.stacktrace = Helpers.StackTraceHelper.TrimuUnitLinesFromStackTrace(upException.Unhandled.StackTrace);
                }
                else
                {
                    failure.message = test.AssertionException.Message;
                    failure.stacktrace = Helpers.StackTraceHelper.TrimuUnitLinesFromStackTrace(test.AssertionException.StackTrace);
                }
            }

            return failure;
        }

        private reason PopulateInconclusive(TestInstance test)
        {
            return new reason
            {
                message = test.AssertionException.Message
            };
        }

        private reason PopulateIgnored(TestInstance test)
        {
            return new reason
            {
                message = this.ConcatinatedOutput(test.Output)
            };
        }

        private reason PopulateAborted(TestInstance test)
        {
            return new reason
            {
                message = this.ConcatinatedOutput(test.Output)
            };
        }

        private string ConcatinatedOutput(List<ILoggableOutput> output)
        {
            // Each output item goes on its own line.
            return string.Join(Environment.NewLine, output.Select(x => x.Message).ToArray());
        }
    }
}
