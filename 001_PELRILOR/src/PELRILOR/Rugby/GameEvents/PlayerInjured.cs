/*
 * Event carrying the injured Player and the kind of injury suffered.
 */
using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{
	public class PlayerInjured : Event
	{
        public Player InjuredPlayer { get; set; }
        public Player.PlayerInjuryTypes InjuryType { get; set; }
	}
}
