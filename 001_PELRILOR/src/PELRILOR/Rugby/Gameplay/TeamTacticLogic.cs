using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// A team's decision, made once per ruck, maul or scrum it wins, whether to run a set play from
	/// it. The play is a kicking play: the scrum half passes to the fly half standing in the kicking
	/// line (ScrumHalfLogic.ExecuteKickingPlay). The team resets both flags at each formation.
	/// </summary>
	public class TeamTacticLogic
	{
		private Team team;

		/// <summary>
		/// The decision has been made for this formation; the computer's scrum half waits for it.
		/// </summary>
		public bool HasDecidedOnTactic { get; set; }

		/// <summary>
		/// A set play is under way; the scrum half's own decision waits until it ends.
		/// </summary>
		public bool PlayChosen { get; set; }

		public TeamTacticLogic(Team team)
		{
			this.team = team;
		}

		public void OnDestroy()
		{
			team = null;
		}

		/// <summary>
		/// A computer side calls the kicking play with the chance the attack tunables give a drop
		/// goal (only in the opposition half) plus a kick for touch, for its field position, the
		/// match minute and the score. It then takes the kicking line and its scrum half starts the
		/// play. Returns whether a play was chosen; a human side chooses its own.
		/// </summary>
		public bool ChooseTacticPlay()
		{
			HasDecidedOnTactic = true;
			PlayChosen = false;
			if (team.IsHumanControlled)
			{
				return false;
			}

			Team.FieldPosition position = team.GetCurrentFieldPosition();
			float minutes = team.Referee.MatchClock.TotalMinutes;
			AttackTacticChoiceTunables tunables = TunablesManager.GetInstance().GetAttackTacticChoiceTunables(team);
			float chance = GetKickForTouchChance(tunables.GetKickForTouchChoice(position, minutes));
			if (position == Team.FieldPosition.Opponent22 || position == Team.FieldPosition.OpponentHalf)
			{
				chance += GetDropGoalChance(tunables.GetDropGoalChoice(position, minutes));
			}
			if (Random.value >= chance)
			{
				return false;
			}

			team.OffenseTactic = Team.OffensiveTactic.Kick;
			PlayChosen = true;
			Player scrumHalf = team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
			scrumHalf.ClearActions();
			scrumHalf.SetAction(new PlayerAction(scrumHalf.ScrumHalfLogic.ExecuteKickingPlay(), plyr => plyr.ScrumHalfLogic.FinalizeSetPlay()));
			scrumHalf.BehaviourLogic.WaitForActionsToFinish = true;
			return true;
		}

		/// <summary>
		/// A drop goal is only weighed when the score is within a close band either way.
		/// </summary>
		private float GetDropGoalChance(AttackTacticChoiceTunables.DropGoalChoiceTunables choice)
		{
			if (team.IsWinningClose()) return choice.WinningClose;
			if (team.IsWinningTight()) return choice.WinningTight;
			if (team.IsLosingClose()) return choice.LosingClose;
			if (team.IsLosingTight()) return choice.LosingTight;
			return 0f;
		}

		private float GetKickForTouchChance(AttackTacticChoiceTunables.KickForTouchChoiceTunables choice)
		{
			if (team.IsWinningHigh()) return choice.WinningLarge;
			if (team.IsWinningMedium()) return choice.WinningMedium;
			if (team.IsWinningClose()) return choice.WinningClose;
			if (team.IsWinningTight()) return choice.WinningTight;
			if (team.IsLosingHigh()) return choice.LosingLarge;
			if (team.IsLosingMedium()) return choice.LosingMedium;
			if (team.IsLosingClose()) return choice.LosingClose;
			if (team.IsLosingTight()) return choice.LosingTight;
			return 0f;
		}
	}
}
