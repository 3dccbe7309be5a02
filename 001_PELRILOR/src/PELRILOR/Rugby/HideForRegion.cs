/*
 * On Awake, sets this object's own widget alpha to zero when any entry in AvailableRegions is
 * something other than EU or NONE. Only the listed entries are checked.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
    public class HideForRegion : MonoBehaviour
    {
        public GameManager.GAME_REGION[] AvailableRegions;

        private void Awake()
        {
            UIWidget w = GetComponent<UIWidget>();
            // Objects without a UIWidget are left as they are.
            if (w != null)
            {
                for (int cntr = 0; cntr < AvailableRegions.Length; ++cntr)
                {
                    if (AvailableRegions[cntr] != GameManager.GAME_REGION.EU && AvailableRegions[cntr] != GameManager.GAME_REGION.NONE)
                    {
                        Debug.Log("marking for destroy");
                        w.alpha = 0;
                    }

                }
            }
        }

    }
}
