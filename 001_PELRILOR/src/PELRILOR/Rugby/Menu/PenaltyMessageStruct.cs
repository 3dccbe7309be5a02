/*
 * Holds one penalty award's data: awarded team, pop-up type, HUD side, and whether a penalty kick
 * is in range.
 */
using UnityEngine;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.Menu
{
    public class PenaltyMessageStruct
    {
        public Gameplay.Team AwardedTeam { get; set; }

        public PenaltyChoiceViewController.PenaltyPopUpType PopUpType { get; set; }

        public GameHudViewController.Side Side { get; set; }

        public bool IsInRangeForPenaltyKick { get; set; }
    }
}
