using UnityEngine;

namespace PELRILOR.Rugby
{
    public class DefensiveTunables : MonoBehaviour
    {
        public static DefensiveTunables GetInstance()
        {
            return TunablesManager.GetInstance().Defensive;
        }
    }
}
