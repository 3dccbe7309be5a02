/*
 * Drives one player's entry into a maul and their animation while in it. Enter is a coroutine.
 * Possession players in the front slots wait for the animator's mauling state. Back-line players,
 * and the possession player in the center bind slot, walk to their slot on the team's formation
 * rig, play the enter animation and are eased onto the slot. Other front players wait out the
 * lineout and may blend in from movement. Most waits stop early once the referee leaves the
 * Lineout and Maul states, and only a player still in one of those states is bound through the
 * team's MaulTeam. Update then eases the animator Speed toward the shared Maul's speed.
 */
using System;
using System.Collections;

using UnityEngine;

namespace PELRILOR.Rugby.Gameplay {

using AnimationTagging;

// Represents a Rugby player's formation logic for a mauling formation.
public class MaulPlayer : FormationPlayer
{
    /// <summary>
    /// Slot indices on the team's formation rig. Enter treats any index above CenterBindIndex as
    /// back line.
    /// </summary>
    public const int CoreMauler = 0;
    public const int LeftBindIndex = 1;
    public const int RightBindIndex = 2;
    public const int CenterBindIndex = 3;
    
    /// <summary>
    /// True from the start of a walking player's enter crossfade until the entry waits end. Update
    /// holds Speed at zero while it is set.
    /// </summary>
    private bool isEnteringMaul = false;
    
    public MaulPlayer( int index, int maulEnterAnimation, int maulIdleAnimation,
                         float idleEnterBlendTime, float crossFadeTime ) : 
    base( index, maulEnterAnimation, maulIdleAnimation, idleEnterBlendTime, crossFadeTime ) { }
    // Enter animation of complexity!  super complexity!
    public override IEnumerator Enter( Player.PlayerState startingPlayerState )
    {
        // Set before any yield, so the player is in the given state from the first frame of entry.
        Player.State = startingPlayerState;

        // The slot transform is fetched again inside the loops, because the rig is translated
        // while the maul is pushed.
        Transform maulTransform = Player.Team.FormationLocationRig.GetPlayerFormationTransform( Index );

        bool isPossessionTeam = Player.Team.HasPossession;
        float bindAnimLength = 0.0f;
        float bindAnimStartTime = 0.0f;
        Vector3 startingOffset = Vector3.zero;
        bool frontPodEnteringFromMovement = false;
        Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidProps;

        // Possession players at indices 0 to 2 do not move. They wait until the animator reports
        // the mauling state, and this wait does not check the referee state.
        if ( isPossessionTeam && Index <= MaulPlayer.RightBindIndex )
        {
            while ( !Player.Animator.IsInMaulingState() )
            {
                yield return null;
            }

            // Player is starting the maul entery with the ball in hand, make sure the ball is in the first
            // possession player's hand.
            if ( Player.HasBall )
            {
                // Make sure we don't modify the ball for if the maul has pushed past the halfway line.
                if ( Player.TargetGoalDirection == 1 && Player.Position.x > 0 ||
                     Player.TargetGoalDirection == -1 && Player.Position.x < 0 )
                {
                    // The ball moves to the right hand only when the sign of the carrier's x
                    // matches their TargetGoalDirection. At x exactly 0 it does not move.
                    Player.MoveBallToRightHand();
                }
            }
        }
        else
        {           
            // Back-line players of either team, and the possession player at index 3, walk to
            // their slot.
            if ( Index   > MaulPlayer.CenterBindIndex || // Back line is always moving into the maul
                 isPossessionTeam && Index > MaulPlayer.RightBindIndex )
            {
                // The tag for this player's enter animation supplies the start offset, mirrored by
                // goal direction, and the blend length, which is IdleBlendTimeInEnter times the
                // clip length. With no matching tag both stay zero. The walk then ends only on
                // reaching the slot exactly or on a change of referee state, and the easing below
                // snaps straight onto the slot.
                var animTags = AnimationTagCollection.instance.GetTagList( PlayerAnimator.Maul );
                if ( animTags != null ) {
                    for ( int i = 0; i < animTags.Count; ++i ) {
                        if ( animTags[i].StateHash == EnterAnimation ) {
                            startingOffset = animTags[i].Transform.position * Player.TargetGoalDirection;
                            bindAnimLength = IdleBlendTimeInEnter * animTags[i].Length;
                            break;
                        }
                    }
                }

                Player.MovementLogic.UsingFreeMovement = true;
                // The target is refreshed on every pass of the loop below, because the slot moves
                // with the rig.
                Player.MovementLogic.Target = maulTransform.position;
                Player.MovementLogic.StopAtTarget = false;
                // Make the player face into the maul while moving.
                Player.MovementLogic.SetFaceTarget( Player.Position +
                    new Vector3( 0.0f, 0.0f, Player.TargetGoalDirection ) );
                
                // Loop until we are close or inside the maul radius before starting entry animation!
                while ( ( Player.Referee.State == Referee.GameState.Lineout ||
                          Player.Referee.State == Referee.GameState.Maul ) &&
                        ( Player.Position.DistXZ( maulTransform.position ) > startingOffset.MagXZ() ) )
                {
                    // The walk stops once the horizontal distance to the slot is no greater than
                    // the length of the tag's start offset.
                    maulTransform = Player.Team.FormationLocationRig.GetPlayerFormationTransform( Index );
                    // Make the player face towards the maul itself.
                    Player.MovementLogic.SetFaceTarget( maulTransform.position );
                    Player.MovementLogic.Target = maulTransform.position;
                    yield return null;
                }
                // Facing snaps to the target facing before the enter animation starts. The face
                // target then points straight down the goal direction.
                Player.MovementLogic.FacingDirectionRadians = Player.MovementLogic.TargetFacingDirectionRadians;
                bindAnimStartTime = Time.time;
                // Turn on manual root motion!
                Player.Animator.Animator.applyRootMotion = false;
                // Stop player movement and play the enter animation!
                Player.MovementLogic.SetFaceTarget( Player.Position +
                    new Vector3( 0.0f, 0.0f, Player.TargetGoalDirection ) );
                Player.Animator.CrossFadeNormalizedTransition( EnterAnimation, EnterBlendTime );
                // Set after the crossfade starts. The yield gives the animator a frame before the
                // transition checks below.
                isEnteringMaul = true;
                yield return null;
            }
            else if ( Index <= MaulPlayer.CenterBindIndex )
            {
                // Reached by non-possession players at indices 0 to 3. They wait until the lineout
                // animation ends, and this wait does not check the referee state.
                while ( Player.Animator.IsInLineoutState() )
                {
                    yield return null;
                }
                // Players might already be bound to the maul because of unique ways of entered a maul
                // aka; how the opposition calls it "collapsing" the maul.
                if ( Player.IsInAnimState( PlayerAnimator.MovementState ) )
                {
                    // Only a player found in the movement state is crossfaded into the enter
                    // animation and later eased onto the slot.
                    Player.Animator.CrossFadeNormalizedTransition( EnterAnimation, EnterBlendTime );
                    frontPodEnteringFromMovement = true;
                }
            }

            // Wait for maul transition to start before disabling apply root motion.
            while ( this.Player != null &&
                    ( Player.Referee.State == Referee.GameState.Lineout || 
                      Player.Referee.State == Referee.GameState.Maul ) &&
                    Player.Animator.IsInTransition(0) )
            {
                yield return null;
            }

            // Once the referee has left the Lineout and Maul states, everything below is skipped
            // and the player is not bound.
            if ( Player.Referee.State == Referee.GameState.Lineout ||
                 Player.Referee.State == Referee.GameState.Maul )
            {
                if ( Index > MaulPlayer.CenterBindIndex || // Back line
                     isPossessionTeam && Index > MaulPlayer.RightBindIndex ) // Possession
                {
                    Player.Animator.SetFloat( PlayerAnimator.Speed, 0.0f );
                    
                    // Each frame moves the player the fraction elapsed divided by bindAnimLength
                    // of the remaining gap, then snaps to the slot once bindAnimLength has passed.
                    // Example: with a 0.5 second length, at 0.25 seconds half of the remaining gap
                    // is closed. The start time is reset here, so time spent walking is not
                    // counted.
                    float timeElpased = 0.0f;
                    bindAnimStartTime = Time.time;
                    // Move the player to the desired position and rotation while turning off root motion for the
                    // rest (enter state) of the animation.
                    while ( this.Player != null &&
                            ( Player.Referee.State == Referee.GameState.Lineout ||
                              Player.Referee.State == Referee.GameState.Maul ) &&
                                Player.Animator.IsInEnteringMaulState() &&
                                !Player.Animator.IsInTransition(0) )
                    {
                        maulTransform = Player.Team.FormationLocationRig.GetPlayerFormationTransform( Index );
                        timeElpased = Time.time - bindAnimStartTime;
                        if ( timeElpased >= bindAnimLength )
                        {
                            Player.Position = maulTransform.position;
                            Player.Rotation = maulTransform.rotation;
                        }
                        else
                        {
                            float lerp = timeElpased / bindAnimLength;
                            Player.Position = Vector3.Lerp( Player.Position, maulTransform.position, lerp );
                            Player.Rotation = Quaternion.Lerp( Player.Rotation, maulTransform.rotation, lerp );
                        }
                        yield return null;
                    }
                }
                else if ( frontPodEnteringFromMovement )
                {
                    // bindAnimLength is still zero here, because only the walking branch reads the
                    // tag. The first pass therefore snaps to the slot, and later passes hold the
                    // player there until the idle animation plays.
                    Player.Animator.SetFloat( PlayerAnimator.Speed, 0.0f );
                    
                    float timeElpased = 0.0f;
                    bindAnimStartTime = Time.time;
                    // Move the player to the desired position and rotation while turning off root motion for the
                    // rest (enter state) of the animation.
                    while ( this.Player != null &&
                            ( Player.Referee.State == Referee.GameState.Lineout ||
                              Player.Referee.State == Referee.GameState.Maul ) &&
                            !Player.Animator.IsInAnimState( IdleAnimation ) )
                    {
                        maulTransform = Player.Team.FormationLocationRig.GetPlayerFormationTransform( Index );
                        timeElpased = Time.time - bindAnimStartTime;
                        if ( timeElpased >= bindAnimLength )
                        {
                            Player.Position = maulTransform.position;
                            Player.Rotation = maulTransform.rotation;
                        }
                        else
                        {
                            float lerp = timeElpased / bindAnimLength;
                            Player.Position = Vector3.Lerp( Player.Position, maulTransform.position, lerp );
                            Player.Rotation = Quaternion.Lerp( Player.Rotation, maulTransform.rotation, lerp );
                        }
                        yield return null;
                    }
                }
                
                // Binding waits until the animator reaches the mauling state, or until the referee
                // leaves the Lineout and Maul states.
                while ( ( Player.Referee.State == Referee.GameState.Lineout ||
                          Player.Referee.State == Referee.GameState.Maul ) &&
                        !Player.Animator.IsInMaulingState() )
                {
                    yield return null;
                }
            }
            // Cleared even when a wait ended early, so Update goes back to following the maul
            // speed.
            isEnteringMaul = false;
        }

        if ( Player.Referee.State == Referee.GameState.Lineout ||
             Player.Referee.State == Referee.GameState.Maul )
        {
            if ( Player != null )
            {
                // Root motion stays off while the player is bound. Every branch that finishes in
                // the Lineout or Maul state reaches this step.
                Player.Animator.Animator.applyRootMotion = false;
                // Bind to the maul
                Player.Team.MaulTeam.BindPlayer( Player );
            }
        }
    }
    
    /// <summary>
    /// Moves the animator Speed parameter toward MaulSpeed times the team's TargetDirection by at
    /// most 0.05 per call, snapping to the target once within 0.05. Example: from 0.2 toward 0.5
    /// the next value is 0.25; from 0.48 it becomes 0.5. The step is fixed per call and not scaled
    /// by frame time.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if ( isEnteringMaul )
        {
            this.Player.Animator.SetFloat( PlayerAnimator.Speed, 0.0f );
            return;
        }

        float maulCurrentSpeedParameter = this.Player.Animator.GetFloat( PlayerAnimator.Speed );
        // Positive when the maul is moving in this team's TargetDirection.
        float maulSpeedToPlayerDir = Maul.GetInstance().MaulSpeed * this.Player.Team.TargetDirection;
        if ( !maulCurrentSpeedParameter.EqualsFloat( maulSpeedToPlayerDir ) )
        {
            if ( Mathf.Abs( maulSpeedToPlayerDir - maulCurrentSpeedParameter ) <= 0.05f )
            {
                this.Player.Animator.SetFloat( PlayerAnimator.Speed, maulSpeedToPlayerDir );
            }
            else if ( maulSpeedToPlayerDir > maulCurrentSpeedParameter )
            {
                // Increase towards normal maul state.
                this.Player.Animator.SetFloat( PlayerAnimator.Speed, maulCurrentSpeedParameter + 0.05f );
            }
            else
            {
                // Decrease towards end of maul state.
                this.Player.Animator.SetFloat( PlayerAnimator.Speed, maulCurrentSpeedParameter - 0.05f );
            }
        }
    }
    
    // Exiting
    public override IEnumerator Exit()
    {
        // The Disengage trigger is set before the base exit runs. The coroutine then waits on the
        // base exit as a nested enumerator.
        Player.Animator.SetTrigger( PlayerAnimator.Disengage );
        yield return base.Exit();
    }
}
}
