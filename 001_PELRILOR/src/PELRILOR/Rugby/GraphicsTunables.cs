using UnityEngine;

namespace PELRILOR.Rugby
{
    public class GraphicsTunables : MonoBehaviour
    {
        public static GraphicsTunables GetInstance()
        {
            return TunablesManager.GetInstance().Graphics;
        }
    }
}
