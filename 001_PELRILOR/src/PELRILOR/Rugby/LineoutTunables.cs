using UnityEngine;

namespace PELRILOR.Rugby
{
    public class LineoutTunables : MonoBehaviour
    {
        public static LineoutTunables GetInstance()
        {
            return TunablesManager.GetInstance().Lineout;
        }
    }
}
