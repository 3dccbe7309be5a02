using UnityEngine;

namespace PELRILOR.Rugby
{
    public class EndOfHalfTunables : MonoBehaviour
    {
        public static EndOfHalfTunables GetInstance()
        {
            return TunablesManager.GetInstance().EndOfHalf;
        }
    }
}
