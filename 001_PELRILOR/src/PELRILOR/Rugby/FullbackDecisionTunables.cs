using UnityEngine;

namespace PELRILOR.Rugby
{
    public class FullbackDecisionTunables : MonoBehaviour
    {
    }
}
