/*
 * Holds one recorded tick: the time since the previous tick, the absolute time it was stored, and
 * one RecordableFrame per recordable. ReplaySystem fills Recordables in registration order, so
 * entry i belongs to recordable i.
 */
using UnityEngine;
using System.Collections.Generic;
using PELRILOR;

namespace PELRILOR.Rugby.Gameplay
{

    public class ReplayFrame{

        private List<RecordableFrame> recordables;           

        public ReplayFrame(float deltaTime, float absoluteTime){
            DeltaTime = deltaTime;
            AbsoluteTime = absoluteTime;
            recordables = new List<RecordableFrame>();
        }

        public float DeltaTime { get; set; }            // Time since last frame.
        /// <summary>
        /// Set only by the constructor; ReplaySystem passes Time.time here.
        /// </summary>
        public float AbsoluteTime { get; private set; } // Time since recording started.
        public List<RecordableFrame> Recordables{
            get{
                return recordables;
            }
            set{
                recordables = value;
            }
        }

    }

}
