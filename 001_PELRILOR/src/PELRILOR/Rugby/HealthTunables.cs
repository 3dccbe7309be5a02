using UnityEngine;

namespace PELRILOR.Rugby
{
    public class HealthTunables : MonoBehaviour
    {
        public static HealthTunables GetInstance()
        {
            return TunablesManager.GetInstance().Health;
        }
    }
}
