/*
 * Plain data for a pass: who threw it, who should catch it, where and when, flags for the kind of
 * pass, plus optional queued and off-the-ball requests.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class OffTheBallInfo
    {
        public bool IsOffTheBallRequested;
        public SystemControllerIndex InitiatedByControllerId;     
    }

    public class PassInfo
    {
        public Player Passer;
        public Player IntendedCatcher;

        public Vector3 PassedFromPos;
        public Vector3 IntendedCatchPos;

        public float IntendedCatchTime;

        public bool RunOntoBall;
        public bool IsScrumHalfAction;
        public bool StartedAsOffload;
        public bool IsChistera;
        public bool IsCatchPosValid;
        public bool WasDirectionalPass;

        public QueuedInfo QueuedInfo;
        public OffTheBallInfo OffTheBallInfo;

        /// <summary>
        /// Nulls every object reference, clearing the queued info's own references first;
        /// positions, time and flags are kept.
        /// </summary>
        public void ClearReferences()
        {
            Passer = null;
            IntendedCatcher = null;
            OffTheBallInfo = null;
            if( QueuedInfo != null )
            {
                QueuedInfo.ClearReferences();
                QueuedInfo = null;
            }
        }
    }
}
