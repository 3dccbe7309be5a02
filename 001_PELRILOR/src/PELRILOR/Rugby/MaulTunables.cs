using UnityEngine;

namespace PELRILOR.Rugby
{
    public class MaulTunables : MonoBehaviour
    {
        public static MaulTunables GetInstance()
        {
            return TunablesManager.GetInstance().Maul;
        }
    }
}
