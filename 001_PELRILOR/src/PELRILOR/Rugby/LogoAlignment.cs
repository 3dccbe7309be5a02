/*
 * Moves a logo away from its starting local position by offsets given as fractions of the widget's
 * size, and can mirror the horizontal offset.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
    public class LogoAlignment : MonoBehaviour
    {
        public bool FlipHorizontal = false;

        private Vector3 originalPosition;

        public void Awake()
        {
            // Each call to SetNewAlignment adds its offset to this stored base, so repeated calls
            // replace the earlier offset instead of adding up.
            originalPosition = this.transform.localPosition;
        }

        public void SetNewAlignment(LogoAlignmentData newAlignment)
        {
            UIWidget widget = this.GetComponent<UIWidget>();

            if (widget != null)
            {
                Vector3 offset = Vector3.zero;
                // For example, xOffSet 0.5 on a 200-wide widget moves it 100 units right, or 100
                // left when FlipHorizontal is set.
                offset.x = newAlignment.xOffSet * widget.width;
                offset.y = newAlignment.yOffSet * widget.height;

                if (FlipHorizontal)
                {
                    offset.x = -offset.x;
                }

                this.transform.localPosition = originalPosition + offset;
            }
        }
    }
}
