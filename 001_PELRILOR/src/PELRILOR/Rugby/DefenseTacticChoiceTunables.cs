using UnityEngine;

namespace PELRILOR.Rugby
{
    public class DefenseTacticChoiceTunables : MonoBehaviour
    {
    }
}
