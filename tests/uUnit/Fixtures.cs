/*
 * Supplies the fixtures that UUnitTests checks against one shared run, each giving the runner a
 * case to discover, run, judge or tidy. Calls.Log records the order of set-ups, tests and
 * tear-downs. Of the 17 tests, 9 pass, 5 fail, 1 is inconclusive and 2 are ignored, the tallies
 * UUnitTests expects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using uUnit;

// The fixtures that UUnitRun hosts: every [TestFixture] of the test assembly is discovered.
namespace uUnitTests.Fixtures
{
	public static class Calls
	{
		/// <summary>
		/// Shared by every fixture and never cleared here, so it holds the whole run's calls in
		/// order.
		/// </summary>
		public static readonly List<string> Log = new List<string>();
	}

	public abstract class BaseFixture
	{
		[SetUp] public void BaseSetUp() { Calls.Log.Add("BaseSetUp"); }
		/// <summary>
		/// Logs "TearDown", not its own name, so a test's run reads BaseSetUp, SetUp, Passes,
		/// TearDown in the log.
		/// </summary>
		[TearDown] public void BaseTearDown() { Calls.Log.Add("TearDown"); }
	}

	[TestFixture]
	public class Outcomes : BaseFixture
	{
		[TestFixtureSetUp] public void FixtureSetUp() { Calls.Log.Add("FixtureSetUp"); }
		[TestFixtureTearDown] public void FixtureTearDown() { Calls.Log.Add("FixtureTearDown"); }
		[SetUp] public void SetUp() { Calls.Log.Add("SetUp"); }

		[Test] public void Passes() { Calls.Log.Add("Passes"); }
		[Test] public void Fails() { Assert.AreEqual("expected", "actual"); }
		[Test] public void IsInconclusive() { Assert.Inconclusive("unsure"); }
		/// <summary>
		/// The last string is the message the resulting failure carries. The two-argument form
		/// leaves the thrown message unchecked, so this default-message throw passes.
		/// </summary>
		[Test, ExpectedException(typeof(InvalidOperationException), "right type")]
		public void ThrowsRightType() { throw new InvalidOperationException(); }
		[Test, ExpectedException(typeof(InvalidOperationException), "wrong type")]
		public void ThrowsWrongType() { throw new ArgumentException(); }
		[Test, ExpectedException(typeof(InvalidOperationException), "expected text", "wrong message")]
		public void ThrowsWrongMessage() { throw new InvalidOperationException("other text"); }
		[Test, ExpectedException(typeof(InvalidOperationException), "expected text", "not thrown")]
		public void DoesNotThrow() { }
		[Test, Ignore("not today")] public void Skipped() { }
	}

	[TestFixture, Ignore]
	public class IgnoredFixture
	{
		[Test] public void NotRun() { }
	}

	[TestFixture]
	public class Logging
	{
		[Test] public void LogsAndTraces()
		{
			UnityEngine.Debug.Log("logged");
			System.Diagnostics.Trace.WriteLine("traced");
			LogAssert.Contains("logged", null);
			LogAssert.DoesNotContain(LogType.Error);
		}
		/// <summary>
		/// Must not see LogsAndTraces' "logged" entry, so capture has to start fresh for each test.
		/// </summary>
		[Test] public void SeesOnlyItsOwnLogs() { LogAssert.DoesNotContain("logged", null); }
		[Test] public void MissesAnError() { LogAssert.Contains(LogType.Error); }
	}

	[TestFixture]
	public class Tidying
	{
		[Test] public void MakesTidiedObject() { new GameObject("uUnit tidied"); }
		[Test, TestTidyup(TidyupType.NoTidyUp)] public void MakesKeptObject() { new GameObject("uUnit kept"); }
	}

	[TestFixture, TestTidyup(TidyupType.ToPreFixtureState)]
	public class FixtureSetUpTidying
	{
		[TestFixtureSetUp] public void MakesSetUpObject() { new GameObject("uUnit fixture setup"); }
		/// <summary>
		/// Finds the set-up object by name and would throw if it were gone, so its log entry shows
		/// that the fixture tear-down runs before the fixture's objects are removed.
		/// </summary>
		[TestFixtureTearDown] public void UsesSetUpObject() { Calls.Log.Add("UsesSetUpObject " + GameObject.Find("uUnit fixture setup").name); }
		[Test] public void SeesSetUpObject() { Assert.IsNotNull(GameObject.Find("uUnit fixture setup")); }
	}

	[TestFixture, TestTidyup(TidyupType.ToPreFixtureState)]
	public class FixtureTidying
	{
		[Test] public void MakesFixtureObject() { new GameObject("uUnit fixture"); }
		/// <summary>
		/// Passes only because fixture-level tidying keeps MakesFixtureObject's object until the
		/// fixture ends.
		/// </summary>
		[Test] public void SeesFixtureObject() { Assert.IsNotNull(GameObject.Find("uUnit fixture")); }
	}
}
