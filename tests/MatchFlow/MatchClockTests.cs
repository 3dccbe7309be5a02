using System.Collections.Generic;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;
using Xunit;

namespace Tests.MatchFlow
{
	// The match clock as the Referee drives it each frame, with the events the Referee waits for.
	public class MatchClockTests
	{
		[Fact]
		public void HalfLengthInRealTimeAndTheEndOfEachPeriod()
		{
			EngineHost.Reset();
			GameEventManager.CreateInstance();
			List<string> events = new List<string>();
			GameEventManager.Instance.AddEventListener<InExtraTime>(e => events.Add("InExtraTime"));
			GameEventManager.Instance.AddEventListener<Halftime>(e => events.Add("Halftime"));
			GameEventManager.Instance.AddEventListener<Fulltime>(e => events.Add("Fulltime"));
			GameEventManager.Instance.AddEventListener<ExtraTime>(e => events.Add("ExtraTime" + e.ExtraTimeCount));
			GameEventManager.Instance.AddEventListener<SuddenDeath>(e => events.Add("SuddenDeath" + e.SuddenDeathCount));
			try
			{
				MatchClock clock = new MatchClock();
				clock.SetHalfLengthInRealTime(GameSettings.HalfLength.HALF_LENGTH_FIVE_MINUTES);

				// Five real minutes make the 40 of a half; the play goes on after them until a
				// stoppage ends the half, and only then is the end signalled, once.
				Play(clock, 299);
				Assert.InRange(clock.TotalMinutes, 39.8f, 39.9f);
				Assert.False(clock.InExtraTime);
				Play(clock, 2);
				Assert.True(clock.InExtraTime);
				Assert.True(clock.IsFirstHalf);
				clock.UpdateMatchTime(Referee.GameState.EndOfHalf);
				clock.UpdateMatchTime(Referee.GameState.EndOfHalf);
				Assert.True(clock.HalfSignaled);
				Assert.Equal(new[] { "InExtraTime", "Halftime" }, events);

				// The break stops the clock; each period starts at its own time.
				EngineHost.Frame(0.25f);
				clock.UpdateMatchTime(Referee.GameState.Halftime);
				Assert.InRange(clock.TotalMinutes, 40.1f, 40.2f);
				clock.SetupSecondHalf();
				Assert.Equal("40:00", clock.ToString());
				Assert.False(clock.InExtraTime);
				Play(clock, 301);
				clock.UpdateMatchTime(Referee.GameState.EndOfHalf);
				clock.SetupFirstExtraTime();
				Assert.Equal(80, clock.TotalMinutes);
				Play(clock, 76);
				clock.UpdateMatchTime(Referee.GameState.EndOfHalf);
				clock.SetupSecondExtraTime();
				Play(clock, 76);
				clock.UpdateMatchTime(Referee.GameState.EndOfHalf);
				clock.suddenDeathCount = 1;
				clock.SetupSuddenDeath();
				Assert.Equal(100, clock.TotalMinutes);
				Play(clock, 76);
				clock.UpdateMatchTime(Referee.GameState.EndOfHalf);
				Assert.Equal(new[] { "InExtraTime", "Halftime", "InExtraTime", "Fulltime", "InExtraTime", "ExtraTime1",
					"InExtraTime", "ExtraTime2", "InExtraTime", "SuddenDeath1" }, events);
			}
			finally
			{
				GameEventManager.DestroyInstance();
				EngineHost.Reset();
			}
		}

		// Open play, four frames a real second.
		static void Play(MatchClock clock, int seconds)
		{
			for (int i = 0; i < seconds * 4; i++)
			{
				EngineHost.Frame(0.25f);
				clock.UpdateMatchTime(Referee.GameState.OpenPlay);
			}
		}

		// Once the end of a period has been signalled, play cannot restart until the break's
		// kick-off; the break itself only opens on the kick-off.
		[Fact]
		public void PeriodStatesOnlyLetTheBreakThrough()
		{
			EndOfHalfState endOfHalf = new EndOfHalfState();
			Assert.False(endOfHalf.IsStateChangeValid(Referee.GameState.OpenPlay));
			Assert.False(endOfHalf.IsStateChangeValid(Referee.GameState.PostTry));
			Assert.True(endOfHalf.IsStateChangeValid(Referee.GameState.Fulltime));
			Assert.False(new HalftimeState().IsStateChangeValid(Referee.GameState.Scrum));
			Assert.True(new SuddenDeathState().IsStateChangeValid(Referee.GameState.Kickoff));
		}
	}
}
