using UnityEngine;

namespace PELRILOR.Rugby
{
    public class FlyHalfDecisionTunables : MonoBehaviour
    {
    }
}
