using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby
{
	/// <summary>
	/// Where the gameplay cameras stand for a look point. The side-on camera sits on the near
	/// touchline side (positive x) and faces straight across the pitch; the end-on camera sits
	/// behind the play in the team's direction (targetDirection). Each takes the look point by ref
	/// because the limits may move it.
	/// </summary>
	public partial class BroadcastController
	{
		/// <summary>
		/// The side-on pose without limits: cameraDistance (negative) in front of the look point in
		/// x, at the gameplay elevation, with the look's z.
		/// </summary>
		private void CalculateLookAtTargetNoBoundsChecks(ref Vector3 lookAtTarget, out Vector3 cameraPosition)
		{
			cameraPosition = new Vector3(lookAtTarget.x - gamePlayParams.cameraDistance, gamePlayParams.elevation, lookAtTarget.z);
		}

		/// <summary>
		/// The side-on pose within the limits: the look x stays between ballFarLimit and
		/// ballNearLimit and the camera x between sideLineFarLimit and sideLineNearLimit. The
		/// camera height goes from elevation (ball at its near limit) to minElevation (ball at its
		/// far limit). Camera and look stop endZoneLimit short of each try line, and lockType
		/// records at which end they are held.
		/// </summary>
		private void CalculateLookAtTarget(ref Vector3 lookAtTarget, out Vector3 cameraPosition)
		{
			lookAtTarget.x = Mathf.Clamp(lookAtTarget.x, gamePlayParams.ballFarLimit, gamePlayParams.ballNearLimit);

			float zLimit = FieldConstants.GoalLineZ - gamePlayParams.endZoneLimit;
			if (lookAtTarget.z <= -zLimit)
			{
				lookAtTarget.z = -zLimit;
				lockType = LockType.Left;
			}
			else if (lookAtTarget.z >= zLimit)
			{
				lookAtTarget.z = zLimit;
				lockType = LockType.Right;
			}
			else
			{
				lockType = LockType.Unlocked;
			}

			CalculateLookAtTargetNoBoundsChecks(ref lookAtTarget, out cameraPosition);
			cameraPosition.x = Mathf.Clamp(cameraPosition.x, gamePlayParams.sideLineFarLimit, gamePlayParams.sideLineNearLimit);
			float farness = Mathf.InverseLerp(gamePlayParams.ballNearLimit, gamePlayParams.ballFarLimit, lookAtTarget.x);
			cameraPosition.y = Mathf.Lerp(gamePlayParams.elevation, gamePlayParams.minElevation, farness);
		}

		/// <summary>
		/// The end-on pose: cameraDistance (negative) behind the look point in the direction of
		/// play, at the end-on elevation (the kick-off distance and elevation during a kick-off).
		/// The look height stays between ballLowerLimit and ballUpperLimit, the look stays within
		/// ballNearLimit ahead of halfway and ballFarLimit behind it, and the camera x within
		/// sideLineLimit of the middle (lineOutLimit at a lineout).
		/// </summary>
		private void CalculateLookAtTargetEndOn(ref Vector3 lookAtTarget, out Vector3 cameraPosition)
		{
			float distance = gamePlayEndOnParams.cameraDistance;
			float elevation = gamePlayEndOnParams.elevation;
			float sideLimit = gamePlayEndOnParams.sideLineLimit;
			if (referee != null)
			{
				switch (referee.State)
				{
					case Referee.GameState.Kickoff:
						distance = gamePlayEndOnParams.cameraAtKickOff;
						elevation = gamePlayEndOnParams.elevationAtKickOff;
						break;
					case Referee.GameState.Lineout:
					case Referee.GameState.QuickLineout:
						sideLimit = gamePlayEndOnParams.lineOutLimit;
						break;
				}
			}

			lookAtTarget.y = Mathf.Clamp(lookAtTarget.y, gamePlayEndOnParams.ballLowerLimit, gamePlayEndOnParams.ballUpperLimit);
			float ahead = Mathf.Clamp(lookAtTarget.z * targetDirection, -gamePlayEndOnParams.ballFarLimit, gamePlayEndOnParams.ballNearLimit);
			lookAtTarget.z = ahead * targetDirection;

			cameraPosition = new Vector3(
				Mathf.Clamp(lookAtTarget.x, -sideLimit, sideLimit),
				elevation,
				(ahead + distance) * targetDirection);
		}
	}
}
