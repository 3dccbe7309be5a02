using UnityEngine;
using PELRILOR.Rugby.Gameplay;

///<summary>
/// Helper class for ForwardPass detection and processing.
///</summary>
namespace PELRILOR.Rugby.Gameplay
{
  public class ForwardPassHelper
  {
    public ForwardPassHelper()
    {
    }
    
    private Referee referee
    { get { return RugbyGame.GetInstance().Referee; } }
    
    ///<summary>
    /// Gets the position past which the ball counts as passed forward.
    ///</summary>
    private float GetForwardPassThreshold(float ballZPosition, float passerTotalSpeed, int targetGoalDirection)
    {
      RulesTunables rulesTunables = RulesTunables.GetInstance();
      float threshold = ballZPosition;
      
      float passerZCutoff = rulesTunables.PassForwardThreshold;
      // Fast passers get a larger allowance. Above PassForwardSpeedCutoff × PlayerMaxSpeed, the
      // cutoff comes from the range PassForwardThreshold..PassForwardFastThreshold according to
      // where the speed falls between that minimum and PlayerMaxSpeed.
      if( passerTotalSpeed >= rulesTunables.PassForwardSpeedCutoff * MovementTunables.GetInstance().PlayerMaxSpeed )
      {
        float curSpeed = passerTotalSpeed;
        float minSpeed = rulesTunables.PassForwardSpeedCutoff * MovementTunables.GetInstance().PlayerMaxSpeed;
        float maxSpeed = MovementTunables.GetInstance().PlayerMaxSpeed;
        float minDist = rulesTunables.PassForwardThreshold;
        float maxDist = rulesTunables.PassForwardFastThreshold;
        passerZCutoff = Util.ScaleToRange(curSpeed, minSpeed, maxSpeed, minDist, maxDist, true);
      }
      
      // Add threshold by factoring in thrower totalSpeed
      // Increase threshold by targetGoalDirection, as we want it to be slightly past the ball toward our goal post.
      threshold += passerZCutoff * targetGoalDirection;
      
      
      if(referee.Ball.WasHumanAtHoldTime)
      {
        threshold += RulesTunables.GetInstance().ForwardPassHumanBonus * targetGoalDirection;
      }
      return threshold;
    }
    
    ///<summary>
    /// Checks for a forward pass, intercepted forward pass, or a ball flying  or sitting at a forward pass location on the grand.
    /// This is called multiple times per second, and the ball's velocity is used to check for forward passes, and not its direction.
    ///</summary>
    public void CheckForForwardPass()
    {
      RulesManager rulesManager = referee.RulesManager;
      
      // Nothing is checked until someone has held the ball at least once.
      if(referee.Ball.LastHoldingTeam != null) // Someone let go of the ball.
      {
        int targetGoalDirection = referee.Ball.LastHoldingTeam.TargetDirection;
        // Only positions are compared: the ball's current z against a threshold built from where
        // and how fast it was released.
        float threshold = GetForwardPassThreshold(referee.Ball.LastHeldPosition.z, referee.Ball.LastHoldingPlayerSpeedOnRelease, targetGoalDirection);
        
        if(referee.Ball.HoldingPlayer != null) // Ball held by a player, check for a forward pass or an interception.
        {
          // Was the ball passed to another player on the same team?
          if(referee.Ball.LastHoldingTeam == referee.Ball.HoldingPlayer.Team)
          {
            // Is the ball farther forward than the thrower's last known position?
            if(referee.Ball.Position.z * targetGoalDirection > threshold * targetGoalDirection)
            {
              // Set up forward pass infringement
              if(rulesManager.PendingInfringement == RulesManager.InfringementState.None)
              {
                // A forward pass caught by a team-mate is enforced at once and the method returns.
                // The other branches only leave the infringement pending. An infringement already
                // pending blocks this one.
                rulesManager.PendingInfringement = RulesManager.InfringementState.ForwardPass;
                rulesManager.InfringingTeam = referee.PossessionTeam;
                rulesManager.AdvantageTeam = referee.PossessionTeam.OtherTeam;
                rulesManager.PendingInfringementPosition = referee.Ball.LastHeldPosition;
                rulesManager.EnforceInfringement();
                return;
              }
            }
          }
          
          // Was the ball passed to another player on another team?
          if(referee.Ball.LastHoldingTeam != referee.Ball.HoldingPlayer.Team)
          {
            // Is the ball farther forward than the thrower's last known position?
            if(referee.Ball.Position.z * targetGoalDirection > threshold * targetGoalDirection)
            {
              // Set up forwad pass intercepted infringement
              if(rulesManager.PendingInfringement == RulesManager.InfringementState.None)
              {
                // An intercepted forward pass is only left pending, not enforced, so play can go
                // on.
                rulesManager.PendingInfringement = RulesManager.InfringementState.ForwardPassIntercepted;
                rulesManager.InfringingTeam = referee.PossessionTeam.OtherTeam;
                rulesManager.AdvantageTeam = referee.PossessionTeam;
                rulesManager.PendingInfringementPosition = referee.Ball.LastHeldPosition;
                return;
              }
            }
          }
          
          // This is reached only when neither branch above returned. Unlike the others it does not
          // check PendingInfringement, so it replaces whatever is pending.
          if(referee.Ball.PassedBy != null && !referee.Ball.IsHeld)
          {
            // If the ball is passed and caught by a player, but the ball has not left the ferets of that player yet, that also counts as a forward pass
            if(referee.Ball.Position.y < 0.2f)
            {
              if(referee.Ball.Position.z * targetGoalDirection > threshold * targetGoalDirection)
              {
                rulesManager.PendingInfringement = RulesManager.InfringementState.ForwardPass;
                rulesManager.InfringingTeam = referee.PossessionTeam;
                rulesManager.AdvantageTeam = referee.PossessionTeam.OtherTeam;
                rulesManager.PendingInfringementPosition = referee.Ball.LastHeldPosition;
              }
            }
          }
        }
        else
        {
          // Ball isn't held by anyone, but if it is thrown forward over the threshold, it's a lateral pass to no-one...
          // Or, a player dropped the ball...
          // Is the ball farther forward than the thrower's last position?
          if(referee.Ball.Position.z * targetGoalDirection > threshold * targetGoalDirection)
          {
            // Set up forward pass infringement
            if(rulesManager.PendingInfringement == RulesManager.InfringementState.None)
            {
              // With no current holder, the team that last held the ball is the infringing side.
              rulesManager.PendingInfringement = RulesManager.InfringementState.ForwardPassGrounded;
              rulesManager.InfringingTeam = referee.Ball.LastHoldingTeam;
              rulesManager.AdvantageTeam = rulesManager.InfringingTeam.OtherTeam;
              rulesManager.PendingInfringementPosition = referee.Ball.LastHeldPosition;
            }
          }
        }
      }
    }
  }
}
