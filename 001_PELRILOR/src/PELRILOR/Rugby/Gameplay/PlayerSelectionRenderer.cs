/*
 * Draws a ring on the ground around the parent Player while that player is human-controlled or
 * holds the ball, outside replays, redrawing it through an ALWAYS_UPDATE callback that Awake
 * registers and OnDestroy removes.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    [ExecuteInEditMode()]
    public class PlayerSelectionRenderer : MonoBehaviour
    {
        [SerializeField] private LineRenderer line;

        /// <summary>
        /// SelectionRendererUpdate sets renderer.enabled every frame, so a value set here lasts
        /// only until the next update.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return renderer.enabled;
            }

            set
            {
                renderer.enabled = value;
            }
        }

        [SerializeField] private Color color;
        [SerializeField] private float defaultActiveLineSize;
        [SerializeField] private float defaultInactiveLineSize;

        //lines
        [SerializeField] private int lengthOfLineRender;

        [SerializeField] private float radius;
        [SerializeField] private float lineSize;

        Player player;

        public void Awake()
        {
            line = GetComponent<LineRenderer>();
            line.SetVertexCount(lengthOfLineRender);
            // The Player must sit on the parent object; without one the ring stays hidden.
            player = transform.parent.GetComponent<Player>();

            FrameUpdateManager.AddUpdate(FrameUpdateManager.FrameUpdateGroup.ALWAYS_UPDATE, this, SelectionRendererUpdate);
        }

        public void OnDestroy()
        {
            FrameUpdateManager.RemoveUpdate(FrameUpdateManager.FrameUpdateGroup.ALWAYS_UPDATE, this, SelectionRendererUpdate);
        }

        public void SelectionRendererUpdate(float delta)
        {
            if (player != null && (player.IsHuman || player.HasBall))
            {
                // The ring is hidden when no ReplayManager exists or a replay is showing.
                if (ReplayManager.Exists() && !ReplayManager.Instance.IsShowingReplay())
                {
                    renderer.enabled = true;
                    // A human with the ball gets the configured colour, a human without it gray,
                    // and a CPU player with the ball cyan.
                    renderer.material.SetColor("_Color", (player.IsHuman ? (player.HasBall ? this.color : Color.gray) : Color.cyan));
                    lineSize = defaultActiveLineSize;
                    line.SetWidth(lineSize, lineSize);

                    // The step splits the circle into lengthOfLineRender - 1 parts, so the last
                    // vertex lands on the first and closes the ring; with 5 vertices they sit at
                    // 0, 90, 180, 270 and 360 degrees.
                    float angle = 2 * Mathf.PI / (lengthOfLineRender - 1);
                    transform.position = player.Position;
                    float x = transform.position.x;
                    float y = transform.position.z;

                    for (int i = 0; i < lengthOfLineRender; i++)
                    {
                        float theta = angle * i;
                        float adjustedX = x + radius * Mathf.Cos(theta);
                        float adjustedY = y + radius * Mathf.Sin(theta);
                        // Vertices lie in the ground plane just above zero height, centred on the
                        // player's x and z.
                        line.SetPosition(i, new Vector3(adjustedX, 0.01f, adjustedY));
                    }
                }
                else
                {
                    renderer.enabled = false;
                }
            }
            else
            {
                renderer.enabled = false;
            }
        }
    }
}
