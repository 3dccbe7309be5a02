using UnityEngine;

namespace PELRILOR.Rugby
{
    public class FullTeamPositionTunables : MonoBehaviour
    {
    }
}
