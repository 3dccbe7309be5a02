/*
 * Places an arrow on the edge of the UI that points toward the ball when the ball is off screen.
 * Start measures the orthographic UI camera's visible extent and registers this instance with the
 * current ball. A caller then passes viewport coordinates to UpdatePositionAndOrientation.
 * SetEnabled shows or hides the arrow through the panel's alpha and does not deactivate the
 * object.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class BallDirectionArrow : MonoBehaviour 
    {
        private const float ARROW_SIZE = 0.1f;
        private const float ARROW_DEPTH = 0.5f;

        /// <summary>
        /// Mirrors the panel's visible state; SetEnabled writes alpha only when the requested state
        /// differs from this flag.
        /// </summary>
        private bool isEnabled = false;

        // Screen coordinates
        private float height;
        private float width;
        private float halfHeight;
        private float halfWidth;

        private UnityEngine.Camera uiCamera;
        private UIPanel panel;

        public void Start()
        {
            panel = GetComponent<UIPanel>();
            
            // Forced to true first because SetEnabled ignores a call that matches the current
            // state, so this makes sure the panel alpha really is set to zero at start.
            isEnabled = true;
            SetEnabled(false);

            if (uiCamera == null)
            {
                uiCamera = Util.FindUICamera();
            }
            
            if (uiCamera != null)
            {
                // An orthographic size is half the visible height, so size 1 with aspect 16:9
                // gives a UI of 2 by about 3.56 units. Without a UI camera both values stay zero
                // and every arrow position ends up near the centre.
                height = 2 * uiCamera.orthographicSize;
                width = height * uiCamera.aspect;
            }
            
            halfHeight = height / 2;
            halfWidth = width / 2;
            
            if (RugbyGame.Exists() && RugbyGame.GetInstance().Referee != null && RugbyGame.GetInstance().Referee.Ball != null)
            {
                RugbyGame.GetInstance().Referee.Ball.BallDirectionArrow = this;
            }
        }
        
        public void OnDestroy()
        {
            if (RugbyGame.Exists() && RugbyGame.GetInstance().Referee != null && RugbyGame.GetInstance().Referee.Ball != null)
            {
                if (RugbyGame.GetInstance().Referee.Ball.BallDirectionArrow != null)
                {
                    RugbyGame.GetInstance().Referee.Ball.BallDirectionArrow = null;
                }
            }
            
            uiCamera = null;
            panel = null;
        }

        public bool IsEnabled()
        {
            return isEnabled;
        }

        /// <summary>
        /// Takes a viewport point, where 0 to 1 on each axis is on screen. Below and above are
        /// tested before left and right, so a point past a corner snaps to the bottom or top edge,
        /// and a point inside the viewport leaves the arrow where it was. With the 2 by 3.56 UI,
        /// viewport (0.5, -0.2) gives x 0, so the arrow sits at (0, -0.9) and is turned -90 degrees
        /// to point down.
        /// </summary>
        public void UpdatePositionAndOrientation(Vector3 viewportFromWorldCoord)
        {
            // Convert from viewport coordinates to NGUI screen coordinates
            float x = width * viewportFromWorldCoord.x - halfWidth;
            float y = height * viewportFromWorldCoord.y - halfHeight;
            
            if (viewportFromWorldCoord.y < 0)
            {
                Vector3 pos = new Vector3(x, -halfHeight + ARROW_SIZE, ARROW_DEPTH);
                transform.localPosition = pos;
                transform.rotation = Quaternion.AngleAxis(-90.0f, Vector3.forward);
            }
            else if (viewportFromWorldCoord.y > 1)
            {
                Vector3 pos = new Vector3(x, halfHeight - ARROW_SIZE, ARROW_DEPTH);
                transform.localPosition = pos;
                transform.rotation = Quaternion.AngleAxis(90.0f, Vector3.forward);
            }
            else if (viewportFromWorldCoord.x < 0)
            {
                Vector3 pos = new Vector3(-halfWidth + ARROW_SIZE, y, ARROW_DEPTH);
                transform.localPosition = pos;
                transform.rotation = Quaternion.AngleAxis(180.0f, Vector3.forward);
            }
            else if (viewportFromWorldCoord.x > 1)
            {
                Vector3 pos = new Vector3(halfWidth - ARROW_SIZE, y, ARROW_DEPTH);
                transform.localPosition = pos;
                transform.rotation = Quaternion.AngleAxis(0.0f, Vector3.forward);
            }
        }
        
        public void SetEnabled(bool enabled)
        {
            if (isEnabled != enabled)
            {
                isEnabled = enabled;
                panel.alpha = enabled ? 1.0f : 0.0f;
            }
        }
    }
}
