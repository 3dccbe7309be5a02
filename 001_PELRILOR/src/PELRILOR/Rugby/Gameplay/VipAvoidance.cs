/*
 * Steers players sideways out of the path ahead of fast-moving ball carriers and human players.
 * UpdateVips reloads ranges from the tunables, frees all five slots and refills them from the home
 * then away team, so Initialize must have created the slots first. AdjustPlayerMoveVector then
 * checks each filled slot against a player who is a teammate of that VIP, using AdjustPlayerForVip
 * with either the ball-carrier or the human ranges.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	public class VipAvoidance
	{
		public enum Importance
		{
			Unused,
			Generic,
			GenericHuman,
			BallCarrier,
			Maximum,
		}

		/// <summary>
		/// AddVip returns null once all five slots are taken, so later carriers and humans are
		/// dropped for that update.
		/// </summary>
		public const int MaximumVips = 5;

		public class ImportantPerson
		{
			public Vector3 Position;
			public Vector3 Heading;
			public float Speed;
			public Importance Importance;
			public Player PlayerReference;

			public ImportantPerson()
			{
			}

			public void OnDestroy()
			{
				this.PlayerReference = null;
			}
		}

		private ImportantPerson[] ImportantPeople;
		/// <summary>
		/// These defaults stay in force until PathfindingTunables exists.
		/// </summary>
		private float BallCarrierFarDodgeRange = 5.0f;
		private float BallCarrierNearOrthoRange = 1.0f;
		private float BallCarrierFarOrthoRange = 3.0f;
		private float HumanFarDodgeRange = 5.0f;
		private float HumanNearOrthoRange = 1.0f;
		private float HumanFarOrthoRange = 3.0f;
		private float InterpolateRange = 1.0f;
		private float VipSpeedThreshold = 1.0f;
		private bool BallCarrierEnabled = true;
		private bool HumanEnabled = true;

		public VipAvoidance()
		{
		}

		public void Initialize()
		{
			// Clearing first lets Initialize run again without keeping old slots or player
			// references.
			this.OnDestroy();
			this.ImportantPeople = new ImportantPerson[MaximumVips];
			for (int index = 0; index < this.ImportantPeople.Length; index++)
			{
				this.ImportantPeople[index] = new ImportantPerson();
			}
		}

		public void OnDestroy()
		{
			if (this.ImportantPeople != null)
			{
				for (int index = 0; index < this.ImportantPeople.Length; index++)
				{
					this.ImportantPeople[index].OnDestroy();
					this.ImportantPeople[index] = null;
				}
				this.ImportantPeople = null;
			}
		}

		public void UpdateVips()
		{
			if (!RugbyGame.Exists() || object.ReferenceEquals(RugbyGame.GetInstance().Referee, null))
			{
				return;
			}

			this.UpdateForTunables();
			this.ResetVips();
			this.DetermineTeamVips(RugbyGame.GetInstance().Referee.HomeTeam);
			this.DetermineTeamVips(RugbyGame.GetInstance().Referee.AwayTeam);
		}

		public void UpdateForTunables()
		{
			if (PathfindingTunables.Exists())
			{
				this.BallCarrierFarDodgeRange = PathfindingTunables.GetInstance().VipBallCarrierDistance;
				this.BallCarrierNearOrthoRange = PathfindingTunables.GetInstance().VipBallCarrierNearOffset;
				this.BallCarrierFarOrthoRange = PathfindingTunables.GetInstance().VipBallCarrierFarOffset;
				this.HumanFarDodgeRange = PathfindingTunables.GetInstance().VipHumanDistance;
				this.HumanNearOrthoRange = PathfindingTunables.GetInstance().VipHumanNearOffset;
				this.HumanFarOrthoRange = PathfindingTunables.GetInstance().VipHumanFarOffset;
				this.BallCarrierEnabled = PathfindingTunables.GetInstance().VipBallCarrierEnabled;
				this.HumanEnabled = PathfindingTunables.GetInstance().VipHumanEnabled;
				this.VipSpeedThreshold = PathfindingTunables.GetInstance().VipSpeedThreshold;
				this.InterpolateRange = PathfindingTunables.GetInstance().VipInterpolateRange;
			}
		}

		public void DetermineTeamVips(Team team)
		{
			if (team == null || team.Players == null)
			{
				return;
			}
			for (int index = 0; index < team.Players.Length; index++)
			{
				Player player = team.Players[index];
				// A human holding the ball is recorded only as a ball carrier.
				if (player.HasBall)
				{
					this.AddVip(player, VipAvoidance.Importance.BallCarrier);
				}
				else if (player.IsHuman)
				{
					this.AddVip(player, VipAvoidance.Importance.GenericHuman);
				}
			}
		}

		public void ResetVips()
		{
			for (int index = 0; index < this.ImportantPeople.Length; index++)
			{
				ImportantPerson person = this.ImportantPeople[index];
				person.PlayerReference = null;
				// Only Importance marks a slot free; the old position, heading and speed stay
				// until AddVip overwrites them.
				person.Importance = VipAvoidance.Importance.Unused;
			}
		}

		public ImportantPerson AddVip(Player player, Importance importance)
		{
			for (int index = 0; index < this.ImportantPeople.Length; index++)
			{
				ImportantPerson person = this.ImportantPeople[index];
				if (person.Importance == VipAvoidance.Importance.Unused)
				{
					person.PlayerReference = player;
					person.Importance = importance;
					person.Position = player.Position;
					person.Speed = player.MovementLogic.TotalSpeed;
					// The unit heading lets the forward part of the offset read in position units.
					person.Heading = player.MovementLogic.MoveVector.normalized;
					return person;
				}
			}
			return null;
		}

		public void AdjustPlayerForVip(Player player, ImportantPerson person, Vector3 moveVector, float FarDodgeRange, float NearOrthoRange, float FarOrthoRange, out Vector3 newMoveVector, out float relativeSpeed)
		{
			relativeSpeed = 1.0f;
			newMoveVector = moveVector;
			// A VIP slower than the threshold causes no dodge at all.
			if (person.Speed < this.VipSpeedThreshold)
			{
				return;
			}

			Vector3 fromVIP = player.Position - person.Position;
			Vector3 VIPhead = person.Heading;

			// The offset from the VIP is split into a part along his heading and a sideways
			// remainder; a negative forward part means the player is behind him and is left alone.
			float forwardDistance = Util.VectorComponent(fromVIP, VIPhead);
			if (forwardDistance < 0.0f)
			{
				return;
			}
			Vector3 orthogonalPoint = Util.VectorOrthogonalProjection(fromVIP, VIPhead);
			float orthogonalDistance = orthogonalPoint.magnitude;
			if (forwardDistance > FarDodgeRange)
			{
				return;
			}

			// The allowed sideways gap widens from the near to the far offset across the dodge
			// range. Example: range 5, offsets 1 and 3, a player 2.5 ahead gives limit 2; with
			// InterpolateRange 1, a player more than 3 to the side is left alone.
			float orthogonalLimit = Mathf.Lerp(NearOrthoRange, FarOrthoRange, forwardDistance / FarDodgeRange);
			if (orthogonalDistance > orthogonalLimit + this.InterpolateRange)
			{
				return;
			}

			if (orthogonalDistance < orthogonalLimit || this.InterpolateRange < 0.0001f)
			{
				// Inside the limit the player runs straight out sideways at full speed; a
				// near-zero InterpolateRange also lands here.
				newMoveVector = orthogonalPoint.normalized;
				return;
			}

			Vector3 unitVector = orthogonalPoint.normalized;
			//Interpolate between at the orthogonalLimit and at orthogonalLimit + InterpolateRange
			float Interpolant = (orthogonalDistance - orthogonalLimit) / this.InterpolateRange;
			// Between the limit and limit plus InterpolateRange the move blends from sideways to
			// the wish. At 2.5 to the side the interpolant is 0.5; two unit vectors at right
			// angles then blend to length about 0.71, which becomes relativeSpeed before the
			// vector is normalized.
			newMoveVector = Vector3.Lerp(unitVector, moveVector, Interpolant);
			relativeSpeed = newMoveVector.magnitude;
			if (relativeSpeed > 0.0001f)
			{
				newMoveVector = newMoveVector / relativeSpeed;
			}
			else
			{
				newMoveVector = moveVector;
			}
		}

		public static bool ShouldUseVipAvoidance(Player player, ImportantPerson person, bool inFormation)
		{
			// Only teammates of the VIP with pathfinding on, a priority value of 0 or less and no
			// formation state make way.
			if (player.MovementLogic.PathFindingEnabled && player.MovementLogic.PathFindingPriority <= 0 && !inFormation && Player.AreTeammates(person.PlayerReference, player))
			{
				return true;
			}
			return false;
		}

		public void AdjustPlayerMoveVector(Player player, Vector3 moveVector, out Vector3 newMoveVector, out float relativeSpeed)
		{
			relativeSpeed = 1.0f;
			newMoveVector = moveVector;
			if (object.ReferenceEquals(player, null))
			{
				return;
			}

			bool inFormation = DynamicObstacles.IsPlayerStateInFormation(player);
			for (int index = 0; index < this.ImportantPeople.Length; index++)
			{
				ImportantPerson person = this.ImportantPeople[index];
				if (person.Importance == VipAvoidance.Importance.BallCarrier && this.BallCarrierEnabled && ShouldUseVipAvoidance(player, person, inFormation))
				{
					// Each call starts again from the original moveVector and overwrites both
					// outputs. The last matching ball carrier therefore decides that result, and a
					// human that changes the move replaces it, as humans are checked after ball carriers.
					this.AdjustPlayerForVip(player, person, moveVector, this.BallCarrierFarDodgeRange, this.BallCarrierNearOrthoRange, this.BallCarrierFarOrthoRange, out newMoveVector, out relativeSpeed);
				}
			}
			for (int index = 0; index < this.ImportantPeople.Length; index++)
			{
				ImportantPerson person = this.ImportantPeople[index];
				if (person.Importance == VipAvoidance.Importance.GenericHuman && this.HumanEnabled && ShouldUseVipAvoidance(player, person, inFormation))
				{
					Vector3 humanMoveVector;
					float humanRelativeSpeed;
					this.AdjustPlayerForVip(player, person, moveVector, this.HumanFarDodgeRange, this.HumanNearOrthoRange, this.HumanFarOrthoRange, out humanMoveVector, out humanRelativeSpeed);
					// Unity's Vector3 inequality is tolerant, so a change below about 1e-5 counts
					// as none and the earlier result is kept.
					if (humanMoveVector != moveVector || humanRelativeSpeed != 1.0f)
					{
						newMoveVector = humanMoveVector;
						relativeSpeed = humanRelativeSpeed;
					}
				}
			}
		}
	}
}
