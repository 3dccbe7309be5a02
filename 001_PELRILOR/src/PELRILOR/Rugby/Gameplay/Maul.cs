/*
 * Runs one rugby maul as a shared singleton. SetupMaul, called directly or through TriggerMaul,
 * resets the per-maul state, takes the referee's possession team as the attacker, puts both teams
 * into maul formation at the start point and fires MaulStart. MaulUpdate is then called each frame
 * with the elapsed time. It may collapse the maul at random once a timer runs out, turns pushing
 * on when enough players on both sides are bound, and moves both formation rigs from the balance
 * of push power. It also eases the sweet spot, drives the HUD meters and, after
 * MaulReleaseThreshold seconds of pushing, allows the ball to be played out. CollapseMaul and
 * EndMaul finish the maul. Outside practice mode EndMaul fires MaulEnded. The maul position is the
 * midpoint of the two rigs and is copied to the referee's gain line.
 */
using System;
using UnityEngine;
using PELRILOR.Rugby.Menu;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Gameplay {
using Debug = RugbyDebug.RugbyDebug;

public sealed class Maul {
    /// <summary>
    /// Reason passed to EndMaul and carried in the MaulEnded event. The class itself passes only
    /// MaulCollapsed and BallUnplayable, both from CollapseMaul.
    /// </summary>
    public enum EndMaulReason {
        None,
        BallPlayed,
        Stalled,
        MaxiumRotationExceeded,
        BallUnplayable,
        MaulCollapsed
    }
    /// <summary>
    /// MaulPrint writes nothing while this is false.
    /// </summary>
    bool enableMaulPrints = false;
    /// <summary>
    /// Set once the play-ball-out prompt has been handled in MaulUpdate, so AddMaulPlayBallControls
    /// runs at most once per maul. SetupMaul clears it.
    /// </summary>
    bool showPlayBallOutControls = false;
    /// <summary>
    /// Counted down by the frame time in MaulUpdate, but only while it is above zero and pushing is
    /// allowed.
    /// </summary>
    float momentumTimer = 0;
    /// <summary>
    /// Seconds left before the one-time incidental collapse roll. SetupMaul reloads it from
    /// MaulTunables.
    /// </summary>
    float incidentalCollapseTimer = 0;
    /// <summary>
    /// Seconds until the sweet spot changes. Only CalculateNewSweetSpot reloads it, using the value
    /// for the current difficulty.
    /// </summary>
    float sweetSpotChangeTimer = 0;
    /// <summary>
    /// Stays true until the incidental collapse roll happens, which limits the roll to one per
    /// maul.
    /// </summary>
    bool canCollapseIncidentally = true;
    /// <summary>
    /// Per-second easing factor that moves MaulSweetSpot toward newMaulSweetSpot. SetupMaul sets it
    /// for the current difficulty.
    /// </summary>
    float sweetSpotChangeRate = 1;
    Team attackingTeam;
    Team defendingTeam;
    /// <summary>
    /// Maul position from before the latest pushing update. HasMaulStalled compares it with
    /// MaulPosition.
    /// </summary>
    Vector3 lastMaulPosition;
    Vector3 maulStartPosition;
    /// <summary>
    /// Target that the visible MaulSweetSpot eases toward on each pushing frame.
    /// </summary>
    Vector3 newMaulSweetSpot = Vector3.zero;
    /// <summary>
    /// Starts at 1 and drops by MaulFadeRate per second once the attacking side has chosen a
    /// scrum-half action. It is used as the HUD opacity.
    /// </summary>
    float maulEndOpacity = 1;

    /// <summary>
    /// GetInstance returns null until CreateInstance runs and again after DestroyInstance.
    /// </summary>
    static Maul instance = null;
    public static bool Exists()
    {
        return ( instance != null );
    }

    public static Maul GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Does nothing when an instance already exists, so repeated calls keep the current maul state.
    /// </summary>
    public static void CreateInstance()
    {
        if ( instance == null )
        {
            instance = new Maul();
        }
    }

    /// <summary>
    /// Clears the team references on the old instance before dropping it. When no instance exists,
    /// only the null assignment runs.
    /// </summary>
    public static void DestroyInstance()
    {
        if ( instance != null )
        {
            instance.ReleaseReferences();
        }
        instance = null;
    }

    /// <summary>
    /// Leaves the instance holding no teams. SetupMaul assigns the attacker and defender again.
    /// </summary>
    public void ReleaseReferences()
    {
        WinningTeam = null;
        CollapsingTeam = null;
        attackingTeam = null;
        defendingTeam = null;
    }
    
    /// <summary>
    /// Looked up from the RugbyGame singleton on every access rather than stored.
    /// </summary>
    Referee referee
    {
        get
        {
            return RugbyGame.GetInstance().Referee;
        }
    }

    public Vector3 MaulPosition { get; set; }
    public float TotalMaulRotation { get; set; }
    public float TotalMaulTime { get; set; }
    public float StalledTime { get; set; }
    public bool AllowMaulPush { get; set; }
    public bool CollapsedMaul { get; private set; }
    public float MaulSpeed { get; private set; }
    public bool CanPlayBallOut { get; private set; }
    public bool ShouldPlayBallOut { get; set; } // This is only for the AI to determine if they should play the ball out.
    /// <summary>
    /// Returns a new uniform random value between 0 and 1 on every read. No chance is stored.
    /// </summary>
    public float MaulChance { get { return UnityEngine.Random.value; } }
    public Team WinningTeam { get; private set; }
    public Team CollapsingTeam { get; private set; }
    public Vector3 MaulSweetSpot { get; private set; }
    public bool ShowPrompts { get; set; }

    /// <summary>
    /// The defending player becomes their side's core mauler, and the maul starts at a fixed offset
    /// from that player, mirrored by their goal direction. Example: a direction of -1 gives an
    /// offset of (-0.2012, 0, 0.408). SetupMaul runs before the attacking core mauler is assigned,
    /// and that assignment only happens when attacking tests true.
    /// </summary>
    public void TriggerMaul( Player defending, Player attacking = null )
    {
        Vector3 originalMaulStartPosOffset = new Vector3( 0.2012f, 0, -0.408f );
        defending.Team.MaulTeam.CoreMauler = defending;
        SetupMaul( defending.Position + ( originalMaulStartPosOffset * ( float )defending.TargetGoalDirection) );
        if ( attacking )
        {
            attacking.Team.MaulTeam.CoreMauler = attacking;
        }
    }

    /// <summary>
    /// Must run before MaulUpdate. The attacker is whichever team the referee holds as possession
    /// team at this moment. Both formations, both rigs, the gain line and both HUD meter sides are
    /// placed at or reset for the start position.
    /// </summary>
    public void SetupMaul( Vector3 startPosition )
    {
        CollapsedMaul = false;
        CanPlayBallOut = false;
        ShouldPlayBallOut = false;
        AllowMaulPush = false;
        canCollapseIncidentally = true;
        showPlayBallOutControls = false;
        incidentalCollapseTimer = MaulTunables.GetInstance().IncidentalCollapseTimer;
        TotalMaulTime = 0;
        StalledTime = 0;
        MaulSpeed = 0;
        TotalMaulRotation = 0;
        maulEndOpacity = 1f;
        ShowPrompts = true;

        // All three positions start equal. On the first pushing frame HasMaulStalled therefore
        // reports a stall until the rigs have moved.
        MaulPosition = maulStartPosition = lastMaulPosition = startPosition;
        attackingTeam = referee.PossessionTeam;
        defendingTeam = attackingTeam.OtherTeam;

        attackingTeam.MaulTeam.EnterFormation( FormationType.Maul );
        defendingTeam.MaulTeam.EnterFormation( FormationType.Maul );
        attackingTeam.FormationLocationRig.SetFormationPosition( MaulPosition, attackingTeam );
        defendingTeam.FormationLocationRig.SetFormationPosition( MaulPosition, defendingTeam );

        referee.GainLinePosition = MaulPosition;

        FormationMeterManager.GetInstance().SetMeterSideOpacity( GameHudViewController.GetInstance().GetTeamGUISide( GameSettings.ControllerSettings.HOME ), 1f );
        FormationMeterManager.GetInstance().SetMeterSideOpacity( GameHudViewController.GetInstance().GetTeamGUISide( GameSettings.ControllerSettings.AWAY ), 1f );

        // Only these three difficulties set the rate. Any other value keeps the rate from an
        // earlier maul, or the initial 1.
        switch ( GameManager.GetInstance().GetDifficulty() )
        {
            case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
            {
                sweetSpotChangeRate = MaulTunables.GetInstance().MaulSweetSpotChangeRateEasy;
                break;
            }
            case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
            {
                sweetSpotChangeRate = MaulTunables.GetInstance().MaulSweetSpotChangeRateMedium;
                break;
            }
            case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
            {
                sweetSpotChangeRate = MaulTunables.GetInstance().MaulSweetSpotChangeRateHard;
                break;
            }
        }
        
        GameEventManager.Instance.FireEvent<MaulStart>( new MaulStart() );
    }

    /// <summary>
    /// Turns pushing off, then either resets the practice drill or disables the formation meters
    /// and fires MaulEnded with player id -1. The control UI is hidden in both cases. All other
    /// maul state is left for SetupMaul to reset.
    /// </summary>
    public void EndMaul( EndMaulReason deadReason )
    {
        MaulPrint( "Maul ended because: " + deadReason.ToString() );
        AllowMaulPush = false;

        if ( RugbyGame.IsPracticeMode() )
        {
            ( referee as PracticeReferee ).ResetCurrentDrillWithTransition();
        }
        else
        {
            FormationMeterManager.GetInstance().SetFormationTeamEnabled( FormationMeterManager.FormationMeterStatus.None );
            GameEventManager.Instance.FireEvent<MaulEnded>( new MaulEnded()
            {
                PlayerId = -1,
                EndReason = deadReason
            } );
        }

        InGameHUDManager.GetInstance().HideAllControlUI();
    }
   
    /// <summary>
    /// Marks the maul collapsed, which stops the pushing block in MaulUpdate, and ends it straight
    /// away. The reason is MaulCollapsed only when a random draw falls below
    /// ChanceOfPenaltyForCollapsingMaul and a team is named. A null team always gives
    /// BallUnplayable. Example: with a chance of 0.3 and a named team, a draw of 0.25 gives
    /// MaulCollapsed and a draw of 0.5 gives BallUnplayable.
    /// </summary>
    public void CollapseMaul( Team teamWhoCollapsedTheMaul )
    {
        CollapsedMaul = true;
        CollapsingTeam = teamWhoCollapsedTheMaul;
        InGameHUDManager.GetInstance().HideAllControlUI();
        float chanceOfPenaltyForCollapsingMaul = MaulTunables.GetInstance().ChanceOfPenaltyForCollapsingMaul;
        if ( UnityEngine.Random.value < chanceOfPenaltyForCollapsingMaul && teamWhoCollapsedTheMaul != null )
        {
            EndMaul( EndMaulReason.MaulCollapsed );
        }
        else
        {   
            // Force a ball played situation because at this point the maul is over.
            EndMaul( EndMaulReason.BallUnplayable );
        }
    }

    /// <summary>
    /// Mirrors the shared sweet spot into the given team's view. With the end-on camera, z flips
    /// for the team without possession. With other cameras, x flips for a team whose
    /// TargetDirection is -1. Example: a spot of (0.4, 0, -0.6) for a team with direction -1 under
    /// a side camera becomes (-0.4, 0, -0.6).
    /// </summary>
    public Vector3 GetMaulSweetSpot( Team team )
    {
        // Vector3 is a value type, so flipping the local copy leaves MaulSweetSpot unchanged.
        Vector3 returnSweetSpot = MaulSweetSpot;
        if ( GameManager.GetInstance().GetGameOptions().CurrentCameraSettings == GameSettings.CameraSettings.END_ON )
        {
            if ( team != team.Referee.PossessionTeam )
            {
                returnSweetSpot.z *= -1; // FLIP this up and down!
            }
        }
        else
        {
            if ( team.TargetDirection == -1 )
            {
                returnSweetSpot.x *= -1;
            }
        }
        return returnSweetSpot;
    }

    /// <summary>
    /// Picks both the current and the target sweet spot at random, so the visible spot jumps
    /// instead of easing. It then reloads the change timer for the difficulty. With the end-on
    /// camera, x spans -1 to 1 and z spans 0 to 1; with other cameras the ranges are swapped.
    /// </summary>
    public void CalculateNewSweetSpot()
    {
        if ( GameManager.GetInstance().GetGameOptions().CurrentCameraSettings == GameSettings.CameraSettings.END_ON )
        {
            MaulSweetSpot = new Vector3( UnityEngine.Random.Range( -1.0f, 1.0f ), 0, UnityEngine.Random.Range( 0.0f, 1.0f ) );
            newMaulSweetSpot = new Vector3( UnityEngine.Random.Range( -1.0f, 1.0f ), 0, UnityEngine.Random.Range( 0.0f, 1.0f ) );
        }
        else
        {
            MaulSweetSpot = new Vector3( UnityEngine.Random.Range( 0.0f, 1.0f ), 0, UnityEngine.Random.Range( -1.0f, 1.0f ) );
            newMaulSweetSpot = new Vector3( UnityEngine.Random.Range( 0.0f, 1.0f ), 0, UnityEngine.Random.Range( -1.0f, 1.0f ) );
        }

        // Only these three difficulties reload the change timer.
        switch ( GameManager.GetInstance().GetDifficulty() )
        {
            case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
            {
                sweetSpotChangeTimer = MaulTunables.GetInstance().MaulSweetSpotChangeTimerEasy;
                break;
            }
            case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
            {
                sweetSpotChangeTimer = MaulTunables.GetInstance().MaulSweetSpotChangeTimerMedium;
                break;
            }
            case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
            {
                sweetSpotChangeTimer = MaulTunables.GetInstance().MaulSweetSpotChangeTimerHard;
                break;
            }
        }
    }

    /// <summary>
    /// Per-frame driver, where deltaTime is the frame step in seconds; the end-of-maul fade reads
    /// Time.deltaTime instead. The order of steps matters. The collapse roll can return before
    /// anything else runs. Pushing is turned on before it is used in the same frame. The
    /// ball-play-out check comes last, so it sees this frame's TotalMaulTime.
    /// </summary>
    public void MaulUpdate( float deltaTime )
    {
        // The incidental collapse is rolled once, when the timer first reaches zero, and never in
        // practice mode. If the AI wants to play the ball out at that moment, no collapse happens
        // and the roll is never repeated, because the flag is already false.
        if ( canCollapseIncidentally && !RugbyGame.IsPracticeMode() )
        {
            incidentalCollapseTimer -= deltaTime;
            if ( incidentalCollapseTimer <= 0 )
            {
                canCollapseIncidentally = false;
                float chanceForIncidentalCollapse = MaulTunables.GetInstance().ChanceForIncidentalCollapse;
                if ( UnityEngine.Random.value < chanceForIncidentalCollapse && !ShouldPlayBallOut )
                {
                    // A null team blames no side, so CollapseMaul ends the maul as BallUnplayable.
                    // The return skips the rest of this frame.
                    CollapseMaul( null );
                    return;
                }
            }
        }
        // Check to see if enough player are bound to start pushing
        if ( AllowMaulPush == false )
        {
            // Counts are rebuilt on every frame while pushing is off. The check runs after each
            // player against MinimumMaulPlayers minus one per side. Example: with a minimum of 4,
            // three bound players on each team turn pushing on.
            int numberOfPlayersBoundToMaulAttacking = 0;
            int numberOfPlayersBoundToMaulDefending = 0;
            for ( int i = 0; i < Team.NumPlayers; ++i )
            {
                // Attacking Team
                if ( referee.PossessionTeam.Players[( int )i].MaulLogic.BoundToMaul )
                    numberOfPlayersBoundToMaulAttacking++;
                // Defending Team
                if ( referee.PossessionTeam.OtherTeam.Players[( int )i].MaulLogic.BoundToMaul )
                    numberOfPlayersBoundToMaulDefending++;

                if ( numberOfPlayersBoundToMaulAttacking >= MaulTunables.GetInstance().MinimumMaulPlayers - 1 &&
                     numberOfPlayersBoundToMaulDefending >= MaulTunables.GetInstance().MinimumMaulPlayers - 1 )
                {
                    // On later frames this whole block is skipped, because AllowMaulPush is now
                    // true.
                    AllowMaulPush = true;
                    GameHudViewController.GetInstance().controlPromptManager.ShowMaulControls();

                    FormationMeterManager.GetInstance().SetFormationTeamEnabled( FormationMeterManager.FormationMeterStatus.Maul );
                    // At the start of the maul, the body does not yet match the core maulers position.  This will make sure that the body matches the core maulers position.
                    attackingTeam.FormationLocationRig.SetFormationPosition( MaulPosition, attackingTeam );
                    defendingTeam.FormationLocationRig.SetFormationPosition( MaulPosition, defendingTeam );
                    // Set the winning state for the UI & Sweetspot
                    if ( referee.HomeTeam == attackingTeam )
                    {
                        // The possession side starts as the highlighted winner on the meter and on
                        // its sweet spot.
                        FormationMeterManager.GetInstance().SetWinner( GameHudViewController.GetInstance().GetTeamGUISide( GameSettings.ControllerSettings.HOME ) );
                        FormationMeterManager.GetInstance().HomeSweetSpot.IsWinning = true;
                    }
                    else
                    {
                        FormationMeterManager.GetInstance().SetWinner( GameHudViewController.GetInstance().GetTeamGUISide( GameSettings.ControllerSettings.AWAY ) );
                        FormationMeterManager.GetInstance().AwaySweetSpot.IsWinning = true;
                    }
                }
            }
        }
        // Check to see if the maul has stalled out without playing the ball.
        if ( CanPlayBallOut && attackingTeam.FormationScrumHalfAction != Team.ScrumHalfAction.None )
        {
            // Once the ball may be played out and the attacking side has chosen a scrum-half
            // action, prompts are hidden. Each human side's sweet spot and prompt then fade
            // together, with colour 0.
            ShowPrompts = false;
            maulEndOpacity -= (Time.deltaTime * MaulTunables.GetInstance().MaulFadeRate);
            if ( attackingTeam.IsHumanControlled )
            {
                if ( attackingTeam == referee.HomeTeam )
                {
                    FormationMeterManager.GetInstance().HomeSweetSpot.SetColour( 0f );
                    FormationMeterManager.GetInstance().HomeSweetSpot.SetOpacity( maulEndOpacity );
                    FormationMeterManager.GetInstance().HomeFormationPrompt.SetOpacity( maulEndOpacity );
                }
                else
                {
                    FormationMeterManager.GetInstance().AwaySweetSpot.SetColour( 0f );
                    FormationMeterManager.GetInstance().AwaySweetSpot.SetOpacity( maulEndOpacity );
                    FormationMeterManager.GetInstance().AwayFormationPrompt.SetOpacity( maulEndOpacity );
                }
            }
            if ( defendingTeam.IsHumanControlled )
            {
                if ( defendingTeam == referee.HomeTeam )
                {
                    FormationMeterManager.GetInstance().HomeSweetSpot.SetColour( 0f );
                    FormationMeterManager.GetInstance().HomeSweetSpot.SetOpacity( maulEndOpacity );
                    FormationMeterManager.GetInstance().HomeFormationPrompt.SetOpacity( maulEndOpacity );
                }
                else
                {
                    FormationMeterManager.GetInstance().AwaySweetSpot.SetColour( 0f );
                    FormationMeterManager.GetInstance().AwaySweetSpot.SetOpacity( maulEndOpacity );
                    FormationMeterManager.GetInstance().AwayFormationPrompt.SetOpacity( maulEndOpacity );
                }
            }
        }

        // Pushing logic pauses while the maul is collapsed, even though this method keeps being
        // called.
        if ( AllowMaulPush && !CollapsedMaul )
        {
            TotalMaulTime += deltaTime;
            // StalledTime counts consecutive seconds with no movement and returns to zero on any
            // frame where the maul moved.
            if ( HasMaulStalled() )
            {
                StalledTime += deltaTime;
            }
            else
            {
                StalledTime = 0;
            }

            // A timer that is zero or below makes the first pushing frame pick new spots at once.
            sweetSpotChangeTimer -= deltaTime;
            if ( sweetSpotChangeTimer <= 0 )
            {
                CalculateNewSweetSpot();
            }
            // Each frame closes the fraction deltaTime times rate of the remaining gap, and Lerp
            // caps that fraction at 1. Example: a rate of 2 at 0.016 seconds closes 3.2% of the
            // gap.
            MaulSweetSpot = Vector3.Lerp( MaulSweetSpot, newMaulSweetSpot, ( deltaTime * sweetSpotChangeRate ) );

            if ( momentumTimer > 0 )
            {
                momentumTimer -= deltaTime;
            }

            // Powers are normalised on every pushing frame, even while the AI is playing the ball
            // out and the maul does not move.
            CalculateNormalizedMaulPowers();
            if ( !ShouldPlayBallOut )
            {
                MoveMaul( deltaTime );
            }

            referee.HomeTeam.MaulTeam.UpdateStamina();
            referee.AwayTeam.MaulTeam.UpdateStamina();

            if ( ShowPrompts )
            {
                FormationMeterManager.GetInstance().HomeSweetSpot.SetRotation( MaulSweetSpot, referee.HomeTeam.TargetDirection );
               
                if ( referee.HomeTeam.IsHumanControlled )
                {
                    if ( referee.HomeTeam.MaulTeam.Stamina > 0 )
                    { // Only show if they still have stamina.
                        FormationMeterManager.GetInstance().HomeSweetSpot.SetEnabled( true );
                        FormationMeterManager.GetInstance().HomeFormationPrompt.SetEnabled( true );
                        FormationMeterManager.GetInstance().HomeFormationPrompt.SetButton( ControlPromptManager.ButtonsPrompt.Button_RStick );
                        FormationMeterManager.GetInstance().HomeFormationPrompt.SetOpacity( 1 );
                    }
                    // The meter's position follows the maul even when a side has no stamina left
                    // and its meter is not re-enabled.
                    FormationMeterManager.GetInstance().HomeSweetSpot.SetPosition( MaulPosition, referee.HomeTeam.TargetDirection );
                }
                if ( referee.AwayTeam.IsHumanControlled )
                {
                    FormationMeterManager.GetInstance().AwaySweetSpot.SetRotation( MaulSweetSpot, referee.AwayTeam.TargetDirection );
                    if ( referee.AwayTeam.MaulTeam.Stamina > 0 )
                    { // Only show if they still have stamina.
                        FormationMeterManager.GetInstance().AwaySweetSpot.SetEnabled( true );
                        FormationMeterManager.GetInstance().AwayFormationPrompt.SetEnabled( true );
                        FormationMeterManager.GetInstance().AwayFormationPrompt.SetButton( ControlPromptManager.ButtonsPrompt.Button_RStick );
                        FormationMeterManager.GetInstance().AwayFormationPrompt.SetOpacity( 1 );
                    }
                    FormationMeterManager.GetInstance().AwaySweetSpot.SetPosition( MaulPosition, referee.AwayTeam.TargetDirection );
                }
            }
            // The old position must be saved before recomputing, so that HasMaulStalled compares
            // this frame's result on the next frame. MoveMaul translates both rigs by the same
            // vector, so their midpoint moves by that vector too.
            lastMaulPosition = MaulPosition;
            MaulPosition = ( ( attackingTeam.FormationLocationRig.transform.position + defendingTeam.FormationLocationRig.transform.position ) / 2 );
            referee.GainLinePosition = MaulPosition;
        }
        // Runs on every frame, including before pushing starts and after a collapse, so the meter
        // stays on the latest maul position.
        FormationMeterManager.GetInstance().SetFormationMeterPosition( MaulPosition );
        
        // Check to see if the Maul has been going long enough to allow a ball play out.
        if ( GetInstance().TotalMaulTime > MaulTunables.GetInstance().MaulReleaseThreshold )
        {
            // Set again on every frame past the threshold, and the scrum-half is made pass-line
            // head on each of those frames. TotalMaulTime grows only while pushing, so time spent
            // waiting for players to bind does not count.
            CanPlayBallOut = true;
            referee.PossessionTeam.Passline.SetHeadPlayer( referee.PossessionTeam.GetPlayerByCurrentRole( PlayerRole.ScrumHalf ) );
            if ( !showPlayBallOutControls )
            {
                if ( referee.PossessionTeam.IsHumanControlled )
                {
                    
                    // isAHome is false when the home team's HUD side is RIGHT. An away possession
                    // team gets the opposite flag.
                    bool isAHome = true;
                    if ( GameHudViewController.GetInstance().GetTeamGUISide( GameSettings.ControllerSettings.HOME ) == GameHudViewController.Side.RIGHT )
                    {
                        isAHome = false;
                    }

                    if ( referee.PossessionTeam == referee.HomeTeam )
                    {
                        GameHudViewController.GetInstance().controlPromptManager.AddMaulPlayBallControls( isAHome  );
                    }
                    else
                    {
                        GameHudViewController.GetInstance().controlPromptManager.AddMaulPlayBallControls( !isAHome );
                    }
                }
                // Set for an AI possession team too, so this prompt check is skipped on later
                // frames.
                showPlayBallOutControls = true;
            }
        }
    }

    /// <summary>
    /// Turns each side's capped push stat into a percentage share of their total, so the two values
    /// add up to 100. Example: stats of 30 and 10 give 75 and 25.
    /// </summary>
    void CalculateNormalizedMaulPowers()
    {
        float totalPushPowerAttackingDefending = ( attackingTeam.MaulTeam.PushPowerStatCapped + defendingTeam.MaulTeam.PushPowerStatCapped );
        attackingTeam.MaulTeam.NormalizedPushPower = ( attackingTeam.MaulTeam.PushPowerStatCapped / totalPushPowerAttackingDefending ) * 100.0f;
        defendingTeam.MaulTeam.NormalizedPushPower = ( defendingTeam.MaulTeam.PushPowerStatCapped / totalPushPowerAttackingDefending ) * 100.0f;
    }

    /// <summary>
    /// Builds up MaulSpeed from both pushes and moves both rigs along the attacking core mauler's
    /// facing. Each push is total power times the capped stat times the human or CPU difficulty
    /// modifier times deltaTime, signed by the team's TargetDirection. Teams facing opposite ways
    /// therefore cancel. Example: an attacking push of 10 with direction +1 and a defending push of
    /// 8 with direction -1 add 2 to MaulSpeed.
    /// </summary>
    void MoveMaul( float deltaTime )
    {
        float newMaulSpeed = 0,
            attackingPushPower = attackingTeam.MaulTeam.PushPowerStatCapped,
            defendingPushPower = defendingTeam.MaulTeam.PushPowerStatCapped;
        if ( attackingTeam.IsHumanControlled )
        {
            attackingPushPower *= MaulTunables.GetInstance().GetDifficultyTunables().MaulPushModifierHuman;
        }
        else
        {
            attackingPushPower *= MaulTunables.GetInstance().GetDifficultyTunables().MaulPushModifierCPU;
        }
        if ( defendingTeam.IsHumanControlled )
        {
            defendingPushPower *= MaulTunables.GetInstance().GetDifficultyTunables().MaulPushModifierHuman;
        }
        else
        {
            defendingPushPower *= MaulTunables.GetInstance().GetDifficultyTunables().MaulPushModifierCPU;
        }
        float attackingPushAmount = attackingTeam.MaulTeam.TotalPower * attackingPushPower * deltaTime * attackingTeam.TargetDirection;
        float defendingPushAmount = defendingTeam.MaulTeam.TotalPower * defendingPushPower * deltaTime  * defendingTeam.TargetDirection;
        
        //  If attackng team has no stamina, decrease, don't increase
        if ( attackingTeam.MaulTeam.Stamina <= 0 && Mathf.Abs( attackingPushAmount ) >= Mathf.Abs( defendingPushAmount ) )
        {
            // An exhausted attacking side that would match or out-push the defence instead
            // contributes deltaTime units against its own direction.
            attackingPushAmount = deltaTime * -attackingTeam.TargetDirection;
        }

        newMaulSpeed += attackingPushAmount;
        newMaulSpeed += defendingPushAmount;
        // if both are pushing in the same direction
        if ( attackingTeam.MaulTeam.Stamina > 0 &&
             defendingTeam.MaulTeam.Stamina > 0 &&
            Mathf.Abs( attackingTeam.MaulTeam.PushAngle - defendingTeam.MaulTeam.PushAngle ) < MaulTunables.GetInstance().MaulPushAngleThreshold )
        {
            // When both sides have stamina and push at angles within MaulPushAngleThreshold, the
            // summed pushes are discarded. A fixed modifier is applied instead, against the sign
            // of the current speed, so a speed of zero gets the positive modifier.
            if ( MaulSpeed > 0 )
            {
                newMaulSpeed = -MaulTunables.GetInstance().MaulPushSameAngleModifier;
            }
            else
            {
                newMaulSpeed = MaulTunables.GetInstance().MaulPushSameAngleModifier;
            }
        }
        // Speed builds up across frames and is clamped to plus or minus MaulPushMaxSpeed.
        MaulSpeed += newMaulSpeed;
        MaulSpeed = Mathf.Clamp( MaulSpeed, -MaulTunables.GetInstance().MaulPushMaxSpeed, MaulTunables.GetInstance().MaulPushMaxSpeed );
        Player maulerPlayer = attackingTeam.MaulTeam.CoreMauler;
        // Without an attacking core mauler the speed still changes, but the rigs stay where they
        // are and WinningTeam is not updated.
        if ( maulerPlayer != null )
        {
            Vector3 coreMaulForwardVector = maulerPlayer.Forward;
            // The rigs move only when the speed favours the attacking direction. Both move by the
            // absolute speed times deltaTime, so their midpoint moves with them. A speed of zero
            // counts as backward.
            if ( MaulSpeed * attackingTeam.TargetDirection > 0 )
            {
                WinningTeam = attackingTeam;
                attackingTeam.FormationLocationRig.Translate( coreMaulForwardVector * Mathf.Abs( MaulSpeed ) * deltaTime );
                defendingTeam.FormationLocationRig.Translate( coreMaulForwardVector * Mathf.Abs( MaulSpeed ) * deltaTime );
            }
            else
            {
                WinningTeam = defendingTeam; // Force the team to win the ball if the maul has been pushed backwards!
            }
        }
    }

    /// <summary>
    /// Vector3 equality in Unity uses a tiny tolerance, so a change smaller than that also counts
    /// as a stall.
    /// </summary>
    public bool HasMaulStalled()
    {
        bool stalled = false;
        if ( ( lastMaulPosition == MaulPosition ) && AllowMaulPush )
        {
            stalled = true;
        }
        return stalled;
    }

    /// <summary>
    /// Maps the team's push type to a signed angle. Clockwise gives plus MaulRotationAngle and
    /// counter-clockwise gives its negative. A straight push, or any other type, gives 0.
    /// </summary>
    float GetRotationAngle( Team team )
    {
        float rotationAmount = 0.0f;
        switch ( team.MaulTeam.PushType )
        {
            case FormationConstants.PushType.Push:
            {
                break;
            }
            case FormationConstants.PushType.Clockwise:
            {
                rotationAmount += MaulTunables.GetInstance().MaulRotationAngle;
                break;
            }
            case FormationConstants.PushType.CounterClockwise:
            {
                rotationAmount -= MaulTunables.GetInstance().MaulRotationAngle;
                break;
            }
        }
        return rotationAmount;
    }

    /// <summary>
    /// Logs only when enableMaulPrints is true.
    /// </summary>
    public void MaulPrint( string message )
    {
        if ( enableMaulPrints )
        {
            Debug.Log( message );
        }
    }
}
}
