using UnityEngine;

/// <summary>
/// Times the step of a BundleTest that runs between Begin and End, in real seconds and frames,
/// and logs the result.
/// </summary>
public class BundleStats : MonoBehaviour
{
    public float Seconds { get; private set; }
    public int Frames { get; private set; }

    private float startTime;
    private int startFrame;

    public void Begin()
    {
        startTime = Time.realtimeSinceStartup;
        startFrame = Time.frameCount;
    }

    public void End()
    {
        Seconds = Time.realtimeSinceStartup - startTime;
        Frames = Time.frameCount - startFrame;
        Debug.Log(name + ": " + Seconds + " s over " + Frames + " frames");
    }
}
