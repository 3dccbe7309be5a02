using UnityEngine;

namespace PELRILOR.Rugby
{
    public class ChaseTunables : MonoBehaviour
    {
        public static ChaseTunables GetInstance()
        {
            return TunablesManager.GetInstance().Chase;
        }
    }
}
