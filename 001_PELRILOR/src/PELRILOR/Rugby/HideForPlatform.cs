/*
 * On Awake, makes every UI widget on this object and its children fully transparent unless the
 * platform from GameManager is in AvailablePlatforms; the widgets stay enabled, and only their
 * alpha changes.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{	
	public class HideForPlatform : MonoBehaviour
	{	
		public RuntimePlatform[] AvailablePlatforms;
		
		private void Awake()
		{	
			RuntimePlatform platform = GameManager.GetCurrentPlatform();
			
			bool bFoundIt = false;
			for(int cntr = 0; cntr < AvailablePlatforms.Length; ++cntr)
			{
				if(AvailablePlatforms[cntr] == platform)
				{
					bFoundIt = true;
				}
			}
			
			if(false == bFoundIt)
			{
				UIWidget[] presentationWidgets = GetComponentsInChildren<UIWidget>();
                for (int index = 0; index < presentationWidgets.Length; ++index)
				{
                    presentationWidgets[index].alpha = 0.0f;
				}
			}
		}
	}
}
