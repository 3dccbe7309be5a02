/*
 * Runs one team's side of a maul. FormMaul resets push and stamina state and binds two lineout
 * players (three when defending) into fixed slots. When the team in possession faces the other
 * control type, it also applies a difficulty-based momentum boost. Each frame MaulUpdate drives
 * the add-player prompts or AI joining, counts stall time toward ending the maul, pushes for AI
 * sides and eases PushPower toward PushPowerTarget for the HUD meter, while PushMaul turns a stick
 * direction or AI tactic into a push angle and power against the Maul singleton's sweet spot.
 * Joining players are sent by AddPlayerToMaul, slotted by AddPlayerToMaul(Player) and add power
 * and energy in BindPlayer; EndMaul clears it all, and FormMaul must run again before the next
 * update.
 */
using PELRILOR.Rugby.Menu;
using System;
using System.Collections;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Extends FormationTeam, whose push fields (PushAngle, PushPowerTarget, stamina and the like)
    /// this class writes; the opposing side's instance is reached through Team.OtherTeam.MaulTeam.
    /// </summary>
    public class MaulTeam : FormationTeam
    {
        //fixed values
        const float MaxMaulPowerStat = 800f; //calcuated from 16 raw attributes * 50(max) = 800

        /// <summary>
        /// Captured from Team.HasPossession when the maul forms; selects the attacking or defensive
        /// energy boost table in GetEnergyBoost.
        /// </summary>
        bool isAttackingTeam;
        /// <summary>
        /// Snapshot of Team.IsHumanControlled at formation; MaulUpdate uses it to choose between
        /// prompts and AI joining, while other checks read Team.IsHumanControlled live.
        /// </summary>
        bool isHumanControlled;

        /// <summary>
        /// AI only: when stamina drops below this value MaulUpdate sends another player; rerolled
        /// at formation and on every AddPlayerToMaul call.
        /// </summary>
        float addPlayerToMaulThreshold = 0;
        /// <summary>
        /// Seconds the collapse condition has held in a row; reset to zero as soon as it clears.
        /// </summary>
        float stallTimer = 0;
        /// <summary>
        /// Seconds left of the formation momentum boost; stays 0 when no boost is granted, so it
        /// goes negative on the first update.
        /// </summary>
        float startingBoostDuration = 0;

        /// <summary>
        /// Opponent captured in FormMaul and read by PushMaul and ShouldCollapseMaul, so those need
        /// FormMaul to have run first.
        /// </summary>
        Team defendingTeam;

        /// <summary>
        /// Cached at first formation and cleared in EndMaul; MaulUpdate, GetNextPlayerToAdd,
        /// AddPlayerToMaul, IncreaseEnergy and ShouldPlayBallOut read it, so they must only run
        /// while a maul is active.
        /// </summary>
        MaulTunables tunables;

        /// <summary>
        /// Stays null when no candidate is in reach or the joining limit is hit; AddPlayerToMaul
        /// then searches again.
        /// </summary>
        Player playerToAdd; //player we're adding to the maul
        /// <summary>
        /// Set on formation so the first human update picks an initial candidate for the prompt.
        /// </summary>
        bool selectDefaultPlayerToAdd;

        #region Initialization

        public MaulTeam()
        {
            // Eight slots, each built with its slot number, enter and idle animation states and
            // two per-slot values; slot 0 is the queue slot that AddPlayerToMaul(Player) skips for
            // ordinary joiners.
            formationPlayers = new MaulPlayer[8]
            {
                new MaulPlayer(0, PlayerAnimator.Maul00Enter, PlayerAnimator.Maul00Idle, 0.55f, 0.25f),
                new MaulPlayer(1, PlayerAnimator.Maul01Enter, PlayerAnimator.Maul01Idle, 0.55f, 0.25f),
                new MaulPlayer(2, PlayerAnimator.Maul02Enter, PlayerAnimator.Maul02Idle, 0.55f, 0.25f),
                new MaulPlayer(3, PlayerAnimator.Maul03Enter, PlayerAnimator.Maul03Idle, 0.53f, 0.25f),
                new MaulPlayer(4, PlayerAnimator.Maul04Enter, PlayerAnimator.Maul04Idle, 0.77f, 0.25f),
                new MaulPlayer(5, PlayerAnimator.Maul05Enter, PlayerAnimator.Maul05Idle, 0.75f, 0.25f),
                new MaulPlayer(6, PlayerAnimator.Maul06Enter, PlayerAnimator.Maul06Idle, 0.78f, 0.25f),
                new MaulPlayer(7, PlayerAnimator.Maul07Enter, PlayerAnimator.Maul07Idle, 0.79f, 0.25f)
            };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Players given a slot; incremented by AddMinPlayersToMaul and AddPlayerToMaul(Player),
        /// zeroed in EndMaul.
        /// </summary>
        public int PlayersInMaul { get; set; }
        /// <summary>
        /// Counts players sent by AddPlayerToMaul, is only reset in EndMaul, and caps further sends
        /// in GetNextPlayerToAdd.
        /// </summary>
        public int PlayersJoiningMaul { get; private set; } = 0;

        /// <summary>
        /// When the player joining is this player, AddPlayerToMaul(Player) places them in slot 0 if
        /// carrying the ball, else slot 1.
        /// </summary>
        public Player CoreMauler { get; set; }


        /// <summary>
        /// Guards FormMaul so the formation setup runs once per maul; EndMaul clears it.
        /// </summary>
        public bool IsMauling { get; set; } = false;

        public bool IsWinningTeam
        {
            // True when the Maul singleton reports this team as winning; ChooseAddPlayerThreshold
            // and the AI tactic odds use it.
            get { return Maul.GetInstance().WinningTeam == Team; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Drops the opponent and core mauler references; defendingTeam is rebuilt on the next
        /// FormMaul.
        /// </summary>
        public override void ReleaseResources()
        {
            defendingTeam = null;
            CoreMauler = null;

            base.ReleaseResources();
        }

        /// <summary>
        /// Resets push state and empties every slot on each call, but the rest of the setup only
        /// runs when no maul is active yet.
        /// </summary>
        public void FormMaul()
        {
            // This local, not the field, supplies the difficulty boost values read later in this
            // method.
            MaulTunables tunables = MaulTunables.GetInstance();
            // -1 marks no push chosen yet; PushMaul picks a random push for the AI while the angle
            // is negative.
            PushAngle = -1;
            currentPush = Vector3.zero;
            PushPowerStatCapped = 0;
            PushPowerStat = 0;
            PushPower = 0;
            PushPowerTarget = 0f;
            NormalizedPushPowerTarget = 0f;
            // Replaced by MaxiumEnergy below when a new maul forms.
            stamina = 100;
            playerToAdd = null;
            selectDefaultPlayerToAdd = true;

            // Slots are emptied here rather than in EndMaul, so assignments left from the previous
            // maul are cleared before new players are bound.
            for (int i = 0; i < formationPlayers.Length; i++)
            {
                if (formationPlayers[i].Player != null)
                {
                    formationPlayers[i].Player = null;
                }
            }

            if (!IsMauling)
            {
                IsMauling = true;

                if (this.tunables == null)
                {
                    this.tunables = MaulTunables.GetInstance();
                }

                if (defendingTeam == null)
                {
                    defendingTeam = Team.OtherTeam;
                }


                // Resets this team's scrum-half options to a dummy pass with no drop goal and no
                // off-the-ball info.
                Team.FormationScrumHalfPassType = PassCatchLogic.PassType.Dummy;
                Team.FormationScrumHalfDropGoal = false;
                Team.FormationScrumHalfOffTheBallInfo = null;

                // A human side gets the formation indicator at the maul position; an AI side
                // instead rolls its add-player threshold, using IsWinningTeam at this moment.
                if (Team.IsHumanControlled)
                {
                    formationIndicator.SetFormationPosition(Maul.GetInstance().MaulPosition.x, Maul.GetInstance().MaulPosition.z);
                }
                else
                {
                    ChooseAddPlayerThreshold();
                }

                //fixed variables
                stamina = MaulTunables.GetInstance().MaxiumEnergy;
                totalRotation = 0;
                // Neutral momentum; the boosts below add on top of 1.
                TeamMomentum = 1f;
                stallTimer = 0;

                //is this our attacking maul or defending maul
                isAttackingTeam = Team.HasPossession;
                isHumanControlled = Team.IsHumanControlled;

                AddMinPlayersToMaul(); //this also adds the Queue player that throws the ball into the maul

                // Only the possession team facing the opposite control type gets a boost; human
                // against human or CPU against CPU keep momentum 1.
                if (Team == Referee.PossessionTeam)
                {
                    if (Team.IsHumanControlled && !Team.OtherTeam.IsHumanControlled)
                    {
                        switch (GameManager.GetInstance().GetDifficulty())
                        {
                            case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
                                TeamMomentum += tunables.HumanAttackBoostEasy;
                                break;
                            case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
                                TeamMomentum += tunables.HumanAttackBoostMedium;
                                break;
                            case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
                                TeamMomentum += tunables.HumanAttackBoostHard;
                                break;
                        }

                        // MaulUpdate restores momentum to 1 once this many seconds have passed.
                        startingBoostDuration = tunables.MaulStartBoostDuration;
                    }
                    else if (!Team.IsHumanControlled && Team.OtherTeam.IsHumanControlled)
                    {
                        // The CPU also gets its sweet-spot tracking rate per difficulty; in every
                        // other case moveToSweetSpotRate keeps its previous value.
                        switch (GameManager.GetInstance().GetDifficulty())
                        {
                            case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
                                TeamMomentum += tunables.CPUAttackBoostEasy;
                                moveToSweetSpotRate = tunables.MaulMoveToSweetSpotRateEasy;
                                break;
                            case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
                                TeamMomentum += tunables.CPUAttackBoostMedium;
                                moveToSweetSpotRate = tunables.MaulMoveToSweetSpotRateMedium;
                                break;
                            case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
                                TeamMomentum += tunables.CPUAttackBoostHard;
                                moveToSweetSpotRate = tunables.MaulMoveToSweetSpotRateHard;
                                break;
                        }

                        startingBoostDuration = tunables.MaulStartBoostDuration;
                    }
                }

                Maul.GetInstance().MaulPrint("Is attacking Team : " + isAttackingTeam + Environment.NewLine +
                                            "Is Human Controlled " + isHumanControlled + Environment.NewLine);
            }
        }

        /// <summary>
        /// Uses the offense range when winning and the defense range otherwise; with float bounds
        /// Random.Range may return either end.
        /// </summary>
        void ChooseAddPlayerThreshold()
        {
            MaulTunables.DifficultyMaulTunables difficultyTunables = MaulTunables.GetInstance().GetDifficultyTunables();

            if (IsWinningTeam)
            {
                addPlayerToMaulThreshold = UnityEngine.Random.Range(difficultyTunables.AddPlayerMinOffenseThreshold, difficultyTunables.AddPlayerMaxOffenseThreshold);
            }
            else
            {
                addPlayerToMaulThreshold = UnityEngine.Random.Range(difficultyTunables.AddPlayerMinDefenseThreshold, difficultyTunables.AddPlayerMaxDefenseThreshold);
            }
        }

        /// <summary>
        /// Resets every player's maul flags and pathfinding, stops match-target motion for slotted
        /// players, zeroes the counters, leaves the formation and hides the meter with both bars at
        /// zero; slot assignments stay until the next FormMaul.
        /// </summary>
        public void EndMaul()
        {
            formationIndicator.SetEnabled(false);

            for (int i = 0; i < Team.NumPlayers; i++)
            {
                Team.Players[i].ShouldJoinMaul = false;
                Team.Players[i].MaulLogic.IsEnteringMaul = false;
                Team.Players[i].MaulLogic.BoundToMaul = false;
                Team.Players[i].MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll; //reset pathfinding
            }

            for (int i = 0; i < formationPlayers.Length; i++)
            {
                if (formationPlayers[i].Player != null)
                {
                    formationPlayers[i].Player.Animator.Animator.InterruptMatchTarget(false); //stop the target animation to prevent turning yourself into arena
                    // Forces slotted players to choose a new behaviour now that the maul is over.
                    formationPlayers[i].Player.BehaviourLogic.ForceBehaviourSearch = true;
                }
            }

            CoreMauler = null;

            Referee.TriggerMaul = false;
            PlayersInMaul = 0;
            PlayersJoiningMaul = 0;
            PushPower = 0f;

            Team.ResetRoles();

            // With the cache cleared, MaulUpdate must not run again until FormMaul repopulates it.
            tunables = null;
            IsMauling = false;
            playerToAdd = null;

            ExitFormation();

            FormationMeterManager.GetInstance().SetFormationTeamEnabled(FormationMeterManager.FormationMeterStatus.None);
            FormationMeterManager.GetInstance().SetInnerBarPercentage(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME), 0f, 1f);
            FormationMeterManager.GetInstance().SetInnerBarPercentage(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY), 0f, 1f);
        }

        #endregion

        #region Update

        /// <summary>
        /// Per-frame driver; the stall checks and AI pushing run before PushPower is eased toward
        /// the target set this frame.
        /// </summary>
        public void MaulUpdate()
        {
            aiTimer -= Team.deltaTime;
            startingBoostDuration -= Team.deltaTime;

            // startingBoostDuration keeps falling after expiry, so this branch runs every frame
            // afterward but only assigns while momentum differs from 1.
            if (startingBoostDuration < 0)
            {
                if (!TeamMomentum.Equals(1f)) //should only happen once
                {
                    TeamMomentum = 1f;
                }
            }

            if (isHumanControlled)
            {
                // One-time pick of the initial candidate; later picks happen in AddPlayerToMaul.
                if (selectDefaultPlayerToAdd)
                {
                    playerToAdd = GetNextPlayerToAdd();
                    selectDefaultPlayerToAdd = false;
                }

                //check if we should cancel the player prompts for adding players
                if (!Maul.GetInstance().ShouldPlayBallOut) //if we are playing ball out no need for prompts
                {
                    // Home and away each use their own prompt; the button is LT with directional
                    // passing, else Y, and the prompt follows the candidate's position.
                    if (Team == Referee.HomeTeam)
                    {
                        //show our add player button prompt
                        if (playerToAdd != null)
                        {
                            FormationMeterManager.GetInstance().HomePlayerPrompt.SetEnabled(true);

                            if (GameManager.Exists() && GameManager.GetInstance().GetGameOptions().UseDirectionalPassing)
                                FormationMeterManager.GetInstance().HomePlayerPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_LT);
                            else
                                FormationMeterManager.GetInstance().HomePlayerPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_Y);

                            FormationMeterManager.GetInstance().HomePlayerPrompt.SetPositionPlayer(playerToAdd.Position);
                        }
                        else
                        {
                            FormationMeterManager.GetInstance().HomePlayerPrompt.SetEnabled(false);
                        }
                    }
                    else
                    {
                        if (playerToAdd != null)
                        {
                            FormationMeterManager.GetInstance().AwayPlayerPrompt.SetEnabled(true);

                            if (GameManager.Exists() && GameManager.GetInstance().GetGameOptions().UseDirectionalPassing)
                                FormationMeterManager.GetInstance().AwayPlayerPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_LT);
                            else
                                FormationMeterManager.GetInstance().AwayPlayerPrompt.SetButton(ControlPromptManager.ButtonsPrompt.Button_Y);


                            FormationMeterManager.GetInstance().AwayPlayerPrompt.SetPositionPlayer(playerToAdd.Position);
                        }
                        else
                        {
                            FormationMeterManager.GetInstance().AwayPlayerPrompt.SetEnabled(false);
                        }
                    }
                }
            }

            // The possession side may hold one extra player; e.g. with MaxMaulPlayers 6 the
            // attackers cap at 7 and the defenders at 6.
            int maxPlayers = Team.HasPossession ? tunables.MaxMaulPlayers + 1 : tunables.MaxMaulPlayers;
            // AI adds one player at a time: only when under the cap, below its energy threshold
            // and with nobody already on the way.
            if (!isHumanControlled && PlayersInMaul < maxPlayers && stamina < addPlayerToMaulThreshold && !IsPlayerJoiningMaul())
            {
                AddPlayerToMaul();
            }

            // Ending waits until the collapse condition has held for MaulStallTime seconds in a
            // row; this timer accumulates Time.deltaTime.
            Maul.EndMaulReason end = ShouldCollapseMaul();
            if (end != Maul.EndMaulReason.None)
            {
                stallTimer += Time.deltaTime;
                if (stallTimer >= MaulTunables.GetInstance().MaulStallTime)
                {
                    Maul.GetInstance().EndMaul(end);
                }
            }
            else if (stallTimer > 0)
            {
                stallTimer = 0;
            }

            // AI plays the ball out once ShouldPlayBallOut holds, otherwise pushes while it has
            // energy; a human side only moves its indicator here.
            if (!Team.IsHumanControlled)
            {
                if (ShouldPlayBallOut())
                {
                    MaulPlayBallOut();
                }
                else if (stamina > 0)
                {
                    PushMaul(Vector3.zero);
                }
            }
            else
            {
                // Set the Maul Formation transition on the base class
                formationIndicator.SetFormationPosition(Maul.GetInstance().MaulPosition.x, Maul.GetInstance().MaulPosition.z);
            }


            // With no target, the displayed normalized power drops to the scrum opacity minimum.
            if (PushPowerTarget == 0)
            {
                NormalizedPushPower = ScrumTunables.GetInstance().ScrumOpacityMin;
            }

            // Moves PushPower toward its target by at most MaulMeterSpeed per second; e.g. speed
            // 50 and a 0.02 s frame give a step of 1, so 40 heading to 45 becomes 41, while 44.5
            // snaps to 45.
            float deltaPower = Team.deltaTime * MaulTunables.GetInstance().MaulMeterSpeed;
            if (Mathf.Abs(PushPowerTarget - PushPower) > deltaPower)
            {
                PushPower += (deltaPower * Mathf.Sign(PushPowerTarget - PushPower));
            }
            else
            {
                PushPower = PushPowerTarget;
            }

            // Keeps the meter value within 0 to 100.
            PushPower = Mathf.Clamp(PushPower, 0, 100);

            // Feeds this side's HUD bar with TotalPower capped at 100 and the normalized target.
            if (Team == Referee.HomeTeam)
            {
                FormationMeterManager.GetInstance().SetInnerBarPercentage(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME), Mathf.Min(TotalPower, 100), NormalizedPushPowerTarget);
            }
            else
            {
                FormationMeterManager.GetInstance().SetInnerBarPercentage(GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY), Mathf.Min(TotalPower, 100), NormalizedPushPowerTarget);
            }
        }

        /// <summary>
        /// Sets PushAngle, PushPowerTarget, NormalizedPushPowerTarget and PushType from an AI
        /// tactic or the given stick direction, and returns a vibration amount in y with x always
        /// 0; returns zero and changes nothing while the maul forbids pushing.
        /// </summary>
        public Vector2 PushMaul(Vector3 direction)
        {
            Vector2 result = Vector2.zero;
            if (Maul.GetInstance().AllowMaulPush)
            {
                MaulTunables tunables = MaulTunables.GetInstance();
                if (!Team.IsHumanControlled)
                {
                    // The debug dummy AI never pushes.
                    if (DebugFlags.GetInstance().AIMaulDummyMode) //dummy
                    {
                        PushAngle = -90f;
                        PushPowerTarget = 0f;
                        NormalizedPushPowerTarget = 0f;
                    }
                    else
                    {
                        // A negative angle means no push is chosen yet, as after FormMaul sets -1.
                        if (PushAngle < 0f)
                        {
                            SetRandomPush();
                        }

                        // Tactic odds depend on the winning state and the opponent's momentum;
                        // only Push changes the push values, and other tactics keep last frame's
                        // values.
                        CalculateTacticChances(IsWinningTeam, Team.OtherTeam.MaulTeam.TeamMomentum);

                        FormationTactic tactic = GetFormationTactic();
                        switch (tactic)
                        {
                            case FormationTactic.Push:
                                // The AI push direction eases toward the sweet spot at
                                // moveToSweetSpotRate, so its angle shrinks over time.
                                currentPush = Vector3.Lerp(currentPush, Maul.GetInstance().GetMaulSweetSpot(Team), Team.deltaTime * moveToSweetSpotRate);

                                PushAngle = Vector3.Angle(currentPush, Maul.GetInstance().GetMaulSweetSpot(Team));
                                // Strength falls linearly with angle: 0 degrees gives 1 and power
                                // 100, 45 gives 0.75 and 75, 180 gives 0.
                                float strength = 1 - (PushAngle / 180f);

                                PushPowerTarget = strength * 100f;
                                NormalizedPushPowerTarget = Mathf.Clamp(strength, tunables.MaulOpacityMin, tunables.MaulOpacityMax);

                                // Difficulty adds NormalizedPushPower divided by a modifier, so a
                                // larger modifier gives a smaller bonus.
                                switch (GameManager.GetInstance().GetDifficulty())
                                {
                                    case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
                                        PushPowerTarget += (NormalizedPushPower / (tunables.CPUMaulPowerModifierEasy));
                                        break;
                                    case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
                                        PushPowerTarget += (NormalizedPushPower / (tunables.CPUMaulPowerModifierMedium));
                                        break;
                                    case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
                                        PushPowerTarget += (NormalizedPushPower / (tunables.CPUMaulPowerModifierHard));
                                        break;
                                }


                                break;

                            default:
                                break;
                        }
                    }
                }
                else if (direction != Vector3.zero)
                {
                    //if the user is pushing in the wrong direction, don't push them at all
                    if ((Team.TargetDirection == -1 && direction.x > 0 || Team.TargetDirection == 1 && direction.x < 0) && GameManager.GetInstance().GetGameOptions().CurrentCameraSettings == GameSettings.CameraSettings.SIDE_ON)
                    {
                        // Side-on camera: stick x opposite to TargetDirection counts as no push;
                        // -90 is the no-push value that makes PushType None.
                        PushAngle = -90f;
                        PushPowerTarget = 0f;
                        NormalizedPushPowerTarget = 0f;
                    }
                    else if (((Team != Referee.PossessionTeam && direction.z > 0) || (Team == Referee.PossessionTeam && direction.z < 0)) && GameManager.GetInstance().GetGameOptions().CurrentCameraSettings == GameSettings.CameraSettings.END_ON)
                    {
                        // End-on camera: the possession side pulling back (z < 0) or the other
                        // side pushing forward (z > 0) also counts as no push.
                        PushAngle = -90f;
                        PushPowerTarget = 0f;
                        NormalizedPushPowerTarget = 0f;
                    }
                    else
                    {
                        //get angle between sweet spot and player pushing
                        PushAngle = Vector3.Angle(direction, Maul.GetInstance().GetMaulSweetSpot(Team));
                        // Same linear strength as the AI path, but with the human power modifiers.
                        float strength = 1 - (PushAngle / 180f);

                        PushPowerTarget = strength * 100f;
                        NormalizedPushPowerTarget = Mathf.Clamp(strength, tunables.MaulOpacityMin, tunables.MaulOpacityMax);

                        switch (GameManager.GetInstance().GetDifficulty())
                        {
                            case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
                                PushPowerTarget += (NormalizedPushPower / (tunables.MaulPowerModifierEasy));
                                break;
                            case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
                                PushPowerTarget += (NormalizedPushPower / (tunables.MaulPowerModifierMedium));
                                break;
                            case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
                                PushPowerTarget += (NormalizedPushPower / (tunables.MaulPowerModifierHard));
                                break;
                        }
                    }

                }
                else
                {
                    // No stick input means no push.
                    PushAngle = -90f;
                    PushPowerTarget = 0f;
                    NormalizedPushPowerTarget = 0f;
                }

                // A negative angle or an exhausted side means not pushing.
                if (PushAngle < 0f || Stamina <= 0f)
                {
                    PushType = FormationConstants.PushType.None;
                }
                else
                {
                    PushType = FormationConstants.PushType.Push;
                }

                //check if opposing team is pushing in similar direction
                if (Mathf.Abs(PushAngle - defendingTeam.MaulTeam.PushAngle) < tunables.MaulPushAngleVibrationThreshold)
                {
                    // Vibration grows as the two angles sum away from 180; e.g. threshold 20 with
                    // angles 30 and 40 passes the gap check (10) and gives |70 - 180| / 20 = 5.5.
                    float vibration = Mathf.Abs(PushAngle + defendingTeam.MaulTeam.PushAngle - 180f) / tunables.MaulPushAngleVibrationThreshold;

                    if (PushAngle < 0f)
                    {
                        // No vibration while this side is not pushing.
                        vibration = 0f;
                    }

                    result.x = 0f;
                    result.y = vibration;

                    //if we are pushing in different directions, half the vibration
                    if (PushType != defendingTeam.MaulTeam.PushType)
                    {
                        // Halved when only one side is pushing.
                        result *= 0.5f;
                    }
                }

                // An exhausted side is pinned at 0 energy, stops pushing and gets no vibration.
                if (stamina <= 0f)
                {
                    stamina = 0f;

                    PushPowerTarget = 0f;
                    NormalizedPushPowerTarget = 0f;

                    result *= 0f;
                }
            }

            return result;
        }

        /// <summary>
        /// Drains stamina each frame at a base rate, adding curve-driven extras when this side's
        /// angle is worse than the opponent's and again when its stat total is lower; e.g. angles
        /// 90 against 45 feed 0.5 - 0.25 = 0.25 into the angle curve. An opponent at -90, not
        /// pushing, makes any positive angle count as worse.
        /// </summary>
        public void UpdateStamina()
        {
            float baseLossRate = MaulTunables.GetInstance().StaminaLossBaseRate;
            float totalLossRate = baseLossRate;

            // if we are pushing further from the sweet spot than the other team, begin to lose energy
            if (PushAngle > Team.OtherTeam.MaulTeam.PushAngle)
            {
                // factor in how far they are pushing in the wrong direction
                float normalizedAngle = (PushAngle / 180f) - (Team.OtherTeam.MaulTeam.PushAngle / 180f);
                // Curve output scales the base rate, so a curve value of 1 doubles the loss.
                totalLossRate += MaulTunables.GetInstance().PushAngleStaminaLossRate.Evaluate(normalizedAngle) * baseLossRate;

                // factor in opponent's strength if greater
                if (PushPowerStat < Team.OtherTeam.MaulTeam.PushPowerStat)
                {
                    // The variable is reused for the normalized stat gap; e.g. 600 against 400
                    // gives 0.75 - 0.5 = 0.25.
                    normalizedAngle = (Team.OtherTeam.MaulTeam.PushPowerStat / MaxMaulPowerStat) - (PushPowerStat / MaxMaulPowerStat);
                    totalLossRate += MaulTunables.GetInstance().StatStaminaLossRate.Evaluate(normalizedAngle) * baseLossRate;
                }

            }

            // No floor here; PushMaul clamps stamina at 0.
            stamina -= Team.deltaTime * totalLossRate;
        }

        public bool ShouldPlayBallOut()
        {
            // True only for the possession team, once the maul has stalled, has run past
            // MaulReleaseThreshold in total and has stayed stalled past MaulStallTimeToPlayOut.
            return Maul.GetInstance().HasMaulStalled() && Maul.GetInstance().TotalMaulTime > tunables.MaulReleaseThreshold && Maul.GetInstance().StalledTime > tunables.MaulStallTimeToPlayOut && Team == Referee.PossessionTeam;
        }

        public void MaulPlayBallOut()
        {
            // The AI picks a tactic play once before the release.
            if (!Team.IsHumanControlled && !Team.TacticLogic.HasDecidedOnTactic)
            {
                Team.TacticLogic.ChooseTacticPlay();
            }

            Maul.GetInstance().ShouldPlayBallOut = true; //triggers the ball to be played out, its changed to false by the pass animation

            InGameHUDManager.GetInstance().HideAllButtonPrompts();
        }

        #endregion

        #region Player Management

        /// <summary>
        /// Finds the closest available player to add to the maul, or null if the maul has no room for more joining players
        /// </summary>
        Player GetNextPlayerToAdd()
        {
            // Searches for the closest free player within MaulClosestPlayerSearchRange among
            // indices 0-7, then 8-14, then falls back to the team's general closest-available
            // search over 0-15.
            int play = -1;

            //check players closest to the maul that are in touching range
            play = FindClosestPlayerInRange(0, 8, Maul.GetInstance().MaulPosition);

            if (play == -1)
            {
                play = FindClosestPlayerInRange(8, 15, Maul.GetInstance().MaulPosition);
            }

            if (play == -1)
            {
                play = Team.FindAvailableClosestPlayer(0, 15, Maul.GetInstance().MaulPosition);
            }


            // Players joining are capped at the slot limit minus MinimumMaulPlayers; e.g. a cap of
            // 7 and a minimum of 2 allow at most 5 players joining.
            int maxPlayers = Team.HasPossession ? tunables.MaxMaulPlayers + 1 : tunables.MaxMaulPlayers;
            //check that we have enough slots for that player to join the maul
            if (play >= 0 && play < 15 && PlayersJoiningMaul < maxPlayers - tunables.MinimumMaulPlayers)
            {
                Player p = Team.Players[play];

                return p;
            }

            return null;
        }

        /// <summary>
        /// Sends the pending candidate toward the maul and picks the next one; PlayersInMaul is not
        /// changed here, it rises when AddPlayerToMaul(Player) gives the player a slot.
        /// </summary>
        public void AddPlayerToMaul()
        {
            // Each AI send rerolls the threshold, so the next add comes at a different energy
            // level.
            if (!Team.IsHumanControlled)
            {
                //cache our min max for random improvement
                ChooseAddPlayerThreshold();
            }

            if (playerToAdd == null)
            {
                playerToAdd = GetNextPlayerToAdd();
            }

            int maxPlayers = Team.HasPossession ? tunables.MaxMaulPlayers + 1 : tunables.MaxMaulPlayers;
            if (PlayersInMaul < maxPlayers && playerToAdd != null)
            {
                //send the player to the maul and pick the next closest player to add
                playerToAdd.ShouldJoinMaul = true;
                // Forces the player to re-evaluate behaviour with ShouldJoinMaul set.
                playerToAdd.BehaviourLogic.ForceBehaviourSearch = true;
                PlayersJoiningMaul++;

                playerToAdd = GetNextPlayerToAdd();
            }
        }

        /// <summary>
        /// Coroutine: slots the player, then yields the slot's Enter action; if no slot is free it
        /// ends without entering.
        /// </summary>
        public IEnumerator PlayerEnterMaul(Player player)
        {
            if (AddPlayerToMaul(player))
            {
                yield return GetPlayerInFormation(player).Enter(Player.PlayerState.MaulPlayer); //wait for player to enter the maul first
            }
        }

        /// <summary>
        /// Binds the lineout's formation players 2 and 0 into maul slots 1 and 2, swapped by which
        /// way the team attacks relative to the ball's x side; a defending side also binds player 3
        /// into slot 3. An AI side then sends a random number of extra joiners.
        /// </summary>
        void AddMinPlayersToMaul()
        {
            Player player = null;
            MaulPlayer formationPlayer = null;

            //get our two primary mauling players
            if (Team.TargetDirection != Mathf.Sign(Team.Referee.Ball.Position.x))
            {
                // The same lineout player either way; only the slot changes.
                player = Team.LineoutTeam.GetPlayerAtFormationIndex(2);
                formationPlayer = (MaulPlayer)formationPlayers[2];
                formationPlayer.Player = player;
                formationPlayer.Index = 2;
            }
            else
            {
                player = Team.LineoutTeam.GetPlayerAtFormationIndex(2);
                formationPlayer = (MaulPlayer)formationPlayers[1];
                formationPlayer.Player = player;
                formationPlayer.Index = 1;
            }

            // Each binder drops queued actions and runs its slot's Enter action.
            player.ClearActions();
            player.SetAction(formationPlayer.Enter(Player.PlayerState.MaulPlayer));
            player.BehaviourLogic.WaitForActionsToFinish = true;
            PlayersInMaul++;

            if (Team.TargetDirection != Mathf.Sign(Team.Referee.Ball.Position.x))
            {
                player = Team.LineoutTeam.GetPlayerAtFormationIndex(0);
                formationPlayer = (MaulPlayer)formationPlayers[1];
                formationPlayer.Player = player;
                formationPlayer.Index = 1;
            }
            else
            {
                player = Team.LineoutTeam.GetPlayerAtFormationIndex(0);
                formationPlayer = (MaulPlayer)formationPlayers[2];
                formationPlayer.Player = player;
                formationPlayer.Index = 2;
            }

            player.ClearActions();
            player.SetAction(formationPlayer.Enter(Player.PlayerState.MaulPlayer));
            player.BehaviourLogic.WaitForActionsToFinish = true;
            PlayersInMaul++;

            MaulTunables.DifficultyMaulTunables difficultyTunables = MaulTunables.GetInstance().GetDifficultyTunables();

            //add defensive player if the team doesn't have the ball
            if (!Team.HasPossession)
            {
                player = Team.LineoutTeam.GetPlayerAtFormationIndex(3);
                formationPlayer = (MaulPlayer)formationPlayers[3];
                formationPlayer.Player = player;
                formationPlayer.Index = 3;
                player.ClearActions();
                player.SetAction(formationPlayer.Enter(Player.PlayerState.MaulPlayer));
                player.BehaviourLogic.WaitForActionsToFinish = true;
                PlayersInMaul++;

                // Integer Random.Range excludes the max, so between Min and Max - 1 extra sends
                // happen, each still subject to the cap and candidate checks in AddPlayerToMaul.
                if(!Team.IsHumanControlled)
                {
                    //add players immediately
                    int num = UnityEngine.Random.Range(difficultyTunables.MinImmediatePlayersDefense, difficultyTunables.MaxImmediatePlayersDefense);
                    for (int i = 0; i < num; i++)
                    {
                        AddPlayerToMaul();
                    }
                }
            }
            else
            {
                if (!Team.IsHumanControlled)
                {
                    //add players immediately
                    int num = UnityEngine.Random.Range(difficultyTunables.MinImmediatePlayersOffense, difficultyTunables.MaxImmediatePlayersOffense);
                    for (int i = 0; i < num; i++)
                    {
                        AddPlayerToMaul();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the closest eligible player with no range limit, skipping scrum halves and
        /// players who are suspended, tackling, being tackled or already joining; -1 when none
        /// qualify.
        /// </summary>
        int FindClosestPlayer(int start, int end, Vector3 position)
        {
            int player = -1;
            float closest = float.MaxValue;

            for (int i = start; i < end; i++)
            {
                if (Team.Players[i].CurrentRole != PlayerRole.ScrumHalf && !Team.Players[i].IsSuspended && !Team.Players[i].TackleLogic.IsTackling && !Team.Players[i].TackleLogic.IsBeingTackled && !Team.Players[i].ShouldJoinMaul)
                {
                    float dist = Vector3.Distance(position, Team.Players[i].Position);
                    if (dist < closest)
                    {
                        closest = dist;
                        player = i;
                    }
                }
            }

            return player;
        }

        /// <summary>
        /// Gives the player a slot: the core mauler goes to slot 0 with the ball or slot 1 without,
        /// replacing any occupant; others take the first empty slot from 1 up. Returns false and
        /// changes nothing when all slots are full.
        /// </summary>
        public bool AddPlayerToMaul(Player player)
        {
            bool success = false;

            int index = 1; //skip the queue player
            int closestIndex = 0;

            if (Team.MaulTeam.CoreMauler != null && player == Team.MaulTeam.CoreMauler)
            {
                index = player.HasBall ? 0 : 1;
                success = true;
            }
            else
            {
                //find an open slot
                for (; index < formationPlayers.Length; index++)
                {
                    if (formationPlayers[index].Player == null)
                    {
                        // Slots 4 and 6 pair with the next slot; if both are empty, the one whose
                        // rig position is nearer on the XZ plane wins.
                        closestIndex = index + 1;

                        //we just decide to fit them in a slot by where we are and what is open
                        if (index == 4 || index == 6)
                        {
                            if (closestIndex < formationPlayers.Length && formationPlayers[closestIndex].Player == null)
                            {
                                Vector3 playerTransformA = player.Team.FormationLocationRig.GetPlayerFormationTransform(index).position;
                                Vector3 playerTransformB = player.Team.FormationLocationRig.GetPlayerFormationTransform(closestIndex).position;

                                if (player.Position.DistXZSqr(playerTransformB) < player.Position.DistXZSqr(playerTransformA))
                                {
                                    index = closestIndex;
                                }
                            }
                        }

                        success = true;
                        break;
                    }
                }
            }

            // make sure we didn't run into any errors and that they were able to fit into the maul
            if (success)
            {
                formationPlayers[index].Player = player;
                formationPlayers[index].Index = index;
                PlayersInMaul++;
            }

            return success;

        }
        /// <summary>
        /// True only when at least three of each team stand strictly within range of the position;
        /// one index loop reads both rosters, so the other team needs at least Team.NumPlayers
        /// players.
        /// </summary>
        public bool EnoughPlayersInRangeToFormMaul(Vector3 position, float range)
        {
            int numFriendlies = 0;
            int numOpposing = 0;

            for (int i = 0; i < Team.NumPlayers; i++)
            {
                float distance = Vector3.Distance(position, Team.Players[i].Position);

                if (distance < range)
                {
                    numFriendlies++;
                }


                distance = Vector3.Distance(position, Team.OtherTeam.Players[i].Position);

                if (distance < range)
                {
                    numOpposing++;
                }

            }

            if (numFriendlies > 2 && numOpposing > 2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds the player's maul power to the team total and stores the capped ratio; e.g. a total
        /// of 300 with TeamMaulStatMin 200 gives 300/800 = 0.375, while a total of 100 is raised to
        /// 200, giving 0.25.
        /// </summary>
        public void BindPlayer(Player player)
        {
            PushPowerStat += player.Attributes.GetMaulPower();
            PushPowerStatCapped = Mathf.Max(MaulTunables.GetInstance().TeamMaulStatMin, PushPowerStat) / MaxMaulPowerStat;

            //need atleast two players in the maul to boost stamina
            if (PlayersInMaul >= MaulTunables.GetInstance().MinimumMaulPlayers - 1)
            {
                //increase stamina based off player attribute
                float boostPercent = GetEnergyBoost(PlayersInMaul);

                // factor in player attribute to determine amount 
                float boostAmount = boostPercent * (player.Attributes.GetMaulPower() / 100);

                // The energy boost applies once PlayersInMaul reaches MinimumMaulPlayers - 1, is
                // scaled by the player's power over 100 and is clamped by IncreaseEnergy to
                // MaxiumEnergy.
                IncreaseEnergy(boostAmount);
            }

            player.MaulLogic.BoundToMaul = true;
        }

        #endregion

        #region Logic Calculations

        /// <summary>
        /// Check team players to see if anyone is currently trying to join the maul, return true if someone is entering or heading to the maul
        /// </summary>
        /// <returns></returns>
        bool IsPlayerJoiningMaul()
        {
            // A player counts while entering, or while flagged to join but not yet in the
            // MaulPlayer state.
            bool found = false;
            for (int i = 0; i < Team.NumPlayers; i++)
            {
                if (Team.Players[i].MaulLogic.IsEnteringMaul || (Team.Players[i].ShouldJoinMaul && Team.Players[i].State != Player.PlayerState.MaulPlayer))
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        Maul.EndMaulReason ShouldCollapseMaul()
        {
            // Stall is checked last, so it overrides BallUnplayable when both hold.
            Maul.EndMaulReason result = Maul.EndMaulReason.None;

            // while we still want to collapse if both have 0 energy
            if (stamina <= 0 && defendingTeam.MaulTeam.Stamina <= 0)
            {
                result = Maul.EndMaulReason.BallUnplayable;
            }

            //or collapse if the maul has stalled
            if (Maul.GetInstance().HasMaulStalled())
            {
                result = Maul.EndMaulReason.Stalled;
            }

            return result;
        }

        /// <summary>
        /// Looks up the per-player boost for the current PlayersInMaul count.
        /// </summary>
        float GetEnergyBoost(int index)
        {
            float[] energyBoost;

            if (isAttackingTeam)
            {
                energyBoost = MaulTunables.GetInstance().AttackingPlayerBoost;
            }
            else
            {
                energyBoost = MaulTunables.GetInstance().DefensePlayerBoost;
            }

            // e.g. MinimumMaulPlayers 2 and PlayersInMaul 4 give entry 1; counts that fall below
            // or past the table, such as 2 giving -1, use its last entry.
            int player_index = (index - 1) - MaulTunables.GetInstance().MinimumMaulPlayers;
            if (player_index < 0 || player_index > energyBoost.Length - 1)
            {
                player_index = energyBoost.Length - 1;
            }

            return energyBoost[player_index];
        }

        /// <summary>
        /// Clamps energy into 0 to MaxiumEnergy using the cached tunables.
        /// </summary>
        void IncreaseEnergy(float energyIncrease)
        {
            //stamina is just the energy variable
            stamina = Mathf.Clamp(stamina + energyIncrease, 0, tunables.MaxiumEnergy);
        }

        // this is called by the queue players to find closest player in range
        int FindClosestPlayerInRange(int start, int end, Vector3 position)
        {
            // Closest starts at the search range, so only players strictly inside it qualify;
            // unlike FindClosestPlayer this also requires the Free state and does not check
            // suspension.
            int player = -1;
            float closest = MaulTunables.GetInstance().MaulClosestPlayerSearchRange;

            for (int i = start; i < end; i++)
            {
                //check that the player is available, not a scrum half, and is not joining the maul
                if (Team.Players[i].CurrentRole != PlayerRole.ScrumHalf && Team.Players[i].State == Player.PlayerState.Free && !Team.Players[i].TackleLogic.IsTackling && !Team.Players[i].TackleLogic.IsBeingTackled && !Team.Players[i].ShouldJoinMaul)
                {
                    float dist = Vector3.Distance(position, Team.Players[i].Position);
                    if (dist < closest)
                    {
                        closest = dist;
                        player = i;
                    }
                }
            }

            return player;
        }

        #endregion
    }
}
