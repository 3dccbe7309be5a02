/*
 * Holds off-the-ball run settings as public fields on a Unity component, and saved component
 * values replace these defaults. They cover scissor runs, follow-up angles and urgency, run timing
 * after a pass or kick, and passline zone size, and GetInstance fetches the shared copy through
 * TunablesManager's OffTheBall member.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
    public class OffTheBallTunables : MonoBehaviour
    {
        /// <summary>
        /// It has no initializer, so it starts as the zero vector until a saved value is set.
        /// </summary>
        public Vector3 ScissorTargetOffset;
        public float CloseEnoughToScissorTarget = 1f;
        public float TimeToStayInPositionAfterScissor = 5f;
        public float MinAngleForScissorRunner = 5f;
        public float MaxUrgencyForScissorRunner = 0.7f;
        public float ChipMaxAngleForOffTheBall = 50f;
        public float UpUnderMaxAngleForOffTheBall = 50f;
        public float GrubberMaxAngleForOffTheBall = 50f;
        public float MaxUrgencyForOffTheBall = 0.8f;
        public float TimeToContinueRunAfterPass = 2f;
        public float UrgencyForRunAfterPass = 0.8f;
        public float TimeToContinueRunAfterKick = 2f;
        public float UrgencyForRunAfterKick = 1f;

        public float OffTheBallPasslineZoneWidth = 8f;
        public float OffTheBallPasslineZoneLength = 16f;

        public static OffTheBallTunables GetInstance()
        {
            return TunablesManager.GetInstance().OffTheBall;
        }
    }
}
