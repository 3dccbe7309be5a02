using UnityEngine;

namespace PELRILOR.Rugby
{
    public class FormationTunables : MonoBehaviour
    {
        public static FormationTunables GetInstance()
        {
            return TunablesManager.GetInstance().Formation;
        }
    }
}
