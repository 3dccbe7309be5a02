using UnityEngine;
using System;
using PELRILOR.Rugby.Gameplay;


namespace PELRILOR.Rugby
{
    [Serializable]
    public class ScrumHalfDecisionTunables : MonoBehaviour
    {
        public ScrumHalfFormationDecisionTunables ScrumHalfRuckTunables;
        public ScrumHalfFormationDecisionTunables ScrumHalfMaulTunables;
        public ScrumHalfFormationDecisionTunables ScrumHalfScrumTunables;
        public ScrumHalfFormationDecisionTunables ScrumHalfLineoutTunables;

        public ScrumHalfFormationDecisionTunables GetScrumHalfFormationDecisionTunables(FormationType formationType)
        {
            // set scrumHalfFormationDecisionTunables based on the current formation
            ScrumHalfFormationDecisionTunables results = null;
            switch (formationType)
            {
                case FormationType.Ruck:
                    results = ScrumHalfRuckTunables;
                    break;
                case FormationType.Maul:
                    results = ScrumHalfMaulTunables;
                    break;
                case FormationType.Scrum:
                    results = ScrumHalfScrumTunables;
                    break;
                case FormationType.Lineout:
                    results = ScrumHalfLineoutTunables;
                    break;
                default:
                    Debug.LogWarning("The current formation does not fit into one of the cases we have. Please see an SE about this error");
                    break;
            }
            // return result
            return results;
        }

        #region Scrum Half Formation Decision Tunables
        [Serializable]
        public class ScrumHalfScoreDecisionTunables
        {
            public float LongPassOpen = 0.3f;
            public float LongPassBlind = 0.1f;
            public float ShortPassOpen = 0.2f;
            public float ShortPassBlind = 0.1f;
            public float KickDownField = 0.1f;
            public float KickTouch = 0.1f;
            public float Run = 0.1f;
        }

        [Serializable]
        public class ScrumHalfTimeInMatchDecisionTunables
        {
            public ScrumHalfScoreDecisionTunables WinningHigh;
            public ScrumHalfScoreDecisionTunables WinningMedium;
            public ScrumHalfScoreDecisionTunables WinningClose;
		    public ScrumHalfScoreDecisionTunables WinningTight;
            public ScrumHalfScoreDecisionTunables LosingHigh;
            public ScrumHalfScoreDecisionTunables LosingMedium;
            public ScrumHalfScoreDecisionTunables LosingClose;
		    public ScrumHalfScoreDecisionTunables LosingTight;
		    public ScrumHalfScoreDecisionTunables Tied;

		    public ScrumHalfScoreDecisionTunables GetScrumHalfScoreDecisionTunables(Team team)
		    {
			    // set scrumHalfScoreDecisionTunables based on currently winning/losing status
			    ScrumHalfScoreDecisionTunables results = null;
			    if (team.IsWinningHigh())
			    {
				    results = WinningHigh;
			    }
			    else if (team.IsWinningMedium())
			    {
				    results = WinningMedium;
			    }
			    else if (team.IsWinningClose())
			    {
				    results = WinningClose;
			    }		
			    else if (team.IsWinningTight())
			    {			
				    results = WinningTight;
			    }
			    else if (team.IsLosingHigh())
			    {
				    results = LosingHigh;
			    }		
			    else if (team.IsLosingMedium())
			    {
				    results = LosingMedium;
			    }		
			    else if (team.IsLosingClose())
			    {
				    results = LosingClose;
			    }
			    else if (team.IsLosingTight())
			    {
				    results = LosingTight;
			    }
			    else if (team.IsTied())
			    {
				    results = Tied;
			    }
			    else
			    {
				    results = Tied;
				    Debug.LogWarning("The current score does not fit into one of the cases we have. Please see an SE about this error");
			    }
			    // return result
			    return results;
		    }
	    }
       

        [Serializable]
        public class ScrumHalfPositionDecisionTunables
        {
            public ScrumHalfTimeInMatchDecisionTunables EarlyTime;
            public ScrumHalfTimeInMatchDecisionTunables MediumTime;
            public ScrumHalfTimeInMatchDecisionTunables LateTime;
            public ScrumHalfTimeInMatchDecisionTunables ExtraTime;

		    public ScrumHalfTimeInMatchDecisionTunables GetScrumHalTimeInMatchDecisionTunables(Team team)
		    {
			    // set scrumHalfTimeInMatchDecisionTunables based on match time
			    ScrumHalfTimeInMatchDecisionTunables results = null;
			    if (team.IsMatchTimeEarly())
			    {
				    results = EarlyTime;
			    }
			    else if (team.IsMatchTimeMedium())
			    {
				    results = MediumTime;
			    }
			    else if (team.IsMatchTimeLate())
			    {
				    results = LateTime;
			    }
			    else if (team.IsMatchInAddedTime())
			    {
				    results = ExtraTime;
			    }
			    else
			    {
				    results = EarlyTime;
				    Debug.LogWarning("The current match time does not fit into one of the cases we have. Please see an SE about this error");
			    }
			    // return result
			    return results;
		    }
	
	    }
	
	    [Serializable]
	    public class ScrumHalfFormationDecisionTunables
	    {
		    public ScrumHalfPositionDecisionTunables MidFieldOwn22;
		    public ScrumHalfPositionDecisionTunables SideFieldOwn22;
		    public ScrumHalfPositionDecisionTunables MidFieldOwnHalf;
		    public ScrumHalfPositionDecisionTunables SideFieldOwnHalf;
		    public ScrumHalfPositionDecisionTunables MidFieldOpp22;
		    public ScrumHalfPositionDecisionTunables SideFieldOpp22;
		    public ScrumHalfPositionDecisionTunables MidFieldOppHalf;
		    public ScrumHalfPositionDecisionTunables SideFieldOppHalf;

		    public ScrumHalfPositionDecisionTunables GetScrumHalTimeInMatchDecisionTunables(Player player)
		    {
			    ScrumHalfPositionDecisionTunables results = null;
			
			    // assume mid-field unless we find a case that it does not fit into
			    bool isMidField = Mathf.Abs(player.Position.x) <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().PitchCentral;
			    if (player.IsInOwn22() || player.IsInOwnEndZone())
			    {
				    if (isMidField)
				    {
					    results = MidFieldOwn22;
				    }
				    else
				    {
					    results = SideFieldOwn22;
				    }
			    }
			    else if (player.IsInOwnHalf())
			    {
				    if (isMidField)
				    {
					    results = MidFieldOwnHalf;
				    }
				    else
				    {
					    results = SideFieldOwnHalf;
				    }
			    }
			    else if (player.IsInMiddleOfPitch())
			    {
				    if (isMidField)
				    {
					    results = MidFieldOppHalf;
				    }
				    else
				    {
					    results = SideFieldOppHalf;
				    }
			    }
			    else if (player.IsInOpponent22())
			    {
				    if (isMidField)
				    {
					    results = MidFieldOpp22;
				    }
				    else
				    {
					    results = SideFieldOpp22;
				    }
			    }
			    else
			    {
				    results = MidFieldOwnHalf;
				    Debug.LogWarning("The current field position does not fit into one of the cases we have. Please see an SE about this error");
			    }
			    // return result
			    return results;
		    }
	    }
        #endregion // Scrum Half Formation Decision Tunables
    }
}
