using UnityEngine;

namespace PELRILOR.Rugby
{
    public class InsideDecisionTunables : MonoBehaviour
    {
    }
}
