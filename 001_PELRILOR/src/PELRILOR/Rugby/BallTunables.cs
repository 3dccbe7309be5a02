/*
 * Holds inspector-tuned values for ball physics and kicking: velocity, angular velocity and
 * rotation vectors for each kick type, charge rates, catch heights, goal kick aiming limits,
 * touch-line distance bands and wind settings. Most kick types have a full and a Min velocity, and
 * many velocities also have a NoWind copy. No method here reads or changes these values.
 * GetInstance hands out the copy held by TunablesManager, so every caller sees the same values.
 */
using UnityEngine;

namespace PELRILOR.Rugby {
	public class BallTunables : MonoBehaviour {
		[SerializeField]
		public float MaxAngularVelocity = 50f;

		[SerializeField]
		public float MinBallHeightForKickArrow = 0.5f;

		[SerializeField]
		public float OverrideKickArrowHeightValue = 1.5f;

		[SerializeField]
		public float MinTimeFreeBeforeHolding = 0.15f;

		[SerializeField]
		public float DropGoalShortRangeWidth = 15f;
        
		[SerializeField]
		public float DropGoalShortRangeLength = 20f;
        
		[SerializeField]
		public float DropGoalLongRangeWidth = 10f;
        
		/// <summary>
		/// Has no initializer, so it is 0 unless set in the inspector.
		/// </summary>
		[SerializeField]
		public float DropGoalLongRangeLength;
        
		/// <summary>
		/// Kick target offsets as maximum and minimum pairs. The forwards variants use negative x
		/// and the backs variants positive x, with |x| 20 on each Max and 10 on each Min. Deep
		/// kicks span y 20 to 30 and short kicks y 10 to 20.
		/// </summary>
		[SerializeField]
		public Vector2 KickDeepForwardsMax = new Vector2(-20, 30);

		[SerializeField]
		public Vector2 KickDeepForwardsMin = new Vector2(-10, 20);

		[SerializeField]
		public Vector2 KickShortForwardsMax = new Vector2(-20, 20);

		[SerializeField]
		public Vector2 KickShortForwardsMin = new Vector2(-10, 10);

		[SerializeField]
		public Vector2 KickDeepBacksMax = new Vector2(20, 30);

		[SerializeField]
		public Vector2 KickDeepBacksMin = new Vector2(10, 20);

		[SerializeField]
		public Vector2 KickShortBacksMax = new Vector2(20, 20);

		[SerializeField]
		public Vector2 KickShortBacksMin = new Vector2(10, 10);

		/// <summary>
		/// Launch settings for each kick type: a velocity, an angular velocity and usually a
		/// rotation. Many have a Min counterpart with equal or lower values.
		/// </summary>
		[SerializeField]
		public Vector3 GrubberHardVelocity = new Vector3(8, 2.5f, 8);

		[SerializeField]
		public Vector3 GrubberHardAngularVelocity = new Vector3(10, 0, 10);

		[SerializeField]
		public Vector3 GrubberLightVelocity = new Vector3(5, 2.5f, 5);

		[SerializeField]
		public Vector3 GrubberLightAngularVelocity = new Vector3(5, 0, 5);

		[SerializeField]
		public Vector3 GrubberRotation = new Vector3(-45, 0, 0);

		[SerializeField]
		public float GrubberTypeSpeedThreshold = 0.51f;

		[SerializeField]
		public Vector3 ChipKickVelocity = new Vector3(10, 10, 10);

		[SerializeField]
		public Vector3 ChipKickAngularVelocity = new Vector3(-10, 0, -10);

		[SerializeField]
		public Vector3 ChipKickRotation = new Vector3(45, 0, 0);

		[SerializeField]
		public Vector3 MinChipKickVelocity = new Vector3(7.5f, 10, 10);

		[SerializeField]
		public Vector3 MinChipKickAngularVelocity = new Vector3(-7.5f, 0, -7.5f);

		[SerializeField]
		public Vector3 PuntVelocity = new Vector3(25, 10, 25);

		[SerializeField]
		public Vector3 PuntAngularVelocity = new Vector3(0, 20, 0);

		[SerializeField]
		public Vector3 PuntRotation = new Vector3(-80, 0, 0);

		[SerializeField]
		public Vector3 MinPuntVelocity = new Vector3(10, 15, 10);

		[SerializeField]
		public Vector3 MinPuntAngularVelocity = new Vector3(0, 15, 0);

		[SerializeField]
		public Vector3 UpUnderVelocity = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 UpUnderAngularVelocity = new Vector3(-20, 0, -20);

		[SerializeField]
		public Vector3 UpUnderRotation = new Vector3(45, 0, 0);

		[SerializeField]
		public Vector3 MinUpUnderVelocity = new Vector3(10, 10, 10);

		[SerializeField]
		public Vector3 MinUpUnderAngularVelocity = new Vector3(-15, 0, -15);

		[SerializeField]
		public Vector3 ConversionKickVelocity = new Vector3(20, 15, 20);

		[SerializeField]
		public Vector3 ConversionKickAngularVelocity = new Vector3(-20, 0, -20);

		[SerializeField]
		public Vector3 ConversionKickRotation = new Vector3(0, 0, 0);

		[SerializeField]
		public Vector3 KickoffVelocity = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 KickoffAngularVelocity = new Vector3(-20, 0, -20);

		[SerializeField]
		public Vector3 KickoffRotation = new Vector3(10, 0, 0);

		[SerializeField]
		public Vector3 MinKickoffVelocity = new Vector3(10, 10, 10);

		[SerializeField]
		public Vector3 MinKickoffAngularVelocity = new Vector3(-10, 0, -10);

		[SerializeField]
		public Vector3 HighKickoffVelocity = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 HighKickoffAngularVelocity = new Vector3(-20, 0, -20);

		[SerializeField]
		public Vector3 HighKickoffRotation = new Vector3(10, 0, 0);

		[SerializeField]
		public Vector3 MinHighKickoffVelocity = new Vector3(10, 10, 10);

		[SerializeField]
		public Vector3 MinHighKickoffAngularVelocity = new Vector3(-15, 0, -15);

		[SerializeField]
		public Vector3 DropGoalKickVelocity = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 DropGoalAngularVelocity = new Vector3(-20, 0, -20);

		[SerializeField]
		public Vector3 DropGoalRotation = new Vector3(10, 0, 0);

		[SerializeField]
		public Vector3 MinDropGoalKickVelocity = new Vector3(10, 15, 10);

		[SerializeField]
		public Vector3 MinDropGoalAngularVelocity = new Vector3(-15, 0, -15);

		[SerializeField]
		public Vector3 DropOutKickVelocity = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 DropOutKickAngularVelocity = new Vector3(-20, 0, -20);

		[SerializeField]
		public Vector3 DropOutKickRotation = new Vector3(10, 0, 0);

		[SerializeField]
		public Vector3 ScrumHalfBoxKickVelocity = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 ScrumHalfBoxKickAngularVelocity = new Vector3(-20, 0, -20);

		/// <summary>
		/// The Min scrum half box kick and high kick vectors default to the same values as their
		/// full versions.
		/// </summary>
		[SerializeField]
		public Vector3 MinScrumHalfBoxKickVelocity = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 MinScrumHalfBoxKickAngularVelocity = new Vector3(-20, 0, -20);

		[SerializeField]
		public Vector3 ScrumHalfHighKickVelocity = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 ScrumHalfHighKickAngularVelocity = new Vector3(-20, 0, -20);

		[SerializeField]
		public Vector3 MinScrumHalfHighKickVelocity = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 MinScrumHalfHighKickAngularVelocity = new Vector3(-20, 0, -20);

		[SerializeField]
		public Vector3 SoccerKickVelocity = new Vector3(15, 2.5f, 15);

		[SerializeField]
		public Vector3 SoccerKickAngularVelocity = new Vector3(0, 0, 0);

		[SerializeField]
		public Vector3 SoccerKickRotation = new Vector3(0, 0, 0);

		[SerializeField]
		public Vector3 ForTouchKickVelocity = new Vector3(20, 15, 20);
        
		[SerializeField]
		public Vector3 ForTouchKickAngularVelocity = new Vector3(-20, 0, -20);
        
		[SerializeField]
		public Vector3 ForTouchKickRotation = new Vector3(0, 0, 0);

		/// <summary>
		/// Tap kick and scrum feed have only rotation or angular settings here, with no velocity.
		/// </summary>
		[SerializeField]
		public Vector3 TapKickRotation = new Vector3(0, 0, 0);

		[SerializeField]
		public Vector3 ScrumFeedAngularVelocity = new Vector3(0, 0, 0);

		[SerializeField]
		public Vector3 ScrumFeedRotation = new Vector3(0, 0, 0);

		/// <summary>
		/// Charge rates for each kick type, highest for grubbers (10) and lowest for kickoffs (2).
		/// </summary>
		[SerializeField]
		public float GrubberKickChargeRate = 10f;

		[SerializeField]
		public float ChipKickChargeRate = 7.5f;

		[SerializeField]
		public float PuntChargeRate = 5.0f;

		[SerializeField]
		public float UpUnderChargeRate = 2.5f;

		[SerializeField]
		public float DropGoalChargeRate = 2.5f;

		[SerializeField]
		public float ScrumHalfBoxKickChargeRate = 5f;

		[SerializeField]
		public float KickoffChargeRate = 2f;

		[SerializeField]
		public float RuckReleaseSpeed = 5.0f;

		[SerializeField]
		public float MaulReleaseSpeed = 20.0f;

		/// <summary>
		/// Catch heights ascend from low (0.6) through mid (1.2) to high (1.6).
		/// </summary>
		[SerializeField]
		public float LowCatchHeight = 0.6f;

		[SerializeField]
		public float MidCatchHeight = 1.2f;

		[SerializeField]
		public float HighCatchHeight = 1.6f;

		[SerializeField]
		public float BallPlacementSpeed = 15.0f;

		[SerializeField]
		public float ConversionAimHeightOffset = 45.0f;

		[SerializeField]
		public float GoalKickAimingSpeed = 0.8f;

		[SerializeField]
		public float GoalKickAimingLimit = 45.0f;

		[SerializeField]
		public float KickingPowerIncrement = 0.001f;

		[SerializeField]
		public float KickForTouchAngleStep = 5f;

		[SerializeField]
		public float KickDownFieldAngleStep = 5f;

		[SerializeField]
		public float KickAheadOfTargetAngleStep = 5f;

		/// <summary>
		/// Distance bands named from the touch line toward the centre, ascending 15, 20, 25 by
		/// default.
		/// </summary>
		[SerializeField]
		public float CloseToTouchLine = 15;

		[SerializeField]
		public float InbetweenTouchAndCenter = 20f;

		[SerializeField]
		public float CloseToCenter = 25;

		[SerializeField]
		public float WindHeightThreshold = 3.28f;

		[SerializeField]
		public float WindDragCoefficient = 0.07f;

		[SerializeField]
		public float WindVelocityMultiplier = 3.0f;

		[SerializeField]
		public float WindMultiplier = 1.0f;

		[SerializeField]
		public float MaxHeightForSoccerKick = 0.5f;

		[SerializeField]
		public float DistanceFromBallForSoccerKick = 1f;

		/// <summary>
		/// NoWind copies of the launch velocities. Except for MinChipKickVelocityNoWind, whose z is
		/// 7.5 against 10 in MinChipKickVelocity, each default equals its counterpart above. Each
		/// pair has to be retuned separately. Angular velocities and rotations have no NoWind
		/// copies.
		/// </summary>
		[SerializeField]
		public Vector3 GrubberHardVelocityNoWind = new Vector3(8, 2.5f, 8);

		[SerializeField]
		public Vector3 GrubberLightVelocityNoWind = new Vector3(5, 2.5f, 5);

		[SerializeField]
		public Vector3 ChipKickVelocityNoWind = new Vector3(10, 10, 10);

		[SerializeField]
		public Vector3 MinChipKickVelocityNoWind = new Vector3(7.5f, 10, 7.5f);

		[SerializeField]
		public Vector3 PuntVelocityNoWind = new Vector3(25, 10, 25);

		[SerializeField]
		public Vector3 MinPuntVelocityNoWind = new Vector3(10, 15, 10);

		[SerializeField]
		public Vector3 UpUnderVelocityNoWind = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 MinUpUnderVelocityNoWind = new Vector3(10, 10, 10);

		[SerializeField]
		public Vector3 ConversionKickVelocityNoWind = new Vector3(20, 15, 20);

		[SerializeField]
		public Vector3 KickoffVelocityNoWind = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 MinKickoffVelocityNoWind = new Vector3(10, 10, 10);

		[SerializeField]
		public Vector3 HighKickoffVelocityNoWind = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 MinHighKickoffVelocityNoWind = new Vector3(10, 10, 10);

		[SerializeField]
		public Vector3 DropGoalKickVelocityNoWind = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 MinDropGoalKickVelocityNoWind = new Vector3(10, 15, 10);

		[SerializeField]
		public Vector3 DropOutKickVelocityNoWind = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 ScrumHalfBoxKickVelocityNoWind = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 MinScrumHalfBoxKickVelocityNoWind = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 ScrumHalfHighKickVelocityNoWind = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 MinScrumHalfHighKickVelocityNoWind = new Vector3(10, 25, 10);

		[SerializeField]
		public Vector3 SoccerKickVelocityNoWind = new Vector3(15, 2.5f, 15);

		[SerializeField]
		public Vector3 ForTouchKickVelocityNoWind = new Vector3(20, 15, 20);

		[SerializeField]
		public Vector3 BallOffsetInLeftHand = new Vector3(-0.1f, 0.1f, -0.01f);

		/// <summary>
		/// Returns the Ball component held by the TunablesManager instance.
		/// </summary>
		public static BallTunables GetInstance() {
			return TunablesManager.GetInstance().Ball;
		}
	}
}
