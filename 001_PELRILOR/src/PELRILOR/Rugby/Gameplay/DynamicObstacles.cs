using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{

	/// <summary>
	/// A central store of the game objects that represent obstacles to player pathfinding.  Talks back to
	/// the player when a player needs to be added or removed.
	/// </summary>
	public class DynamicObstacles
	{

		// These constants might become configurable.
		public const int TeammateAvoidanceBit = 1 << 0;
		public const int OpponentAvoidanceBit = 1 << 1;
		public const int GenericAvoidanceBit = 1 << 2;
		public const int GoalpostAvoidanceBit = 1 << 3;
		public const int FormationAvoidanceBit = 1 << 4;
		/// <summary>
		/// Sets the low 16 bits, so it includes all five avoidance bits above. PlayerPathfinder
		/// starts with this value.
		/// </summary>
		public const int AvoidanceAllBits = 0xffff;

		// The maximum number of goalpost structures to avoid
		public const int MaxStaticObstacles = 4;

		// The maximum number of unique players to avoid: 23 on each of two teams.
		public const int MaxUniquePlayers = 46;

		// The maximum number of formations to avoid simultaneously.
		public const int MaxSimultaneousFormations = 6;

		// At time of writing, the length of 46 + 4 + 6 = 56.
		// This arbitrary value is meant to reduce the cost of resizing arrays that store
		// the moving obstacles.
		public const int ExpectedMaxObstacles = MaxUniquePlayers + MaxStaticObstacles + MaxSimultaneousFormations;

		// The actual list of obstructions.  The first 46 - ish are the players, because I want to find
		// player obstructions quickly.  
		private List<Obstruction> obstructions;

		// Keeps track of obstructions that get updated each frame.  Formation updates use this
		// to avoid allocating objects every frame.
		private List<Obstruction> tempObstructions;
		private Obstruction tempObstructionObject;
		/// <summary>
		/// Index in obstructions where the away team's entries begin; secondTeamStart marks where
		/// the home team's begin. SubstitutePlayer adds a roster index to one of these.
		/// </summary>
		private int firstTeamStart;
		private int secondTeamStart;

		// Which elements of the game can work as obstacles; adjustable for debugging purposes
		public bool FormationsAreObstacles = true;
		/// <summary>
		/// Update overwrites the player, formation and goalpost flags from PathfindingTunables
		/// whenever that exists. It leaves GenericAreObstacles alone.
		/// </summary>
		public bool PlayersAreObstacles = true;
		public bool GenericAreObstacles = true;
		public bool GoalpostsAreObstacles = true;

		public DynamicObstacles()
		{
		}

		private Obstruction CreatePlayerObstruction(Player player)
		{
			// Player entries start in use. UpdatePlayers works InUse out again every frame from
			// whether the player is on the field.
			return new Obstruction() { Reference = player, ObstructionType = ObstructionObjectType.Player, InUse = true };
		}

		private Obstruction CreateFormationObstruction(int id)
		{
			// Formation slots start unused with fixed ids 0 to 5. ConfigureFormation turns a slot
			// on only when UpdateFormations finds a cluster for it.
			return new Obstruction() { ObstructionType = ObstructionObjectType.DynamicFormation, InUse = false, FormationId = id };
		}

		// Each of the players that exist in the game is an obstacle on the field, although some
		// are actively in use and others are not.
		public void CreatePlayerObstructions()
		{

			if (!RugbyGame.Exists())
			{
				return;
			}

			Referee referee = RugbyGame.GetInstance().Referee;
			if (referee == null)
			{
				return;
			}

			// Frees and nulls everything first, so calling this again rebuilds the list instead of
			// appending to it. The null checks below therefore always allocate.
			this.OnDestroy();

			if (this.obstructions == null)
			{
				this.obstructions = new List<Obstruction>(DynamicObstacles.ExpectedMaxObstacles);
			}
			if (this.tempObstructions == null)
			{
				this.tempObstructions = new List<Obstruction>(DynamicObstacles.ExpectedMaxObstacles);
			}
			if (this.tempObstructionObject == null)
			{
				this.tempObstructionObject = new Obstruction(Vector3.zero, 0.0f, ObstructionObjectType.DynamicFormation);
			}


			// With 23 players a side the layout is: away 0 to 22, home 23 to 45, formations 46 to
			// 51, then the goalposts. firstTeamStart is always 0 because the list is new.
			this.firstTeamStart = this.obstructions.Count;
			for (int index = 0; index < referee.AwayTeam.Players.Length; index++)
			{
				Player otherPlayer = referee.AwayTeam.Players[index];
				this.obstructions.Add(this.CreatePlayerObstruction(otherPlayer));
			}

			this.secondTeamStart = this.obstructions.Count;
			for (int index = 0; index < referee.HomeTeam.Players.Length; index++)
			{
				Player otherPlayer = referee.HomeTeam.Players[index];
				this.obstructions.Add(this.CreatePlayerObstruction(otherPlayer));
			}

			// The system only maintains 6 simultaneous scrum / maul / ruck formations.
			for (int formationId = 0; formationId < DynamicObstacles.MaxSimultaneousFormations; formationId++)
			{
				this.obstructions.Add(this.CreateFormationObstruction(formationId));
			}

			// The goalposts are static obstacles.
			for (int index = 0; index < FieldConstants.Structures.GoalPostObstructions.Length; index++)
			{
				// The FieldConstants goalpost objects themselves are added, so OnDestroy's
				// FreeResources reaches them as well.
				this.obstructions.Add(FieldConstants.Structures.GoalPostObstructions[index]);
			}
		}

		/// <summary>
		/// index is the player's slot in their own team's roster. It is offset below into that
		/// team's block, so the new player takes over that entry. Returns false, changing nothing,
		/// if the player already has an entry.
		/// </summary>
		public bool SubstitutePlayer(Player playerToAdd, int index)
		{
			if (CheckForExistingObstruction(playerToAdd))
			{
				return false;
			}

			// Home players were added after the away players, so their block starts at
			// secondTeamStart.
			int teamstart = playerToAdd.Team.IsHome ? this.secondTeamStart : this.firstTeamStart;
			int obstacleindex = index + teamstart;
			Obstruction playerObstruction = this.obstructions[obstacleindex];
			playerObstruction.Reference = playerToAdd;
			playerObstruction.InUse = true;
			return true;
		}

		/// <summary>
		/// Swaps the two entries' positions in the list; each entry keeps its Reference. Returns
		/// false, changing nothing, unless both players are found.
		/// </summary>
		public bool SwapPlayer(Player playerOne, Player playerTwo)
		{
			int index1 = this.FindObstructionIndex(playerOne);
			int index2 = this.FindObstructionIndex(playerTwo);
			if ((index1 < 0) || (index2 < 0))
			{
				return false;
			}

			Obstruction temp = this.obstructions[index2];
			this.obstructions[index2] = this.obstructions[index1];
			this.obstructions[index1] = temp;
			return true;
		}

		/// <summary>
		/// Clears the entry instead of removing it, so no other entry's index shifts and
		/// SubstitutePlayer can refill the slot. Returns true if the list was never built.
		/// </summary>
		public bool RemovePlayerObstruction(Player playerToRemove)
		{
			if (this.obstructions == null)
			{
				return true;
			}

			for (int index = 0; index < this.obstructions.Count; index++)
			{
				if (this.obstructions[index].Reference == playerToRemove)
				{
					this.obstructions[index].Reference = null;
					this.obstructions[index].InUse = false;
					return true;
				}
			}
			return false;
		}

		private bool CheckForExistingObstruction(Player playerToFind)
		{
			for (int otherIndex = 0; otherIndex < this.obstructions.Count; otherIndex++)
			{
				// The type test is false for a null entry, so null slots are skipped before
				// Reference is read.
				if (this.obstructions[otherIndex] is Obstruction && this.obstructions[otherIndex].Reference == playerToFind)
				{
					return true;
				}
			}
			return false;
		}

		private int FindObstructionIndex(Player playerToFind)
		{
			for (int otherIndex = 0; otherIndex < this.obstructions.Count; otherIndex++)
			{
				if (this.obstructions[otherIndex] is Obstruction && this.obstructions[otherIndex].Reference == playerToFind)
				{
					return otherIndex;
				}
			}
			return -1;
		}

		public void OnDestroy()
		{
			if (this.obstructions != null)
			{
				for (int index = 0; index < this.obstructions.Count; index++)
				{
					Obstruction it = this.obstructions[index];
					if (it != null)
					{
						it.FreeResources();
					}
				}
				this.obstructions.Clear();
			}
			this.obstructions = null;

			if (this.tempObstructions != null)
			{
				this.tempObstructions.Clear();
			}
			this.tempObstructions = null;

			if (this.tempObstructionObject != null)
			{
				this.tempObstructionObject.FreeResources();
			}
			this.tempObstructionObject = null;
		}

		protected bool IsPlayerInFormation(Player player)
		{
			if (player == null)
			{
				return false;
			}
			return DynamicObstacles.IsPlayerStateInFormation(player);
		}

		/// <summary>
		/// Players told to join a ruck or maul count as in formation before their state changes.
		/// </summary>
		public static bool IsPlayerStateInFormation(Player player)
		{
			// Please be warned: this is happening after a particular frame's update is finished, so if you have
			// code that changes player state, this will not get updated early enough.  Expectation is you have
			// a code change for player state, then do a pathfinding update (which happens late-ish in the game loop)
			// then mutate state, then do another pathfinding update.
			// Note:  It is very bad to rely on the player state for this; this is only done because any individual
			// player's logic will be responsible for commanding the player into or out of formation, so their
			// exit of formation behavior is all best handled together.
			if (player.ShouldJoinRuck || player.ShouldJoinMaul || player.State == Player.PlayerState.MaulPlayer || player.State == Player.PlayerState.RuckPlayer || player.State == Player.PlayerState.ScrumPlayer)
			{
				return true;
			}
			return false;
		}

		public static bool IsPlayerOnField(Player player)
		{
			if (player == null || player.IsRemovedFromField)
			{
				return false;
			}
			return true;
		}

		public static bool CanUseAvoidance(Player player)
		{
			// Players who are off the field, tackling or being tackled get no avoidance.
			if (!DynamicObstacles.IsPlayerOnField(player) || player.TackleLogic.IsTackling || player.TackleLogic.IsBeingTackled)
			{
				return false;
			}

			return true;
		}

		protected bool ShouldOpponentBeAvoided(Player player, Player opponent)
		{
			if (!DynamicObstacles.IsPlayerOnField(opponent))
			{
				// The player is off the field, and shouldn't avoid anything.
				return false;
			}

			if (player.State != Player.PlayerState.Free)
			{
				// The player is actively disconnected from the game, and shouldn't avoid anything.
				return false;
			}

			if (opponent.HasBall)
			{
				// This is a key pathfinding feature: if the opponent has the ball, then we shouldn't give him space to escape.
				return false;
			}

			if (player.HasBall)
			{
				// Another key pathfinding feature: if THIS player has the ball, we should BE the obstacle, so we shouldn't avoid them.
				return false;
			}

			return true;
		}

		/// <summary>
		/// Finds this pathfinder's player's obstruction index. It then gathers, from every player
		/// including this one, the PathFinding entry at that index: away team first, then home,
		/// matching the list order. Does nothing if the player has no entry or there is no referee.
		/// </summary>
		public void PopulateOpponentMemory(PlayerPathfinder pathFinding)
		{
			int obstructionindex = -1;
			for (int otherIndex = 0; otherIndex < this.obstructions.Count; otherIndex++)
			{
				Obstruction obstruction = this.obstructions[otherIndex];
				if (obstruction.GetObstructionType() == ObstructionObjectType.Player)
				{
					Player player = obstruction.Reference as Player;
					if (object.ReferenceEquals(pathFinding.PlayerObject, player))
					{
						obstructionindex = otherIndex;
						break;
					}
				}
			}
			if (obstructionindex < 0)
			{
				return;
			}

			Referee referee = RugbyGame.GetInstance().Referee;
			if (referee == null)
			{
				return;
			}

			// Cleared first so repeated gameplay resets do not grow the view.
			pathFinding.OpponentView.Clear();
			for (int index = 0; index < referee.AwayTeam.Players.Length; index++)
			{
				Player otherPlayer = referee.AwayTeam.Players[index];
				pathFinding.OpponentView.Add(otherPlayer.MovementLogic.PathFinding[obstructionindex]);
			}
			for (int index = 0; index < referee.HomeTeam.Players.Length; index++)
			{
				Player otherPlayer = referee.HomeTeam.Players[index];
				pathFinding.OpponentView.Add(otherPlayer.MovementLogic.PathFinding[obstructionindex]);
			}
		}

		/// <summary>
		/// Matches with Player.AreSame rather than reference equality. Returns null when no player
		/// entry matches.
		/// </summary>
		public Obstruction FindPlayerObstruction(Player player)
		{
			for (int index = 0; index < this.obstructions.Count; index++)
			{
				if (this.obstructions[index].GetObstructionType() == ObstructionObjectType.Player)
				{
					Obstruction it = this.obstructions[index];
					if (Player.AreSame(player, it.Reference as Player))
					{
						return it;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Entries for a null or removed player go unused. The rest copy position, move vector and
		/// speed, so avoidance reads this frame's values.
		/// </summary>
		private void UpdatePlayers()
		{
			for (int index = 0; index < this.obstructions.Count; index++)
			{
				Obstruction it = this.obstructions[index];
				if (it != null && it.GetObstructionType() == ObstructionObjectType.Player)
				{
					Player player = it.Reference as Player;
					if (player == null || player.IsRemovedFromField)
					{
						it.InUse = false;
					}
					else
					{
						it.InUse = true;
						it.Position = player.Position;
						it.MoveVector = player.MoveVector;
						it.ForwardSpeed = player.MovementLogic.TotalSpeed;
					}
				}
			}
		}

		private void UpdateFormations()
		{
			// Membership is rebuilt from scratch every Update. All player ids are cleared, then
			// clusters are grown into the formation slots in list order.
			for (int index = 0; index < this.obstructions.Count; index++)
			{
				Obstruction it = this.obstructions[index];
				if (it != null && it.GetObstructionType() == ObstructionObjectType.Player)
				{
					// In case the player isn't active this frame, set them to not be in formation.
					it.FormationId = -1;
				}
			}

			// Once one slot finds no cluster, no unassigned player has a neighbour within range,
			// so the remaining slots are switched off without searching. Clusters beyond the
			// available slots are not built.
			bool ran_out_of_formations = false;
			for (int index = 0; index < this.obstructions.Count; index++)
			{
				Obstruction formationObstruction = this.obstructions[index];

				// Scan for formations.
				if (formationObstruction != null && Pathfinder.IsFormationObstruction(formationObstruction.GetObstructionType()))
				{
					if (!ran_out_of_formations && this.PopulateFormationWithPlayers(formationObstruction, this.tempObstructions) > 0)
					{
						this.ConfigureFormation(formationObstruction, this.tempObstructions, null);
					}
					else
					{
						ran_out_of_formations = true;
						formationObstruction.InUse = false;
					}
				}
			}
		}

		/// <summary>
		/// Fits the formation to the axis-aligned box around its members. The centre is the box
		/// midpoint and the radius is half the box diagonal as given by MagXZ. Members at (0,0,0)
		/// and (3,0,4) give centre (1.5,0,2) and radius 2.5. Does nothing for an empty list.
		/// </summary>
		private void ConfigureFormation(Obstruction formation, List<Obstruction> tempList, Obstruction ignoreMe)
		{
			if (formation == null || tempList == null || tempList.Count == 0)
			{
				return;
			}

			Vector3 max = tempList[0].GetPosition();
			Vector3 min = tempList[0].GetPosition();
			for (int index = 1; index < tempList.Count; index++)
			{
				if (object.ReferenceEquals(ignoreMe, tempList[index]))
				{
					continue;
				}

				Vector3 position = tempList[index].GetPosition();
				max = Vector3.Max(max, position);
				min = Vector3.Min(min, position);
			}

			formation.Position = 0.5f * (max + min);
			formation.Radius = (max - min).MagXZ() / 2.0f;

			// The formation should be set up to avoid (nothing).
			formation.InUse = true;
			formation.ObstructionType = ObstructionObjectType.DynamicFormation;

		}

		private int GetPlayersInFormation(List<Obstruction> tempList, int formationId)
		{
			tempList.Clear();
			for (int index = 0; index < this.obstructions.Count; index++)
			{
				Obstruction obstruction = this.obstructions[index];
				if (obstruction != null && obstruction.IsValid() && obstruction.GetObstructionType() == ObstructionObjectType.Player && obstruction.FormationId == formationId)
				{
					tempList.Add(obstruction);
				}
			}
			return tempList.Count;
		}

		/// <summary>
		/// Grows a cluster from nearPlayer. Any free player closer than twice nearPlayer's warp
		/// radius to any member joins, compared as squared distances. A warp radius of 0.5 links
		/// players under 1.0 apart. Returns how many joined besides nearPlayer.
		/// </summary>
		private int BuildFormationNearPlayer(Obstruction formation, List<Obstruction> tempList, Obstruction nearPlayer)
		{
			int populatedBy = 0;
			float playerFormationConnectionMagnitudeSqr = 2.0f * nearPlayer.GetWarpRadius();
			playerFormationConnectionMagnitudeSqr *= playerFormationConnectionMagnitudeSqr;
			tempList.Clear();
			tempList.Add(nearPlayer);
			for (int index = 0; index < this.obstructions.Count; index++)
			{
				Obstruction otherPlayer = this.obstructions[index];
				if (otherPlayer != null && otherPlayer.IsValid() && !otherPlayer.InFormation() && otherPlayer.GetObstructionType() == ObstructionObjectType.Player)
				{
					bool otherPlayerTouchesFormation = false;
					bool otherPlayerIsInFormation = false;
					for (int tempListIndex = 0; tempListIndex < tempList.Count; tempListIndex++)
					{
						Obstruction obPlayer = tempList[tempListIndex];
						// Catches nearPlayer and players already added, so nobody joins twice.
						if (object.ReferenceEquals(obPlayer, otherPlayer))
						{
							otherPlayerIsInFormation = true;
							break;
						}
						float distSqr = Extensions.DistXZSqr(obPlayer.GetPosition(), otherPlayer.GetPosition());
						if (distSqr < playerFormationConnectionMagnitudeSqr)
						{
							otherPlayerTouchesFormation = true;
						}
					}
					if (otherPlayerTouchesFormation && !otherPlayerIsInFormation)
					{
						populatedBy++;
						// Each join restarts the scan at 0 after the loop increment, so players
						// earlier in the list can link through the newcomer.
						index = -1;
						tempList.Add(otherPlayer);
						otherPlayer.FormationId = formation.FormationId;
					}
				}
			}
			if (populatedBy > 0)
			{
				// A player with no neighbours gets no formation id.
				nearPlayer.FormationId = formation.FormationId;
			}
			return populatedBy;
		}

		/// <summary>
		/// Seeds from each free player in list order and stops at the first that forms a cluster.
		/// Returns 0 when none does.
		/// </summary>
		private int PopulateFormationWithPlayers(Obstruction formation, List<Obstruction> tempList)
		{
			int populatedBy = 0;
			for (int index = 0; index < this.obstructions.Count; index++)
			{
				Obstruction player = this.obstructions[index];
				if (player != null && player.IsValid() && !player.InFormation() && player.GetObstructionType() == ObstructionObjectType.Player)
				{
					populatedBy = this.BuildFormationNearPlayer(formation, tempList, player);
					if (populatedBy > 0)
					{
						break;
					}
				}
			}
			return populatedBy;
		}

		/// <summary>
		/// Bends the player's move around every obstruction in use that avoidanceFlags and the
		/// switches above let him avoid: team-mates, opponents he should avoid, formations he is
		/// not in, goalposts and other obstacles. Each one adjusts the move already adjusted, with
		/// his memory of which side he passes it on and, for a player, that player's memory of
		/// him; the speed factors combine as Pathfinder.CombineRelativeSpeed does.
		/// </summary>
		public void AdjustPlayerMoveVector(Player player, Vector3 moveVector, int avoidanceFlags, out Vector3 newMoveVector, out float relativeSpeed)
		{
			newMoveVector = moveVector;
			relativeSpeed = 1.0f;
			if (this.obstructions == null || !DynamicObstacles.CanUseAvoidance(player) || moveVector.sqrMagnitude < 0.0001f)
			{
				return;
			}

			PlayerPathfinder pathFinding = player.MovementLogic.PathFinding;
			int ownIndex = this.FindObstructionIndex(player);
			int ownFormation = ownIndex >= 0 ? this.obstructions[ownIndex].FormationId : Obstruction.InvalidFormation;
			Vector3 finish = player.MovementLogic.Target;
			bool ignoreFinish = !player.MovementLogic.StopAtTarget;
			for (int index = 0; index < this.obstructions.Count; index++)
			{
				Obstruction it = this.obstructions[index];
				if (it == null || !it.InUse || index == ownIndex)
				{
					continue;
				}

				int avoidanceBit;
				PlayerPathfinder.PlayerObstacleData otherMemory = null;
				switch (it.GetObstructionType())
				{
					case ObstructionObjectType.Player:
						Player other = it.Reference as Player;
						if (!this.PlayersAreObstacles || other == null)
						{
							continue;
						}
						bool teammate = Player.AreTeammates(player, other);
						if (!teammate && !this.ShouldOpponentBeAvoided(player, other))
						{
							continue;
						}
						avoidanceBit = teammate ? DynamicObstacles.TeammateAvoidanceBit : DynamicObstacles.OpponentAvoidanceBit;
						if (ownIndex >= 0 && other.MovementLogic.PathFinding != null)
						{
							otherMemory = other.MovementLogic.PathFinding[ownIndex];
						}
						break;
					case ObstructionObjectType.Goalpost:
						if (!this.GoalpostsAreObstacles)
						{
							continue;
						}
						avoidanceBit = DynamicObstacles.GoalpostAvoidanceBit;
						break;
					case ObstructionObjectType.Generic:
						if (!this.GenericAreObstacles)
						{
							continue;
						}
						avoidanceBit = DynamicObstacles.GenericAvoidanceBit;
						break;
					default:
						if (!this.FormationsAreObstacles || (ownFormation != Obstruction.InvalidFormation && it.FormationId == ownFormation))
						{
							continue;
						}
						avoidanceBit = DynamicObstacles.FormationAvoidanceBit;
						break;
				}
				if ((avoidanceFlags & avoidanceBit) == 0)
				{
					continue;
				}

				PlayerPathfinder.PlayerObstacleData memory = pathFinding != null ? pathFinding[index] : null;
				Vector3 newFinish;
				float speed;
				if (Pathfinder.AdjustMoveVectorToMissObstruction(player.Position, memory, otherMemory, newMoveVector, it, finish, ignoreFinish, out newMoveVector, out newFinish, out speed))
				{
					relativeSpeed = Pathfinder.CombineRelativeSpeed(relativeSpeed, speed);
					finish = newFinish;
				}
			}
		}

		public void Update(float deltaTime)
		{
			if (PathfindingTunables.Exists())
			{
				this.PlayersAreObstacles = PathfindingTunables.GetInstance().ObstacleAvoidanceIncludePlayers;
				this.FormationsAreObstacles = PathfindingTunables.GetInstance().ObstacleAvoidanceIncludeFormations;
				this.GoalpostsAreObstacles = PathfindingTunables.GetInstance().ObstacleAvoidanceIncludeGoalposts;
			}

			// Positions are refreshed before clustering so formations use this frame's positions.
			this.UpdatePlayers();
			this.UpdateFormations();
		}

		public void LateUpdate(float deltaTime)
		{
			// Refreshes positions again after the frame's movement. Formations are rebuilt only in
			// Update.
			this.UpdatePlayers();
		}
	}

}
