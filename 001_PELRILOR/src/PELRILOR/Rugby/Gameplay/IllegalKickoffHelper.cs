using UnityEngine;
using PELRILOR.Rugby.Menu;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Audio;

///<summary>
/// Helper class for Illegal Kickoff detection and processing.
/// 
/// Does the kick land before the ten line?
///</summary>
namespace PELRILOR.Rugby.Gameplay
{
  public class IllegalKickoffHelper
  {
    private Referee referee;
    
    public IllegalKickoffHelper()
    {
      // The referee is cached here, so the helper must be built after RugbyGame has its referee,
      // and a later replacement is not seen.
      referee = RugbyGame.GetInstance().Referee;
    }
    
    ///<summary>
    /// Determines if the kick was a valid kickoff, by landing past the opposing 10 line.
    /// The kickoff is after the 5m kick or the 22m restart kick.
    ///</summary>
    public bool CheckForIllegalKickOff
      { get; set; }
    
    public void DetermineIllegalKickOff()
    {
      RulesTunables rulesTunables = RulesTunables.GetInstance();
      if(rulesTunables.EnableRules && rulesTunables.IllegalKickoffs && CheckForIllegalKickOff)
      {
        bool fail = false;
        Menu.GameHudViewController.Side side;
        
        
        // From a stoppage, the kick fails once the ball has bounced in bounds and lies less than
        // 10 along the kicking team's direction. Positions behind zero count as short too.
        if(referee.BallKickedFromStoppage)
        {
          // It's on the ground short of the 10m line, illegal kickoff.
          if(referee.LastKickType == Kicking.KickType.Kickoff && !referee.Ball.IsBeingKicked 
              && referee.Ball.Position.z * referee.PossessionTeam.TargetDirection < 10f 
              && referee.Ball.HasBounced && !referee.RulesManager.OutOfBoundsHelper.BallOutOfBounds) 
          {
            fail = true;
          }
        }
        else
        {
          // It's held by a player, illegal kickoff.
          if(referee.LastKickType == Kicking.KickType.Kickoff && referee.Ball.IsHeld && Mathf.Abs(referee.Ball.Position.z) < 10f
              && Mathf.Sign(referee.Ball.Position.z) == referee.PossessionTeam.TargetDirection)
          {
            fail = true;
          }
          else
          {
            // In this path the flag is cleared on any frame the fail condition is not met, for
            // example while the ball is still in flight. The stoppage path keeps checking until it
            // fails.
            CheckForIllegalKickOff = false;
          }
        }
        
        // Failed the onside 10m clearout...
        // or, dropout was taken
        if(fail)
        {
          CheckForIllegalKickOff = false;
          
          // If the possession team is neither home nor away, the message goes to side NONE.
          side = GameHudViewController.Side.NONE;
          if(referee.PossessionTeam == referee.HomeTeam)
          {
            side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME);
          }
          else if(referee.PossessionTeam == referee.AwayTeam)
          {
            side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
          }
          
          GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_SCRUM"), LocalizedTextObject.GetLocalizedText("STR_REF_MSG_KICK_SHORT_10", referee.PossessionTeam.Data.Name), Tunables.GetInstance().DefaultRefereeMessageDisplaytime);

          GameEventManager.Instance.FireEvent(new AudioStoppage()
          {
            StoppageType = AudioStoppageType.Scrum, StoppageReason = AudioStoppageReason.Generic, Team = referee.PossessionTeam.OtherTeam
          });
          // The restart is a scrum at the origin, put in by the team that did not kick.
          Scrum.GetInstance().SetupScrum(Vector3.zero, referee.PossessionTeam.OtherTeam);
        }
      }
    }
  }
}
