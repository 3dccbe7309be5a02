namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// Lineout - follows the ball through a lineout or a quick lineout, from the throw to the catch
	/// that ends it. The referee sets it up for each lineout, updates it every frame while one is
	/// under way and returns to open play once it is finished.
	/// </summary>
	public class Lineout
	{
		#region Instance

		private static Lineout instance = null;

		public static bool Exists()
		{
			return instance != null;
		}

		public static Lineout GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// A repeat call keeps the existing instance and its state.
		/// </summary>
		public static void CreateInstance()
		{
			if (instance == null)
			{
				instance = new Lineout();
			}
		}

		public static void DestroyInstance()
		{
			instance = null;
		}

		#endregion
		#region Properties

		/// <summary>
		/// Finished while no lineout is under way.
		/// </summary>
		public LineoutState State { get; private set; }

		public bool HasStartedThrow { get; private set; }

		public Referee Referee
		{
			get { return RugbyGame.GetInstance().Referee; }
		}

		#endregion

		private Lineout()
		{
			State = LineoutState.Finished;
		}

		#region Public Methods

		public void SetupLineout()
		{
			State = LineoutState.WaitingForThrow;
			HasStartedThrow = false;
		}

		/// <summary>
		/// Every pass reports here; only the throw-in of a lineout counts.
		/// </summary>
		public void StartThrow()
		{
			if (State == LineoutState.WaitingForThrow)
			{
				HasStartedThrow = true;
			}
		}

		public void LineoutUpdate()
		{
			Ball ball = Referee.Ball;

			switch (State)
			{
				case LineoutState.WaitingForThrow:
					// The throw is away once the thrower lets go.
					if (HasStartedThrow && !ball.IsHeld)
					{
						State = LineoutState.HasBeenThrown;
					}
					break;
				case LineoutState.HasBeenThrown:
					if (ball.IsHeld)
					{
						State = IsJumperInLineout(ball.HoldingPlayer) ? LineoutState.HasBeenCaughtByFrontPod : LineoutState.PlayerCatch;
					}
					else if (ball.HasBounced)
					{
						State = LineoutState.Finished;
					}
					break;
				case LineoutState.HasBeenCaughtByFrontPod:
					// The jumper taps the ball down to the scrum half. A maul forming from the catch
					// leaves the lineout here.
					if (!ball.IsHeld)
					{
						State = LineoutState.HasBeenThrownToScrumHalf;
					}
					break;
				case LineoutState.HasBeenThrownToScrumHalf:
					if (ball.IsHeld)
					{
						State = LineoutState.PlayerCatch;
					}
					else if (ball.HasBounced)
					{
						State = LineoutState.Finished;
					}
					break;
				case LineoutState.PlayerCatch:
					State = LineoutState.Finished;
					break;
			}
		}

		#endregion
		#region Private Methods

		/// <summary>
		/// A catch by a jumper of either side in a full lineout; a quick lineout has no jumpers.
		/// </summary>
		private bool IsJumperInLineout(Player player)
		{
			if (Referee.State != Referee.GameState.Lineout)
			{
				return false;
			}

			LineoutTeam lineoutTeam = player.Team.LineoutTeam;
			return lineoutTeam.IsFrontPodCatcher(player) || lineoutTeam.IsMidPodCatcher(player) || lineoutTeam.IsBackPodCatcher(player);
		}

		#endregion
	}
}
