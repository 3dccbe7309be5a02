/*
 * An in-game Unity tool for authoring and previewing paired tackle animations. In edit mode a
 * single animator is scrubbed through an IMGUI timeline, and keyframes, contact offsets, pairings
 * and transitions are set on the selected TackleAnimationData; a recording coroutine samples root
 * and body motion into curves. In test mode a tackler and a tacklee animator are reset to start
 * poses, and a chain of coroutines plays the contact phase, an optional struggle, then a take-down
 * or escape. Each of these phases steers its animator toward a contact point shared through one
 * TacklePlaybackInfo. Transform writes that must follow the animator's own evaluation are queued
 * on onNextFrame and run once in LateUpdate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PELRILOR.Rugby.Gameplay
{
    public class ScrubbingEditor : MonoBehaviour
    {
        /// <summary>
        /// Width in pixels of the right-hand panel. The bottom timeline area also subtracts this
        /// width so the two areas never overlap.
        /// </summary>
        private const float kPanelWidth             = 700;
        /// <summary>
        /// Width of each of the two columns inside the edit panel: the settings column on the left
        /// and the scrolling pairs and transitions list on the right.
        /// </summary>
        private const float kPairablesBoxWidth      = 350;
        /// <summary>
        /// Height of the timeline drawer, which is anchored one pixel above the bottom edge of the
        /// screen.
        /// </summary>
        private const float kTimeLineDrawerHeight   = 150;
        /// <summary>
        /// Width of the clip picker window. It is centred by subtracting this value from the screen
        /// width and halving the result.
        /// </summary>
        private const float kClipSelectionWindowSize = 500;

        /// <summary>
        /// DrawRightPanel casts this enum to and from a toolbar index, so the member order must
        /// match the "Edit Clip" / "Test Playback" label order.
        /// </summary>
        enum TackleEditorMode
        {
            EditClip,
            TestClips
        }

        /// <summary>
        /// Marker for the contact point. In edit mode it sits at the body position plus the rotated
        /// contact offset; in test mode it sits at the playback contact point with the tackler's
        /// orientation.
        /// </summary>
        public Transform            bodyPositionOffset;
        /// <summary>
        /// Only the local Y Euler angle of this arrow is written, from the angle slider, and the
        /// write is deferred to LateUpdate.
        /// </summary>
        public Transform            angleArrow;
        /// <summary>
        /// Animator that is scrubbed in edit mode and sampled by CalculateVelocity. Its pose at
        /// Awake becomes the reference frame for all recorded curves.
        /// </summary>
        public Animator             editModel;
        /// <summary>
        /// Tackler and tacklee animators are active only in test mode; SwitchToEdit hides them and
        /// SwitchToTest shows them.
        /// </summary>
        public Animator             tacklerModel;
        public Animator             tackleeModel;
        /// <summary>
        /// These indicators are placed with the mouse while placement indicators are on, and they
        /// then serve as the start transforms of the test tackle.
        /// </summary>
        public Transform            tackleeIndicator;
        public Transform            tacklerIndicator;
        /// <summary>
        /// Found in Awake when left unassigned. Its rotation is disabled while placement indicators
        /// are on, so mouse drags place indicators instead of turning the camera.
        /// </summary>
        public CameraControl        cameraController;
        /// <summary>
        /// Queried for pairing candidates, transition options, playback info and phase
        /// continuations.
        /// </summary>
        public TackleAnimationDatabase tackleDatabase;
        /// <summary>
        /// Sampled over the normalized time 0..1 of a hand-off to drive the weight of animator
        /// layer 1.
        /// </summary>
        public AnimationCurve       passOffWeightCurve;

        /// <summary>
        /// Clip data being edited. While it is null the edit panel and timeline draw nothing, and
        /// switching to test mode only logs an error.
        /// </summary>
        public TackleAnimationData  currentData;
        /// <summary>
        /// Normalized scrub position in the range 0..1. It is multiplied by the clip length to show
        /// seconds.
        /// </summary>
        private float               scrubberVal;
        private float               angleSliderVal;
        private Vector3             bodyOffsetAmount;
        /// <summary>
        /// Reference pose captured in Awake. Recorded curves are stored relative to it, and
        /// scrubbing rebuilds the world pose from it.
        /// </summary>
        private Vector3             startPosition;
        private Quaternion          startRotation;
        /// <summary>
        /// True while CalculateVelocity records. It hides both panels and blocks looped test
        /// playback, so nothing else drives editModel during sampling.
        /// </summary>
        private bool                operationInProgress;

        /// <summary>
        /// Actions queued by GUI code and invoked once in LateUpdate, after the Animator has
        /// evaluated the pose requested by Play. Bone positions read there are therefore current.
        /// </summary>
        private event System.Action onNextFrame;

        //test stuff
        private TackleAnimationData testTacklerData;
        private TackleAnimationData testTackleeData;
        private TackleAnimationData testTackleSpecialMove;
        /// <summary>
        /// Whether the tacklee first plays a chosen special move before the tackle attempt; only
        /// offered for non-dive tacklers.
        /// </summary>
        private bool                testTackleUseSpecialMove;
        /// <summary>
        /// Seconds the special move runs before the tackle attempt starts. StartSpecialMove
        /// compares it with the move's end-retarget time.
        /// </summary>
        private float               testTackleSpecialMoveWaitTime;
        /// <summary>
        /// Multiplier on playback speed, set by a slider from 0.05 to 3.
        /// </summary>
        private float               testTackleSpeed = 1f;
        private Vector3             testTackleContactTargetOffset;
        /// <summary>
        /// When on, each phase transition moves the speed halfway toward 1. For example, 3 becomes
        /// 2 after the contact phase and 1.5 after the struggle.
        /// </summary>
        private bool                testTackleUseSpeedSmoothing;

        public GUISkin              skin;
        private TackleEditorMode    mode;

        /// <summary>
        /// Toolbar index: 0 don't avoid, 1 to 3 right/left/back in the tacklee's local space, 4
        /// controller. GetStruggleVector maps the index to a direction.
        /// </summary>
        private int                 tackleTestAvoidanceMode = 0;
        /// <summary>
        /// Seconds of struggle, set by a slider from 0.1 to 2. It seeds struggleTimeRemaining when
        /// a struggle is forced.
        /// </summary>
        private float               tackleTestStruggleTime = 1.5f;
        /// <summary>
        /// Toggled by Play/Pause. While it is true, Update starts a new test tackle each time the
        /// previous one has finished.
        /// </summary>
        private bool                loopPlayback;
        /// <summary>
        /// Set by PlayTestTackle and cleared at the end of the playback coroutines, so looped
        /// playback never starts two tackles at once.
        /// </summary>
        private bool                playingTackle;
        /// <summary>
        /// Forcing a struggle also makes ContinueStruggle drain struggle time at real-time rate
        /// regardless of the avoidance direction.
        /// </summary>
        private bool                tackleTestForceStruggle = false;
        private bool                tackleTestForceEscape = false;
        /// <summary>
        /// When on, the tacklee starts an upper-body pass tackleTestOffloadTime seconds into
        /// PlaybackTackle, running alongside the tackle coroutines.
        /// </summary>
        private bool                tackleTestOffloadBall = false;
        /// <summary>
        /// Vertical pass blend value, limited by its slider to -1..0. The horizontal value uses
        /// -1..1.
        /// </summary>
        private float               tackleTestOffloadDirY = 0;

        //clip selection
        private bool                isClipSelectOpen = true;
        /// <summary>
        /// Forward speed in units per second assumed for the tacklee in dive tests. It sets the
        /// tacklee's start distance and the predicted contact position.
        /// </summary>
        private float               tackleeTestSpeed = 1;
        /// <summary>
        /// Index into the clip list of the picker. It must be within that list's range when Load is
        /// pressed.
        /// </summary>
        private int                 currentClipSelection;
        private Vector2             clipSelectScroll;
        private Vector2             scrollView;
        private System.Func<AnimationClip, bool> clipFilter;

        //variables for randomized testing
        private bool                usePlacementIndicators;
        /// <summary>
        /// Ground point where the mouse button went down. The indicator stays pinned there and
        /// turns to face the drag direction.
        /// </summary>
        private Vector3             placementFirstClickPosition;
        /// <summary>
        /// True from mouse-down until mouse-up, so a held button moves the indicator only after a
        /// press that happened in placement mode.
        /// </summary>
        private bool                waitingForUnclick;
        private Transform           placementTarget;
        /// <summary>
        /// A dive connects only when the predicted gap is below both this forward distance and the
        /// sideways distance; each slider ranges from 0.5 to 5.
        /// </summary>
        private float               diveTackleCutoffFwdDistance = 1f;
        private float               diveTackleCutoffSideDistance = 1f;
        private float               tackleTestAvoidSpeed = 1f;
        /// <summary>
        /// Delay in seconds, from the start of PlaybackTackle, before the offload pass plays.
        /// </summary>
        private float               tackleTestOffloadTime = 1f;
        private float               tackleTestOffloadDirX = -1f;

        /// <summary>
        /// Callback that receives the clip chosen in the picker. Whichever button opens the picker
        /// replaces it, so Load routes the clip to editing, the tackler slot, the tacklee slot or
        /// the special-move slot.
        /// </summary>
        private event System.Action<AnimationClip> withSelectedClip;

        /// <summary>
        /// Runs queued transform writes after this frame's animation evaluation. Clearing the event
        /// after invoking it makes each queued action run exactly once.
        /// </summary>
        void LateUpdate ()
        {
            if (onNextFrame != null)
            {
                onNextFrame ();
                onNextFrame = null;
            }
        }

        /// <summary>
        /// A new loop iteration needs test mode, a tackler clip, no running tackle and no
        /// recording. A tacklee clip is also needed unless the tackler clip is a dive, because dive
        /// tests move the tacklee with a fixed forward speed.
        /// </summary>
        void Update ()
        {
            if (loopPlayback && !playingTackle && !operationInProgress && mode == TackleEditorMode.TestClips && testTacklerData != null)
            {
                if (testTackleeData != null || testTacklerData.clipType == TackleAnimationData.ClipType.Dive)
                {
                    PlayTestTackle ();
                }
            }

            if (mode == TackleEditorMode.TestClips && usePlacementIndicators)
            {
                // The mouse ray is intersected with the ground plane y = 0 through the origin to
                // get the point under the cursor.
                Plane plane = new Plane (Vector3.up, Vector3.zero);
                Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
                float rayDistance;
                plane.Raycast (ray, out rayDistance);
                Vector3 hitPoint = ray.GetPoint (rayDistance);
                // Button 0 (left) places the tackler indicator and button 1 (right) places the
                // tacklee indicator.
                for (int buttonIndex = 0; buttonIndex < 2; ++buttonIndex)
                {
                    if (Input.GetMouseButtonDown (buttonIndex))
                    {
                        placementFirstClickPosition = hitPoint;
                        waitingForUnclick = true;
                        if (buttonIndex == 0)
                        {
                            placementTarget = tacklerIndicator;
                        }
                        else
                        {
                            placementTarget = tackleeIndicator;
                        }
                    }

                    // While the button is held, the indicator stays at the click point and turns
                    // toward the cursor. It turns only once the drag exceeds 0.01 units (squared
                    // 0.0001), so LookRotation is never given a near-zero vector.
                    if (Input.GetMouseButton (buttonIndex) && waitingForUnclick && placementTarget != null)
                    {
                        placementTarget.position = placementFirstClickPosition;
                        if ((hitPoint - placementFirstClickPosition).sqrMagnitude > 0.0001f)
                        {
                            placementTarget.rotation = Quaternion.LookRotation (hitPoint - placementFirstClickPosition, Vector3.up);
                        }
                    }

                    if (Input.GetMouseButtonUp (buttonIndex))
                    {
                        waitingForUnclick = false;
                    }
                }
            }
        }

        /// <summary>
        /// The edit model's pose is captured before anything moves it. SwitchToEdit then hides the
        /// test models and opens the picker when no clip is loaded.
        /// </summary>
        void Awake ()
        {
            startPosition = editModel.transform.position;
            startRotation = editModel.transform.rotation;

            SwitchToEdit ();

            if (cameraController == null)
            {
                cameraController = FindObjectOfType<CameraControl> ();
            }
        }

        private void StoreToData (AnimationClip clip)
        {
        }

        private void LoadForEdit (AnimationClip clip)
        {
        }

        private TackleAnimationData LoadClip (AnimationClip clip)
        {
            return null;
        }

        private void LoadForTest (AnimationClip clip, TackleAnimationData.RoleType type)
        {
        }

        /// <summary>
        /// The write is queued for LateUpdate. Only the Y angle changes; X and Z keep their current
        /// values.
        /// </summary>
        private void SetAngleOfContact (float angle)
        {
            onNextFrame += () => 
            {
                Vector3 localAngle = angleArrow.localEulerAngles;
                localAngle.y = angle;
                angleArrow.localEulerAngles = localAngle;
            };
        }

        /// <summary>
        /// Replays the current layer-0 state at the given normalized time and freezes it with speed
        /// 0. The recorded root curves are relative to the start frame, so the world pose is
        /// startPosition plus startRotation times the curve value. The body bone is read in
        /// LateUpdate, after the animator has applied the new pose. This needs currentData with
        /// curves recorded by CalculateVelocity.
        /// </summary>
        private void SetAnimationFrameFromNormalizedTime (float normalizedTime)
        {
            scrubberVal = normalizedTime;
            editModel.Play (editModel.GetCurrentAnimatorStateInfo (0).nameHash, 0, normalizedTime);
            editModel.speed = 0;

            onNextFrame += () => 
            {
                editModel.transform.position = startPosition + startRotation * currentData.rootPositionCurve.Evaluate (normalizedTime);
                editModel.transform.rotation = startRotation * currentData.rootOrientationCurve.Evaluate (normalizedTime);

                bodyPositionOffset.position = editModel.bodyPosition + editModel.bodyRotation * currentData.pointOfContactOffset;
                bodyPositionOffset.rotation = editModel.bodyRotation;
            };
        }

        /// <summary>
        /// Records the clip by playing it in real time with root motion on, sampling body and root
        /// every frame into startRotation-local curves keyed by u = elapsed / clip length. For
        /// example, a frame 0.5 s into a 2 s clip is keyed at u = 0.25. The last key comes from the
        /// first frame where elapsed reaches the length, so its u can be slightly above 1.
        /// </summary>
        private IEnumerator CalculateVelocity(TackleAnimationData animationData)
        {
            operationInProgress = true;
            editModel.applyRootMotion = true;
            var stateId = Animator.StringToHash("Tackling." + currentData.clip.name);

            // The model is reset to the start pose, and one frame is yielded before playback so
            // the reset pose takes effect first.
            ResetAnimator(editModel, animationData, startPosition, startRotation);

            yield return null;

            editModel.Play(stateId, 0, 0);
            editModel.speed = 1;

            float startTime = Time.time;
            float totalTime = animationData.clip.length;

            var bodyPosCurve = new Vector3AnimationCurve();
            var bodyRotCurve = new QuaternionAnimationCurve();
            var rootPosCurve = new Vector3AnimationCurve();
            var rootRotCurve = new QuaternionAnimationCurve();

            // The u = 0 key is taken before any time has advanced, subtracting startPosition and
            // un-rotating by startRotation like every later key.
            bodyPosCurve.AddKey(0.0f, (Quaternion.Inverse(startRotation)) * (editModel.bodyPosition - startPosition));
            bodyRotCurve.AddKey(0.0f, (Quaternion.Inverse(startRotation)) * (editModel.bodyRotation));
            rootPosCurve.AddKey(0.0f, Quaternion.Inverse(startRotation) * (editModel.transform.position - startPosition));
            rootRotCurve.AddKey(0.0f, Quaternion.Inverse(startRotation) * (editModel.transform.rotation));

            while (Time.time - startTime < totalTime)
            {
                yield return null;

                float u = (Time.time - startTime) / totalTime;
                bodyPosCurve.AddKey(u, (Quaternion.Inverse(startRotation)) * (editModel.bodyPosition - startPosition));
                bodyRotCurve.AddKey(u, (Quaternion.Inverse(startRotation)) * (editModel.bodyRotation));
                rootPosCurve.AddKey(u, Quaternion.Inverse(startRotation) * (editModel.transform.position - startPosition));
                rootRotCurve.AddKey(u, Quaternion.Inverse(startRotation) * (editModel.transform.rotation));
            }

            // The new curves replace the old ones only after the whole clip has been sampled.
            animationData.bodyPositionCurve = bodyPosCurve;
            animationData.bodyOrientationCurve = bodyRotCurve;
            animationData.rootPositionCurve = rootPosCurve;
            animationData.rootOrientationCurve = rootRotCurve;

            // The model is put back at the start pose, frozen, and root motion is turned off so
            // scrubbing can place the transform directly.
            editModel.transform.position = startPosition;
            editModel.transform.rotation = startRotation;
            editModel.speed = 0;
            editModel.applyRootMotion = false;
            operationInProgress = false;

            // Velocity is the horizontal root displacement from u = 0 to u = 1 divided by the clip
            // length. For example, a root that moves 3 forward and 0.5 up over 1.5 s loses the
            // height and gives (0, 0, 2).
            Vector3 displacement = animationData.rootPositionCurve.Evaluate(1f) - animationData.rootPositionCurve.Evaluate(0f);
            displacement.y = 0;
            animationData.velocity = displacement / animationData.clip.length;

            StoreToData (currentData.clip);
        }

        /// <summary>
        /// Starts the data's state at time 0, or "Run" when data is null, frozen at speed 0. The
        /// animator is updated twice so the state change is evaluated, and the transform is reset
        /// after each update because root motion may have moved it.
        /// </summary>
        private void ResetAnimator (Animator animator, TackleAnimationData data, Vector3 position, Quaternion orientation)
        {
            var sourceClip = "Run";
            if (data != null)
            {
                // States are addressed as "Tackling." followed by the clip name throughout this
                // class, so each clip needs a state of that name.
                sourceClip = "Tackling." + data.clip.name;
            }

            var runState = Animator.StringToHash(sourceClip);
            animator.Play(runState, 0, 0);
            animator.speed = 0;
            animator.Update(0.1f);

            animator.transform.position = position;
            animator.transform.rotation = orientation;

            animator.Update(0.1f);

            animator.transform.position = position;
            animator.transform.rotation = orientation;

            tacklerModel.applyRootMotion = true;
        }

        /// <summary>
        /// Places both models and starts the matching playback coroutine. For a dive tackler, the
        /// tacklee's offset is one second of running at tackleeTestSpeed. Otherwise the offset is
        /// the tacklee curve at its end-retarget time, and the tackler offset is its own root
        /// position at end-retarget.
        /// </summary>
        void PlayTestTackle ()
        {
            bool isContactPhase = testTacklerData.clipType == TackleAnimationData.ClipType.Dive;

            Vector3 tackleeSpeed = isContactPhase ? tackleeTestSpeed * Vector3.forward : testTackleeData.rootPositionCurve.Evaluate (testTackleeData.endRetargetTime);
            Vector3 tackleeRootPositionOfContact = testTacklerData.rootPositionCurve.Evaluate(testTacklerData.endRetargetTime);
            // For a dive the tackler is turned to face back relative to the tacklee; otherwise its
            // facing comes from the tacklee clip's directionOfContact.
            Quaternion tacklerOrientationToFaceTacklee = isContactPhase == false ? Quaternion.LookRotation (testTackleeData.directionOfContact, Vector3.up) : Quaternion.LookRotation(Vector3.back, Vector3.up);

            if (usePlacementIndicators)
            {
                ResetAnimator (tackleeModel, testTackleeData, tackleeIndicator.position, tackleeIndicator.rotation);
                ResetAnimator (tacklerModel, testTacklerData, tacklerIndicator.position, tacklerIndicator.rotation);
            }
            else 
            {
                // Both start poses are built in a frame facing world left. Each model starts at
                // minus its own offset, so it would reach the origin at contact. For example, at
                // tackleeTestSpeed 4 the tacklee faces -x and starts at (4, 0, 0), one second of
                // running from the origin.
                ResetAnimator (tackleeModel, testTackleeData, (Quaternion.LookRotation(Vector3.left) * -tackleeSpeed), Quaternion.LookRotation(Vector3.left));
                ResetAnimator (tacklerModel, testTacklerData, Quaternion.LookRotation(Vector3.left) * tacklerOrientationToFaceTacklee * -tackleeRootPositionOfContact, Quaternion.LookRotation(Vector3.left) * tacklerOrientationToFaceTacklee);
            }

            // For non-dive tackles the database builds the playback info. For a dive the info is
            // filled in directly with a zero contact point and the phase-1 slots set to the chosen
            // clips, because dive contact is resolved later in PlaybackDiveTackle.
            TacklePlaybackInfo playbackInfo = null;
            if (isContactPhase == false) 
            {
                playbackInfo = tackleDatabase.GeneratePlaybackInfo(tacklerModel, tackleeModel, testTacklerData, testTackleeData);
            }
            else 
            {
                playbackInfo = new TacklePlaybackInfo
                {
                    phase = TackleAnimationData.ClipType.Dive
                    ,tacklerAnimator = tacklerModel
                    ,tackleeAnimator = tackleeModel
                    ,contactPoint = Vector3.zero
                    ,tackleeAnimData = testTackleeData
                    ,tacklerAnimData = testTacklerData
                    ,tackleePhase1AnimData = testTackleeData
                    ,tacklerPhase1AnimData = testTacklerData
                };
            }

            bodyPositionOffset.position = playbackInfo.contactPoint;
            bodyPositionOffset.rotation = playbackInfo.tacklerOrientation;

            // Set before the coroutine starts; each playback coroutine clears it when it ends.
            playingTackle = true;

            // The playback path is chosen in this order: dive, then special move, then standard
            // tackle.
            if (playbackInfo.phase == TackleAnimationData.ClipType.Dive)
            {
                StartCoroutine (PlaybackDiveTackle (playbackInfo, testTackleSpeed));
            }
            else if (testTackleUseSpecialMove)
            {
                StartCoroutine (StartSpecialMove (playbackInfo, testTackleSpecialMove, testTackleSpecialMoveWaitTime));
            }
            else
            {
                StartCoroutine (PlaybackTackle (playbackInfo, testTackleSpeed));
            }
        }

        /// <summary>
        /// The tacklee plays the special move at the given speed. After waitTime, an attempt
        /// follows only if waitTime is earlier than the move's end-retarget time in seconds. For
        /// example, with an end-retarget key of 0.5 on a 1.2 s clip the cutoff is 0.6 s, so a wait
        /// of 0.4 s attempts and a wait of 0.8 s does not.
        /// </summary>
        IEnumerator StartSpecialMove (TacklePlaybackInfo playbackInfo, TackleAnimationData tackleeAnimData, float waitTime, float speed=1.0f)
        {
            tackleeModel.Play ("Tackling." + tackleeAnimData.clip.name);
            tackleeModel.speed = speed;

            float endRetargetTime = tackleeAnimData.GetKeyframe (TackleAnimationData.KeyFrameType.EndRetarget) * tackleeAnimData.clipLength;

            var startTime = Time.time;
            while (Time.time - startTime < waitTime)
            {
                yield return null;
            }

            if (waitTime < endRetargetTime)
            {
                // A 25% random chance turns the attempt into a broken tackle: the move itself
                // becomes the tacklee clip and its first pair becomes the tackler clip, so
                // pairsWith must not be empty here.
                bool brokenTackle = UnityEngine.Random.value < 0.25f;
                if (brokenTackle)
                {
                    playbackInfo.escaped = true;
                    playbackInfo.tackleePhase1AnimData = playbackInfo.tackleeAnimData = tackleeAnimData;
                    playbackInfo.tacklerPhase1AnimData = playbackInfo.tacklerAnimData = tackleeAnimData.pairsWith[0];
                }

                // waitTime is passed as the skip time, so the tacklee's matching starts from where
                // the special move has already reached.
                yield return StartCoroutine (PlaybackTackle (playbackInfo, speed, waitTime));
            }
        }

        /// <summary>
        /// The tackler starts playing from the leave-ground key. For example, with leave-ground
        /// 0.3, contact 0.6 and a 2 s clip, contact is predicted 0.6 s later.
        /// </summary>
        IEnumerator PlaybackDiveTackle (TacklePlaybackInfo playbackInfo, float speed)
        {
            float diveTackleLeaveGroundU = playbackInfo.tacklerPhase1AnimData.GetKeyframe (TackleAnimationData.KeyFrameType.DiveLeftGround);
            float diveTackleContactU = playbackInfo.tacklerPhase1AnimData.GetKeyframe (TackleAnimationData.KeyFrameType.EndRetarget);
            var diveAnim = playbackInfo.tacklerPhase1AnimData;
            playbackInfo.tacklerAnimator.Play("Tackling." + diveAnim.clip.name, 0, diveTackleLeaveGroundU);
            playbackInfo.tacklerAnimator.speed = speed;

            var timeToWaitBeforeMatch = diveTackleLeaveGroundU * diveAnim.clipLength;
            // startTime is set back by the wait itself, so the elapsed time already equals the
            // wait and the loop ends at once. startTime then marks the clip's virtual start, as if
            // it had played from 0.
            var startTime = Time.time - timeToWaitBeforeMatch;
            while (Time.time - startTime < timeToWaitBeforeMatch)
            {
                yield return null;
            }

            float timeUntilContact = (diveTackleContactU - diveTackleLeaveGroundU) * diveAnim.clipLength;
            // The tacklee is predicted to keep running straight along its forward axis at
            // tackleeTestSpeed.
            var predictedTackleePosition = tackleeModel.transform.position + (tackleeModel.transform.forward * tackleeTestSpeed * timeUntilContact);
            // The tackler's root displacement between the two keys is treated as a point in the
            // tackler's local space and converted to world space.
            var predictedTacklerPosition = tacklerModel.transform.TransformPoint(diveAnim.rootPositionCurve.Evaluate(diveTackleContactU) - diveAnim.rootPositionCurve.Evaluate(diveTackleLeaveGroundU));
            var diff = predictedTackleePosition - predictedTacklerPosition;
            // The gap is split into absolute forward and sideways components in the tackler's
            // frame, and each is tested against its own cutoff.
            var fwdDist = Mathf.Abs(Vector3.Dot(tacklerModel.transform.forward, diff));
            var sidewaysDist = Mathf.Abs(Vector3.Dot(tacklerModel.transform.right, diff));
            
            if (fwdDist < diveTackleCutoffFwdDistance && sidewaysDist < diveTackleCutoffSideDistance)
            {
                // The dive direction is expressed in the tacklee's local space so it can be
                // compared with each candidate's directionOfContact.
                var directionWorld = predictedTacklerPosition - tacklerModel.transform.position;
                var transformDirection = tackleeModel.transform.InverseTransformDirection(directionWorld).normalized;

                // Every candidate passes the filter, and each one is scored by the dot product of
                // its directionOfContact with the dive direction.
                var tackleeAnim = tackleDatabase.FindAnimation(TackleAnimationData.RoleType.Offense, TackleAnimationData.ClipType.Dive, diveAnim,
                    animData =>
                    {
                        return true;
                    },
                    animData =>
                    {
                        return Vector3.Dot(animData.directionOfContact, transformDirection);
                    });

                playbackInfo.tackleeAnimData = tackleeAnim;
                // The contact point is the chosen tacklee clip's end contact point, converted from
                // the tacklee's current transform to world space.
                playbackInfo.contactPoint = tackleeModel.transform.TransformPoint(tackleeAnim.pointOfContactAtEnd);

                // The tacklee is matched toward the contact with a cross-fade. Its continue test
                // always returns true, so matching runs until the end-retarget time.
                var tackleeRoutine = this.StartCoroutine<float>(MatchTackleTarget(tackleeAnim, playbackInfo.tackleeAnimator, speed, playbackInfo, () => true, null, true));
                // We don't want the Tacklers contact point to continue to change based on the tacklee contact point that's going to get overwritten after we match the animation
                var rootAtContact = diveAnim.rootPositionCurve.Evaluate(diveTackleContactU);
                // The tackler's root target is the contact point minus the root-to-contact offset
                // at the contact key, rotated to face the tacklee and flattened to y = 0. It is
                // matched over timeUntilContact between the leave-ground and contact keys.
                var totalRootOffsetAtContact = diveAnim.pointOfContactAtEnd - rootAtContact;
                var tackleeRotation = playbackInfo.tackleeAnimator.transform.rotation * playbackInfo.tackleeAnimData.rootOrientationCurve.Evaluate(playbackInfo.tackleeAnimData.endRetargetTime);
                var rootOrientationAtContact = tackleeRotation * Quaternion.LookRotation(playbackInfo.tackleeAnimData.directionOfContact, Vector3.up);
                tacklerModel.GetComponent<AnimatorEx>().MatchRootTarget(timeUntilContact, (playbackInfo.contactPoint - rootOrientationAtContact * totalRootOffsetAtContact).ReplaceY(0), rootOrientationAtContact, diveAnim.rootPositionCurve, diveAnim.rootOrientationCurve, diveTackleLeaveGroundU, diveTackleContactU);
                while (!tackleeRoutine.Complete)
                {
                    yield return null;
                }

                // The tacklee routine's returned value is then waited out in seconds before the
                // tackle ends.
                float extraTime = tackleeRoutine.Value;
                startTime = Time.time;
                while (Time.time - startTime < extraTime)
                {
                    yield return null;
                }
            }
            else
            {
                // On a miss, playback waits until the whole dive clip would have ended, measured
                // from its virtual start.
                while (Time.time - startTime < diveAnim.clipLength)
                {
                    yield return null;
                }
            }

            playingTackle = false;
        }

        /// <summary>
        /// Aligns the two clips so they end together. When the tacklee clip is longer, the tackler
        /// is slowed, for example to 1.0 / 1.5 = 0.667. When the tacklee clip is shorter, the
        /// tackler skips the difference at its start, for example 0.5 s of a 2.0 s clip against 1.5
        /// s.
        /// </summary>
        IEnumerator PlaybackTackle(TacklePlaybackInfo playbackInfo, float speed, float skipTime=0)
        {
            var tackleeTransform = playbackInfo.tackleeAnimator.transform;

            // skipTime is the part of the tacklee clip already played, such as the special move's
            // wait, converted to normalized time.
            float tackleeU = skipTime / playbackInfo.tackleeAnimData.clipLength;
            float tacklerSpeed = 1f;
            float tacklerSkip = 0f;
            if(playbackInfo.tackleeAnimData.clipLength > playbackInfo.tacklerAnimData.clipLength)
            {
                tacklerSpeed = playbackInfo.tacklerAnimData.clipLength / playbackInfo.tackleeAnimData.clipLength;
                Debug.Log("Set Tackler Speed " + tacklerSpeed);
            }
            else if(playbackInfo.tackleeAnimData.clipLength < playbackInfo.tacklerAnimData.clipLength)
            {
                tacklerSkip = playbackInfo.tacklerAnimData.clipLength - playbackInfo.tackleeAnimData.clipLength;
                Debug.Log("Set Tackler Skip " + tacklerSkip);
            }
            // The tacklee's body contact point at the skip position is subtracted from its end
            // contact point. Converting the result from the tacklee's current transform gives the
            // remaining contact point in world space.
            var alreadyDone = playbackInfo.tackleeAnimData.bodyPositionCurve.Evaluate(tackleeU) + playbackInfo.tackleeAnimData.bodyOrientationCurve.Evaluate(tackleeU) * playbackInfo.tackleeAnimData.pointOfContactOffset;
            playbackInfo.contactPoint = tackleeTransform.TransformPoint(playbackInfo.tackleeAnimData.pointOfContactAtEnd - alreadyDone);

            if(tackleTestOffloadBall)
            {
                StartCoroutine(PlayHandOffAtTime(tackleTestOffloadTime));
            }

            // Both models match toward the same contact point. The tackler's start also includes
            // its skip; for example, with clips of 2.0 s and 1.5 s and a skip of 0.3 s, the
            // tacklee starts at u = 0.2 and the tackler at u = 0.4.
            var tackleeRoutine = this.StartCoroutine<float>(MatchTackleTarget(playbackInfo.tackleeAnimData, playbackInfo.tackleeAnimator, speed, playbackInfo, () => true, null, false, 0f, skipTime / playbackInfo.tackleeAnimData.clipLength));
            var tacklerRoutine = this.StartCoroutine<float>(MatchTackleTarget(playbackInfo.tacklerAnimData, playbackInfo.tacklerAnimator, tacklerSpeed * speed, playbackInfo, () => true, null, false, 0f, (skipTime + tacklerSkip) / playbackInfo.tacklerAnimData.clipLength));

            // Yielding each coroutine waits until both matching routines have finished.
            yield return tackleeRoutine.coroutine;
            yield return tacklerRoutine.coroutine;

            // The fraction of the tacklee clip still remaining becomes the cross-fade length into
            // the next phase.
            var timeToFade = tackleeRoutine.Value;

            // A struggle needs the force toggle, both clips marked canStruggle, and a true result
            // from ContinueStruggle, a call that already spends part of the struggle time.
            if(tackleTestForceStruggle && playbackInfo.tacklerAnimData.canStruggle && playbackInfo.tackleeAnimData.canStruggle && ContinueStruggle(GetStruggleVector(tackleTestAvoidanceMode, tackleeTransform), playbackInfo))
            {
                if(testTackleUseSpeedSmoothing)
                {
                    speed = Mathf.Lerp(speed, 1f, 0.5f);
                }

                if(tackleTestForceStruggle)
                {
                    playbackInfo.struggleTimeRemaining = tackleTestStruggleTime;
                }

                // The continuation lookup fills the struggle clip slots in playbackInfo, and the
                // contact point is rebuilt from the tacklee struggle clip's end contact point.
                tackleDatabase.FindTackleContinuation(TackleAnimationData.ClipType.Struggle, playbackInfo);
                playbackInfo.contactPoint = tackleeTransform.TransformPoint(playbackInfo.tackleeStruggleAnimData.pointOfContactAtEnd);
                playbackInfo.struggle = true;

                // The tacklee is steered sideways by the avoidance vector while ContinueStruggle
                // holds, and that test drains struggle time each frame. The tackler stays attached
                // to the tacklee's transform until that time runs out or the struggle flag is
                // cleared.
                tackleeRoutine = this.StartCoroutine<float>(SteerTackleTarget(playbackInfo.tackleeStruggleAnimData, playbackInfo.tackleeAnimator, speed, playbackInfo, () => ContinueStruggle(GetStruggleVector(tackleTestAvoidanceMode, playbackInfo.tackleeAnimator.transform), playbackInfo), () => GetStruggleVector(tackleTestAvoidanceMode, playbackInfo.tackleeAnimator.transform), timeToFade));
                tacklerRoutine = this.StartCoroutine<float>(AttachTackleTarget(playbackInfo.tacklerStruggleAnimData, playbackInfo.tacklerAnimator, playbackInfo.tackleeAnimator.transform, speed, playbackInfo, () => playbackInfo.struggleTimeRemaining > 0 && playbackInfo.struggle, timeToFade));

                yield return tackleeRoutine.coroutine;
                yield return tacklerRoutine.coroutine;

                timeToFade = tackleeRoutine.Value;
            }

            if (testTackleUseSpeedSmoothing)
            {
                speed = Mathf.Lerp(speed, 1f, 0.5f);
            }

            // A final phase plays only when the tacklee clip has no special case.
            if (playbackInfo.tackleeAnimData.specialCase == TackleAnimationData.SpecialCase.None)
            {
                // Escape or take-down is chosen by the Force Escape toggle alone. The escape path
                // passes a null continue test, so its clips cross-fade and play without target
                // matching.
                var escaped = tackleTestForceEscape;
                if (escaped)
                {
                    tackleDatabase.FindTackleContinuation(TackleAnimationData.ClipType.Escape, playbackInfo);
                    playbackInfo.contactPoint = tackleeTransform.TransformPoint(playbackInfo.tackleeFallAnimData.pointOfContactAtEnd);

                    tackleeRoutine = this.StartCoroutine<float>(MatchTackleTarget(playbackInfo.tackleeFallAnimData, playbackInfo.tackleeAnimator, speed, playbackInfo, null, null, true, timeToFade));
                    tacklerRoutine = this.StartCoroutine<float>(MatchTackleTarget(playbackInfo.tacklerFallAnimData, playbackInfo.tacklerAnimator, speed, playbackInfo, null, null, true, timeToFade));
                }
                else
                {
                    tackleDatabase.FindTackleContinuation(TackleAnimationData.ClipType.TakeDown, playbackInfo);
                    playbackInfo.contactPoint = tackleeTransform.TransformPoint(playbackInfo.tackleeFallAnimData.pointOfContactAtEnd);

                    tackleeRoutine = this.StartCoroutine<float>(MatchTackleTarget(playbackInfo.tackleeFallAnimData, playbackInfo.tackleeAnimator, speed, playbackInfo, () => true, null, true, timeToFade));
                    tacklerRoutine = this.StartCoroutine<float>(MatchTackleTarget(playbackInfo.tacklerFallAnimData, playbackInfo.tacklerAnimator, speed, playbackInfo, () => true, null, true, timeToFade));
                }

                yield return tackleeRoutine.coroutine;
                yield return tacklerRoutine.coroutine;

                timeToFade = tackleeRoutine.Value;
            }

            // The fraction left from the last phase is waited out in seconds before playingTackle
            // is cleared.
            var startTime = Time.time;
            while (Time.time - startTime < timeToFade)
            {
                yield return null;
            }

            playingTackle = false;
        }

        /// <summary>
        /// Cross-fades into the clip and attaches the animator to attachTo until the end-retarget
        /// time, scaled by speed, or until continueSteering turns false. For example, a 2 s clip at
        /// speed 2 lasts 1 s; with an end-retarget key of 0.75 the wait is 0.75 s. A full wait
        /// returns about 0.25, the unplayed fraction, and an early stop returns 0.1.
        /// </summary>
        IEnumerator AttachTackleTarget(TackleAnimationData animData, Animator animator, Transform attachTo, float speed, TacklePlaybackInfo playbackInfo, System.Func<bool> continueSteering, float crossFadeLength= 0.1f)
        {
            crossFadeLength = crossFadeLength < 0 ? 0 : crossFadeLength;
            animator.CrossFade("Tackling." + animData.clip.name, crossFadeLength);
            animator.speed = speed;

            var totalTime = animData.clipLength / speed;
            var endU = animData.endRetargetTime;
            var waitTimeInSeconds = (animData.clipLength * endU) / speed;
            var animatorXAttached = animator.GetComponent<AnimatorEx>();
            animatorXAttached.StartAttached(attachTo);
            var startTime = Time.time;

            // The loop runs until the scaled end-retarget time or until the continue test fails,
            // and the attachment is cancelled either way.
            while (Time.time - startTime < waitTimeInSeconds && continueSteering())
            {
                yield return null;
            }

            animatorXAttached.CancelAttached();

            if (Time.time - startTime < waitTimeInSeconds)
            {
                yield return 0.1f;
            }
            else
            {
                yield return (totalTime - (Time.time - startTime)) / totalTime;
            }
        }

        /// <summary>
        /// Uses the same timing and return values as AttachTackleTarget, but steers instead of
        /// attaching. Each frame, the sideways part of the move vector in the animator's frame,
        /// times the frame time, is passed to UpdateSteering.
        /// </summary>
        IEnumerator SteerTackleTarget(TackleAnimationData animData, Animator animator, float speed, TacklePlaybackInfo playbackInfo, System.Func<bool> continueSteering, System.Func<Vector3> targetMoveVector, float crossFadeLength= 0.1f)
        {
            crossFadeLength = crossFadeLength < 0 ? 0 : crossFadeLength;
            animator.CrossFade("Tackling." + animData.clip.name, crossFadeLength);
            animator.speed = speed;

            var totalTime = animData.clipLength / speed;
            var endU = animData.endRetargetTime;
            var waitTimeInSeconds = (animData.clipLength * endU) / speed;
            var animatorX = animator.GetComponent<AnimatorEx>();
            animatorX.StartSteering();
            var startTime = Time.time;

            while (Time.time - startTime < waitTimeInSeconds && continueSteering())
            {
                Vector3 move = targetMoveVector();
                var dotRight = Vector3.Dot(move, animator.transform.right);

                animatorX.UpdateSteering(1, dotRight * Time.deltaTime);

                yield return null;
            }


            animatorX.CancelSteering();

            if (Time.time - startTime < waitTimeInSeconds)
            {
                yield return 0.1f;
            }
            else
            {
                yield return (totalTime - (Time.time - startTime)) / totalTime;
            }
        }

        /// <summary>
        /// Plays or cross-fades into the clip and matches its root toward the contact point until
        /// the end-retarget time. All durations are stretched by 1 / speed, so a 0.1 cross-fade at
        /// speed 0.5 lasts 0.2 s.
        /// </summary>
        IEnumerator MatchTackleTarget(TackleAnimationData animData, Animator animator, float speed, TacklePlaybackInfo playbackInfo, System.Func<bool> continueMatchTargetTest, System.Func<Vector3> targetMoveVector, bool crossFade = false, float crossFadeLength= 0.1f, float startU = 0)
        {
            //we need to offset time
            var stretch = 1 / speed;
            crossFadeLength = crossFadeLength < 0 ? 0 : crossFadeLength * stretch;
            if (crossFade)
            {
                animator.CrossFade("Tackling." + animData.clip.name, crossFadeLength);
                animator.speed = speed;
            }
            else
            {
                // Without a cross-fade the state is started and updated with zero time, so it
                // takes effect before matching begins.
                animator.Play("Tackling." + animData.clip.name);
                animator.Update(0);
                animator.speed = speed;
            }

            var endU = animData.endRetargetTime;
            // Durations are measured from startU. For example, a 2 s clip with startU 0.2 and endU
            // 0.7 at speed 1 gives 1.6 s remaining and a 1.0 s wait.
            var totalLength = animData.clipLength * (1 - startU) * stretch;
            var waitTimeInSeconds = (animData.clipLength * (endU - startU)) * stretch;
            var startTime = Time.time;

            var animatorX = animator.GetComponent<AnimatorEx>();

            // The root target is the contact point minus the root-to-contact offset at endU,
            // rotated by the orientation at contact.
            var rootAtContact = animData.rootPositionCurve.Evaluate(endU);
            var totalRootOffsetAtContact = animData.pointOfContactAtEnd - rootAtContact;
            var tackleeRotation = playbackInfo.tackleeAnimator.transform.rotation * playbackInfo.tackleeAnimData.rootOrientationCurve.Evaluate(endU);
            // The tacklee keeps its own world orientation at endU, while the tackler is also
            // turned by the tacklee clip's directionOfContact so the two face each other.
            var rootOrientationAtContact = animator == playbackInfo.tackleeAnimator ? tackleeRotation : tackleeRotation * Quaternion.LookRotation(playbackInfo.tackleeAnimData.directionOfContact, Vector3.up);

            // A null test turns matching off, and the clip then simply plays for the wait time.
            bool useMatchTarget = continueMatchTargetTest != null;
            if (useMatchTarget)
            {
                animatorX.MatchRootTarget(waitTimeInSeconds, (playbackInfo.contactPoint - rootOrientationAtContact * totalRootOffsetAtContact).ReplaceY(0), rootOrientationAtContact, animData.rootPositionCurve, animData.rootOrientationCurve, startU, endU);
            }
            var oldTarget = playbackInfo.contactPoint;
            var struggleVector = Vector3.zero;

            while (Time.time - startTime < waitTimeInSeconds && (!useMatchTarget || continueMatchTargetTest()))
            {
                // change the target position based on where the player is moving
                if (useMatchTarget && targetMoveVector != null)
                {
                    struggleVector = targetMoveVector();
                    playbackInfo.contactPoint = GetNewTarget(playbackInfo.contactPoint, struggleVector);
                }

                // The matcher is updated only when the contact point has actually moved since the
                // last update.
                if (useMatchTarget && oldTarget != playbackInfo.contactPoint)
                {
                    animatorX.UpdateMatchTarget((playbackInfo.contactPoint - rootOrientationAtContact * totalRootOffsetAtContact).ReplaceY(0), rootOrientationAtContact);
                    oldTarget = playbackInfo.contactPoint;
                }

                yield return null;
            }

            if (useMatchTarget)
            {
                animatorX.CancelMatchTarget(false);
            }

            // Returns the unplayed fraction of the remaining clip time. For example, 1.6 s
            // remaining with 1.0 s elapsed returns 0.375.
            yield return (totalLength - (Time.time - startTime)) / totalLength;
        }

        Vector3 GetNewTarget(Vector3 targetContact, Vector3 struggleVector)
        {
            var newTarget = targetContact + struggleVector;
            return newTarget;
        }

        /// <summary>
        /// Modes 1 to 3 index right, left and back at mode minus one and convert the direction to
        /// world space through the player's transform. Every other mode returns zero.
        /// </summary>
        Vector3 GetStruggleVector(int tackleTestAvoidanceMode, Transform playerTransform)
        {
            if(tackleTestAvoidanceMode == 0)
            {
                return Vector3.zero;
            }
            else if(tackleTestAvoidanceMode < 4)
            {
                var vectorDirections = new Vector3[]{Vector3.right, Vector3.left, Vector3.back};
                return playerTransform.TransformDirection(vectorDirections[tackleTestAvoidanceMode-1]);
            }
            else if(tackleTestAvoidanceMode == 4)
            {
                return Vector3.zero;
            }
            else
            {
                return Vector3.zero;
            }
        }

        /// <summary>
        /// Drains struggle time by (1 - dot) × frame time, where dot compares the struggle
        /// direction with the tackler's velocity direction in tacklee space. Pushing along the
        /// velocity drains more slowly, and pushing against it drains up to twice as fast. A zero
        /// struggle vector normalizes to zero, giving a real-time drain. Each call spends time, so
        /// the number of calls matters.
        /// </summary>
        bool ContinueStruggle(Vector3 struggleVector, TacklePlaybackInfo info)
        {
            var dotResult = Vector3.Dot(struggleVector.normalized, info.tackleeAnimator.transform.TransformDirection(info.tacklerAnimData.velocity.normalized));
            // A forced struggle sets dot to 0, so 1.5 s of struggle lasts 1.5 s whatever the
            // avoidance direction.
            if(tackleTestForceStruggle)
            {
                dotResult = 0;
            }

            var inv = (1-dotResult) * Time.deltaTime;
            info.struggleTimeRemaining -= inv;

            if(info.struggleTimeRemaining > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the pass blend parameters, starts the upper-body pass state, and drives the weight
        /// of layer 1 along the curve for totalTime seconds. The weight stays at the last value
        /// sampled.
        /// </summary>
        private IEnumerator PlayHandOff(Animator animator, float x, float y, float totalTime, AnimationCurve curve)
        {
            animator.SetFloat("passX", x);
            animator.SetFloat("passY", y);
            var startTime = Time.time;
            animator.Play("UpperBody.Pass");

            while (Time.time - startTime < totalTime)
            {
                float u = (Time.time - startTime) / totalTime;
                animator.SetLayerWeight(1, curve.Evaluate(u));
                yield return null;
            }
        }

        /// <summary>
        /// Waits the given delay, then plays a one-second hand-off on the tacklee with the offload
        /// direction sliders and the pass-off curve.
        /// </summary>
        private IEnumerator PlayHandOffAtTime(float time)
        {
            var startTime = Time.time;

            while (Time.time - startTime < time)
            {
                yield return null;
            }

            yield return StartCoroutine(PlayHandOff(tackleeModel, tackleTestOffloadDirX, tackleTestOffloadDirY, 1.0f, passOffWeightCurve));
        }

        #region GUI
        /// <summary>
        /// Routes picker results to LoadForEdit and opens the picker when no clip is loaded.
        /// </summary>
        void SwitchToEdit ()
        {
            mode = TackleEditorMode.EditClip;
            tackleeModel.gameObject.SetActive (false);
            tacklerModel.gameObject.SetActive (false);
            editModel.gameObject.SetActive (true);
            withSelectedClip = (clip) => LoadForEdit (clip);

            if (currentData == null)
            {
                isClipSelectOpen = true;
            }
        }

        /// <summary>
        /// Shows the pair models frozen at speed 0 and enables their AnimatorEx components. A role
        /// mismatch is only logged; the data is still assigned.
        /// </summary>
        void SwitchToTest (TackleAnimationData tacklee, TackleAnimationData tackler)
        {
            mode = TackleEditorMode.TestClips;
            editModel.gameObject.SetActive (false);
            tackleeModel.gameObject.SetActive (true);
            tacklerModel.gameObject.SetActive (true);
            tackleeModel.speed = 0;
            tacklerModel.speed = 0;

            tackleeModel.GetComponent<AnimatorEx> ().enabled = true;
            tacklerModel.GetComponent<AnimatorEx> ().enabled = true;

            testTackleeData = tacklee;
            if (tacklee != null && tacklee.role != TackleAnimationData.RoleType.Offense)
            {
                Debug.LogError ("Tried to load tacklee with non tacklee animation");
            }

            testTacklerData = tackler;
            if (tackler != null && tackler.role != TackleAnimationData.RoleType.Defense)
            {
                Debug.LogError ("Tried to load tackler with non tacklee animation");
            }
        }

        /// <summary>
        /// Panels are skipped while recording, but the picker window (id 0) is still drawn when
        /// open.
        /// </summary>
        void OnGUI ()
        {
            GUI.skin = skin;

            if (isClipSelectOpen)
            {
                GUI.Window (0, new Rect ((Screen.width - kClipSelectionWindowSize) / 2.0f, 50, kClipSelectionWindowSize, Screen.height - 100), DoClipSelectWin, "Select Clip");
            }

            if (!operationInProgress)
            {
                DrawRightPanel ();
                DrawBottomPanel ();
            }
        }

        /// <summary>
        /// The mode changes only when the toolbar selection changes. Test mode puts a Defense clip
        /// into the tackler slot and any other clip into the tacklee slot.
        /// </summary>
        void DrawRightPanel ()
        {
            GUILayout.BeginArea (new Rect (Screen.width - kPanelWidth, 10, kPanelWidth, Screen.height - 20), GUI.skin.box);
            GUILayout.BeginHorizontal ();
            var lastMode = mode;
            var names = new string [] { "Edit Clip", "Test Playback" };
            var newMode = (TackleEditorMode)GUILayout.Toolbar ((int)mode, names, GUILayout.Width (250));
            if (newMode != lastMode)
            {
                if (newMode == TackleEditorMode.EditClip)
                {
                    SwitchToEdit ();
                }
                else if (newMode == TackleEditorMode.TestClips)
                {
                    if (currentData == null)
                    {
                        Debug.LogError ("You need to select an animation first");
                    }
                    else if (currentData.role == TackleAnimationData.RoleType.Defense)
                    {
                        SwitchToTest (null, currentData);
                    }
                    else
                    {
                        SwitchToTest (currentData, null);
                    }
                }
            }
            GUILayout.FlexibleSpace ();
            GUILayout.Label (names [(int)mode], "Large");
            GUILayout.EndHorizontal ();

            GUILayout.Label (string.Empty, "Horizontal Rule");

            switch (mode)
            {
                case TackleEditorMode.EditClip:
                    DrawEditClipPanel ();
                    break;
                case TackleEditorMode.TestClips:
                    DrawTesterPanel ();
                    break;
            }
            GUILayout.EndArea ();
        }

        void DrawEditClipPanel ()
        {
            // TackleAnimationData is used directly as a condition here, in the Unity object style.
            if (currentData)
            {
                GUILayout.Label (currentData.clip.name, "Large");

                GUILayout.BeginHorizontal ();
                GUILayout.FlexibleSpace ();
                if (GUILayout.Button ("Load "))
                {
                    isClipSelectOpen = true;
                }
                GUILayout.EndHorizontal ();

                GUILayout.BeginHorizontal (GUILayout.Width (kPanelWidth));
                GUILayout.BeginVertical (GUILayout.Width (kPairablesBoxWidth));

                GUILayout.Label ("Role");
                // The button shows "Tackler" for Defense and "Tacklee" otherwise; pressing it
                // flips the role.
                if (GUILayout.Button (currentData.role == TackleAnimationData.RoleType.Defense ? "Tackler" : "Tacklee"))
                {
                    if (currentData.role == TackleAnimationData.RoleType.Defense)
                    {
                        currentData.role = TackleAnimationData.RoleType.Offense;
                    }
                    else
                    {
                        currentData.role = TackleAnimationData.RoleType.Defense;
                    }
                }

                GUILayout.Label ("Clip Type");
                if (currentData.role == TackleAnimationData.RoleType.Defense)
                {
                    var clipTypes = new [] {
                        TackleAnimationData.ClipType.Dive,
                        TackleAnimationData.ClipType.PreContact,
                        TackleAnimationData.ClipType.Struggle,
                        TackleAnimationData.ClipType.TakeDown,
                        TackleAnimationData.ClipType.Escape,
                    };

                    var names = new [] { "Dive", "Pre", "Struggle", "TakeDown", "Escape" };

                    // The toolbar index is the ClipType value cast to int and maps back through
                    // the array, so the enum order must match the array order.
                    var cli = GUILayout.Toolbar ((int)currentData.clipType, names, GUILayout.Width (340));
                    currentData.clipType = clipTypes [cli];
                }
                else
                {
                    var clipTypes = new [] {
                        TackleAnimationData.ClipType.Dive,
                        TackleAnimationData.ClipType.PreContact,
                        TackleAnimationData.ClipType.Struggle,
                        TackleAnimationData.ClipType.TakeDown,
                        TackleAnimationData.ClipType.Escape,
                    };

                    var names = new [] { "Dive", "Pre", "Struggle", "TakeDown", "Escape" };

                    var cli = GUILayout.Toolbar ((int)currentData.clipType, names, GUILayout.Width (340));
                    currentData.clipType = clipTypes [cli];
                }

                if (currentData.clipType == TackleAnimationData.ClipType.PreContact)
                {
                    // The special-case index is cast straight to SpecialCase, so its enum order
                    // must match these six labels.
                    currentData.specialCase = (TackleAnimationData.SpecialCase)GUILayout.Toolbar ((int)currentData.specialCase, new string [] { "None", "Miss", "Charge", "Spin", "Bar", "Juke" }, GUILayout.Width (340));
                    currentData.canStruggle = GUILayout.Toggle (currentData.canStruggle, "Can Struggle?");
                }

                // special case for struggle clips
                if(currentData.clipType == TackleAnimationData.ClipType.Struggle)
                {
                    currentData.tacklerDominant = GUILayout.Toggle(currentData.tacklerDominant, "Tackler Dominant Struggle");
                }

                // The angle slider, from -180 to 180, is shown only for Offense clips and updates
                // the arrow when its value changes.
                if (currentData.role == TackleAnimationData.RoleType.Offense)
                {
                    GUILayout.Label ("Angle");
                    var lastVal = angleSliderVal;
                    angleSliderVal = GUILayout.HorizontalSlider (angleSliderVal, -180, 180);
                    if (angleSliderVal != lastVal)
                    {
                        SetAngleOfContact (angleSliderVal);
                        StoreToData (currentData.clip);
                    }
                }

                GUILayout.Label ("Contact Offset");
                // Changes are detected by comparing the sum of the three components before and
                // after the sliders.
                var lastOffset = currentData.pointOfContactOffset.x + currentData.pointOfContactOffset.y + currentData.pointOfContactOffset.z;
                GUILayout.BeginHorizontal ();
                GUILayout.Label ("x", GUILayout.Width (50));
                currentData.pointOfContactOffset.x = GUILayout.HorizontalSlider (currentData.pointOfContactOffset.x, -1, 1);
                GUILayout.EndHorizontal ();
                GUILayout.BeginHorizontal ();
                GUILayout.Label ("y", GUILayout.Width (50));
                currentData.pointOfContactOffset.y = GUILayout.HorizontalSlider (currentData.pointOfContactOffset.y, -1, 1);
                GUILayout.EndHorizontal ();
                GUILayout.BeginHorizontal ();
                GUILayout.Label ("z", GUILayout.Width (50));
                currentData.pointOfContactOffset.z = GUILayout.HorizontalSlider (currentData.pointOfContactOffset.z, -1, 1);
                GUILayout.EndHorizontal ();
                if (!Mathf.Approximately (lastOffset, currentData.pointOfContactOffset.x + currentData.pointOfContactOffset.y + currentData.pointOfContactOffset.z))
                {
                    bodyPositionOffset.position = editModel.bodyPosition + editModel.bodyRotation * currentData.pointOfContactOffset;
                    bodyPositionOffset.rotation = editModel.bodyRotation;
                    StoreToData (currentData.clip);
                }

                GUILayout.Label ("Body Type Requirements");
                var bodyRequirementNames = new string [] { "none", ">=normal", "hero" };
                // The body type requirement is stored as the toolbar index 0..2.
                currentData.bodyTypeRequirement = GUILayout.Toolbar (currentData.bodyTypeRequirement, bodyRequirementNames, GUILayout.Width (330));

                if (GUILayout.Button ("Save"))
                {
                    StoreToData (currentData.clip);
                }
                GUILayout.EndVertical ();

                scrollView = GUILayout.BeginScrollView (scrollView, GUI.skin.box, GUILayout.Width (kPairablesBoxWidth));

                GUILayout.Label ("Pairs with"); 
                // The pairs list shows clips of the opposite role: a non-Defense clip gets Defense
                // candidates and a Defense clip gets Offense ones.
                DoPairsWithGUI (currentData, currentData.role != TackleAnimationData.RoleType.Defense);

                if (currentData.clipType != TackleAnimationData.ClipType.TakeDown && currentData.clipType != TackleAnimationData.ClipType.Escape)
                {
                    GUILayout.Label ("Transitions");
                }

                // Transition lists are shown only for PreContact and Struggle clips.
                if (currentData.clipType == TackleAnimationData.ClipType.PreContact)
                {
                    TransitionsPreContact (currentData, currentData.role == TackleAnimationData.RoleType.Defense);
                }
                else if(currentData.clipType == TackleAnimationData.ClipType.Struggle)
                {
                    TransitionsStruggle(currentData, currentData.role == TackleAnimationData.RoleType.Defense);
                }

                GUILayout.EndScrollView ();
                GUILayout.EndHorizontal ();
            }
        }

        /// <summary>
        /// The tacklee row is hidden for dive tacklers, because dive tests do not use a tacklee
        /// clip.
        /// </summary>
        void DrawTesterPanel ()
        {
            GUILayout.BeginHorizontal ();
            GUILayout.Label ("Tackler", "Large");
            GUILayout.FlexibleSpace ();
            if (testTacklerData != null)
            {
                GUILayout.Label (testTacklerData.clip.name);
            }
            else if (testTackleeData != null)
            {
                if (GUILayout.Button ("Test with first pair"))
                {
                    LoadForTest (testTackleeData.pairsWith.FirstOrDefault ().clip, TackleAnimationData.RoleType.Defense);
                }
            }
            if (GUILayout.Button ("Load"))
            {
                withSelectedClip = (clip) => LoadForTest (clip, TackleAnimationData.RoleType.Defense);
                isClipSelectOpen = true;
            }
            GUILayout.EndHorizontal ();

            if (testTacklerData != null && testTacklerData.clipType != TackleAnimationData.ClipType.Dive)
            {
                GUILayout.BeginHorizontal ();
                GUILayout.Label ("Tacklee", "Large");
                GUILayout.FlexibleSpace ();
                if (testTackleeData != null)
                {
                    GUILayout.Label (testTackleeData.clip.name);
                }
                else if (testTacklerData != null)
                {
                    if (GUILayout.Button ("Test with first pair"))
                    {
                        LoadForTest (testTacklerData.pairsWith.FirstOrDefault ().clip, TackleAnimationData.RoleType.Offense);
                    }
                }
                if (GUILayout.Button ("Load"))
                {
                    withSelectedClip = (clip) => LoadForTest (clip, TackleAnimationData.RoleType.Offense);
                    isClipSelectOpen = true;
                }
                GUILayout.EndHorizontal ();
            }

            if (testTacklerData)
            {
                if (testTackleeData || testTacklerData.clipType == TackleAnimationData.ClipType.Dive)
                {
                    if (GUILayout.Button ("Play/Pause"))
                    {
                        loopPlayback = !loopPlayback;
                    }
                }
            }
            GUILayout.Label ("Placement");
            var lastVal = usePlacementIndicators;
            usePlacementIndicators = GUILayout.Toggle (usePlacementIndicators, "Use PlacementIndicators");
            if (usePlacementIndicators)
            {
                GUILayout.TextArea ("Left click to position tackler.\nRight click to position tacklee.\nHold left mouse to rotate tackler.\nHold right mouse to rotate tacklee.");
            }

            // Indicators are placed only when the toggle flips. They use the same left-facing
            // frame as PlayTestTackle, but take the root positions at u = 1 rather than at
            // end-retarget.
            if (lastVal != usePlacementIndicators)
            {
                if (usePlacementIndicators)
                {
                    tackleeIndicator.gameObject.SetActive (true);
                    tacklerIndicator.gameObject.SetActive (true);
                    var tackleeRootOfContact = testTackleeData.rootPositionCurve.Evaluate (1);
                    var tacklerRootOfContact = testTacklerData.rootPositionCurve.Evaluate (1);
                    var directionOfContact = Quaternion.LookRotation(testTackleeData.directionOfContact, Vector3.up);
                    tackleeIndicator.position = Quaternion.LookRotation (Vector3.left) * -tackleeRootOfContact;
                    tackleeIndicator.rotation = Quaternion.LookRotation(Vector3.left);
                    tacklerIndicator.position = Quaternion.LookRotation(Vector3.left) * directionOfContact * -tacklerRootOfContact;
                    tacklerIndicator.rotation = Quaternion.LookRotation(Vector3.left) * directionOfContact;
                    if (cameraController != null)
                    {
                        cameraController.DisableRotation ();
                    }
                }
                else
                {
                    tackleeIndicator.gameObject.SetActive (false);
                    tacklerIndicator.gameObject.SetActive (false);

                    if (cameraController != null)
                    {
                        cameraController.EnableRotation ();
                    }
                }
            }
            GUILayout.Label ("Playback Speed: (" + testTackleSpeed + ")");
            testTackleSpeed = GUILayout.HorizontalSlider (testTackleSpeed, 0.05f, 3f);
            testTackleUseSpeedSmoothing = GUILayout.Toggle(testTackleUseSpeedSmoothing, "Normalize Speed over Time");

            // Non-dive tacklers offer special-move or avoidance options, while dive tacklers offer
            // the tacklee speed and the two cutoff distances.
            if (testTacklerData != null && testTacklerData.clipType != TackleAnimationData.ClipType.Dive)
            {
                testTackleUseSpecialMove = GUILayout.Toggle (testTackleUseSpecialMove, "Use Special Move");
                if (testTackleUseSpecialMove)
                {
                    GUILayout.BeginHorizontal ();
                    if (testTackleSpecialMove != null)
                    {
                        GUILayout.Label (testTackleSpecialMove.name);
                    }
                    GUILayout.FlexibleSpace ();
                    if (GUILayout.Button ("Load"))
                    {
                        withSelectedClip = (clip) => testTackleSpecialMove = LoadClip (clip);
                        isClipSelectOpen = true;
                    }
                    GUILayout.EndHorizontal ();

                    GUILayout.Label ("Wait time for Tackle Attempt");
                    testTackleSpecialMoveWaitTime = GUILayout.HorizontalSlider (testTackleSpecialMoveWaitTime, 0, 2);
                }
                else
                {
                    GUILayout.Label ("Test Tacklee Avoidance");
                    string[] avoidanceLabels = {"Don't Avoid", "Right", "Left", "Back", "Controller"};
                    tackleTestAvoidanceMode = GUILayout.Toolbar (tackleTestAvoidanceMode, avoidanceLabels);
                    GUILayout.Label ("Avoidance Speed");
                    tackleTestAvoidSpeed = GUILayout.HorizontalSlider (tackleTestAvoidSpeed, 1, 10);
                    tackleTestForceStruggle = GUILayout.Toggle (tackleTestForceStruggle, "Force Struggle");

                    if(tackleTestForceStruggle)
                    {
                        // Duration of the struggle in game
                        GUILayout.Label ("Struggle Time (" + tackleTestStruggleTime+ ")");
                        tackleTestStruggleTime = GUILayout.HorizontalSlider(tackleTestStruggleTime, 0.1f, 2.0f);
                    }

                    tackleTestOffloadBall = GUILayout.Toggle (tackleTestOffloadBall, "OffLoad Ball");
                    if(tackleTestOffloadBall)
                    {
                        GUILayout.BeginHorizontal ();
                        GUILayout.Space(20);
                        GUILayout.BeginVertical();
                        GUILayout.Label ("try after seconds");
                        tackleTestOffloadTime = GUILayout.HorizontalSlider(tackleTestOffloadTime, 0f, 3f);
                        GUILayout.Label ("x");
                        tackleTestOffloadDirX = GUILayout.HorizontalSlider(tackleTestOffloadDirX, -1f, 1f);
                        GUILayout.Label ("y");
                        tackleTestOffloadDirY = GUILayout.HorizontalSlider(tackleTestOffloadDirY, -1f, 0f);
                        GUILayout.EndVertical();
                        GUILayout.EndHorizontal();
                    }

                    tackleTestForceEscape = GUILayout.Toggle(tackleTestForceEscape, "Force Escape");
                }
            }
            else
            {
                GUILayout.Label ("Speed: " + tackleeTestSpeed);
                tackleeTestSpeed = GUILayout.HorizontalSlider (tackleeTestSpeed, 0, 10);

                GUILayout.Label ("Cutoff Distance (Fwd): " + diveTackleCutoffFwdDistance);
                diveTackleCutoffFwdDistance = GUILayout.HorizontalSlider(diveTackleCutoffFwdDistance, 0.5f, 5.0f);

                GUILayout.Label ("Cutoff Distance (Sideways): " + diveTackleCutoffSideDistance);
                diveTackleCutoffSideDistance = GUILayout.HorizontalSlider(diveTackleCutoffSideDistance, 0.5f, 5.0f);
            }
        }

        /// <summary>
        /// The timeline is drawn only in edit mode with a clip loaded. The label that follows the
        /// thumb shows seconds as u times the length, for example 0.25 × 2 = 0.5.
        /// </summary>
        void DrawBottomPanel ()
        {
            if (currentData == null || mode == TackleEditorMode.TestClips)
                return;

            float clipLength = currentData.clip.length;
            GUILayout.BeginArea (new Rect (10, Screen.height - kTimeLineDrawerHeight - 1, Screen.width - kPanelWidth - 20, kTimeLineDrawerHeight), GUI.skin.box);

            GUILayout.BeginHorizontal ();
            int start = 0;
            GUILayout.Label (start.ToString ());
            GUILayout.FlexibleSpace ();
            GUILayout.Label (clipLength.ToString ());
            GUILayout.EndHorizontal ();

            var lastVal = scrubberVal;
            scrubberVal = GUILayout.HorizontalSlider (scrubberVal, 0, 1);
            if (scrubberVal != lastVal)
            {
                SetAnimationFrameFromNormalizedTime (scrubberVal);
            }

            var lastRect = GUILayoutUtility.GetLastRect ();

            var manLabel = lastRect;
            manLabel.y += 10;
            manLabel.height = 20;
            manLabel.x += lastRect.width * scrubberVal;

            GUI.Label (manLabel, string.Empty + scrubberVal * clipLength);

            GUILayout.Space (30);
            GUILayout.BeginHorizontal ();

            // One colour per KeyFrameType value in declaration order; the array holds five.
            var colors = new Color [] { Color.red, Color.blue, Color.green, Color.magenta, Color.yellow };
            var index = 0;
            foreach (TackleAnimationData.KeyFrameType value in System.Enum.GetValues (typeof (TackleAnimationData.KeyFrameType)))
            {
                GUI.backgroundColor = colors [index++];
                if (GUILayout.Button ("Set " + value.ToString()))
                {
                    currentData.SetKeyframe (value, scrubberVal);
                }

                if (currentData.HasKeyFrame (value))
                {
                    // A marker button appears above the slider at the keyframe's normalized
                    // position, and clicking it moves the scrubber to that keyframe.
                    var keyFrameButtonRect = lastRect;
                    keyFrameButtonRect.y -= 20;
                    keyFrameButtonRect.height = 20;
                    keyFrameButtonRect.width = 80;
                    keyFrameButtonRect.x += lastRect.width * currentData.GetKeyframe (value);
                    if (GUI.Button (keyFrameButtonRect, value.ToString()))
                    {
                        scrubberVal = currentData.GetKeyframe (value);
                        SetAnimationFrameFromNormalizedTime (scrubberVal);
                    }
                }
            }
            GUILayout.EndHorizontal ();
            GUI.backgroundColor = Color.white;
            GUILayout.BeginHorizontal ();
            GUILayout.FlexibleSpace ();
            // Recording runs as a coroutine, and the panels stay hidden until it finishes.
            if (GUILayout.Button ("Calculate Velocities")) {
                StartCoroutine(CalculateVelocity(currentData));
            }
            GUILayout.EndHorizontal ();
            GUILayout.EndArea ();
        }

        /// <summary>
        /// Lists every clip of the given role and clip type with a toggle for membership in
        /// pairsWith. Each change is stored at once.
        /// </summary>
        void DoPairsWithGUI (TackleAnimationData currentData, bool tackler)
        {
            var pairsWith = tackleDatabase.GetAllAnimations (tackler ? TackleAnimationData.RoleType.Defense : TackleAnimationData.RoleType.Offense, currentData.clipType);

            foreach (var anim in pairsWith)
            {
                GUILayout.BeginHorizontal ();
                if (GUILayout.Button ("edt", "Tiny Button", GUILayout.Width (30)))
                {
                    LoadForEdit(anim.clip);
                }
                var lastVal = currentData.pairsWith.Contains (anim);
                var newVal = GUILayout.Toggle (lastVal, anim.clip.name);
                if (lastVal != newVal)
                {
                    if (newVal)
                    {
                        currentData.pairsWith.Add (anim);
                    }
                    else
                    {
                        currentData.pairsWith.Remove (anim);
                    }
                   
                    StoreToData (currentData.clip);
                }
                GUILayout.EndHorizontal ();
            }
        }

        /// <summary>
        /// PreContact clips can transition to struggle, escape and take-down lists.
        /// </summary>
        void TransitionsPreContact (TackleAnimationData currentData, bool tackler)
        {
            GUILayout.Label ("Struggle Clips");
            DoTransitionSelectionList (currentData, tackler, TackleAnimationData.ClipType.Struggle);

            GUILayout.Label ("Escape Clips");
            DoTransitionSelectionList (currentData, tackler, TackleAnimationData.ClipType.Escape);

            GUILayout.Label ("Take Down Clips");
            DoTransitionSelectionList (currentData, tackler, TackleAnimationData.ClipType.TakeDown);
        }

        void TransitionsStruggle (TackleAnimationData currentData, bool tackler)
        {
            GUILayout.Label("Escape Clips");
            DoTransitionSelectionList(currentData, tackler, TackleAnimationData.ClipType.Escape);

            GUILayout.Label("Take Down Clips");
            DoTransitionSelectionList(currentData, tackler, TackleAnimationData.ClipType.TakeDown);
        }

        void TransitionsToTakeDown(TackleAnimationData currentData, bool tackler)
        {
            GUILayout.Label("Escape Clips");
            DoTransitionSelectionList(currentData, tackler, TackleAnimationData.ClipType.Escape);
            
            GUILayout.Label("Take Down Clips");
            DoTransitionSelectionList(currentData, tackler, TackleAnimationData.ClipType.TakeDown);
        }

        /// <summary>
        /// Works like the pairs list, but reads and writes the transition set for the given clip
        /// type.
        /// </summary>
        void DoTransitionSelectionList (TackleAnimationData currentData, bool tackler, TackleAnimationData.ClipType clipType)
        {
            var options = tackleDatabase.GetAllAnimations (tackler ? TackleAnimationData.RoleType.Defense : TackleAnimationData.RoleType.Offense, clipType);

            foreach (var anim in options)
            {
                GUILayout.BeginHorizontal ();
                if (GUILayout.Button ("edt", "Tiny Button", GUILayout.Width (30)))
                {
                    LoadForEdit(anim.clip);
                }

                var lastVal = currentData.GetTransitions (clipType).Contains (anim);
                var newVal = GUILayout.Toggle (lastVal, anim.clip.name);
                if (lastVal != newVal)
                {
                    if (newVal)
                    {
                        currentData.AddTransition (clipType, anim);
                    }
                    else
                    {
                        currentData.RemoveTransition (clipType, anim);
                    }

                    StoreToData (currentData.clip);
                }
                GUILayout.EndHorizontal ();
            }
        }

        /// <summary>
        /// Lists the original clips of editModel's AnimatorOverrideController, so that controller
        /// must be of this type. Load hides the window and passes the selected clip to the current
        /// callback. Cancel appears only once a clip is loaded, so the first choice cannot be
        /// skipped.
        /// </summary>
        void DoClipSelectWin (int winId)
        {
            clipSelectScroll = GUILayout.BeginScrollView (clipSelectScroll, GUILayout.Height (Screen.height - 200));
            var names = editModel.runtimeAnimatorController as AnimatorOverrideController;

            var allTackleAnimsQuery = names.clips.Select (x => x.originalClip);

            currentClipSelection = GUILayout.SelectionGrid (currentClipSelection, allTackleAnimsQuery.Select (x => x.name).ToArray (), 1);

            GUILayout.EndScrollView ();

            GUILayout.BeginHorizontal ();
            GUILayout.FlexibleSpace ();

            if (GUILayout.Button ("Load"))
            {
                isClipSelectOpen = false;

                withSelectedClip (allTackleAnimsQuery.ToList () [currentClipSelection]);
            }
            if (currentData != null && GUILayout.Button ("Cancel"))
            {
                isClipSelectOpen = false;
            }
            GUILayout.EndHorizontal ();
        }
        #endregion
    }
}
