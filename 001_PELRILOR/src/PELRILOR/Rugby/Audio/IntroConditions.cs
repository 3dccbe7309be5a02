/*
 * Supplies the predicates that speech selection can test for intro and half-time commentary. Each
 * takes a SpeechContext and returns a ConditionPair whose element 0 is the test result and whose
 * second argument is true in every method here. Most of them read match state from the inherited
 * audioHelpers object: time of day, weather, game and tournament type, season week, qualification
 * flags and playoff legs. The half-time checks instead map a team from GetFocusTeam() or its
 * OtherTeam to an index with SpeechStatTracker.GetTeam, then read that team's counters. The class
 * keeps no fields of its own, so the methods can be called in any order.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Audio
{	
public class IntroConditions : CommonConditions
{
	/// <summary>
	/// Passes the SpeechManager straight to CommonConditions and does no other setup.
	/// </summary>
	public IntroConditions( SpeechManager speechMan ) : base (speechMan){}

    public ConditionPair IsNighttime( SpeechContext context )
    {
        bool isNight = false;
        // When audioHelpers is null this returns false rather than throwing.
        if (audioHelpers != null)
        {
            isNight = (audioHelpers.CurrentTime == GameSettings.TimeType.TIME_NIGHT);
        }
        return new ConditionPair(isNight, true);
    }
    public ConditionPair IsEndOfMatch(SpeechContext context)
    {
        bool hitTrigger = false;

        // The end-of-match test needs the game state carried on the trigger's custom data. Without
        // that data the result stays false, so IsNotEndOfMatch then reports true.
        SpeechTriggerData data = context.Trigger.CustomData;
        if (data != null)
        {
            hitTrigger = audioHelpers.IsGameOver(data.GameState);
        }
        return new ConditionPair(hitTrigger, true);
    }
    public ConditionPair IsNotEndOfMatch(SpeechContext context)
    {
        ConditionPair pair = IsEndOfMatch(context);
        // Only element 0 is inverted, so the second value from IsEndOfMatch passes through
        // unchanged.
        pair[0] = !pair[0];
        return pair;
    }

    public ConditionPair IsWet(SpeechContext context)
    {
        bool isWet = false;
        if (audioHelpers != null)
        {
            isWet = (audioHelpers.CurrentWeather == GameSettings.WeatherType.CONDITIONS_RAIN);
        }
        return new ConditionPair(isWet, true);
    }
    public ConditionPair IsNotRaining(SpeechContext context)
    {
        ConditionPair pair = IsWet(context);
        // Inverts just the raining test, so with a null audioHelpers IsWet gives false and this
        // gives true.
        pair[0] = !pair[0];
        return pair;
    }

    public ConditionPair IsFriendlyGame(SpeechContext context)
    { 
        bool returnCond = audioHelpers.GameCondition == GameData.GameType.FRIENDLY_MATCH;

        return new ConditionPair(returnCond, true);
    }

    public ConditionPair IsHalfTimeWinBrokenTackles(SpeechContext context)
    { 
        //more than 15% unsuccessful tackles
        bool returnCond = false;
        // Reads the tackle counters of the team opposite the focus team, not the focus team itself
        // as IsHalfTimeLoseBrokenTackles does.
        int focusTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.GetFocusTeam().OtherTeam);
        float attempts = audioHelpers.SpeechStatTracker.GetStat(focusTeam, SpeechStatData.SpeechStat.TackleAttempt);
        float successes = audioHelpers.SpeechStatTracker.GetStat(focusTeam, SpeechStatData.SpeechStat.TackleSuccess);
        
        float diff = attempts - successes;
        // The attempts > 0 check guards the division. For example, 20 attempts with 16 successes
        // gives a diff of 4, and 4/20 = 0.2 > 0.15, so the result is true. With 0 attempts the
        // result is false.
        returnCond = attempts > 0 && (diff / attempts) > 0.15f;
        
        return new ConditionPair(returnCond, true);
}
    
public ConditionPair IsHalfTimeWinGoodPassing(SpeechContext context)
    {
        //Less than X% dropped passes
        bool returnCond = false;
        int focusTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.GetFocusTeam());
       float dropPasses = audioHelpers.SpeechStatTracker.GetStat(focusTeam, SpeechStatData.SpeechStat.PassReceived);
        float passesMade = audioHelpers.SpeechStatTracker.GetStat(focusTeam, SpeechStatData.SpeechStat.PassMade);

        float diff = passesMade - dropPasses;
        // Uses the PassReceived count as the value subtracted from passes made. For example, 40
        // passes made and 39 received gives 1/40 = 0.025 < 0.05, so the result is true. With no
        // passes made the result is false.
        returnCond = passesMade > 0 && (diff / passesMade) < 0.05f;
        
        return new ConditionPair(returnCond, true);
}
    
public ConditionPair IsHalfTimeLineOutsGood(SpeechContext context)
    { 
        bool returnCond = false;
        int focusTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.GetFocusTeam());
        int otherTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.GetFocusTeam().OtherTeam);
        // LineoutThrow is read once for each team, and the two throw counts together form the
        // total number of lineouts.
        float lineWin = audioHelpers.SpeechStatTracker.GetStat(focusTeam, SpeechStatData.SpeechStat.LineoutThrow);
        float lineLoss = audioHelpers.SpeechStatTracker.GetStat(otherTeam, SpeechStatData.SpeechStat.LineoutThrow);
        float wins = audioHelpers.SpeechStatTracker.GetStat(focusTeam, SpeechStatData.SpeechStat.LineoutWin);
        
        float lineOuts = lineWin + lineLoss;
        // Needs at least three lineouts before the ratio counts. For example, throws of 3 and 2
        // give 5 lineouts, and 3 focus-team wins gives 0.6 > 0.5, so the result is true.
        returnCond = (lineOuts > 2) && (wins / lineOuts) > 0.5f;
        
        return new ConditionPair(returnCond, true);
}
    
public ConditionPair IsHalfTimeGoodRunningMiddle(SpeechContext context)
    { 
        //More than X number of line breaks
        bool returnCond = false;
        int focusTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.GetFocusTeam());

        // Strictly more than five middle line breaks by the focus team are needed; exactly five
        // gives false.
        returnCond = audioHelpers.SpeechStatTracker.GetStat(focusTeam, SpeechStatData.SpeechStat.LineBreakMid) > 5;
        
        return new ConditionPair(returnCond, true);
}
    
public ConditionPair IsHalfTimeGoodRunningSides(SpeechContext context)
    {
        //More than X number of line breaks
        bool returnCond = false;
        int focusTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.GetFocusTeam());

        returnCond = audioHelpers.SpeechStatTracker.GetStat(focusTeam, SpeechStatData.SpeechStat.LineBreakSide) > 5;

        return new ConditionPair(returnCond, true);
}
    
public ConditionPair IsHalfTimeCreatingTurnovers(SpeechContext context)
    {
        //More than X number of turnovers

        bool returnCond = false;
        // Turnovers created are measured as the other team's RuckTurnover count, which must exceed
        // 10.
        int otherTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.GetFocusTeam().OtherTeam);
        
        returnCond = audioHelpers.SpeechStatTracker.GetStat(otherTeam, SpeechStatData.SpeechStat.RuckTurnover) > 10;
        
        return new ConditionPair(returnCond, true);
}
    
public ConditionPair IsHalfTimeLoseBrokenTackles(SpeechContext context)
    {
        //more than 15% unsuccessful tackles
        bool returnCond = false;
        int focusTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.GetFocusTeam());
        float attempts = audioHelpers.SpeechStatTracker.GetStat(focusTeam, SpeechStatData.SpeechStat.TackleAttempt);
        float successes = audioHelpers.SpeechStatTracker.GetStat(focusTeam, SpeechStatData.SpeechStat.TackleSuccess);
        
        float diff = attempts - successes;
        // Same rule as the win variant, but applied to the focus team's own tackles. For example,
        // 10 attempts and 8 successes gives 0.2 > 0.15, so the result is true.
        returnCond = attempts > 0 && (diff / attempts) > 0.15f;
        
        return new ConditionPair(returnCond, true);
}
    
public ConditionPair IsHalfTimePoorDefenseMiddle(SpeechContext context)
    {
        //More than X number of line breaks

      bool returnCond = false;
        // Poor defence is judged by the opponent's line breaks through the middle, where more than
        // five gives true.
        int otherTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.GetFocusTeam().OtherTeam);
        
        returnCond = audioHelpers.SpeechStatTracker.GetStat(otherTeam, SpeechStatData.SpeechStat.LineBreakMid) > 5;
        
        return new ConditionPair(returnCond, true);
}
    
public ConditionPair IsHalfTimePoorDefenseSides(SpeechContext context)
    {
        //More than X number of line breaks

        bool returnCond = false;
        // Same as the middle check, but it counts the opponent's side line breaks.
        int otherTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.GetFocusTeam().OtherTeam);
        
        returnCond = audioHelpers.SpeechStatTracker.GetStat(otherTeam, SpeechStatData.SpeechStat.LineBreakSide) > 5;
        
        return new ConditionPair(returnCond, true);
}
    
public ConditionPair IsHalfTimeLosePoorPassing(SpeechContext context)
    {
        //More than X% dropped passes

 bool returnCond = false;
        int focusTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.GetFocusTeam());
        float dropPasses = audioHelpers.SpeechStatTracker.GetStat(focusTeam, SpeechStatData.SpeechStat.PassReceived);
        float passesMade = audioHelpers.SpeechStatTracker.GetStat(focusTeam, SpeechStatData.SpeechStat.PassMade);

        float diff = passesMade - dropPasses;
        // This is the counterpart of IsHalfTimeWinGoodPassing with the comparison reversed. For
        // example, 40 made and 30 received gives 10/40 = 0.25 > 0.05, so the result is true. A
        // ratio of exactly 0.05 satisfies neither method.
        returnCond = passesMade > 0 && (diff / passesMade) > 0.05f;
        
        return new ConditionPair(returnCond, true);
}
    
public ConditionPair IsHalfTimePoorRunning(SpeechContext context)
    {
        //Not many line breaks
        bool returnCond = false;
        int focusTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.GetFocusTeam());
        
        returnCond = audioHelpers.SpeechStatTracker.GetStat(focusTeam, SpeechStatData.SpeechStat.LineBreakSide) < 5;
        // Both break counts must be below five. For example, 4 side and 5 middle breaks gives
        // false.
        returnCond = returnCond && audioHelpers.SpeechStatTracker.GetStat(focusTeam, SpeechStatData.SpeechStat.LineBreakMid) < 5;

        return new ConditionPair(returnCond, true);
}
    
public ConditionPair IsHalfTimeLessPossession(SpeechContext context)
    {
         return new ConditionPair(false, true);
}
    
public ConditionPair IsHalfTimeLosingTurnovers(SpeechContext context)
    {	
        bool returnCond = false;
        int focusTeam = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.GetFocusTeam());
        
        // Uses the focus team's own RuckTurnover count, where IsHalfTimeCreatingTurnovers reads
        // the other team's.
        returnCond = audioHelpers.SpeechStatTracker.GetStat(focusTeam, SpeechStatData.SpeechStat.RuckTurnover) > 10;
        
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair IsAviva(SpeechContext context)
    {
        bool returnCond = false;
        if( audioHelpers != null )
        {
            returnCond = audioHelpers.TournamentCondition == GameData.TournamentType.AVIVA;
        }
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair IsProD2(SpeechContext context)
    {
        bool returnCond = false;
        if (audioHelpers != null)
        {
            returnCond = audioHelpers.TournamentCondition == GameData.TournamentType.PROD2;
        }
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair IsRabo(SpeechContext context)
    {
        bool returnCond = false;
        if( audioHelpers != null )
        {
            returnCond = audioHelpers.TournamentCondition == GameData.TournamentType.PRO12;
        }
        return new ConditionPair(returnCond, true);
    }
    public ConditionPair IsTop14(SpeechContext context)
    {
        bool returnCond = false;
        if( audioHelpers != null )
        {
            returnCond = audioHelpers.TournamentCondition == GameData.TournamentType.TOP14;
        }
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair IsSeasonGame(SpeechContext context)
    {
        bool returnCond = false;
        if (audioHelpers != null)
        {
            returnCond = audioHelpers.GameCondition == GameData.GameType.SEASON;
        }
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair IsLeague(SpeechContext context)
    {
        bool returnCond = false;
        if( audioHelpers != null )
        {
            // A league means exactly one team pool list and not a playoff. IsPlayoff comes from
            // the base class, and only its element 0 is read.
            returnCond = audioHelpers.TeamPoolLists == 1 && IsPlayoff(context)[0]==false;
        }
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair IsTournament(SpeechContext context)
    {
        bool returnCond = false;
        if( audioHelpers != null )
        {
            // More than one pool list means tournament, again only when IsPlayoff's element 0 is
            // false. With zero lists, both this and IsLeague are false.
            returnCond = audioHelpers.TeamPoolLists > 1 && IsPlayoff(context)[0] == false;
        }
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair IsOpeningGame(SpeechContext context)
    {
        bool returnCond = false;
        if( audioHelpers != null )
        {
            // The opening game is week 1 for every tournament type except CUSTOM_CUP, where it is
            // week 0. For example, a CUSTOM_CUP match in week 1 gives false.
            returnCond = (audioHelpers.SeasonWeek == 1 && audioHelpers.TournamentCondition != GameData.TournamentType.CUSTOM_CUP)
                                || (audioHelpers.SeasonWeek == 0 && audioHelpers.TournamentCondition == GameData.TournamentType.CUSTOM_CUP);
        }
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair IsAlreadyElim(SpeechContext context)
    {
        bool returnCond = false;
        returnCond = audioHelpers.AlreadyEliminated;
        
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair IsAlreadyAdvance(SpeechContext context)
    {
        bool returnCond = false;
        returnCond = audioHelpers.AlreadyAdvanced;
        
        return new ConditionPair(returnCond, true);
    }
  
    public ConditionPair CouldAdvance(SpeechContext context)
    {
        bool returnCond = false;
        // Either advance route counts, plain or the BP flag, but only while the team has not
        // already advanced.
        returnCond = ( audioHelpers.CouldAdvance || audioHelpers.CouldAdvanceBP )
            && !audioHelpers.AlreadyAdvanced;
        
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair HasAdvanced(SpeechContext context)
    {
        bool returnCond = false;
		
		// Advancing on a bonus point only counts when the human-controlled team scored at least 4 tries.
		bool hasFourTries = audioHelpers.referee.HomeTeam.IsHumanControlled
			? GameManager.GetInstance().GetGameData().GetHomeTriesFor() >= 4
			: GameManager.GetInstance().GetGameData().GetAwayTriesFor() >= 4;
		
        // AlreadyAdvanced or CouldAdvance alone is enough, while CouldAdvanceBP also needs the
        // four-try test above. When the home team is not human-controlled, the away side's tries
        // are used. For example, CouldAdvanceBP with 3 counted tries and neither other flag set
        // gives false.
        returnCond = audioHelpers.AlreadyAdvanced
            || audioHelpers.CouldAdvance
            || ( audioHelpers.CouldAdvanceBP && hasFourTries );
        
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair CouldAdvancePending(SpeechContext context)
    {
        bool returnCond = false;
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair CouldBeElim(SpeechContext context)
    {
        bool returnCond = false;
        // True when either must-win flag is set, including the BP variant.
        returnCond = audioHelpers.MustWin || audioHelpers.MustWinBP;
            
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair CouldBeElimPending(SpeechContext context)
    {
        bool returnCond = false;
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair IsTopTable(SpeechContext context)
    {
        bool returnCond = false;
        returnCond = audioHelpers.TopOfTable;
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair IsPlayoffFirstLeg(SpeechContext context)
    {
        bool returnCond = false;
        // The first leg requires a two-legged playoff that is not on its last leg. A single-legged
        // playoff therefore never counts as a first leg.
        returnCond = audioHelpers.PlayoffLegs == 2 && !audioHelpers.LastLeg;
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair IsPlayoffLastLeg(SpeechContext context)
    {
        bool hasLegs = true;
        bool returnCond = false;
        // Comparing with hasLegs, which is true, amounts to reading LastLeg alone. The leg count
        // is not checked here, unlike in IsAggGameTwo.
        returnCond = audioHelpers.LastLeg == hasLegs;
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair IsAggGameTwo(SpeechContext context)
    {
        bool hasLegs = true;
        bool returnCond = false;
        // The second aggregate game requires both a two-leg playoff and LastLeg set.
        returnCond = audioHelpers.PlayoffLegs == 2 && audioHelpers.LastLeg == hasLegs;
        
        return new ConditionPair(returnCond, true);
    }

    public ConditionPair IsFocusTeamWinningAgg(SpeechContext context)
    {
        return new ConditionPair(false, true);
    }

    public ConditionPair IsFocusTeamLosingAgg(SpeechContext context)
    {
        return new ConditionPair(false, true);
    }

    public ConditionPair IsFocusTeamWonD2(SpeechContext context)
    {
        return new ConditionPair(false, true);
    }

    public ConditionPair HaveWonBonusPoints(SpeechContext context)
    {
        return new ConditionPair(false, true);
    }

    public ConditionPair IsUserEngland(SpeechContext context)
    {
        return new ConditionPair(false, true);
    }

    public ConditionPair IsUserSouthAfrica(SpeechContext context)
    {
        return new ConditionPair(false, true);
    }

    public ConditionPair IsUserFrance(SpeechContext context)
    {
        return new ConditionPair(false, true);
    }

    public ConditionPair IsFrenchLanguage(SpeechContext context)
    {
        return new ConditionPair(false, true);
    }

}
}
