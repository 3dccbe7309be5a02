/*
 * Event pairing a rules-manager infringement state with the offending player's ID.
 */
using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{
    public class PlayerInfringement : Event
	{
        public RulesManager.InfringementState Infringement { get; set; }
		public int PlayerID { get; set; }
	}
}
