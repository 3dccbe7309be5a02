/*
 * Event carrying the Player who touched the ball down and its world position.
 */
using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{
	public class BallTouchedDown : Event
	{
		public Player Player { get; set; }
        public Vector3 Position { get; set; }
	}
}
