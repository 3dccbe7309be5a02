using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// One menu input handed to a registered action: which input, the stick or pad direction and
    /// the pad it came from. oldAxis is the direction the same input had on the frame before,
    /// so a held direction can be told from a fresh push.
    /// </summary>
    public struct InputData
    {
        public InputType type;
        public Vector2 axis;
        public Vector2 oldAxis;
        public int controllerId;

        public bool HasAxisChanged()
        {
            return axis != oldAxis;
        }
    }
}
