/*
 * Event carrying the Player that holds the ball when it is fired.
 */
using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{
	public class BallHeld : Event
	{
		public Player Player { get; set; }
	}
}
