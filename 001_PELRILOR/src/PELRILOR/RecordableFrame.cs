using UnityEngine;
using PELRILOR.Rugby.Gameplay;
using PELRILOR;

namespace PELRILOR
{
    /// <summary>
    /// One recordable's state in one stored frame. ReplaySystem adds up DeltaTime into RecordTime,
    /// counting from that recordable's last StartRecording.
    /// </summary>
    public class RecordableFrame{

        public RecordableFrame(){
        }

        // We add the things that we want to store for a replay. It is frames and not whole timelines
        // as conversion of interpolation could loose accuracy.
        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
        public float DeltaTime { get; set; }        // Time since last frame.
        public float RecordTime { get; set; }       // Time since recording started.
        public float AnimatorTime { get; set; }     // For animators.
        public int ReplayFrameIndex { get; set; }   // For replay.
        public int GameFrameIndex { get; set; }
    }
}
