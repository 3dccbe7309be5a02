using System.Collections;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// One slot of a set-piece formation (scrum, maul or lineout): the player bound to it and the
	/// animations that take a player into and out of the slot.
	/// </summary>
	public class FormationPlayer
	{
		public FormationPlayer(int index, int enterAnimation, int idleAnimation, float idleEnterBlendTime, float crossFadeTime)
		{
			this.Index = index;
			this.EnterAnimation = enterAnimation;
			this.IdleAnimation = idleAnimation;
			this.IdleBlendTimeInEnter = idleEnterBlendTime;
			this.EnterBlendTime = crossFadeTime;
			this.Player = null;
		}

		public Player Player { get; set; }

		public int Index { get; set; }

		public int EnterAnimation { get; private set; }

		public int IdleAnimation { get; private set; }

		/// <summary>
		/// Normalized time of the enter animation at which it has blended into the idle.
		/// </summary>
		public float IdleBlendTimeInEnter { get; private set; }

		/// <summary>
		/// Cross-fade time into the enter animation.
		/// </summary>
		public float EnterBlendTime { get; private set; }

		/// <summary>
		/// Binds the player: the enter animation plays and the routine ends once the player idles in
		/// the slot, or as soon as something else takes the player out of the starting state.
		/// </summary>
		public virtual IEnumerator Enter(Player.PlayerState startingPlayerState)
		{
			Player.State = startingPlayerState;
			Player.Animator.CrossFadeNormalizedTransition(EnterAnimation, EnterBlendTime);

			// Yields once so the cross-fade has begun before IsInTransition is polled.
			yield return null;
			while (Player != null && Player.State == startingPlayerState && Player.Animator.IsInTransition(0))
			{
				yield return null;
			}

			while (Player != null && Player.State == startingPlayerState && !Player.Animator.IsInAnimState(IdleAnimation))
			{
				yield return null;
			}
		}

		/// <summary>
		/// Runs every frame while the player is bound. A plain slot has nothing to do; the maul
		/// slots drive their speed parameter here.
		/// </summary>
		public virtual void Update()
		{
		}

		/// <summary>
		/// Unbinds the player: movement goes back to the animation and the player is free for open
		/// play. The slot keeps the player until it is reset.
		/// </summary>
		public virtual IEnumerator Exit()
		{
			if (Player != null)
			{
				Player.Animator.Animator.applyRootMotion = true;
				Player.State = Player.PlayerState.Free;
			}
			yield break;
		}

		public void Reset()
		{
			this.Player = null;
		}
	}
}
