/*
 * A view controller that holds button and results panel references; its Init coroutine ends at
 * once.
 */
using System.Collections;

namespace PELRILOR.Rugby.Menu
{
    public class GameplayPanelViewController : ViewController
    {   
        public UnityEngine.GameObject button;
        public UnityEngine.GameObject resultsPanel;

        public override IEnumerator Init()
        {
            yield break;
        }
    }
}
