/*
 * Keeps one player's steering state and turns a wished move direction into one that bends around
 * what is in the way. UpdateMoveVectorForObstacles first passes the move through the shared
 * VipAvoidance, then feeds that result through the shared DynamicObstacles with this player's
 * avoidance flags, multiplying the two speed factors (0.8 and 0.5 give 0.4). Both shared objects
 * must be set, as the factory does, for those passes to run. The memory list is indexed like
 * DynamicObstacles' obstruction list, and GetPlayerWarpPosition separately predicts a position
 * pushed out of goalposts and overlapping players.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// Performs pathfinding for a single player; holds a reference to that player and the memory of his avoidance
	/// of various players individually.
	/// </summary>
	public class PlayerPathfinder
	{

		/// <summary>
		/// Remembers, for one obstacle, a direction used while passing it (avoidance) or while
		/// leaving it (exit); each direction setter sets its own flag and clears the other.
		/// </summary>
		public class PlayerObstacleData
		{
			private bool avoidanceSet;
			private float avoidanceDirection;
			private bool exitSet;
			private float exitDirection;

			public PlayerObstacleData()
			{
			}

			public void Reset()
			{
				this.avoidanceSet = false;
				this.avoidanceDirection = 0.0f;
				this.exitSet = false;
				this.exitDirection = 0.0f;
			}

			public bool AvoidanceSet
			{
				get { return this.avoidanceSet; }
				set { this.avoidanceSet = value; }
			}

			public float AvoidanceDirection
			{
				get { return this.avoidanceDirection; }
				set { this.avoidanceSet = true; this.exitSet = false; this.avoidanceDirection = value; }
			}

			public bool ExitSet
			{
				get { return this.exitSet; }
				set { this.exitSet = value; }
			}

			public float ExitDirection
			{
				get { return this.exitDirection; }
				set { this.avoidanceSet = false; this.exitSet = true; this.exitDirection = value; }
			}
		}

		private Player player;
		private DynamicObstacles obstacles;
		private VipAvoidance vipAvoidance;
		/// <summary>
		/// One record per obstruction slot; the constructor fills all 56 slots up front, so
		/// DynamicObstacles can index by slot without adding entries.
		/// </summary>
		private List<PlayerObstacleData> obstacleAvoidance;
		/// <summary>
		/// Filled by DynamicObstacles.PopulateOpponentMemory with records that other players'
		/// pathfinders keep about this player's slot, so the entries belong to those pathfinders.
		/// </summary>
		private List<PlayerObstacleData> opponentAvoidance;
		private bool allowWarping = true;
		/// <summary>
		/// Every bit starts set, so all obstacle kinds are avoided until SetAvoidance narrows it.
		/// </summary>
		private int avoidanceFlags = DynamicObstacles.AvoidanceAllBits;

		public PlayerPathfinder(Player newPlayer)
		{
			this.NormalizeMoveOutput = true;
			this.player = newPlayer;
			this.obstacleAvoidance = new List<PlayerObstacleData>(DynamicObstacles.ExpectedMaxObstacles);
			for (int index = 0; index < DynamicObstacles.ExpectedMaxObstacles; index++)
			{
				this.obstacleAvoidance.Add(new PlayerObstacleData());
			}
			this.opponentAvoidance = new List<PlayerObstacleData>(DynamicObstacles.ExpectedMaxObstacles);
		}

		public bool NormalizeMoveOutput
		{
			get;
			set;
		}

		public Player PlayerObject
		{
			get { return this.player; }
		}

		/// <summary>
		/// DynamicObstacles reads this both with its loop index and with the asking player's own
		/// obstruction index.
		/// </summary>
		public PlayerObstacleData this[int index]
		{
			get { return this.obstacleAvoidance[index]; }
		}

		public List<PlayerObstacleData> OpponentView
		{
			get { return this.opponentAvoidance; }
		}

		public void ResetMemory()
		{
			for (int index = 0; index < this.obstacleAvoidance.Count; index++)
			{
				this.obstacleAvoidance[index].Reset();
			}
		}

		public void SetAvoidance(bool teammates, bool opponents, bool props, bool formations)
		{
			// The props switch sets both the generic and goalpost bits. Example:
			// SetAvoidance(true, false, true, false) gives 1 | 4 | 8 = 13.
			this.avoidanceFlags = (teammates ? DynamicObstacles.TeammateAvoidanceBit : 0)
				| (opponents ? DynamicObstacles.OpponentAvoidanceBit : 0)
				| (props ? DynamicObstacles.GenericAvoidanceBit : 0)
				| (props ? DynamicObstacles.GoalpostAvoidanceBit : 0)
				| (formations ? DynamicObstacles.FormationAvoidanceBit : 0);
		}

		public void SetPlayer(Player newPlayer)
		{
			this.player = newPlayer;
		}

		public void SetObstacles(DynamicObstacles newObstacles)
		{
			this.obstacles = newObstacles;
		}

		public void SetVipAvoidance(VipAvoidance newVip)
		{
			this.vipAvoidance = newVip;
		}

		public void OnGameplayReset()
		{
			if (this.obstacles == null)
			{
				return;
			}

			// PopulateOpponentMemory returns before clearing the view when this player has no
			// player obstruction, so the old view then stays.
			this.ResetMemory();
			this.obstacles.PopulateOpponentMemory(this);
		}

		public void OnDestroy()
		{
			if (this.obstacleAvoidance != null)
			{
				this.obstacleAvoidance.Clear();
			}
			this.obstacleAvoidance = null;
			if (this.opponentAvoidance != null)
			{
				this.opponentAvoidance.Clear();
			}
			this.opponentAvoidance = null;
			this.player = null;
			this.obstacles = null;
			this.vipAvoidance = null;
		}

		public void UpdateMoveVectorForObstacles(Vector3 moveVector, out Vector3 newMoveVector, out float relativeSpeed)
		{
			newMoveVector = moveVector;
			relativeSpeed = 1.0f;
			if (this.vipAvoidance != null)
			{
				float individualSpeed = 1.0f;
				this.vipAvoidance.AdjustPlayerMoveVector(player, newMoveVector, out newMoveVector, out individualSpeed);
				relativeSpeed *= individualSpeed;
			}
			if (this.obstacles != null)
			{
				float individualSpeed = 1.0f;
				this.obstacles.AdjustPlayerMoveVector(player, newMoveVector, avoidanceFlags, out newMoveVector, out individualSpeed);
				relativeSpeed *= individualSpeed;
			}
			if (this.NormalizeMoveOutput)
			{
				newMoveVector = newMoveVector.normalized;
			}
		}

		protected bool WarpPlayerForPlayer(Player player, Player otherPlayer, float warpDistance, ref Vector3 playerPosition)
		{
			bool warped = false;
			float dist = Vector3.Distance(otherPlayer.Position, playerPosition);
			// The reference check skips the player himself, who appears in his own team's list; a
			// gap within 0.0001 of warpDistance counts as clear.
			if (!object.ReferenceEquals(otherPlayer, player) && dist < warpDistance - 0.0001f)
			{
				// Only the player with the lower or equal priority value moves, unless the other
				// can't warp, in which case this player yields.
				if (player.MovementLogic.PathFindingPriority <= otherPlayer.MovementLogic.PathFindingPriority || !PlayerPathfinder.CanPlayerWarp(otherPlayer))
				{
					// Pushes along the line from the other player until the gap equals
					// warpDistance: with warpDistance 1 and dist 0.4 the position moves 0.6
					// further away.
					float addend = warpDistance - dist;
					Vector3 unitPush = playerPosition - otherPlayer.Position;
					playerPosition = playerPosition + unitPush.normalized * addend;
					warped = true;
				}
			}
			return warped;
		}

		public static bool CanPlayerWarp(Player inputPlayer)
		{
			// Needs pathfinding on, speed above 0.1, the player on the field and neither tackling
			// nor being tackled, and no ruck, maul or scrum state or pending join.
			if (inputPlayer.MovementLogic.PathFindingEnabled && inputPlayer.MovementLogic.TotalSpeed > 0.1f && DynamicObstacles.CanUseAvoidance(inputPlayer) && !DynamicObstacles.IsPlayerStateInFormation(inputPlayer))
			{
				return true;
			}
			return false;
		}

		// This will be used to rebound a player out of an opponent's memory, once we reenable opponent memory.
		public void PlayerLateUpdate(float deltaTime)
		{
		}

		// This little piece of math predicts where a player will be after warping them out of other
		// players, upon the assumption that the player has no backward velocity.
		public Vector3 GetPlayerWarpPosition(Vector3 startingPosition)
		{
			bool warped = false;

			Vector3 playerPosition = startingPosition;
			float playerFormationConnectionRadius = 0.0f;

			if (PathfindingTunables.Exists())
			{
				// Tunables overwrite the warp switch on each call; without them the last value
				// stays and the player warp radius remains 0, so the player checks push nothing.
				this.allowWarping = PathfindingTunables.GetInstance().ObstacleAvoidanceAllowWarping;
				playerFormationConnectionRadius = PathfindingTunables.GetInstance().PlayerWarpRadius;
			}
			if (this.allowWarping)
			{
				if (player.MovementLogic.LevelOfPathfinding != MovementLogic.PathfindingLevel.None)
				{
					// First, warp out of goalposts, because these are invariant.
					for (int index = 0; index < 4; index++)
					{
						// toPlayer points from the player to the post, so subtracting its unit
						// vector from the post places the player on the post's circle, on his own
						// side. Example: post at origin, radius 1, player at (0.5,0,0) ends at
						// (1,0,0).
						Vector3 toPlayer = FieldConstants.Structures.GoalPostObstructions[index].Position - playerPosition;
						float playerGoalpostConnectionRadius = FieldConstants.Structures.GoalPostObstructions[index].GetWarpRadius();
						float dist = Extensions.DistXZ(playerPosition, FieldConstants.Structures.GoalPostObstructions[index].Position);
						if (dist < playerGoalpostConnectionRadius)
						{
							playerPosition = FieldConstants.Structures.GoalPostObstructions[index].Position - toPlayer.normalized * playerGoalpostConnectionRadius;
							warped = true;
						}
					}
				}

				// Player pushes start from the position already moved off the goalposts, and each
				// push feeds the next check in team order.
				if (PlayerPathfinder.CanPlayerWarp(player))
				{
					// Next, warp us out of any overlapping players (except, of course, ourselves.)
					if (player.MovementLogic.LevelOfPathfinding == MovementLogic.PathfindingLevel.AvoidTeammates || player.MovementLogic.LevelOfPathfinding == MovementLogic.PathfindingLevel.AvoidAll)
					{
						for (int playerIndex = 0; playerIndex < player.Team.Players.Length; playerIndex++)
						{
							Player otherPlayer = player.Team.Players[playerIndex];
							warped |= WarpPlayerForPlayer(player, otherPlayer, playerFormationConnectionRadius, ref playerPosition);
						}
					}
					if (player.MovementLogic.LevelOfPathfinding == MovementLogic.PathfindingLevel.AvoidOpponents || player.MovementLogic.LevelOfPathfinding == MovementLogic.PathfindingLevel.AvoidAll)
					{
						for (int playerIndex = 0; playerIndex < player.Team.OtherTeam.Players.Length; playerIndex++)
						{
							Player otherPlayer = player.Team.OtherTeam.Players[playerIndex];
							warped |= WarpPlayerForPlayer(player, otherPlayer, playerFormationConnectionRadius, ref playerPosition);
						}
					}
				}
			}
			if (warped)
			{
				return playerPosition;
			}
			return startingPosition;
		}

		/// <summary>
		/// Calls to these debug hooks are compiled out unless PLAYER_PATHFINDING_DRAW_DEBUG is
		/// defined where they are called.
		/// </summary>
		[Conditional("PLAYER_PATHFINDING_DRAW_DEBUG")]
		private void RecordVector0(Vector3 input)
		{
		}

		[Conditional("PLAYER_PATHFINDING_DRAW_DEBUG")]
		private void RecordVector1(Vector3 input)
		{
		}

		[Conditional("PLAYER_PATHFINDING_DRAW_DEBUG")]
		private void RecordVector2(Vector3 input)
		{
		}

		[Conditional("PLAYER_PATHFINDING_DRAW_DEBUG")]
		public void DrawDebugInfo()
		{
		}
	}

}
