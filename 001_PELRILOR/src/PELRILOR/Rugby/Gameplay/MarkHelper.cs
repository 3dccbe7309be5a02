using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
  public class MarkHelper
  {
    private Referee referee;
    
    public MarkHelper()
    {
      // The referee is cached at construction, so RugbyGame must already have one.
      referee = RugbyGame.GetInstance().Referee;
    }
    
    public bool CanDeclareMark
      { get; set; }
    
    public bool MarkDeclared
      { get; set; }
    
    public bool FreeKickInfringement
      { get; set; }

    public Team MarkingTeam
      { get; set; }
    
    /// <summary>
    /// Updates the state of the mark helper.
    /// 
    /// Expires the opportunity for a mark.
    ///</summary>
    public void Update()
    {
      // If we can declare a mark, and the ball is held, revoke the ability to mark...
      if(referee.Ball.IsHeld && CanDeclareMark)
      {
        // Once anyone holds the ball, both teams lose the mark call and every prompt is cleared.
        CanDeclareMark = false;
        referee.HomeTeam.CanCallForMark = false;
        referee.AwayTeam.CanCallForMark = false;
        Menu.GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
        ButtonPromptManager.GetInstance().HideButtonPrompts();
      }
      
      if( referee.Ball.IsMarkEligible && !CanDeclareMark && Kicking.IsMarkEligibleKickType )
      {
        // This runs after the revoke above. On a frame where the ball is held and still
        // mark-eligible, the flag can be set again here by the non-possession team.
        CanDeclareMark = referee.PossessionTeam.OtherTeam.CanDeclareMark();
      }
    }

    /// <summary>
    /// Resets any flags related to marking.
    ///</summary>
    public void ClearMark()
    {
      // CanDeclareMark and FreeKickInfringement are left unchanged.
      MarkDeclared = false;
      MarkingTeam = null;
    }
  }
}
