// A plain stand-in for the audio toolkit's AudioSubItem, not the real one: the clip an audio object
// plays (null when no clip is known).
using UnityEngine;

public class AudioSubItem
{
	public AudioClip Clip;
}
