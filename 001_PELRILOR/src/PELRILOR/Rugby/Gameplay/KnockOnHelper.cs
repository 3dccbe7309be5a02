using UnityEngine;
using PELRILOR.Rugby.Gameplay;

///<summary>
/// Helper class for KnockOn detection and processing.
///</summary>
namespace PELRILOR.Rugby.Gameplay
{
  public class KnockOnHelper
  {
    public KnockOnHelper()
    {
    }
    
    private Referee referee
    { get { return RugbyGame.GetInstance().Referee; } }

    ///<summary>
    /// Checks for a  knock on
    ///</summary>
    public void CheckForKnockOn()
    {
      RulesManager rulesManager = referee.RulesManager;
 
      // Check to see if the pass was forward vs the player who dropped it (could have been a pass backwards... that's fine.)
      if(referee.Ball.IsBeingKicked == false && referee.BallKickedPosition == Vector3.down && referee.Ball.LastHoldingPlayer != null)  // last pos is down: not a kick from the ground but from hand
      {
        // Drop
        if(referee.Ball.PassedBy == null)
        {
          // everything else was false so this means the Ball.IsHeld is false... (since pass flags all default to false)
          // ball is no longer held and pass flags are back to false, and no one was the previous pass.  that means 
          // knock-on or forward pass if and only if:
          // the drop is in front of the person who dropped the ball
          if(referee.Ball.Position.z * referee.PossessionTeam.TargetDirection > referee.Ball.LastHeldPosition.z * referee.PossessionTeam.TargetDirection)
          {
            // If the possession team already holds the advantage from an earlier infringement,
            // this knock-on ends it. The earlier infringement is enforced and no knock-on is
            // recorded.
            if(referee.PossessionTeam == rulesManager.AdvantageTeam && RulesTunables.GetInstance().EnforceInfringements)
            {
              rulesManager.EnforceInfringement();
              return;
            }
            
            // Only the first infringement is kept. A knock-on during another pending infringement
            // is ignored.
            if(rulesManager.PendingInfringement == RulesManager.InfringementState.None)
            {
              rulesManager.PendingInfringement = RulesManager.InfringementState.KnockOn;
              rulesManager.InfringingTeam = referee.PossessionTeam;
              rulesManager.AdvantageTeam = rulesManager.InfringingTeam.OtherTeam;
              rulesManager.PendingInfringementPosition = referee.Ball.LastHeldPosition;
              rulesManager.PendingInfringementPlayerID = referee.Ball.LastHoldingPlayer.PlayerId;
            }
          }
        }
        // Pass failed
        else if(referee.Ball.PassedBy != null && referee.Ball.PassedBy != referee.Ball.LastHoldingPlayer && !referee.Ball.IsHeld)
        {
          // someone passed it, and didn't grab it after
          // knock-on if and only if:
          // the pass is in front of the person who passed it...
          if(referee.Ball.Position.z * referee.PossessionTeam.TargetDirection > referee.Ball.LastHeldPosition.z * referee.PossessionTeam.TargetDirection)
          {
            if(referee.PossessionTeam == rulesManager.AdvantageTeam && RulesTunables.GetInstance().EnforceInfringements)
            {
              rulesManager.EnforceInfringement();
              return;
            }
              
            if(rulesManager.PendingInfringement == RulesManager.InfringementState.None)
            {
              rulesManager.PendingInfringement = RulesManager.InfringementState.KnockOn;
              rulesManager.InfringingTeam = referee.PossessionTeam;
              rulesManager.AdvantageTeam = rulesManager.InfringingTeam.OtherTeam;
              rulesManager.PendingInfringementPosition = referee.Ball.LastHeldPosition;
              rulesManager.PendingInfringementPlayerID = referee.Ball.LastHoldingPlayer.PlayerId;
            }
          }
        }
      }
    }
  }
}
