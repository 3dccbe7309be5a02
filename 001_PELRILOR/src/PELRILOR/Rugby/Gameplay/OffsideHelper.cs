using UnityEngine;
using PELRILOR.Rugby.Gameplay;

///<summary>
/// Helper class for Offside detection and processing.
///</summary>
namespace PELRILOR.Rugby.Gameplay
{
  public class OffsideHelper
  {
    private const float putOnsideDistance = 5f;
    private GameObject offsideLineTop;
    private GameObject offsideLineBottom;
    
    private bool offsideOpenplay; //Used for onside line so it will change based on the ball
    
    public OffsideHelper()
    {
      offsideLineTop      = GameObject.Find("OffsideLineTop");
      offsideLineBottom   = GameObject.Find("OffsideLineBottom");
      
      // If either line is missing, the constructor stops here. SetupRuckOffsideLine,
      // ResetRuckOffsideLine and UpdateOffsideLine use both objects, so they need both to exist.
      if(offsideLineTop == null || offsideLineBottom == null)
      {
        // This happens when TES is not loaded
        return;
      }
      
      // The lines start hidden. UpdateOffsideLine shows them.
      offsideLineTop.renderer.enabled = false;
      offsideLineBottom.renderer.enabled = false;
    }

    ///<summary>
    /// Revokes offside on a ruck (maul) because the ball/maul has been moved more than X meters towards our goal.
    ///</summary>
    public bool CanEnforceRuckOffside
      { get; set; }
    
    ///<summary>
    /// Gets the reference to the referee.
    ///</summary>
    private Referee referee
      { get { return RugbyGame.GetInstance().Referee; } }
    
    ///<summary>
    /// Described if a player is offside.
    ///</summary>
    public bool PlayersOffside
      { get; set; }
    
    ///<summary>
    /// Described if the other team should be put onside.
    ///</summary>
    public bool PutOtherTeamOnside
      { get; set; }
    
    ///<summary>
    /// Describes where the tackle for the team in possession happened
    ///</summary>
    public Vector3 PutOnsideAnchor
      { get; set; }
    
    ///<summary>
    /// Whether or not to check for the offside from the clearout
    ///</summary>
    public bool CheckForPutOnside
      { get; set; }

    ///<summary>
    /// Whether or not the ten meter rule should be enforced.
    ///</summary>
    public bool UseTenMeterLaw
      { get; set; }
    
    ///<summary>
    /// If the ten meter law should be enforced, this stores the position it should trigger.
    ///</summary>
    public float TenMeterLawLine
      { get; set; }
    
    ///<summary>
    /// Stores where an infringement will occur when the ball stops rolling if an offside infringement happens.
    ///</summary>
    public float PendingOffsidePosition
      { get; private set; }
    
    ///<summary>
    /// Handles any offside-related clean-up that must happen at the end of a test or game.
    ///</summary>
    public void Destroy()
    {
      // This only drops the references. The renderers stay as they were.
      offsideLineTop     = null;
      offsideLineBottom  = null;
    }
    
    ///<summary>
    /// Handles per-frame updates.
    ///</summary>
    public void Update()
    {
      // The put-onside check is skipped while the ten-metre law is active. It stops once the team
      // is put onside or any infringement is pending.
      if(CheckForPutOnside && !UseTenMeterLaw)
      {
        DetermineIfPutOnside();
        // Once we know, we don't need to check every frame as well.
        if(PutOtherTeamOnside || referee.RulesManager.PendingInfringement != RulesManager.InfringementState.None)
        {
          CheckForPutOnside = false;
        }
      }
    }
    
    ///<summary>
    /// Checks for offside after a touch, tap, or when a pass is released.
    /// It is checked this way because it must be done only once after each of these happens.
    /// We don't want to keep checking every frame for offside infringment until the ball collides or otherwise is held.
    /// Detects if the player ran in front of the player with the ball or hit the pass early.
    /// This helper will set up the line of engagement, and then determine if there are offsides and 
    /// once the ball is hold, it will set players to onside if they are behind the ball.
    /// It will "turn off" offside lines if other team touches the ball.
    ///</summary>
    public void CheckForOffside()
    {
      // If True, otherTeam clears offside
      if(PutOtherTeamOnside)
      {
        // This is a one-shot flag: the other team is cleared once and the flag reset before the
        // re-evaluation below.
        referee.PossessionTeam.OtherTeam.ClearOffsides();
        PutOtherTeamOnside = false;
      }
      
      if(referee.Ball.IsHeld)
      {
        Team team = referee.PossessionTeam;
        // Players is assumed to hold at least 15 entries.
        for(int i = 0; i < Team.NumPlayers; i++)
        {
          // If they're not offside, and not suspended or injured...
          if(team.Players[i].IsOffside == false && team.Players[i].IsSuspended == false && team.Players[i].IsInjured == false)
          {
            // Are they infront of the player with the ball?
            if(team.Players[i].Position.z * team.TargetDirection > referee.Ball.HoldingPlayer.Position.z * team.TargetDirection)
            {
              // set offside reason here...
              if(team.HasPlayersOffside == false)
              {
                // The first offender fixes the team's initial position and line at the ball
                // carrier's z. offsideOpenplay lets DetermineOffsideLine move that line later.
                offsideOpenplay = true;
                team.HasPlayersOffside = true;
                team.InitialOffsidePosition = referee.Ball.HoldingPlayer.Position;
                team.OffsideLine = team.InitialOffsidePosition.z;
              }
              
              // PlayersOffside must match the number of flagged players. CheckForOnside decrements
              // it as players clear.
              team.PlayersOffside++;
              
              // Mark them offside.
              team.Players[i].IsOffside = true;
            }
          }
        }
        
        if(team.HasPlayersOffside)
        {
          PlayersOffside = true;
        }
      }
      
      if(PlayersOffside == true)
      {
        if(referee.HomeTeam.HasPlayersOffside)
        {
          DetermineOffsideLine(referee.HomeTeam);
          CheckForOnside(referee.HomeTeam);
        }
        if(referee.AwayTeam.HasPlayersOffside)
        {
          DetermineOffsideLine(referee.AwayTeam);
          CheckForOnside(referee.AwayTeam);
        }
      }
      
      // If there no longer are any players offside on either team, revoke.
      if(referee.HomeTeam.HasPlayersOffside == false && referee.AwayTeam.HasPlayersOffside == false)
      {
        // Both flags reset only when neither team has anyone offside.
        UseTenMeterLaw = false;
        PlayersOffside = false;
      }
    }
    
    ///<summary>
    /// Checks if a player hasn't committed an infringement.
    /// 
    /// If no players are offside, revoke.
    /// Remove any offside flags from players if they are onside now.
    ///</summary>
    private void CheckForOnside(Team team)
    {
      // UseTenMeterLaw stays on only if it is already on and a still-offside player of this team
      // is past TenMeterLawLine. It is called per team, so the last call wins.
      bool useTenMeterLaw = false;
      
      // For all players who are offside...
      for(int i = 0; i < Team.NumPlayers; i++)
      {
        // There are no more players offside on this team.
        if(team.PlayersOffside < 1)
        {
          // This stops early once the counter reaches zero, even if later players are still
          // flagged.
          break;
        }
        
        if(team.Players[i].IsOffside == true)
        {
          // If the offside players no longer are offside, set them back to onside.
          if(team.Players[i].Position.z * team.TargetDirection < team.OffsideLine * team.TargetDirection)
          {
            team.PlayersOffside--;
            team.Players[i].IsOffside = false;
          }
          else if(team.Players[i].Position.z * team.TargetDirection > TenMeterLawLine * team.TargetDirection && useTenMeterLaw == false && UseTenMeterLaw)
          {
            useTenMeterLaw = true;
          }
        }
      }
      
      if(team.PlayersOffside < 1)
      {
        team.HasPlayersOffside = false;
        useTenMeterLaw = false;
      }
      
      UseTenMeterLaw = useTenMeterLaw;
    }
    
    ///<summary>
    /// Handles determining if the defending team should be considered onside.
    ///</summary>
    private void DetermineIfPutOnside()
    {
      if(referee.Ball.IsHeld)
      {
        // && binds tighter than ||, so this reads as (more than 5 from the anchor AND anchor set)
        // OR carrier past the other team's line. Vector3.down marks an unset anchor. For example,
        // anchor z = 10 and carrier z = 16 gives 6 > 5, so the team is put onside.
        if(Vector3.Distance(referee.Ball.HoldingPlayer.Position, PutOnsideAnchor) > putOnsideDistance
           && PutOnsideAnchor != Vector3.down
           || referee.Ball.HoldingPlayer.Position.z * referee.PossessionTeam.TargetDirection > referee.PossessionTeam.OtherTeam.OffsideLine * referee.PossessionTeam.TargetDirection)
        {
          PutOtherTeamOnside = true;
        }
        else if(referee.Ball.IsBeingPassed || referee.Ball.IsBeingKicked)
        {
          if(referee.PossessionTeam.OtherTeam.HasPlayersOffside)
          {
            PutOtherTeamOnside = true;
          }
        }
      }
    }
    
    ///<summary>
    /// Determines where the offside line is based on the position of the ball or the original player who ran in front of the ball.
    ///</summary>
    private void DetermineOffsideLine(Team team)
    {
      // The line only moves during open play as flagged in CheckForOffside.
      if(offsideOpenplay != true)
      {
        return;
      }
      
      if(team == referee.PossessionTeam && referee.Ball.IsHeld)
      {
        // For the possession team, the line follows the ball carrier on every call.
        team.OffsideLine = referee.Ball.HoldingPlayer.Position.z;
      }
      else
      {
        for(int i = 0; i < Team.NumPlayers; i++)
        {
          // If they're not offside...
          if(team.Players[i].IsOffside == false)
          {
            // Are they behind the other team offside line?
            if(team.Players[i].Position.z * team.TargetDirection > team.OffsideLine * team.TargetDirection)
            {
              // For the other team, the line only advances, up to the most advanced player not
              // flagged offside.
              team.OffsideLine = team.Players[i].Position.z;
            }
          }
        }
      }
    }
    
    ///<summary>
    /// Checks for offside at a ruck or maul.
    ///</summary>
    public void CheckForOffsideRuck()
    {
      Team team = referee.PossessionTeam.OtherTeam;
      
      // Sets up the line to be the hips of the ruck or maul..
      float offsideLine = Ruck.GetInstance().RuckPosition.z - RuckTunables.GetInstance().OffsideOffset * team.TargetDirection;
      float tmpOffsideLineScaled = offsideLine;
      
      // Only the stored line is clamped to ±49.82 (for example, -51 becomes -49.82). The local
      // value used for the player tests below stays unclamped.
      if (Mathf.Abs(tmpOffsideLineScaled) > FieldConstants.GoalLineZ)
      {
        tmpOffsideLineScaled = FieldConstants.GoalLineZ * Mathf.Sign(tmpOffsideLineScaled);
      }
      
      team.OffsideLine = tmpOffsideLineScaled;
      
      // Casing players at the ruck out properly.
      if(team.IsHumanControlled)
      {
        // The buffer is added after the line is stored, so the line players are tested against
        // differs from the stored and drawn one. Humans and CPU use separate buffers.
        offsideLine += RuckTunables.GetInstance().OffsideBuffer * team.TargetDirection;
      }
      else
      {
        offsideLine += RuckTunables.GetInstance().OffsideBufferCPU * team.TargetDirection;
      }

      // If there is a penalty called for another reason, it would override possible offside.
      if (referee.RulesManager.PendingInfringement != RulesManager.InfringementState.None && team == referee.RulesManager.AdvantageTeam)
      {
        return;
      }
      
      for(int i = 0; i < Team.NumPlayers; i++)
      {
        // Player is out of ruck role, i.e. no longer contestable.
        if(team.Players[i].State == Player.PlayerState.RuckPlayer && !team.Players[i].IsSuspended && !team.Players[i].IsInjured)
        {
          if(team.Players[i].IsOffside == false)
          {
            // Are they in front of the offside line?
            if(team.Players[i].Position.z * team.TargetDirection > offsideLine * team.TargetDirection)
            {
              if(team.HasPlayersOffside == false)
              {
                team.HasPlayersOffside = true;
              }
              
              team.PlayersOffside++;
              
              // Mark them offside.
              team.Players[i].IsOffside = true;
            }
          }
          // If player is behind the ball again, revoke from being offside.
          if(team.Players[i].IsOffside == true && team.Players[i].Position.z * team.TargetDirection < offsideLine * team.TargetDirection)
          {
            team.PlayersOffside--;
            team.Players[i].IsOffside = false;
            
            if(team.PlayersOffside < 1)
            {
              team.HasPlayersOffside = false;
            }
          }
        }
          
        // If a player is bound into the ruck, but the player still has ruck role, then the player doesn't see the offside line...
        // Make sure they ignore it until they fall off to the ground.
        if(team.Players[i].State == Player.PlayerState.RuckPlayer)
        {
          team.Players[i].IsOffside = false;
        }

        // Now to attack the ruck.
        if (team.Players[i].IsOffside == true)
        {
          // If the player is behind the offside line, then limit their chance
          // to get in the ruck by X meters, or if they are too far away when the rule
          // state is decided upon...
          float rucksterDistanceToRuck = Vector3.Distance(team.Players[i].Position, Ruck.GetInstance().RuckPosition);
          float rucksterAngleToRuck = Vector3.Angle(team.Players[i].Forward, new Vector3(team.Players[i].Position.x, 0, FieldConstants.GoalLineZ * -team.TargetDirection));
          
          float rucksterDistanceLimit = RulesTunables.GetInstance().RuckOffsideRadius;
          if(!team.IsHumanControlled)
          {
            rucksterDistanceLimit = RulesTunables.GetInstance().RuckOffsideRadiusCPU;
          }
          
          // A flagged player triggers the infringement when within the radius, or when beyond it
          // but turned more than RuckOffsideMinFacingAngle. The chance is spent before
          // EnforceOffsides is read, so only one call per reset of CanEnforceRuckOffside happens,
          // even when enforcement is off.
          if (CanEnforceRuckOffside && ((rucksterDistanceToRuck > rucksterDistanceLimit
            && rucksterAngleToRuck > RulesTunables.GetInstance().RuckOffsideMinFacingAngle) || rucksterDistanceToRuck <= rucksterDistanceLimit))
          {
            CanEnforceRuckOffside = false;
            if (RulesTunables.GetInstance().EnforceOffsides)
            {
              referee.RulesManager.InfringingTeam = team;
              referee.RulesManager.AdvantageTeam = team.OtherTeam;

              // If we don't have a location yet, or if the rule state infringment point is wrong.
              if (referee.RulesManager.PendingInfringementPosition.z * referee.PossessionTeam.TargetDirection < team.OffsideLine * referee.PossessionTeam.TargetDirection
                || referee.RulesManager.IsPendingInfringementPositionSet == false)
              {
                team.InitialOffsidePosition = new Vector3(Ruck.GetInstance().RuckPosition.x, 0f, team.OffsideLine);
                referee.RulesManager.PendingInfringementPosition = team.InitialOffsidePosition;
              }
              
              referee.RulesManager.PendingInfringement = RulesManager.InfringementState.Offside;

            }
          }
        }
      }
      
      // With another infringement pending, only InitialOffsidePosition moves. With none pending,
      // the pending position is also set, but no infringement is raised.
      if (team.HasPlayersOffside)
      {
        if (referee.RulesManager.PendingInfringement != RulesManager.InfringementState.None)
        {
          if (referee.RulesManager.PendingInfringement != RulesManager.InfringementState.Offside)
          {
            team.InitialOffsidePosition = new Vector3(Ruck.GetInstance().RuckPosition.x, 0f, team.OffsideLine);
          }
        }
        else
        {
          team.InitialOffsidePosition = new Vector3(Ruck.GetInstance().RuckPosition.x, 0f, team.OffsideLine);
          referee.RulesManager.PendingInfringementPosition = team.InitialOffsidePosition;
        }
        PlayersOffside = true;
      }

      // CheckForOnside tests against the stored, clamped line, not the buffered one used above.
      if(PlayersOffside == true)
      {
        if(referee.HomeTeam.HasPlayersOffside)
        {
          CheckForOnside(referee.HomeTeam);
        }
        if(referee.AwayTeam.HasPlayersOffside)
        {
          CheckForOnside(referee.AwayTeam);
        }
      }
      
      // If there no longer are any players offside on either team, revoke.
      if(referee.HomeTeam.HasPlayersOffside == false && referee.AwayTeam.HasPlayersOffside == false)
      {
        PlayersOffside = false;
      }
    }
    
    ///<summary>
    /// Sets up the line that spans the field at the ruck offside position.
    ///</summary>
    private void SetupRuckOffsideLine()
    {
      float widthTop = 0f;
      float widthBottom = 0f;
      // Mathf.Sign returns 1 for zero, so a ruck at x = 0 takes this branch. For ruck x = 10 the
      // widths are (8 + 31.82) / 63.64 × 100 ≈ 62.57 and 100 − (12 + 31.82) / 63.64 × 100 ≈ 31.14.
      // That leaves a gap of 4 centred on the ruck.
      if(Mathf.Sign(Ruck.GetInstance().RuckPosition.x) == 1)
      {
        widthTop = ((Ruck.GetInstance().RuckPosition.x - 2f + 31.82f) / 63.64f) * 100f;
        widthBottom = 100 - (((Ruck.GetInstance().RuckPosition.x + 2f) + 31.82f) / 63.64f) * 100f;
      }
      else
      {
        widthTop = 100f - ( (31.82f - (Ruck.GetInstance().RuckPosition.x - 2)) / 63.64f) * 100f;
        widthBottom = (31.82f - (Ruck.GetInstance().RuckPosition.x + 2)) / 63.64f * 100f;
      }

      offsideLineTop.transform.localScale = new Vector3(widthTop, offsideLineTop.transform.localScale.y, offsideLineTop.transform.localScale.z);
      // The top line is anchored at -31.82 and the bottom at 31.82, both at the defending team's
      // stored offside z.
      offsideLineTop.transform.position = new Vector3(-31.82f, offsideLineTop.transform.position.y, referee.PossessionTeam.OtherTeam.OffsideLine);
      
      offsideLineBottom.transform.localScale = new Vector3(widthBottom, offsideLineBottom.transform.localScale.y, offsideLineBottom.transform.localScale.z);
      offsideLineBottom.transform.position = new Vector3(31.82f, offsideLineBottom.transform.position.y, referee.PossessionTeam.OtherTeam.OffsideLine);
    }

    ///<summary>
    /// Hides the line from the ruck offside position.
    ///</summary>
    public void ResetRuckOffsideLine()
    {
      offsideLineTop.renderer.enabled = false;
      offsideLineBottom.renderer.enabled = false;
      offsideLineTop.transform.localScale = new Vector3(100f, offsideLineTop.transform.localScale.y, offsideLineTop.transform.localScale.z);
      offsideLineBottom.transform.localScale = new Vector3(100f, offsideLineBottom.transform.localScale.y, offsideLineBottom.transform.localScale.z);
    }
    
    ///<summary>
    /// Update the ruck offside visual line
    ///</summary>
    public void UpdateOffsideLine(Referee.GameState state)
    {
      // Both renderers are turned on at every call, whatever the state.
      if(!offsideLineTop.renderer.enabled)
      {
        offsideLineTop.renderer.enabled = true;
        offsideLineBottom.renderer.enabled = true;
      }
      
      switch(state)
      {
      case Referee.GameState.Ruck:
      {
        // The line is rebuilt when it has moved, or when its scale is still the 100 that
        // ResetRuckOffsideLine restores. A freshly reset line is therefore resized even if the z
        // is unchanged.
        if(!Extensions.EqualsFloat(offsideLineTop.transform.position.z, referee.PossessionTeam.OtherTeam.OffsideLine) || Extensions.EqualsFloat(offsideLineTop.transform.localScale.x, 100f))
        {
          SetupRuckOffsideLine();
        }
      } break;
			
			default:
				offsideLineTop.renderer.enabled = false;
				offsideLineBottom.renderer.enabled = false;
				break;
      }
    }
  }
}
