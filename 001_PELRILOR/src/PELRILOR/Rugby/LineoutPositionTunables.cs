using UnityEngine;

namespace PELRILOR.Rugby
{
    public class LineoutPositionTunables : MonoBehaviour
    {
        public static LineoutPositionTunables GetInstance()
        {
            return TunablesManager.GetInstance().LineoutPosition;
        }
    }
}
