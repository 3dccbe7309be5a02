using UnityEngine;

/// <summary>
/// Turns its transform every frame by rotationsPerSecond, in whole turns per second about each
/// local axis. MatchTargetTest slows it down over a match window.
/// </summary>
public class Spin : MonoBehaviour
{
    public Vector3 rotationsPerSecond;

    private void Update()
    {
        transform.Rotate(rotationsPerSecond * (360f * Time.deltaTime));
    }
}
