/*
 * Serializable pair that maps a non-Vita input type to its Vita counterpart.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    [System.Serializable]
    public class VitaIconSwap
    {
        public InputType nonVita;
        public InputType Vita;
    }
}
