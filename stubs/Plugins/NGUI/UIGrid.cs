// A plain stand-in for the NGUI-style UI toolkit's UIGrid, not the real one: the game only holds
// and looks it up.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
}
