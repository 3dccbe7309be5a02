/*
 * Lets the user place an end marker with the mouse and then moves the character's root onto it
 * with target matching over a chosen slice of the current clip. Update projects the cursor onto
 * the ground plane: Shift with a left click places the marker, Shift with a left drag aims it, and
 * Shift with a right drag sets its height. OnGUI picks start and end times in seconds. Go hands
 * them to Retarget, which restarts the state, returns the character to its Awake pose and starts
 * the match.
 */
using System.Collections;
using UnityEngine;

public class RetargetingDemonstration : MonoBehaviour
{
    private Vector3 retargetPosition;
    private Quaternion retargetRotation;
    private bool mirror;
    private float startRetargetTime;
    private float endRetargetTime;
    private Animator anim;
    private Animator startLocation;
    private Animator endLocation;
    public Transform endIndicator;
    private Vector3 startingLocation;
    private Quaternion startingOrientation;

    private void Awake()
    {
        this.anim = base.GetComponent<Animator>();
        this.startingLocation = base.transform.position;
        this.startingOrientation = base.transform.rotation;
    }

    private void Update()
    {
        // If the ray is parallel to the ground or points away from it, the point stays at the
        // origin.
        Vector3 zero = Vector3.zero;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Plane plane = new Plane(Vector3.up, Vector3.zero);
        float distance;
        if (plane.Raycast(ray, out distance))
        {
            zero = ray.GetPoint(distance);
        }
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetMouseButtonDown(0))
        {
            this.endIndicator.position = zero;
        }
        else if (Input.GetKey(KeyCode.LeftShift) && Input.GetMouseButton(0) &&
            this.endIndicator.position != zero)
        {
            // The inequality guard keeps the look direction from being a zero vector.
            this.endIndicator.rotation = Quaternion.LookRotation((zero - this.endIndicator.position).normalized);
        }
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetMouseButton(1))
        {
            // A vertical plane through the marker catches the cursor's height. Only y is copied
            // from it, so the marker's x and z stay put.
            Plane plane2 = new Plane(Vector3.forward, this.endIndicator.position);
            float num;
            if (plane2.Raycast(ray, out num))
            {
                Vector3 point = ray.GetPoint(num);
                Vector3 position = this.endIndicator.position;
                position.y = point.y;
                this.endIndicator.position = position;
            }
        }
    }

    private void OnGUI()
    {
        AnimationClip clip = this.anim.GetCurrentAnimationClipState(0)[0].clip;
        GUILayout.BeginArea(new Rect(10f, 10f, 200f, 300f));
        GUILayout.Label("Retarget StartTime", new GUILayoutOption[0]);
        this.startRetargetTime = GUILayout.HorizontalSlider(this.startRetargetTime, 0f, clip.length, new GUILayoutOption[0]);
        GUILayout.Label("Retarget EndTime", new GUILayoutOption[0]);
        this.endRetargetTime = GUILayout.HorizontalSlider(this.endRetargetTime, 0f, clip.length, new GUILayoutOption[0]);
        // The end time is pulled up to the start time, so the match window never has negative
        // length.
        if (this.endRetargetTime < this.startRetargetTime)
        {
            this.endRetargetTime = this.startRetargetTime;
        }
        this.mirror = GUILayout.Toggle(this.mirror, "Mirror?", new GUILayoutOption[0]);
        if (GUILayout.Button("Go", new GUILayoutOption[0]))
        {
            if (this.anim.isMatchingTarget)
            {
                this.anim.InterruptMatchTarget();
            }
            // The times are divided by clip length to turn seconds into normalized time. For
            // example, 0.5 s of a 2 s clip gives 0.25.
            base.StartCoroutine(Retarget(this.anim, this.startRetargetTime / clip.length,
                this.endRetargetTime / clip.length, this.endIndicator.position, this.endIndicator.rotation,
                this.startingLocation, this.startingOrientation));
        }
        GUILayout.EndArea();
    }

    private IEnumerator Retarget(Animator animator, float startTime, float endTime, Vector3 position, Quaternion rotation,
        Vector3 startPosition, Quaternion startOrientation)
    {
        animator.Play(animator.GetCurrentAnimatorStateInfo(0).nameHash, 0, 0f);
        // This waits one frame so the restart applies before the pose reset and the match.
        yield return null;
        base.transform.position = startPosition;
        base.transform.rotation = startOrientation;
        // The mask weights position and rotation fully, so the root lands on the marker's pose by
        // endTime.
        animator.MatchTarget(position, rotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f), startTime, endTime);
        yield break;
    }
}
