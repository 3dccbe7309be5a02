/*
 * Replays an animator state from a saved pose when R is pressed, then matches the body toward a
 * target position each frame while slowing a spinner as the match window closes.
 */
using UnityEngine;

public class MatchTargetTest : MonoBehaviour
{
    private Animator animator;
    private Vector3 startPosition;
    private Quaternion startRotation;
    private bool transitioning;

    public TackleAnimationData tackleData;
    public string state = string.Empty;
    public float matchStart;
    public float matchStop = 1f;
    public Transform target;
    public Spin spinner;

    private void Start()
    {
        this.animator = base.GetComponent<Animator>();
        this.startPosition = base.transform.position;
        this.startRotation = base.transform.rotation;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            base.transform.rotation = this.startRotation;
            base.transform.position = this.startPosition;
            this.animator.Play(this.state, 0, 0f);
            this.transitioning = true;
        }
        else if (this.transitioning)
        {
            // For one frame after the replay, no matching runs, so the restarted state can take
            // effect first.
            this.transitioning = false;
        }
        else
        {
            // The current match is cancelled without snapping, then restarted toward the target's
            // current position; rotation weight 0 leaves rotation free.
            this.animator.InterruptMatchTarget(false);
            this.animator.MatchTarget(this.target.position, this.target.rotation, AvatarTarget.Body, new MatchTargetWeightMask(Vector3.one, 0f), this.matchStart, this.matchStop);
        }
        float normalizedTime = this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        // With matchStart 0 and matchStop 1, speed holds at 0.2 up to normalized time 0.5, then
        // falls to 0; at 0.75 it is 0.2 × 0.5 = 0.1.
        this.spinner.rotationsPerSecond.y = 0.2f * Mathf.Clamp01(Mathf.InverseLerp(this.matchStop, this.matchStart, normalizedTime) * 2f);
    }
}
