using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Kit dirt: the shader's multiplier and floor in wet and dry weather, and the dirt (0 to 1)
    /// a tackle or a ruck adds.
    /// </summary>
    public class GraphicsTunables : MonoBehaviour
    {
        public float DirtDryMultiplier = 1.0f;
        public float DirtDryFloor = 0.2f;
        public float DirtWetMultiplier = 2.0f;
        public float DirtWetFloor = 0.4f;

        public float DirtAddedForTackleDry = 0.05f;
        public float DirtAddedForTackleWet = 0.1f;
        public float DirtAddedForRuckDry = 0.05f;
        public float DirtAddedForRuckWet = 0.1f;

        public static GraphicsTunables GetInstance()
        {
            return TunablesManager.GetInstance().Graphics;
        }
    }
}
