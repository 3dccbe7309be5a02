using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// One side's part in a set piece: the slots its players bind to, its formation indicator, and
	/// for the pushing formations (scrum and maul) its push, stamina and the computer's tactic.
	/// </summary>
	public class FormationTeam
	{
		/// <summary>
		/// How long a computer side keeps the tactic it drew before drawing again.
		/// </summary>
		private const float TacticDecisionTime = 0.5f;

		protected FormationPlayer[] formationPlayers;
		protected FormationIndicator formationIndicator;
		protected FormationType formationType = FormationType.None;

		protected float stamina;
		protected float aiTimer;
		protected float totalRotation;
		protected float moveToSweetSpotRate = 1.0f;
		/// <summary>
		/// The computer's push direction, turned toward the sweet spot a little every frame.
		/// </summary>
		protected Vector3 currentPush = Vector3.zero;

		private float pushChance = 1.0f;
		private FormationTactic tactic = FormationTactic.Push;
		private bool isDriving;

		public Team Team { get; private set; }

		public Referee Referee
		{
			get { return Team.Referee; }
		}

		/// <summary>
		/// The meter's power, 0 to 100, moving toward PushPowerTarget at the meter speed.
		/// </summary>
		public float PushPower { get; set; }
		public float PushPowerTarget { get; set; }
		public float NormalizedPushPower { get; set; }
		public float NormalizedPushPowerTarget { get; set; }

		/// <summary>
		/// Degrees between the push and the sweet spot. Negative means not pushing: -1 before the
		/// first push, -90 for an idle or wrong-way stick.
		/// </summary>
		public float PushAngle { get; set; }
		public FormationConstants.PushType PushType { get; protected set; }

		/// <summary>
		/// The bound players' summed power stat, and that sum floored and scaled to the pack's
		/// maximum.
		/// </summary>
		public float PushPowerStat { get; protected set; }
		public float PushPowerStatCapped { get; protected set; }

		/// <summary>
		/// 1 normally; above 1 while the side has momentum (an early hook, a start boost).
		/// </summary>
		public float TeamMomentum { get; protected set; }

		/// <summary>
		/// Spent while the side drives and recovered while it does not.
		/// </summary>
		public float DrivePower { get; protected set; }

		public float Stamina
		{
			get { return stamina; }
		}

		/// <summary>
		/// The power this side puts into the formation: the meter scaled by momentum, plus the drive
		/// left while driving.
		/// </summary>
		public float TotalPower
		{
			get { return PushPower * TeamMomentum + (isDriving ? DrivePower : 0.0f); }
		}

		public FormationTeam()
		{
			TeamMomentum = 1.0f;
		}

		public virtual void Init(Team team)
		{
			Team = team;

			GameObject indicatorObject = (GameObject)Object.Instantiate(team.Referee.FormationIndicatorPrefab);
			indicatorObject.name = GetType().Name + (team.Referee.IsHomeTeam(team) ? "Indicator(Home)" : "Indicator(Away)");
			formationIndicator = indicatorObject.GetComponent<FormationIndicator>();
			formationIndicator.Team = team;
		}

		public virtual void ReleaseResources()
		{
			if (formationIndicator != null)
			{
				Object.Destroy(formationIndicator.gameObject);
			}
			formationIndicator = null;

			if (formationPlayers != null)
			{
				for (int i = 0; i < formationPlayers.Length; i++)
				{
					formationPlayers[i].Reset();
				}
			}

			Team = null;
		}

		public void EnterFormation(FormationType type)
		{
			formationType = type;
			Team.FormationLocationRig.SetFormationType(type);
		}

		/// <summary>
		/// The slots keep their players, so players still leaving the formation find their slot.
		/// </summary>
		public void ExitFormation()
		{
			formationType = FormationType.None;
			Team.FormationLocationRig.SetFormationType(FormationType.None);
		}

		public FormationPlayer GetPlayerInFormation(Player player)
		{
			for (int i = 0; i < formationPlayers.Length; i++)
			{
				if (formationPlayers[i] != null && object.ReferenceEquals(formationPlayers[i].Player, player))
				{
					return formationPlayers[i];
				}
			}
			return null;
		}

		public void SetupFormationIndicator(PlayerIndicator.UserIdType idType, bool isActive)
		{
			formationIndicator.SetupFormationIndicator(idType, isActive);
		}

		public void ToggleFormationIndicator(bool enabled)
		{
			formationIndicator.SetEnabled(enabled);
		}

		/// <summary>
		/// A computer side that has not pushed yet starts from a random direction in the push
		/// plane, measured against the formation's sweet spot.
		/// </summary>
		public void SetRandomPush()
		{
			currentPush = new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f));
			PushAngle = Vector3.Angle(currentPush, GetSweetSpot());
		}

		/// <summary>
		/// The side on top keeps pushing; a side being beaten pushes less often the more momentum
		/// the other side has, saving its stamina.
		/// </summary>
		public void CalculateTacticChances(bool isWinning, float otherTeamMomentum)
		{
			pushChance = isWinning ? 1.0f : 1.0f / Mathf.Max(1.0f, otherTeamMomentum);
		}

		/// <summary>
		/// Draws a new tactic whenever the computer's decision timer has run out.
		/// </summary>
		public FormationTactic GetFormationTactic()
		{
			if (aiTimer <= 0.0f)
			{
				tactic = Random.value <= pushChance ? FormationTactic.Push : FormationTactic.Hold;
				aiTimer = TacticDecisionTime;
			}
			return tactic;
		}

		public void DriveFormation()
		{
			DrivePower = Mathf.Max(0.0f, DrivePower - Tunables.GetInstance().DrivePowerDecreaseRate * Team.deltaTime);
			isDriving = DrivePower > 0.0f;
		}

		public void DriveRecharge()
		{
			isDriving = false;
			DrivePower = Mathf.Min(Tunables.GetInstance().MaxDrivePower, DrivePower + Tunables.GetInstance().DrivePowerDecreaseRate * Team.deltaTime);
		}

		private Vector3 GetSweetSpot()
		{
			switch (formationType)
			{
				case FormationType.Scrum:
					return Scrum.GetInstance().GetScrumSweetSpot(Team);
				case FormationType.Maul:
					return Maul.GetInstance().GetMaulSweetSpot(Team);
				case FormationType.Ruck:
					return Ruck.GetInstance().GetRuckSweetSpot(Team);
			}
			return Vector3.forward;
		}
	}
}
