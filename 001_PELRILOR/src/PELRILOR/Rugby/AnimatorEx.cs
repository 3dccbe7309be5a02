/*
 * Takes over root motion for an animated character: DoMove, called from an OnAnimatorMove handler,
 * moves the transform in one of four ways. While a match-target window is running, it follows a
 * position curve from the start pose, corrected toward the requested target, and turns toward the
 * target orientation. Otherwise it follows an attached transform, applies scaled and turned root
 * motion while steering, or applies the Animator's root motion unchanged. MatchRootTarget and
 * UpdateMatchTarget set up the window and its predicted end, and the Start and Cancel methods
 * switch mode.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
	[RequireComponent(typeof(Animator))]
	public class AnimatorEx : MonoBehaviour
	{
		private Animator animator;

		private enum AnimatorMode
		{
			Normal,
			Attached,
			Steering,
		}
		
		private AnimatorMode mode;

		private Transform attached;
		private float steeringReduction;
		private float steeringTurnRate;
		
		
		private Vector3 attachedOffset;
		private Quaternion attachedOrientationOffset;
		
		private Vector3 matchTargetStartPosition;
		private Vector3 matchTargetEndPosition;
		private Vector3 matchTargetVelocity;
		private Vector3AnimationCurve matchTargetPosCurve;
		
		private Quaternion matchTargetStartOrientation;
		private Quaternion matchTargetEndOrientation;
		private Quaternion matchTargetRotationVelocity;
		private QuaternionAnimationCurve matchTargetOrientationCurve;
		
		private float matchTargetStartTime;
		private float matchTargetEndTime;
		
		private float matchTargetCurveStartNormalizedTime;
		private float matchTargetCurveEndNormalizedTime;
		
		
		private Vector3 predictEndPoint;
		
		
		
		
		private void Awake()
		{
			animator = GetComponent<Animator>();
		}

		private void Start()
		{
			// DoMove is called directly by another component, so it still runs while this
			// component is disabled.
			enabled = false;
		}
		
		private void OnDestroy()
		{
			animator = null;
		}
		
		
		public void DoMove()
		{

			// Nothing moves unless the Animator exists and applyRootMotion is on.
			if (animator && animator.applyRootMotion)
			{
				float time = Time.time;
				
				// A match-target window takes priority over every mode until Time.time reaches its
				// end time; CancelMatchTarget sets that time to -1 to end it.
				if (time < matchTargetEndTime)
				{
					// The fraction runs from 0 to 1 over the window and is mapped into the chosen
					// part of the curve; with a curve range of 0.2..0.6, a fraction of 0.5 reads
					// the curve at 0.4.
					float fraction = (time - matchTargetStartTime)/(matchTargetEndTime - matchTargetStartTime);
					
					float normalizedCurveTime =
						fraction*(matchTargetCurveEndNormalizedTime - matchTargetCurveStartNormalizedTime) +
						matchTargetCurveStartNormalizedTime;
					
					// The correction grows linearly toward the gap between the target and
					// predictEndPoint. At fraction 1 the curve term plus the start position equals
					// predictEndPoint, so the result lands exactly on matchTargetEndPosition.
					Vector3 diffHack = (matchTargetEndPosition - predictEndPoint)*fraction;
					
					
					Vector3 startHack = matchTargetPosCurve.Evaluate(matchTargetCurveStartNormalizedTime);
					
					// Curve offsets are measured from the curve's start value and turned by the
					// start orientation, so the path is relative to where the character began.
					transform.position = matchTargetStartPosition +
							matchTargetStartOrientation*(matchTargetPosCurve.Evaluate(normalizedCurveTime) - startHack) +
							diffHack;
					
					// Turns by the share of the remaining time that this frame covers: 0.02 s with
					// 0.1 s left gives 0.2, and the factor reaches 1 as the window closes.
					float moveSpeed = Mathf.Clamp01(Time.deltaTime/(matchTargetEndTime - time));
					transform.rotation = Quaternion.Slerp(transform.rotation, matchTargetEndOrientation, moveSpeed);
				}
				else if (mode == AnimatorMode.Attached)
				{
					// Reapplies the offset and relative rotation captured in StartAttached, so the
					// character moves with the attached transform.
					transform.position = attached.TransformPoint(attachedOffset);
					transform.rotation = attached.rotation*attachedOrientationOffset;
				}
				else if (mode == AnimatorMode.Steering)
				{
					transform.Translate(animator.deltaPosition*steeringReduction, Space.World);
					// 57.29578 is degrees per radian, so steeringTurnRate is a yaw in radians
					// added on each move, not scaled by the frame time.
					transform.rotation = transform.rotation*animator.deltaRotation*Quaternion.AngleAxis(57.29578f*steeringTurnRate, Vector3.up);

				}
				else
				{
					transform.Translate(animator.deltaPosition, Space.World);
					transform.rotation = transform.rotation*animator.deltaRotation;
				}
			}
		}
		
		
		
		public void StartSteering()
		{
			mode = AnimatorMode.Steering;
			steeringReduction = 1.0f;
		}

		public void UpdateSteering(float movementMultiplier, float turnRate)
		{
			steeringReduction = movementMultiplier;
			// The turn rate is scaled by the same multiplier: 0.5 and 0.2 give 0.1 radians per
			// move. StartSteering resets the movement scale to 1 but keeps the last turn rate.
			steeringTurnRate = turnRate*movementMultiplier;
		}

		public void CancelSteering()
		{
			mode = AnimatorMode.Normal;
		}

		/// <summary>
		/// Records the character's position and rotation relative to attached, which DoMove
		/// dereferences for as long as the mode lasts.
		/// </summary>
		public void StartAttached(Transform attached)
		{
			mode = AnimatorMode.Attached;
			this.attached = attached;
			attachedOffset = attached.InverseTransformPoint(transform.position);
			attachedOrientationOffset = Quaternion.Inverse(attached.rotation)*transform.rotation;
		}
		
		
		public void CancelAttached()
		{
			mode = AnimatorMode.Normal;
		}
		
		
		/// <summary>
		/// Starts a window secondsFromNow long from the current pose; the curve range defaults to
		/// the whole curve, 0..1.
		/// </summary>
		public void MatchRootTarget(float secondsFromNow,
			Vector3 newTarget,
			Quaternion newOrientation,
			Vector3AnimationCurve posCurve,
			QuaternionAnimationCurve orientCurve,
			
			float curveStartNormalizedTime = 0.0f,
			float curveEndNormalizedTime = 1.0f)
		{
			matchTargetEndTime = Time.time + secondsFromNow;
			matchTargetStartTime = Time.time;
			
			matchTargetStartPosition = transform.position;
			matchTargetEndPosition = newTarget;
			
			matchTargetEndOrientation = newOrientation;
			matchTargetStartOrientation = transform.rotation;
			
			matchTargetPosCurve = posCurve;
			matchTargetOrientationCurve = orientCurve;

			matchTargetCurveStartNormalizedTime = curveStartNormalizedTime;
			matchTargetCurveEndNormalizedTime = curveEndNormalizedTime;
			
			RecalcMatchTargetVelocity();
		}

		public void RecalcMatchTargetVelocity()
		{
			float fraction = (Time.time - matchTargetStartTime)/(matchTargetEndTime - matchTargetStartTime);
			
			float normalizedCurveTime =
				fraction*(matchTargetCurveEndNormalizedTime - matchTargetCurveStartNormalizedTime) +
				           matchTargetCurveStartNormalizedTime;


			// Predicts where the curve alone would carry the character from its start pose,
			// along the same path that DoMove follows.
			Vector3 predictEnd = matchTargetStartPosition + matchTargetStartOrientation*(matchTargetPosCurve.Evaluate(matchTargetCurveEndNormalizedTime) -
				matchTargetPosCurve.Evaluate(matchTargetCurveStartNormalizedTime));
			
			// This depends only on the start pose and curve range, not on the current time; DoMove
			// uses it to size its correction.
			predictEndPoint = predictEnd;
			
			
			float timeToGo = (matchTargetEndTime - Time.time);
			
			matchTargetVelocity = (matchTargetEndPosition - predictEnd)/timeToGo;

			Quaternion predictEndOrientation =
				matchTargetOrientationCurve.Evaluate(matchTargetCurveEndNormalizedTime)*
					Quaternion.Inverse(matchTargetOrientationCurve.Evaluate(normalizedCurveTime));
			
			Quaternion totalRotDiff = matchTargetEndOrientation*Quaternion.Inverse(predictEndOrientation);
			
			float angle;
			Vector3 axis;
			
			totalRotDiff.ToAngleAxis(out angle, out axis);
			matchTargetRotationVelocity = Quaternion.AngleAxis(angle/timeToGo, axis);
		}
		

		/// <summary>
		/// With complete set, the character snaps to the target pose; otherwise it stays wherever
		/// the curve left it.
		/// </summary>
		public void CancelMatchTarget(bool complete)
		{
			if (complete)
			{
				transform.position = matchTargetEndPosition;
				transform.rotation = matchTargetEndOrientation;
			}
			matchTargetEndTime = -1.0f;
		}
		
		/// <summary>
		/// A new target takes effect at once through the correction term: moving the target 1 m at
		/// fraction 0.5 shifts the character 0.5 m on the next move.
		/// </summary>
		public void UpdateMatchTarget(Vector3 newTarget, Quaternion newOrientation)
		{
			matchTargetEndPosition = newTarget;
			matchTargetEndOrientation = newOrientation;

			RecalcMatchTargetVelocity();
		}
	}
}
