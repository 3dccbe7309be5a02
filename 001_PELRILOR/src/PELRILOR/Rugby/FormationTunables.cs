using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// How far the scrum-half hangs back from a formation, attacking and defending.
    /// </summary>
    public class FormationTunables : MonoBehaviour
    {
        public float ScrumHalfHangBackOffenseOffset = 1.5f;
        public float ScrumHalfHangBackDefenseOffset = 1.0f;

        public static FormationTunables GetInstance()
        {
            return TunablesManager.GetInstance().Formation;
        }
    }
}
