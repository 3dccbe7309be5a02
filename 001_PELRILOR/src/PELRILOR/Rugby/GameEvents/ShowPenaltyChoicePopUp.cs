/*
 * Event requesting a penalty choice pop-up of a given type, for the awarded team and kick range.
 */
namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Gameplay;
    public class ShowPenaltyChoicePopUp : Event
	{
		public Rugby.Menu.PenaltyChoiceViewController.PenaltyPopUpType PopUpType;

        public Team AwardedTeam { get; set; }
        public bool IsInRangeForPenaltyKick { get; set; }
	}
}
