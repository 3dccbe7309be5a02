/*
 * Holds the glow and tint sprites for a player marker and its radar marker.
 */
using UnityEngine;
using PELRILOR.Rugby;


public class RadarMarker : MonoBehaviour
{
	public UISprite PlayerMarkerGlow;
	public UISprite PlayerMarkerTint;

	public UISprite RadarMarkerGlow;
	public UISprite RadarMarkerTint;
}
