using UnityEngine;

namespace PELRILOR.Rugby
{
    public class LineoutPositionTwoManTunables : MonoBehaviour
    {
        public static LineoutPositionTwoManTunables GetInstance()
        {
            return TunablesManager.GetInstance().LineoutPositionTwoMan;
        }
    }
}
