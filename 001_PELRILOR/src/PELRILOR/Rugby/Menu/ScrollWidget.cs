/*
 * A Widget whose depth methods act on every UIWidget in its hierarchy. Its init and animations end
 * at once, and focus and selection are plain stored flags.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    public class ScrollWidget : Widget
    {
        private bool isSelected;
        
        public override IEnumerator Init()
        {
            yield break;
        }

        public override bool InFocus
        {
            get;
            set;
        }

        public override bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
            }
        }

        public override IEnumerator AnimateIn()
        {
            yield break;
        }
        
        public override IEnumerator AnimateOut()
        {
            yield break;
        }

        public override void SetDepth( int depth )
        {
            // Adds depth as an offset instead of assigning it: widgets at 2 and 5 given
            // SetDepth(10) become 12 and 15, so repeated calls add up.
            GetComponentsInChildren<UIWidget>().ToList().ForEach(w => w.depth += depth);
        }

        public override int GetDepth()
        {
            // Returns -999 when no UIWidget is found, or when every widget's depth is at or below
            // -999.
            int highest = -999;
            GetComponentsInChildren<UIWidget>().ToList().ForEach(w => 
            {
                if ( w.depth > highest )
                    highest = w.depth;
            });

            return highest;
        }

        public override void SetVisible(bool visible)
        {
        }
    }
}
