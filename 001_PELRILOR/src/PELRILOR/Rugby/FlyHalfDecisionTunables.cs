/*
 * Plain inspector values with no logic of their own, grouped by zone (own half, opponent half,
 * opponent 22) and by creativity. The defaults of each group sum to 1; for example, opponent-half
 * kick 0.3 + run 0.3 + pass 0.4. Changing one chance therefore needs a matching change to another
 * in its group.
 */
using System;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// The fly-half's choice with the ball, by zone and by the team's creativity. In each set the
    /// kick, run and pass chances add up to 1, and so do the kind-of-kick chances (cross kick,
    /// grubber, downfield); an alternate set is the choice when the default is not taken.
    /// </summary>
    [Serializable]
    public class FlyHalfDecisionTunables : MonoBehaviour
    {
        /// <summary>
        /// The own-half set splits the choice four ways, not three: touch 0.3 + downfield 0.2 + run
        /// 0.2 + pass 0.3 = 1.
        /// </summary>
        public float OwnHalfDefaultForTouchChance = 0.3f;
        public float OwnHalfDefaultDownfieldChance = 0.2f;
        public float OwnHalfDefaultRunChance = 0.2f;
        public float OwnHalfDefaultPassChance = 0.3f;

        public float OpponentHalfDefaultKickChance = 0.3f;
        public float OpponentHalfDefaultRunChance = 0.3f;
        public float OpponentHalfDefaultPassChance = 0.4f;
        /// <summary>
        /// The kind of kick once kicking: cross kick 0.2 + grubber 0.3 + downfield 0.5 = 1.
        /// </summary>
        public float OpponentHalfDefaultCrossKickChance = 0.2f;
        public float OpponentHalfDefaultGrubberChance = 0.3f;
        public float OpponentHalfDefaultDownfieldChance = 0.5f;

        public float OppHalfMediumCreativityDefaultKickChance = 0.3f;
        public float OppHalfMediumCreativityDefaultRunChance = 0.3f;
        public float OppHalfMediumCreativityDefaultPassChance = 0.4f;
        public float OppHalfMediumCreativityDefaultCrossKickChance = 0.3f;
        public float OppHalfMediumCreativityDefaultGrubberChance = 0.3f;
        public float OppHalfMediumCreativityDefaultDownfieldChance = 0.4f;
        /// <summary>
        /// The alternate pair: drop goal 0.3 + pass 0.7 = 1.
        /// </summary>
        public float OppHalfMediumCreativityAlternateDropGoalChance = 0.3f;
        public float OppHalfMediumCreativityAlternatePassChance = 0.7f;

        public float OppHalfHighCreativityKickChance = 0.3f;
        public float OppHalfHighCreativityRunChance = 0.3f;
        public float OppHalfHighCreativityPassChance = 0.4f;
        public float OppHalfHighCreativityCrossKickChance = 0.4f;
        public float OppHalfHighCreativityGrubberChance = 0.3f;
        public float OppHalfHighCreativityDownfieldChance = 0.3f;

        /// <summary>
        /// The medium-creativity 22 set has no kick chance, and grubber takes its place: 0.2 + 0.4
        /// + 0.4 = 1.
        /// </summary>
        public float Opp22MediumCreativityDefaultGrubberChance = 0.2f;
        public float Opp22MediumCreativityDefaultRunChance = 0.4f;
        public float Opp22MediumCreativityDefaultPassChance = 0.4f;
        public float Opp22MediumCreativityAlternateDropGoalChance = 0.4f;
        public float Opp22MediumCreativityAlternatePassChance = 0.6f;

        public float Opp22HighCreativityKickChance = 0.3f;
        public float Opp22HighCreativityRunChance = 0.3f;
        public float Opp22HighCreativityPassChance = 0.4f;
        public float Opp22HighCreativityCrossKickChance = 0.4f;
        /// <summary>
        /// High-creativity 22 kicks: cross kick 0.4 + grubber 0.4 + downfield 0.2 = 1.
        /// </summary>
        public float Opp22HighCreativityGrubberChance = 0.4f;
        public float Opp22HighCreativityDownfieldChance = 0.2f;
    }
}
