/*
 * Event carrying the ID of the player leaving the scrum.
 */
using UnityEngine;

namespace PELRILOR.Rugby.GameEvents
{
	public class PlayerLeavingScrum : Event
	{
        public int PlayerID { get; set; }
	}
}
