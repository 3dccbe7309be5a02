/*
 * Event naming the Player that should release the ball, for subscribers.
 */
using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{
	public class ShouldReleaseBall : Event
	{
		public Player Player { get; set; }
	}
}
