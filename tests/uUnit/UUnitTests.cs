/*
 * Checks what one shared run of the uUnit fixtures recorded in UUnitRun.Shared. It covers the
 * discovered set-ups and tidy modes, each test's outcome and captured output, the labels drawn on
 * the first and last frames, and the XML report. The last two facts drive CommandLineHelper with
 * faked process arguments instead.
 */
using System.Linq;
using System.Xml;
using uUnit;
using uUnit.AssertionExceptions;
using uUnit.Core.LogCapture;
using uUnitTests.Fixtures;
using Xunit;
using Assert = Xunit.Assert;

namespace uUnitTests
{
	public class UUnitTests
	{
		static UUnitRun Run { get { return UUnitRun.Shared; } }

		[Fact]
		public void DiscoversSetUpsTearDownIgnoresAndTidyUps()
		{
			var passes = Run.Test("Passes");
			// Set-ups come base class first, and BaseTearDown is the only tear-down found, since
			// Outcomes declares none.
			Assert.Equal(new[] { "BaseSetUp", "SetUp" }, passes.TestSetups.Select(x => x.Name));
			Assert.Equal("BaseTearDown", passes.TestTearDown.Name);
			Assert.Equal("FixtureSetUp", passes.FixtureSetup.Name);
			Assert.Equal("not today", Run.Test("Skipped").Output.Single().Message);
			Assert.Equal("[Test] was ignored due to [TestFixture] level ignore attribute.", Run.Test("NotRun").Output.Single().Message);
			// A fixture with no TestTidyup attribute tidies after each test, while a fixture-level
			// attribute passes to its tests, as SeesFixtureObject shows.
			Assert.Equal(TidyupType.ToPreTestState, passes.TidyUp);
			Assert.Equal(TidyupType.NoTidyUp, Run.Test("MakesKeptObject").TidyUp);
			Assert.Equal(TidyupType.ToPreFixtureState, Run.Test("SeesFixtureObject").TidyUp);
		}

		[Fact]
		public void RunsOneTestAFrameAndJudgesItsOutcome()
		{
			// The runner takes one test per frame, so the run needs more frames than there are
			// tests.
			Assert.True(Run.Frames > Run.Tests.Count);
			Assert.Equal(TestInstanceOutcome.Success, Run.Test("Passes").InstanceOutcome);
			Assert.Equal(TestInstanceOutcome.Fail, Run.Test("Fails").InstanceOutcome);
			Assert.Equal(TestInstanceOutcome.Inconclusive, Run.Test("IsInconclusive").InstanceOutcome);
			Assert.Equal(TestInstanceOutcome.Success, Run.Test("ThrowsRightType").InstanceOutcome);
			Assert.Equal("wrong type", Assert.IsType<WrongExceptionException>(Run.Test("ThrowsWrongType").AssertionException).Message);
			Assert.Equal("wrong message", Assert.IsType<WrongExceptionMessageException>(Run.Test("ThrowsWrongMessage").AssertionException).Message);
			Assert.IsType<ExpectedExceptionNotThrownException>(Run.Test("DoesNotThrow").AssertionException);
			Assert.Equal(TestInstanceStatus.Ignored, Run.Test("Skipped").InstanceStatus);
		}

		[Fact]
		public void RunsFixtureSetUpAndTearDownAndTidiesTheScene()
		{
			Assert.Equal("FixtureSetUp", Calls.Log.First());
			// Outcomes' fixture set-up is the first call logged, and its tear-down is the last.
			Assert.Equal("FixtureTearDown", Calls.Log.Last());
			Assert.Contains("BaseSetUp,SetUp,Passes,TearDown", string.Join(",", Calls.Log));
			Assert.Equal(TestInstanceOutcome.Success, Run.Test("SeesFixtureObject").InstanceOutcome);
			// ObjectsLeft names what is still in the scene after the run. The NoTidyUp object
			// survives, while the per-test and per-fixture objects are removed.
			Assert.Contains("uUnit kept", Run.ObjectsLeft);
			Assert.DoesNotContain("uUnit tidied", Run.ObjectsLeft);
			Assert.DoesNotContain("uUnit fixture", Run.ObjectsLeft);
		}

		[Fact]
		public void RunsATidiedFixturesTearDownBeforeItsObjectsGo()
		{
			Assert.Contains("UsesSetUpObject uUnit fixture setup", Calls.Log);
			Assert.DoesNotContain("uUnit fixture setup", Run.ObjectsLeft);
		}

		[Fact]
		public void AssertsAndLogAssertsOnEachTestsOwnLog()
		{
			// AreEqual puts its first argument in the message as the expected value.
			Assert.Equal("Expected 'expected' but was 'actual'.", Run.Test("Fails").AssertionException.Message);
			Assert.Equal(TestInstanceOutcome.Success, Run.Test("LogsAndTraces").InstanceOutcome);
			Assert.Equal(TestInstanceOutcome.Success, Run.Test("SeesOnlyItsOwnLogs").InstanceOutcome);
			Assert.Equal("Logs do not contain any messages with type Error.", Run.Test("MissesAnError").AssertionException.Message);
		}

		[Fact]
		public void ThrowsFailsWhenNothingIsThrown()
		{
			// Given an action that throws nothing, uUnit's Throws fails with
			// AssertionFailedException.
			Assert.Throws<AssertionFailedException>(() => uUnit.Assert.Throws<System.InvalidOperationException>(() => { }, null));
		}

		[Fact]
		public void CapturesEachTestsLogAndTrace()
		{
			var output = Run.Test("LogsAndTraces").Output;
			Assert.Equal(UnityEngine.LogType.Log, output.OfType<LogOutput>().Single(x => x.Message == "logged").LogType);
			Assert.Equal("traced", output.OfType<TraceOutput>().Single().Message);
			// Empty output shows that the previous test's Debug.Log was not carried over.
			Assert.Empty(Run.Test("SeesOnlyItsOwnLogs").Output);
		}

		[Fact]
		public void RendersTheOverviewAndARowPerTest()
		{
			// On the first frame no test has finished yet, so Pending is still above zero.
			Assert.Contains(Run.FirstFrameLabels, x => x.StartsWith("Pending: ") && x != "Pending: 0");
			var labels = Run.LastFrameLabels;
			// After the six summary labels comes a row per test: its full name, then its outcome,
			// for example ThrowsWrongType followed by Fail.
			Assert.Equal(new[] { "Total: 17", "Passed: 9", "Failed: 5", "Inconclusive: 1", "Pending: 0", "Ignored: 2" }, labels.Take(6));
			int row = labels.IndexOf("uUnitTests.Fixtures.Outcomes.ThrowsWrongType");
			Assert.Equal("Fail", labels[row + 1]);
		}

		[Fact]
		public void WritesTheXmlWhereTheCommandLineSays()
		{
			var xml = new XmlDocument();
			xml.Load(Run.XmlFile);
			var root = xml.DocumentElement;
			// The report's root carries the same tallies as the screen: 17 total, 5 failures, 1
			// inconclusive, 2 ignored.
			Assert.Equal(new[] { "17", "5", "1", "2" }, new[] { "total", "failures", "inconclusive", "ignored" }.Select(root.GetAttribute));
			Assert.Equal("wrong type", xml.SelectSingleNode("//test-case[@name='uUnitTests.Fixtures.Outcomes.ThrowsWrongType']/failure/message").InnerText);
			Assert.Equal("not today", xml.SelectSingleNode("//test-case[@name='uUnitTests.Fixtures.Outcomes.Skipped']/reason/message").InnerText);
		}

		[Fact]
		public void ReadsTheCommandLine()
		{
			// ProcessArgs.Set replaces the process arguments until disposed, with the executable
			// first. /Output: and /Work: give the file name and directory as the text after the
			// colon.
			using (ProcessArgs.Set("/opt/player", "-batchmode", "/RunTests", "/ExitAfterTests", "/Output:r.xml", "/Work:/tmp/results"))
			{
				Assert.True(CommandLineHelper.ShouldRunTests());
				Assert.True(CommandLineHelper.ExitWhenFinished());
				Assert.Equal("r.xml", CommandLineHelper.XmlOuputFilename());
				Assert.Equal("/tmp/results", CommandLineHelper.XmlOutputFilePath());
			}
			// With no options, both flags are false and both paths are null.
			using (ProcessArgs.Set("/opt/player"))
			{
				Assert.False(CommandLineHelper.ShouldRunTests());
				Assert.False(CommandLineHelper.ExitWhenFinished());
				Assert.Null(CommandLineHelper.XmlOuputFilename());
				Assert.Null(CommandLineHelper.XmlOutputFilePath());
			}
		}

		[Fact]
		public void ReadsAnArgumentWithASpaceWhole()
		{
			// Each argument is read as one entry, so a directory containing a space is kept whole
			// rather than cut there.
			using (ProcessArgs.Set("/opt/player", "/RunTests", "/Work:/tmp/test results"))
			{
				Assert.Equal("/tmp/test results", CommandLineHelper.XmlOutputFilePath());
			}
		}
	}
}
