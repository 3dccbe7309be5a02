using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// Kick types and the kick maths: where a kick aims, the ball's launch values for each type
	/// from BallTunables, and whether the last kick allows a mark. A kick's launch velocity is a
	/// horizontal speed (its x and z) and an upward speed (its y); the aim only gives the
	/// direction, so the distance is the ball's. Targets are points on the ground (y 0), except
	/// the goal kicks', which aim at the middle of the posts' crossbar.
	/// </summary>
	public static class Kicking
	{
		/// <summary>
		/// The kick animation reads the value as an integer (PlayerAnimator.KickType), so the
		/// order is the controller's.
		/// </summary>
		public enum KickType
		{
			None,
			Punt,
			UpUnder,
			DropGoal,
			Grubber,
			Conversion,
			Chip,
			Kickoff,
			TapKick,
			DropOut,
			ScrumHalfBox,
			ForTouch,
			ForTouchMaxGain,
			Unused_1,
			Unused_2
		}

		/// <summary>
		/// The stage of a holder who is not kicking, compared with KickLogic.StageOfKick.
		/// </summary>
		public const KickLogic.KickStage GroundPass = KickLogic.KickStage.Invalid;

		private const float TouchlineX = 31.82f;
		/// <summary>How far over the touchline a kick for touch aims.</summary>
		private const float OverTouchlineDistance = 2f;
		/// <summary>How far inside the touchlines an open-play kick aims at most.</summary>
		private const float InsideTouchlineDistance = 5f;
		private const float PredictTimeStep = 0.033f;
		private const float CatchHeight = 1.6f;

		/// <summary>
		/// Set by DetermineMarkEligibleKickType for the last kick: whether a catch from it may be
		/// claimed as a mark.
		/// </summary>
		public static bool IsMarkEligibleKickType { get; private set; }

		/// <summary>
		/// A mark may be called from a kick that is caught on the full: not from a kick-off, a tap
		/// kick, a goal kick or a grubber along the ground (None clears it, as after a bounce).
		/// </summary>
		public static void DetermineMarkEligibleKickType(KickType kickType)
		{
			switch (kickType)
			{
			case KickType.Punt:
			case KickType.UpUnder:
			case KickType.Chip:
			case KickType.DropGoal:
			case KickType.DropOut:
			case KickType.ScrumHalfBox:
			case KickType.ForTouch:
			case KickType.ForTouchMaxGain:
				IsMarkEligibleKickType = true;
				break;
			default:
				IsMarkEligibleKickType = false;
				break;
			}
		}

		/// <summary>
		/// The launch values of a kick of this type from BallTunables. A type without its own
		/// values (None, the unused ones) leaves them as they are.
		/// </summary>
		public static void SetBallRotationAndAngularVelocity(KickType kickType, ref Vector3 rotation, ref Vector3 velocity, ref Vector3 angularVelocity)
		{
			BallTunables tunables = BallTunables.GetInstance();
			switch (kickType)
			{
			case KickType.Punt:
				Set(tunables.PuntRotation, tunables.PuntVelocity, tunables.PuntAngularVelocity, ref rotation, ref velocity, ref angularVelocity);
				break;
			case KickType.UpUnder:
				Set(tunables.UpUnderRotation, tunables.UpUnderVelocity, tunables.UpUnderAngularVelocity, ref rotation, ref velocity, ref angularVelocity);
				break;
			case KickType.Chip:
				Set(tunables.ChipKickRotation, tunables.ChipKickVelocity, tunables.ChipKickAngularVelocity, ref rotation, ref velocity, ref angularVelocity);
				break;
			case KickType.Grubber:
				Set(tunables.GrubberRotation, tunables.GrubberHardVelocity, tunables.GrubberHardAngularVelocity, ref rotation, ref velocity, ref angularVelocity);
				break;
			case KickType.DropGoal:
				Set(tunables.DropGoalRotation, tunables.DropGoalKickVelocity, tunables.DropGoalAngularVelocity, ref rotation, ref velocity, ref angularVelocity);
				break;
			case KickType.Conversion:
				Set(tunables.ConversionKickRotation, tunables.ConversionKickVelocity, tunables.ConversionKickAngularVelocity, ref rotation, ref velocity, ref angularVelocity);
				break;
			case KickType.Kickoff:
				Set(tunables.KickoffRotation, tunables.KickoffVelocity, tunables.KickoffAngularVelocity, ref rotation, ref velocity, ref angularVelocity);
				break;
			case KickType.DropOut:
				Set(tunables.DropOutKickRotation, tunables.DropOutKickVelocity, tunables.DropOutKickAngularVelocity, ref rotation, ref velocity, ref angularVelocity);
				break;
			case KickType.ScrumHalfBox:
				Set(rotation, tunables.ScrumHalfBoxKickVelocity, tunables.ScrumHalfBoxKickAngularVelocity, ref rotation, ref velocity, ref angularVelocity);
				break;
			case KickType.ForTouch:
			case KickType.ForTouchMaxGain:
				Set(tunables.ForTouchKickRotation, tunables.ForTouchKickVelocity, tunables.ForTouchKickAngularVelocity, ref rotation, ref velocity, ref angularVelocity);
				break;
			case KickType.TapKick:
				Set(tunables.TapKickRotation, Vector3.zero, Vector3.zero, ref rotation, ref velocity, ref angularVelocity);
				break;
			}
		}

		private static void Set(Vector3 rotationValue, Vector3 velocityValue, Vector3 angularVelocityValue, ref Vector3 rotation, ref Vector3 velocity, ref Vector3 angularVelocity)
		{
			rotation = rotationValue;
			velocity = velocityValue;
			angularVelocity = angularVelocityValue;
		}

		/// <summary>
		/// Where a kick of this type by the kicker aims. Goal kicks aim at the posts he attacks and
		/// a kick for touch over the nearer touchline (GetKickForTouchTargetNoWind). The others aim
		/// where the ball comes down at the distance it carries: chips and grubbers straight on;
		/// kick-offs and drop-outs (BallTunables' short ranges) and punts, up-and-unders and box
		/// kicks (the deep ranges) land the range's x across, to the forwards' side (the kicker's
		/// left) or the backs' side (his right) at random, and at least InsideTouchlineDistance
		/// inside the touchlines.
		/// </summary>
		public static Vector3 GetKickTarget(KickType kickType, Player kicker)
		{
			BallTunables tunables = BallTunables.GetInstance();
			switch (kickType)
			{
			case KickType.Conversion:
			case KickType.DropGoal:
				return new Vector3(0f, FieldConstants.CrossbarHeight, FieldConstants.GoalLineZ * kicker.TargetGoalDirection);
			case KickType.ForTouch:
				return GetKickForTouchTargetNoWind(tunables.ForTouchKickVelocity, kicker);
			case KickType.Chip:
				return AimAcross(kicker, tunables.ChipKickVelocity, 0f);
			case KickType.Grubber:
				return AimAcross(kicker, tunables.GrubberHardVelocity, 0f);
			case KickType.Kickoff:
				return AimAcross(kicker, tunables.KickoffVelocity, AcrossInRange(tunables.KickShortForwardsMin, tunables.KickShortForwardsMax, tunables.KickShortBacksMin, tunables.KickShortBacksMax));
			case KickType.DropOut:
				return AimAcross(kicker, tunables.DropOutKickVelocity, AcrossInRange(tunables.KickShortForwardsMin, tunables.KickShortForwardsMax, tunables.KickShortBacksMin, tunables.KickShortBacksMax));
			case KickType.UpUnder:
				return AimAcross(kicker, tunables.UpUnderVelocity, AcrossInRange(tunables.KickDeepForwardsMin, tunables.KickDeepForwardsMax, tunables.KickDeepBacksMin, tunables.KickDeepBacksMax));
			case KickType.ScrumHalfBox:
				return AimAcross(kicker, tunables.ScrumHalfBoxKickVelocity, AcrossInRange(tunables.KickDeepForwardsMin, tunables.KickDeepForwardsMax, tunables.KickDeepBacksMin, tunables.KickDeepBacksMax));
			default:
				return AimAcross(kicker, tunables.PuntVelocity, AcrossInRange(tunables.KickDeepForwardsMin, tunables.KickDeepForwardsMax, tunables.KickDeepBacksMin, tunables.KickDeepBacksMax));
			}
		}

		/// <summary>
		/// How far across a kick lands, from one of the two ranges (their x) at random: negative
		/// to the forwards' side, positive to the backs'.
		/// </summary>
		private static float AcrossInRange(Vector2 forwardsMin, Vector2 forwardsMax, Vector2 backsMin, Vector2 backsMax)
		{
			return Random.value < 0.5f ? Random.Range(forwardsMin.x, forwardsMax.x) : Random.Range(backsMin.x, backsMax.x);
		}

		/// <summary>
		/// The point a kick at this launch velocity comes down at, across metres to the kicker's
		/// right as he attacks, kept inside the touchlines.
		/// </summary>
		private static Vector3 AimAcross(Player kicker, Vector3 velocity, float across)
		{
			int direction = kicker.TargetGoalDirection;
			float distance = GetKickDistance(velocity);
			Vector3 aim = kicker.Position;
			aim.x = Mathf.Clamp(aim.x + across * direction, -(TouchlineX - InsideTouchlineDistance), TouchlineX - InsideTouchlineDistance);
			float sideways = aim.x - kicker.Position.x;
			aim.z += Mathf.Sqrt(Mathf.Max(distance * distance - sideways * sideways, 0f)) * direction;
			return aim.Flattened();
		}

		private static float NearerTouchline(float x)
		{
			return (x < 0f ? -1f : 1f) * (TouchlineX + OverTouchlineDistance);
		}

		/// <summary>
		/// How far a kick at this launch velocity carries before it comes down to the ground,
		/// without air.
		/// </summary>
		public static float GetKickDistance(Vector3 velocity)
		{
			float gravity = -Physics.gravity.y;
			float horizontalSpeed = Mathf.Max(Mathf.Abs(velocity.x), Mathf.Abs(velocity.z));
			return horizontalSpeed * 2f * Mathf.Max(velocity.y, 0f) / gravity;
		}

		/// <summary>
		/// A kick for an off-the-ball runner: it comes down where the runner will be when it
		/// lands, turned in towards the kicker's attacking direction to within maxAngle degrees,
		/// at the distance the ball carries.
		/// </summary>
		public static Vector3 GetKickAheadOfPlayerTarget(Vector3 velocity, Vector3 angularVelocity, float maxAngle, Player kicker, Player runner)
		{
			float distance = GetKickDistance(velocity);
			float flightTime = 2f * Mathf.Max(velocity.y, 0f) / -Physics.gravity.y;
			Vector3 runnerAtLanding = runner.MovementLogic.PredictPosition(flightTime);
			Vector3 attack = new Vector3(0f, 0f, kicker.TargetGoalDirection);
			Vector3 aim = (runnerAtLanding - kicker.Position).Flattened();
			if (aim.sqrMagnitude < 0.0001f)
			{
				aim = attack;
			}
			aim = Vector3.RotateTowards(attack, aim.normalized, maxAngle * Mathf.Deg2Rad, 0f);
			return (kicker.Position + aim.normalized * distance).Flattened();
		}

		/// <summary>
		/// The kick for touch that gains the most ground: over the nearer touchline as far down
		/// the field as the ball carries, or straight at the line when it does not carry that far.
		/// </summary>
		public static Vector3 GetKickForTouchTargetNoWind(Vector3 velocity, Player kicker)
		{
			float distance = GetKickDistance(velocity);
			Vector3 position = kicker.Position;
			float touchX = NearerTouchline(position.x);
			float across = Mathf.Abs(touchX - position.x);
			float down = distance > across ? Mathf.Sqrt(distance * distance - across * across) : 0f;
			return new Vector3(touchX, 0f, Mathf.Clamp(position.z + down * kicker.TargetGoalDirection, -FieldConstants.GoalLineZ, FieldConstants.GoalLineZ));
		}

		/// <summary>
		/// As GetKickForTouchTargetNoWind, aimed off so that the wind carries the ball there.
		/// </summary>
		public static Vector3 GetKickForTouchTarget(Vector3 velocity, Player kicker)
		{
			return AimIntoWind(GetKickForTouchTargetNoWind(velocity, kicker), velocity, kicker);
		}

		/// <summary>
		/// Straight down the field as far as the ball carries, short of the try line.
		/// </summary>
		public static Vector3 GetKickDownFieldTargetNoWind(Vector3 velocity, Player kicker)
		{
			Vector3 target = kicker.Position.Flattened();
			target.z = Mathf.Clamp(target.z + GetKickDistance(velocity) * kicker.TargetGoalDirection, -FieldConstants.GoalLineZ, FieldConstants.GoalLineZ);
			return target;
		}

		/// <summary>
		/// As GetKickDownFieldTargetNoWind, aimed off so that the wind carries the ball there.
		/// </summary>
		public static Vector3 GetKickDownFieldTarget(Vector3 velocity, Player kicker)
		{
			return AimIntoWind(GetKickDownFieldTargetNoWind(velocity, kicker), velocity, kicker);
		}

		/// <summary>
		/// Flies the kick at the target through the match's wind (the ball's predictor) and moves
		/// the aim back by how far the wind took it off.
		/// </summary>
		private static Vector3 AimIntoWind(Vector3 target, Vector3 velocity, Player kicker)
		{
			Ball ball = kicker.Ball;
			Vector3 start = ball.Position.Flattened();
			Vector3 direction = (target - start).Flattened().normalized;
			Vector3 wind = GameManager.GetInstance().GetGameSettings().Wind;
			Vector3 launchVelocity = ball.GetAdjustedVelocity(velocity, direction);
			Vector3 catchPosition = Vector3.zero;
			float catchTime = 0f;
			Vector3 withoutWind = ball.Predictor.Predict(start, launchVelocity, Vector3.zero, PredictTimeStep, Vector2.zero, CatchHeight, ref catchPosition, ref catchTime, false);
			Vector3 withWind = ball.Predictor.Predict(start, launchVelocity, Vector3.zero, PredictTimeStep, wind.xz(), CatchHeight, ref catchPosition, ref catchTime, false);
			Vector3 drift = (withWind - withoutWind).Flattened();
			return target - drift;
		}
	}
}
