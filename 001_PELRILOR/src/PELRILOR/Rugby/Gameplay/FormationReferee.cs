using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
  public class FormationReferee
  {
    public FormationReferee()
    {
      // The counter starts full at the difficulty's release-time penalty, and the meter is set at
      // once so the HUD shows a full bar before the first ruck update.
      RuckHoldPenaltyCounter = RuckTunables.GetInstance().GetDifficultyTunables().ReleaseTimePenalty;
      FormationMeterManager.GetInstance().SetRuckRemainingTime(RuckHoldPenaltyCounter);
    }

    ///<summary>
    /// Resets any values that need to be set before the game starts.
    ///</summary>
    public void Reset()
    {
      // This must run before each game. In this class the counter only ever drains in
      // CheckForNotReleasingBall, and only the constructor and this method refill it.
      RuckHoldPenaltyCounter = RuckTunables.GetInstance().GetDifficultyTunables().ReleaseTimePenalty;
      FormationMeterManager.GetInstance().SetRuckRemainingTime(RuckHoldPenaltyCounter);
    }
    
    ///<summary>
    /// Gets the reference to the referee
    ///</summary>
    public Referee Referee
    {
      get { return RugbyGame.GetInstance().Referee; }
    }
   
    ///<summary>
    /// Time left before the team in possession is penalised
    /// for holding the ball in the ruck (maul) too long.
    ///</summary>
    public float RuckHoldPenaltyCounter
    {
      set;
      get;
    }

    ///<summary>
    /// determines whether or not a player committed a punishable infraction
    /// for inserting themself in a ruck (maul) without contesting the ball.
    /// Must be called before the ruck (maul) is decided.
    ///</summary>
    public void IllegalRucking(Team team)
    {
      // Nothing is penalised once the ruck is decided, so callers must check before the ruck
      // outcome is settled.
      if(RuckTunables.GetInstance().RuckStealPenaltiesEnabled && !Ruck.GetInstance().RuckDecided)
      {
        team.RuckTeam.CheckForCards();
        Referee.RulesManager.SetInfringement(RulesManager.InfringementState.RuckIllegalRucking, team, true, true);
      }
    }
    
    ///<summary>
    /// Checks if the team doesn't release the ball fast enough when the ruck is decided.
    /// If the time limit is exceeded, then a penalty is immediately assessed and called.
    /// This must be called before the ruck has been decided.
    /// 
    /// <param name="deltaTime">The amount of seconds from the last frame</param>
    ///</summary>
    private void CheckForNotReleasingBall(float deltaTime)
    {
      Ruck ruck = Ruck.GetInstance();
      
      // The timer drains only while the ball stays unreleased and a possession team exists. A null
      // PossessionTeam leaves the counter unchanged.
      if(ruck.RuckBallReleased == false)
      {
        float timeMultiplier = 1f;
        
        if(ruck.PossessionTeam != null)
        {
          if(ruck.PossessionTeam.RuckTeam.RuckBallHeldToPreventSteal)
          {
            // HoldBallTimerSlowDown scales the drain. For example, with 0.5 a 0.04 s frame takes
            // 0.02 s off the counter.
            timeMultiplier = RuckTunables.GetInstance().HoldBallTimerSlowDown;
          }
        
          RuckHoldPenaltyCounter -= deltaTime * timeMultiplier;
          
          // Only a human possession team updates the meter, so during a CPU ruck the meter keeps
          // its last value.
          if(ruck.PossessionTeam.IsHumanControlled)
          {
            FormationMeterManager.GetInstance().SetRuckRemainingTime(RuckHoldPenaltyCounter);
          }

          // Clamping at zero keeps the meter from showing negative time, and it makes the check
          // below see exactly zero.
          if(RuckHoldPenaltyCounter < 0f)
          {
            RuckHoldPenaltyCounter = 0f;
          }
          
          if(RuckTunables.GetInstance().RuckNotReleasingPenaltiesEnabled && RuckHoldPenaltyCounter <= 0f)
          {
            // In a practice ruck drill the drill restarts instead of a penalty. The cast assumes
            // the referee is a PracticeReferee whenever practice mode is on.
            if(RugbyGame.IsPracticeMode() && (Referee as PracticeReferee).CurrentDrillType == PracticeReferee.DrillType.RUCK)
            {
              (Referee as PracticeReferee).ResetCurrentDrillWithTransition();
            }
            else
            {
              Referee.RulesManager.SetInfringement(RulesManager.InfringementState.RuckNotReleasingBall, ruck.PossessionTeam, true, true);
            }
          }
        }
      }
    }

    ///<summary>
    /// Detects if a formation is completed incorrectly.
    ///</summary>
    public void RuckUpdate(float deltaTime)
    {
      // During a replay nothing advances, including the ruck itself and the hold counter.
      if (ReplayManager.Exists() && ReplayManager.Instance.IsShowingReplay())
      {
        return;
      }

      Ruck.GetInstance().RuckUpdate( deltaTime );
      RulesTunables rulesTunables = RulesTunables.GetInstance();
      if (rulesTunables.EnableRules)
      {
        if(Referee.RulesManager.PendingInfringement != RulesManager.InfringementState.None)
        {
          Ruck ruck = Ruck.GetInstance();
          // A pending infringement is applied here only after the ruck has been won by the team
          // that committed it.
          if(ruck.RuckDecided && ruck.PossessionTeam == Referee.RulesManager.InfringingTeam)
          {
            Referee.RulesManager.SetInfringement(Referee.RulesManager.PendingInfringement, ruck.PossessionTeam, true, false);
          }
        }
        
        if (rulesTunables.CheckForOffsides)
        {
          Referee.RulesManager.OffsideHelper.CheckForOffsideRuck();
        }

        if(GameManager.GetInstance().GetGameOptions().OffsideMarkersEnabled)
        {
          Referee.RulesManager.OffsideHelper.UpdateOffsideLine(Referee.State);
        }
        CheckForNotReleasingBall(deltaTime);
      
        // The penalty comes once the delay reaches HumanRuckPlayBallDelay + TimeLimitToPlayBall
        // (for example 1 + 3 = 4 s) and the scrum-half has started no action.
        if( Ruck.GetInstance().RuckDecided 
            && Referee.PossessionTeam.FormationScrumHalfAction == Team.ScrumHalfAction.None
            && Ruck.GetInstance().RuckCanPlayBallDelay >= RuckTunables.GetInstance().HumanRuckPlayBallDelay + RuckTunables.GetInstance().TimeLimitToPlayBall )
        {
			    Referee.RulesManager.SetInfringement(RulesManager.InfringementState.RuckNotPlayingBall, Ruck.GetInstance().PossessionTeam, true, true);
        }
      }
    }
    
    ///<summary>
    /// Detects if a scrum is completed incorrectly
    ///</summary>
    public void ScrumUpdate(float deltaTime)
    {
      Scrum.GetInstance().ScrumUpdate( deltaTime );

      // The delay builds only while the scrum may end, the possession team's scrum stamina is
      // spent, the scrum-half has no action and no play is chosen. It never builds in practice
      // mode.
      if( Scrum.GetInstance().AllowScrumEnd && !RugbyGame.IsPracticeMode() &&
          Referee.PossessionTeam.ScrumTeam.Stamina <= 0f && Referee.PossessionTeam.FormationScrumHalfAction == Team.ScrumHalfAction.None
          && !Referee.PossessionTeam.TacticLogic.PlayChosen )
      {
        Scrum.GetInstance().ScrumCanPlayBallDelay += deltaTime;
        
        if( Scrum.GetInstance().ScrumCanPlayBallDelay >= ScrumTunables.GetInstance().TimeLimitToPlayBall )
        {
          // The penalty goes to LastScrumTeamPossession, not to the referee's PossessionTeam.
          Referee.RulesManager.SetInfringement( RulesManager.InfringementState.ScrumNotPlayingBall, Scrum.GetInstance().LastScrumTeamPossession, true, false );
        }
      }
    }
    
    
    ///<summary>
    /// Detects if the maul is completed incorrectly
    ///</summary>
    public void MaulUpdate(float deltaTime)
    {
      // This only advances the maul. No maul infringement is checked here.
      Maul.GetInstance().MaulUpdate( deltaTime );
    }

  }
}
