using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// Player pathfinding doesn't actually do any new pathfinding; it just tweaks the player's goal direction
	/// based on what's in their way.  The factory also holds the memory about what isn't currently in their way.
	/// 
	/// The factory is used for managing and reissuing references to the single areas of shared memory.
	/// Use PathFindingFactory.CreateInstance() to hold onto a shared object.
	/// </summary>
	public class PathFindingFactory
	{
		/// <summary>
		/// Single shared instance. DestroyInstance nulls it, so the next CreateInstance builds a
		/// fresh one.
		/// </summary>
		private static PathFindingFactory instance = null;
		private DynamicObstacles obstacles;
		private VipAvoidance vipAvoidance;

		public PathFindingFactory()
		{
		}

		public static bool Exists()
		{
			return PathFindingFactory.instance != null;
		}

		public static PathFindingFactory GetInstance()
		{
			return PathFindingFactory.instance;
		}
		public static void CreateInstance()
		{
			if (PathFindingFactory.instance == null)
			{
				PathFindingFactory.instance = new PathFindingFactory();
				// This only builds empty containers. Initialize must still run to fill the
				// obstructions and to create the VIP slots that UpdateVips reads.
				PathFindingFactory.instance.CreateSharedObjects();
			}
		}

		public static void DestroyInstance()
		{
			if (PathFindingFactory.instance != null)
			{
				PathFindingFactory.instance.OnDestroy();
			}
			PathFindingFactory.instance = null;
		}

		public void CreateSharedObjects()
		{
			if (this.obstacles == null)
			{
				this.obstacles = new DynamicObstacles();
			}

			if (this.vipAvoidance == null)
			{
				this.vipAvoidance = new VipAvoidance();
			}
		}

		/// <summary>
		/// Every pathfinder shares this factory's obstacles and VIP avoidance. Where these are
		/// null, the pathfinder skips those adjustments.
		/// </summary>
		public PlayerPathfinder CreatePlayerObject(Player player)
		{
			PlayerPathfinder playerFinder = new PlayerPathfinder(player);
			playerFinder.SetObstacles(this.obstacles);
			playerFinder.SetVipAvoidance(this.vipAvoidance);
			
			return playerFinder;
		}

		public void SubstitutePlayer(Player newPlayer, int index)
		{
			if (!this.obstacles.SubstitutePlayer(newPlayer, index))
			{
			}
		}

		public void SwapPlayer(Player playerOne, Player playerTwo)
		{
			if (!this.obstacles.SwapPlayer(playerOne, playerTwo))
			{
			}
		}

		public void RemovePlayerObstacle(Player player)
		{
			if (!this.obstacles.RemovePlayerObstruction(player))
			{
			}
		}

		public void Update(float deltaTime)
		{
			if (this.vipAvoidance != null)
			{
				this.vipAvoidance.UpdateVips();
			}
			if (this.obstacles != null)
			{
				this.obstacles.Update(deltaTime);
			}
		}

		public void LateUpdate(float deltaTime)
		{
			if (this.obstacles != null)
			{
				this.obstacles.LateUpdate(deltaTime);
			}
		}

		public void Initialize()
		{
			this.CreateSharedObjects();
			// Builds nothing when there is no game or referee, so the teams must exist before this
			// runs.
			this.obstacles.CreatePlayerObstructions();
			this.vipAvoidance.Initialize();
		}

		public void OnDestroy()
		{
			if (this.obstacles != null)
			{
				this.obstacles.OnDestroy();
			}
			this.obstacles = null;

			if (this.vipAvoidance != null)
			{
				this.vipAvoidance.OnDestroy();
			}
			this.vipAvoidance = null;
		}
	}

}
