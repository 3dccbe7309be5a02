/*
 * Forwards messages to Unity's log; calls compile away unless INPUT_PRINTS is defined.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace InputLib
{
    public class InputPrint
    {
        [Conditional("INPUT_PRINTS")]
        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }



    }
}
