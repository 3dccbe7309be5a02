using UnityEngine;

namespace PELRILOR.Rugby
{
    public class KickCurvesTunables : MonoBehaviour
    {
        public static KickCurvesTunables GetInstance()
        {
            return TunablesManager.GetInstance().KickCurves;
        }
    }
}
