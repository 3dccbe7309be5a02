/*
 * Holds run, pass and downfield chances by field region as fields on a Unity component. Each
 * region's defaults add up to 1, for example 0.6 + 0.05 + 0.35 for own half.
 */
using System;
using UnityEngine;

namespace PELRILOR.Rugby
{
    [Serializable]
    public class OutsideDecisionTunables : MonoBehaviour
    {
        public float OppHalfRunChance = 0.65f;
        public float OppHalfPassChance = 0.35f;
        public float Opp22RunChance = 0.3f;
        public float Opp22PassChance = 0.7f;
        public float OwnHalfRunChance = 0.6f;
        public float OwnHalfDownfieldChance = 0.05f;
        public float OwnHalfPassChance = 0.35f;
    }
}
