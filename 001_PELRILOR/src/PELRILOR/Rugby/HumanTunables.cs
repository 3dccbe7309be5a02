using UnityEngine;

namespace PELRILOR.Rugby
{
    public class HumanTunables : MonoBehaviour
    {
        public static HumanTunables GetInstance()
        {
            return TunablesManager.GetInstance().Human;
        }
    }
}
