/*
 * Every frame, rebuilds the attached GUIText from SystemInfo: operating system, system and
 * graphics memory sizes, graphics device name, processor type and count, and shader level.
 */
using UnityEngine;

public class ShowSystemInfo : MonoBehaviour {

	public void Update () 
    {
        guiText.text = "OS: " + SystemInfo.operatingSystem;
        guiText.text += "\nSystem Memory Size: " + SystemInfo.systemMemorySize;
        guiText.text += "\nGraphics Memory Size: " + SystemInfo.graphicsMemorySize;
        guiText.text += "\nGraphics Device Name: " + SystemInfo.graphicsDeviceName;
        guiText.text += "\nProcessor: " + SystemInfo.processorType;
        guiText.text += "\nProcessor Count: " + SystemInfo.processorCount;
        guiText.text += "\nGraphics Shader Level: " + SystemInfo.graphicsShaderLevel;


	}
	
}
