/*
 * Only stores an inspector colour, RelativeColor, white by default.
 */
using UnityEngine;

public class StadiumFlagPlaceholder : MonoBehaviour {
    public Color RelativeColor = Color.white;
}
