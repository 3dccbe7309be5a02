using UnityEngine;

namespace PELRILOR.Rugby
{
    public class KickAngleTunables : MonoBehaviour
    {
        public static KickAngleTunables GetInstance()
        {
            return TunablesManager.GetInstance().KickAngle;
        }
    }
}
