using UnityEngine;

namespace PELRILOR.Rugby
{
    public class LineoutPositionFiveManTunables : MonoBehaviour
    {
        public static LineoutPositionFiveManTunables GetInstance()
        {
            return TunablesManager.GetInstance().LineoutPositionFiveMan;
        }
    }
}
