/*
 * Rules manager for practice mode. Initialize builds new helper instances, using
 * PracticeOutOfBoundsHelper for out-of-bounds checks, and subscribes to maul-end and quick-penalty
 * events.
 */
using UnityEngine;

using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Gameplay
{
	public class PracticeRulesManager : RulesManager
	{
		public PracticeRulesManager () : base ()
		{
		}

		private PracticeReferee practiceRef
		{
			get { return RugbyGame.GetInstance().PracticeReferee; }
		}

		/// <summary>
		/// base.Initialize is not called, so the helpers and event listeners are all set up here
		/// instead.
		/// </summary>
		public override void Initialize ()
		{
			// Some helpers we can reuse from base.
			this.OffsideHelper = new OffsideHelper();
			this.KnockOnHelper = new KnockOnHelper();
			this.ForwardPassHelper = new ForwardPassHelper();

			// But some we want to use practice-specific types of.
			this.OutOfBoundsHelper = new PracticeOutOfBoundsHelper();
			this.MarkHelper = new MarkHelper();

            this.IllegalKickoffHelper = new IllegalKickoffHelper();

			GameEventManager.Instance.AddEventListener<MaulEnded> (OnMaulEnded);
			GameEventManager.Instance.AddEventListener<QuickPenaltyTaken> (OnQuickPenaltyTaken);
		}

		/// <summary>
		/// Adds nothing to the base per-frame update.
		/// </summary>
		public override void Update ()
		{
			base.Update ();
		}
	}
}
