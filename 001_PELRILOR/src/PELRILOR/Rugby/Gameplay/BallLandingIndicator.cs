/*
 * Marks where a kicked ball will land with a ground marker that shrinks as the ball nears that
 * spot. SetKickPosition places the marker, records the kick's horizontal length and shows it.
 * Update then rescales it each frame and hides it once the ball is low or held. Ball must be
 * assigned before the marker is enabled.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay 
{
    public class BallLandingIndicator : MonoBehaviour
    {
        private const float BALL_LANDING_INDICATOR_POSITION_Y = 0.01f;
        private const float MIN_SCALE_PERCENTAGE = 0.2f;
        private float mKickDistance = 0.0f;

        private float mDefaultScaleX;
        private float mDefaultScaleY;
        private float mDefaultScaleZ;

        private bool mEnabled;
        private Vector3 mEndPosition;
        
        public Ball Ball;

        public void Awake()
        {
            mDefaultScaleX = transform.localScale.x;
            mDefaultScaleY = transform.localScale.y;
            mDefaultScaleZ = transform.localScale.z;

            renderer.material.color = new Color(1.0f, 1.0f, 0.0f);
            SetEnabled(false);
        }
        
        public void OnDestroy()
        {
            Ball = null;
        }

        public void Update()
        {
            // Hides the marker once the ball's y position is at or below 0.2 or the ball is held;
            // otherwise resizes it.
            if(mEnabled && (MIN_SCALE_PERCENTAGE >= Ball.Position.y || Ball.IsHeld))
            {
                SetEnabled(false);
            }
            else if(mEnabled)
            {
                UpdateSize();
            }
        }

        private void UpdateSize()
        {
            Vector3 ballPosition = Ball.Position;

            float deltaX = ballPosition.x - mEndPosition.x;
            float deltaZ = ballPosition.z - mEndPosition.z;
            float distance = Mathf.Sqrt(deltaX * deltaX + deltaZ * deltaZ);

            // Scale is the remaining horizontal distance divided by the kick length, clamped to
            // 0.2 to 1. For a 40 unit kick, a ball 10 away gives 0.25, and a ball 2 away gives
            // 0.05, which is raised to 0.2. A zero kick length uses the raw distance instead.
            float scale = (mKickDistance > 0) ? (distance / mKickDistance) : distance;

            if (scale < MIN_SCALE_PERCENTAGE) 
            {
                scale = MIN_SCALE_PERCENTAGE;
            }

            if (float.IsInfinity(scale) || float.IsNaN(scale) || scale > 1.0f) 
            {
                scale = 1.0f;
            }

            transform.localScale = new Vector3(scale * mDefaultScaleX, mDefaultScaleY, scale * mDefaultScaleZ);
        }

        public void SetKickPosition(Vector3 startPosition, Vector3 endPosition)
        {
            // Only x and z of the end point are kept and the marker is pinned at a fixed small
            // height, so the kick length is measured on the ground plane.
            Vector3 position = new Vector3(endPosition.x, BALL_LANDING_INDICATOR_POSITION_Y, endPosition.z);
            mEndPosition = position;
            transform.position = mEndPosition;

            float deltaX = startPosition.x - mEndPosition.x;
            float deltaZ = startPosition.z - mEndPosition.z;
            mKickDistance = Mathf.Sqrt(deltaX * deltaX + deltaZ * deltaZ);
            SetEnabled(true);
        }

        public void SetSizeForConversion()
        {
            transform.localScale = new Vector3(mDefaultScaleX, mDefaultScaleY, mDefaultScaleZ);
        }

        public void SetPosition(Vector3 pos) 
        {
            transform.position = pos;
        }

        public void SetEnabled(bool enabled)
        {
            mEnabled = enabled;
            renderer.enabled = enabled;
        }
    }
}
