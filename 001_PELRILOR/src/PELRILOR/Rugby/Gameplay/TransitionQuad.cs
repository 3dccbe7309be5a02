/*
 * Starts the quad's material as fully transparent black, so a screen fade can raise its alpha from
 * zero.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class TransitionQuad : MonoBehaviour
    {
        public void Awake()
        {
            //Set the color to clear
            Color transitionColor = Color.black;
            transitionColor.a = 0;
            renderer.material.color = transitionColor;
        } 
    }
}
