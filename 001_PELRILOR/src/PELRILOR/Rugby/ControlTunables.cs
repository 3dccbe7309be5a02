using UnityEngine;

namespace PELRILOR.Rugby
{
    public class ControlTunables : MonoBehaviour
    {
        public static ControlTunables GetInstance()
        {
            return TunablesManager.GetInstance().Control;
        }
    }
}
