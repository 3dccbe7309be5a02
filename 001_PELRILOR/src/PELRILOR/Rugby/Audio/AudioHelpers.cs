using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// The match facts the commentary and the crowd read: the referee's score, clock and ball, the
	/// focus team (the one the player controls, the home team otherwise), the outcomes of the last
	/// kicks and tackles that the speech event handlers note here, and the tournament situation that
	/// SpeechEventDispatcher works out when the match is ready to start. It also turns players,
	/// teams and roles into the ids the speech sample list uses. ManagerInitializer creates it for a
	/// match and destroys it with the match.
	/// </summary>
	public class AudioHelpers
	{
		/// <summary>
		/// Sample parameters: pn and a player id, tm and a team id, or gn and a generic id (a
		/// PlayerRole number, or GenericPlayerId for any player).
		/// </summary>
		private const string PlayerPrefix = "pn";
		private const string TeamPrefix = "tm";
		private const string GenericPrefix = "gn";
		private const int GenericPlayerId = 99999;
		private const string GenericPlayer = "gn99999";

		/// <summary>
		/// Pitch lines (z from halfway towards the goal the team attacks; x from the middle).
		/// </summary>
		private const float Opposition22Z = 28.0f;
		private const float MaxDropKickAngle = 30.0f;

		private static AudioHelpers instance;

		private AudioHelpers()
		{
			SpeechStatTracker = new SpeechStatTracker();
		}

		public static AudioHelpers Instance
		{
			get { return instance; }
		}

		public static void CreateInstance()
		{
			instance = new AudioHelpers();
		}

		public static void DestroyInstance()
		{
			instance = null;
		}

		/// <summary>
		/// The match's referee; null when no match is loaded.
		/// </summary>
		public Referee referee
		{
			get
			{
				RugbyGame game = RugbyGame.GetInstance();
				return game != null ? game.Referee : null;
			}
		}

		public SpeechStatTracker SpeechStatTracker { get; private set; }

		#region Match state

		/// <summary>
		/// Seconds of match time played.
		/// </summary>
		public float GameTime
		{
			get { return referee.MatchClock.TotalSeconds; }
		}

		public int HomeTeamScore
		{
			get { return referee.HomeTeamScore; }
		}

		public int AwayTeamScore
		{
			get { return referee.AwayTeamScore; }
		}

		public Vector3 GetBallPosition
		{
			get { return referee.Ball.Position; }
		}

		/// <summary>
		/// The crowd's intensity, 0 to 100, as Crowd (or PracticeAmbience) sets it.
		/// </summary>
		public float CrowdExcitementLevel { get; set; }

		public bool IsOnABreakAway { get; set; }

		/// <summary>
		/// The state the referee left at the last state change.
		/// </summary>
		public Referee.GameState LastState { get; set; }

		/// <summary>
		/// When (AudioSettings.dspTime) and where the last tackle started.
		/// </summary>
		public double LastTackleImpact { get; set; }

		public Vector3 LastTacklePosition { get; set; }

		/// <summary>
		/// When (AudioSettings.dspTime) the last run was called.
		/// </summary>
		public double LastRunTimestamp { get; set; }

		/// <summary>
		/// Whether the ball has hit a post or the crossbar since it was last kicked.
		/// </summary>
		public bool BallHitPost { get; set; }

		public bool BallHitCrossbar { get; set; }

		/// <summary>
		/// How the last drop goal attempt missed, as TriesConditions works it out.
		/// </summary>
		public bool IsDropGoalNoGood { get; set; }

		public bool IsDropGoalShort { get; set; }

		public bool IsDropGoalWideLeft { get; set; }

		public bool IsDropGoalWideRight { get; set; }

		/// <summary>
		/// True when a draw at the end of normal time would go to extra time.
		/// </summary>
		public bool ExtraTimeNeeded
		{
			get
			{
				GameManager gameManager = GameManager.GetInstance();
				if (gameManager == null)
				{
					return false;
				}
				GameSettings.TieBreakSettings tieBreak = gameManager.GetGameSettings().CurrentTieBreakSetting;
				return tieBreak == GameSettings.TieBreakSettings.TIEBREAK_SETTINGS_EXTRA_TIME ||
					tieBreak == GameSettings.TieBreakSettings.TIEBREAK_SETTINGS_EXTRA_TIME_PLUS_SUDDEN_DEATH;
			}
		}

		/// <summary>
		/// True when the match is over in the given state: full time, the end of extra time or
		/// sudden death, with the referee finding the match decided.
		/// </summary>
		public bool IsGameOver(Referee.GameState state)
		{
			return (state == Referee.GameState.Fulltime || state == Referee.GameState.ExtraTime2 || state == Referee.GameState.SuddenDeath) &&
				referee.IsGameOver();
		}

		public bool IsBallInBounds()
		{
			return referee.Ball.IsInBounds();
		}

		#endregion

		#region Match set-up and tournament situation

		public GameSettings.TimeType CurrentTime { get; set; }

		public GameSettings.WeatherType CurrentWeather { get; set; }

		public GameData.TournamentType TournamentCondition { get; set; }

		public GameData.GameType GameCondition { get; set; }

		public int SeasonWeek { get; set; }

		/// <summary>
		/// How many pools the competition has.
		/// </summary>
		public int TeamPoolLists { get; set; }

		public bool LastLeg { get; set; }

		public int PlayoffLegs { get; set; }

		public int FocusTeamGamesPlayed { get; set; }

		public bool MustWin { get; set; }

		public bool MustWinBP { get; set; }

		public bool CouldAdvance { get; set; }

		public bool CouldAdvanceBP { get; set; }

		public bool AlreadyAdvanced { get; set; }

		public bool AlreadyEliminated { get; set; }

		public bool TopOfTable { get; set; }

		#endregion

		#region Teams and players

		/// <summary>
		/// The team the player controls: the away team when only it is human controlled, else the
		/// home team.
		/// </summary>
		public Team GetFocusTeam()
		{
			GameData gameData = GetGameData();
			if (gameData != null && gameData.IsAwayTeamHumanControlled && !gameData.IsHomeTeamHumanControlled)
			{
				return referee.AwayTeam;
			}
			return referee.HomeTeam;
		}

		public bool IsFocusTeam(Team team)
		{
			return team != null && team == GetFocusTeam();
		}

		/// <summary>
		/// True when the crowd takes no side: both teams, or neither, are human controlled.
		/// </summary>
		public bool IsNeutralGame()
		{
			GameData gameData = GetGameData();
			return gameData == null || gameData.IsHomeTeamHumanControlled == gameData.IsAwayTeamHumanControlled;
		}

		/// <summary>
		/// The focus team's score less the other team's.
		/// </summary>
		public float FocusTeamScoreDiff()
		{
			int difference = HomeTeamScore - AwayTeamScore;
			return GetFocusTeam() == referee.HomeTeam ? difference : -difference;
		}

		/// <summary>
		/// True when the team (by team id) is ranked below its opponent in this match.
		/// </summary>
		public bool IsTeamUnderdog(int teamId)
		{
			Team team = referee.HomeTeam.Data.id == teamId ? referee.HomeTeam : referee.AwayTeam;
			return team.Data.Rank > team.OtherTeam.Data.Rank;
		}

		/// <summary>
		/// The match team the player (by player id) plays for; null if neither.
		/// </summary>
		public Team GetPlayerTeam(int playerId)
		{
			if (IsPlayerHome(playerId))
			{
				return referee.HomeTeam;
			}
			return referee.AwayTeam.GetPlayerByPlayerID(playerId) != null ? referee.AwayTeam : null;
		}

		public bool IsPlayerHome(int playerId)
		{
			return referee.HomeTeam.GetPlayerByPlayerID(playerId) != null;
		}

		private static GameData GetGameData()
		{
			GameManager gameManager = GameManager.GetInstance();
			return gameManager != null ? gameManager.GetGameData() : null;
		}

		#endregion

		#region Kicks

		/// <summary>
		/// True for a drop goal worth calling: kicked from inside the opposition 22, with the posts no
		/// more than 30 degrees off straight up the field from the ball, and the kicker facing no more
		/// than 30 degrees off straight up the field, along a line that crosses the goal line between
		/// the posts.
		/// </summary>
		public bool IsValidDropKickAttempt(Vector3 kickedPosition, int targetDirection, float facingRadians)
		{
			if (kickedPosition.z * targetDirection < Opposition22Z)
			{
				return false;
			}

			Vector3 upField = new Vector3(0f, 0f, targetDirection);
			Vector3 toPosts = new Vector3(-kickedPosition.x, 0f, FieldConstants.GoalLineZ * targetDirection - kickedPosition.z);
			Vector3 facing = Util.GetUnitVectorAtAngle(facingRadians);
			if (Vector3.Angle(upField, toPosts) >= MaxDropKickAngle || Vector3.Angle(upField, facing) >= MaxDropKickAngle)
			{
				return false;
			}

			float xAtGoalLine = kickedPosition.x + facing.x * (toPosts.z / facing.z);
			return Mathf.Abs(xAtGoalLine) < FieldConstants.GoalPostX;
		}

		#endregion

		/// <summary>
		/// The curve's value at value, or at value / length when normalize is set. A curve that was
		/// never set reads as an empty one (0), as the inspector's curves do.
		/// </summary>
		public float ApplyCurve(AnimationCurve curve, float value, bool normalize = false, float length = 1.0f)
		{
			if (curve == null)
			{
				return 0f;
			}
			return curve.Evaluate(normalize ? value / length : value);
		}

		#region Sample ids

		public string TranslatePlayerId(int playerId)
		{
			return PlayerPrefix + playerId;
		}

		public string TranslateTeamId(int teamId)
		{
			return TeamPrefix + teamId;
		}

		/// <summary>
		/// The generic id of any player in that role.
		/// </summary>
		public string TranslatePlayerRole(PlayerRole role)
		{
			return GenericPrefix + (int)role;
		}

		/// <summary>
		/// The generic id of any player at all.
		/// </summary>
		public static string GetGenericPlayerId()
		{
			return GenericPlayer;
		}

		/// <summary>
		/// True for the id SpeechBankDefs gives every generic multibank row.
		/// </summary>
		public static bool IsGenericPlayerId(int id)
		{
			return id == GenericPlayerId;
		}

		public static bool IsGenericPrefix(string parameter)
		{
			return parameter.StartsWith(GenericPrefix);
		}

		public static bool IsGenericPlayer(string parameter)
		{
			return parameter == GenericPlayer;
		}

		/// <summary>
		/// The team's anthem (the national sides, team ids 1 to 20, have one); ERROR for a team with
		/// none.
		/// </summary>
		public static AudioItemNames TranslateTeamAnthem(int teamId)
		{
			AudioItemNames anthem;
			if (System.Enum.TryParse("anthem_" + teamId, out anthem))
			{
				return anthem;
			}
			return AudioItemNames.ERROR;
		}

		#endregion
	}
}
