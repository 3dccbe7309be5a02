/*
 * Four sets of tactic chances, one for each pitch zone, with GetTactic picking the set for a zone.
 * The defaults of each set add up to 1: 0.5 + 0.3 + 0.2 everywhere, but 0.3 + 0.3 + 0.4 in the own
 * 22.
 */
using PELRILOR.Rugby.Gameplay;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// The CPU's choice of defensive tactic in each zone of the pitch: the chances of drift and
    /// man-on-man, the rest blitz.
    /// </summary>
    public class DefenseTacticChoiceTunables : MonoBehaviour
    {
        [System.Serializable]
        public class TacticsFieldPositionTunables
        {
            public float Drift = 0.5f;
            public float ManonMan = 0.3f;
            public float Blitz = 0.2f;
        }

        public TacticsFieldPositionTunables Opponent22 = new TacticsFieldPositionTunables();
        public TacticsFieldPositionTunables OpponentHalf = new TacticsFieldPositionTunables();
        public TacticsFieldPositionTunables OwnHalf = new TacticsFieldPositionTunables();
        /// <summary>
        /// Only the own-22 set starts from values of its own, tilted towards blitz. Values set on
        /// the component in the scene replace all of these defaults.
        /// </summary>
        public TacticsFieldPositionTunables Own22 = new TacticsFieldPositionTunables { Drift = 0.3f, ManonMan = 0.3f, Blitz = 0.4f };

        public TacticsFieldPositionTunables GetTactic(Team.FieldPosition position)
        {
            switch (position)
            {
                case Team.FieldPosition.Opponent22:
                    return Opponent22;
                case Team.FieldPosition.OpponentHalf:
                    return OpponentHalf;
                case Team.FieldPosition.Own22:
                    return Own22;
            }

            // OwnHalf, and any zone not named above, falls through to this set.
            return OwnHalf;
        }
    }
}
