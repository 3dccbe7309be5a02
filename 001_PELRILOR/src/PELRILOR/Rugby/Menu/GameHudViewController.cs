/*
 * Runs the in-match HUD as a scene singleton: Awake publishes the instance, Start subscribes to
 * game events, loads the team logos and hides everything, and OnDestroy undoes those steps.
 * Gameplay code and the GameEventManager handlers send it updates for one side at a time (player
 * info, energy, kick power, cards, clock, referee messages), and each goes to a left or right
 * widget. Which screen side the home team is on is held in currentHomeTeamSide, which flips on
 * every halftime, fulltime, extra time and sudden death event. HideHUD records which info bars
 * were on so that ShowHUD can restore them. While the HUD is hidden, hudHidden stops queued
 * referee messages from advancing, and a penalty choice popup that arrives while a referee banner
 * is up waits until that banner's animation finishes.
 */
using UnityEngine;
using System.Collections;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.GameEvents;
using System.Collections.Generic;

namespace PELRILOR.Rugby.Menu
{
    public class GameHudViewController : ViewController
    {
        /// <summary>
        /// Screen half that a HUD widget belongs to. GetTeamGUISide casts an int to this enum, so
        /// LEFT must stay 0 and RIGHT must stay 1. Several methods take NONE to mean both sides at
        /// once.
        /// </summary>
        public enum Side : int
        {
            LEFT = 0,
            RIGHT,
            NONE
        }

        private const float MESSAGE_TIME = 3f;

        public PlayerInfoBarHUD PlayerInfoBarHUDLeft;
        public PlayerInfoBarHUD PlayerInfoBarHUDRight;

        public WindMeter WindMeterPrefab;

        [SerializeField]
        private KickPowerMeter KickPowerLeft;
        [SerializeField]
        private KickPowerMeter KickPowerRight;

        public ControlPromptManager controlPromptManager;
        public ScoreClockViewController ScoreClock;

        public RefMessageDisplay RefereeMessageBoxLeft;
        public RefMessageDisplay RefereeMessageBoxRight;

        public UITexture LeftLogoTexture;
        public UITexture RightLogoTexture;

        public GameObject LeftTeam;
        public GameObject RightTeam;

        public Radar radar;
        /// <summary>
        /// Remembered enabled state of each info bar. It is captured before the HUD hides or before
        /// a bar changes state, and ShowPlayerInfoBarHUD applies it again, so a bar that was off
        /// stays off after the HUD comes back.
        /// </summary>
        private bool PlayerInfoBarLeftEnabled;
        private bool PlayerInfoBarRightEnabled;
        /// <summary>
        /// Gate for the three screen-transition handlers. It stays false until
        /// EnableScreenWipeCallbacks(true) is called, so by default transitions never touch the
        /// panel alpha.
        /// </summary>
        private bool listenToTransitionMessages = false;

        /// <summary>
        /// Returns null when no RugbyGame exists. Callers such as GetTeamGUISide,
        /// GetPossessionTeamGUISide and OnPauseChange dereference it directly, so they need a
        /// running match.
        /// </summary>
        private Referee RefereePointer
        {
            get
            {
                if (RugbyGame.GetInstance() != null)
                {
                    return RugbyGame.GetInstance().Referee;
                }

                return null;
            }
        }

        private static GameHudViewController instance = null;
        /// <summary>
        /// Mirror of the PlayerInfoBarsEnabled game option, refreshed on every SettingsChanged
        /// event. While it is false, SetNewPlayerInfo, SetPlayerInfoBarState and
        /// ShowPlayerInfoBarHUD return without doing anything.
        /// </summary>
        private bool playerInfoBarsEnabled = true;

        /// <summary>
        /// Set by HideHUD and cleared by ShowHUD. The message animation callbacks read it so that
        /// queued referee messages do not advance while the HUD is hidden.
        /// </summary>
        private bool hudHidden = false;

        /// <summary>
        /// Screen side of the home team. It starts on RIGHT to agree with Start, which loads the
        /// home logo into the right texture, and SwitchTeamSides toggles it between LEFT and RIGHT.
        /// </summary>
        private Side currentHomeTeamSide = Side.RIGHT;

        /// <summary>
        /// Static shortcuts through the singleton. GetInstance returns null outside the
        /// controller's lifetime, so these throw unless Exists() is true.
        /// </summary>
        public static Side HomeSide
        {
            get
            {
                return GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME);
            }
        }

        public static Side AwaySide
        {
            get
            {
                return GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
            }
        }

        /// <summary>
        /// A penalty popup held back because a referee banner was on screen when the popup was
        /// requested. DisplayNextMessage spawns it once a banner animation completes.
        /// </summary>
        private PenaltyMessageStruct delayedPenaltyMessage = null;

        public static GameHudViewController GetInstance()
        {
            return instance;
        }

        public static bool Exists()
        {
            return instance != null;
        }

        /// <summary>
        /// Publishing the instance in Awake makes GetInstance usable by other components' Start
        /// methods in the same scene.
        /// </summary>
        public void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Handlers are registered before anything else. The logos are loaded with home on the
        /// right and away on the left, matching the initial currentHomeTeamSide, and the HUD then
        /// stays hidden until ShowHUD is called.
        /// </summary>
        public void Start()
        {
            AddEventHandlers();

            // set team logos
            GameManager gameManager = GameManager.GetInstance();
            if (gameManager != null)
            {
                GameData gameData = gameManager.GetGameData();
                if (gameData != null)
                {
                    // set texture for right side logo
                    WidgetOverlayStack.GetInstance().LogoLoader.LoadLogo(RightLogoTexture,
                        gameData.HomeTeam.AssetName, LogoLoaderAction.LogoType.RightFlag);

                    // set texture for left side logo
                    WidgetOverlayStack.GetInstance().LogoLoader.LoadLogo(LeftLogoTexture,
                        gameData.AwayTeam.AssetName, LogoLoaderAction.LogoType.LeftFlag);
                }
            }

            HideHUD();
        }

        public override IEnumerator Init()
        {
            yield return null;
        }

        /// <summary>
        /// Both referee message boxes and both info bars are ticked every frame, whether or not the
        /// HUD is hidden. The info bars receive the frame's delta time.
        /// </summary>
        void Update()
        {
            RefereeMessageBoxLeft.UpdateDisplay();
            RefereeMessageBoxRight.UpdateDisplay();

            PlayerInfoBarHUDLeft.UpdateInfoBar(Time.deltaTime);
            PlayerInfoBarHUDRight.UpdateInfoBar(Time.deltaTime);
        }

        /// <summary>
        /// Clears the singleton first. It then drops the held penalty's team reference, returns
        /// both logo textures to the loader if the overlay stack still exists, nulls the texture
        /// fields and unsubscribes from all events.
        /// </summary>
        private void OnDestroy()
        {
            instance = null;
            if (null != delayedPenaltyMessage)
            {
                delayedPenaltyMessage.AwardedTeam = null;
            }
            delayedPenaltyMessage = null;

            if (WidgetOverlayStack.Exists())
            {
                if (RightLogoTexture != null)
                {
                    // unload the right flag
                    WidgetOverlayStack.GetInstance().LogoLoader.UnLoadLogo(RightLogoTexture);
                }

                if (LeftLogoTexture != null)
                {
                    // unload the left flag
                    WidgetOverlayStack.GetInstance().LogoLoader.UnLoadLogo(LeftLogoTexture);
                }
            }

            // dump texture references (for when resources are unloaded)
            RightLogoTexture = null;
            LeftLogoTexture = null;

            RemoveEventHandlers();
        }

        /// <summary>
        /// Maps a home or away setting to a screen side from currentHomeTeamSide. Until the referee
        /// has a match clock, every team maps to LEFT.
        /// </summary>
        public Side GetTeamGUISide(GameSettings.ControllerSettings type)
        {
            if (RefereePointer.MatchClock == null)
            {
                return Side.LEFT;
            }

            if (type == GameSettings.ControllerSettings.HOME)
            {
                return (currentHomeTeamSide == Side.RIGHT) ? Side.RIGHT : Side.LEFT;
            }
            else
            {
                // Away is always the side opposite home, worked out through the enum's int values:
                // home on LEFT gives 1 (RIGHT), and home on RIGHT leaves 0 (LEFT).
                int val = 0;
                if (currentHomeTeamSide == Side.LEFT)
                {
                    val = 1;
                }

                return (Side)val;
            }
        }

        /// <summary>
        /// Returns the screen side of the team the referee says has possession. It returns NONE
        /// when neither the home team nor the away team matches, such as when no team has
        /// possession.
        /// </summary>
        public Side GetPossessionTeamGUISide()
        {
            Referee referee = RefereePointer;

            if (referee.PossessionTeam == referee.HomeTeam)
            {
                return GetTeamGUISide(GameSettings.ControllerSettings.HOME);
            }
            else if (referee.PossessionTeam == referee.AwayTeam)
            {
                return GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
            }

            return Side.NONE;
        }

        /// <summary>
        /// Fills one side's info bar with a new player's number and name. It also marks that bar to
        /// be restored on ShowHUD and resets that side's kick power to zero. A side of NONE changes
        /// nothing.
        /// </summary>
        public void SetNewPlayerInfo(Side side, string number, string name)
        {
            if (playerInfoBarsEnabled == false)
            {
                return;
            }

            // If the bar is currently showing tactics, this call leaves the state alone. The lines
            // that follow still write the name and number into the bar.
            SetPlayerInfoBarState(side, PlayerInfoBarHUD.INFOBAR_STATE.PLAYER_INFO);
            if (side == Side.LEFT)
            {
                PlayerInfoBarLeftEnabled = true;
                PlayerInfoBarHUDLeft.SetPlayerInfo(number, name);
                KickPowerLeft.SetPower(0f);
            }
            else if (side == Side.RIGHT)
            {
                PlayerInfoBarRightEnabled = true;
                PlayerInfoBarHUDRight.SetPlayerInfo(number, name);
                KickPowerRight.SetPower(0f);
            }
        }

        public void SetClock(string time)
        {
            ScoreClock.ClockTime = time;
        }

        /// <summary>
        /// Changes an info bar's state while protecting a tactics display. Nothing happens while
        /// the option is off or while the Pause screen is in the overlay stack.
        /// </summary>
        public void SetPlayerInfoBarState(Side side, PlayerInfoBarHUD.INFOBAR_STATE state)
        {
            if (playerInfoBarsEnabled == false ||
                WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.Pause) == true)
            {
                return;
            }

            switch (side)
            {
                case Side.LEFT:
                    // Switching a tactics bar straight to player info would hide the tactics, so
                    // the state is left as is. Only the remembered flag is raised, so that the
                    // later DISABLED request, when tactics close, turns the bar back to player
                    // info.
                    if (state == PlayerInfoBarHUD.INFOBAR_STATE.PLAYER_INFO)
                    {
                        // we're setting the player info bars state...don't disable the bar if we're showing the tactics bar
                        // keep track of the state it was in so we can turn it back on
                        if (PlayerInfoBarHUDLeft.State == PlayerInfoBarHUD.INFOBAR_STATE.TACTICS_OFFENCE || PlayerInfoBarHUDLeft.State == PlayerInfoBarHUD.INFOBAR_STATE.TACTICS_DEFENCE)
                        {
                            PlayerInfoBarLeftEnabled = true;
                            return;
                        }
                    }
                    else if (state == PlayerInfoBarHUD.INFOBAR_STATE.DISABLED)
                    {
                        // we're trying to disable the bar, but if the player info bar is back enable, don't disable that bar and just turn on the player bar, and restore back the enable
                        if (PlayerInfoBarLeftEnabled == true)
                        {
                            // Example: the left bar shows TACTICS_OFFENCE and the flag is true. A
                            // DISABLED request is turned into PLAYER_INFO, so closing tactics
                            // brings back the player bar instead of hiding it.
                            if (PlayerInfoBarHUDLeft.State == PlayerInfoBarHUD.INFOBAR_STATE.TACTICS_OFFENCE || PlayerInfoBarHUDLeft.State == PlayerInfoBarHUD.INFOBAR_STATE.TACTICS_DEFENCE)
                            {
                                state = PlayerInfoBarHUD.INFOBAR_STATE.PLAYER_INFO;
                            }
                        }
                    }

                    // The flag records the bar's enabled state from before SetState runs, not
                    // after it.
                    PlayerInfoBarLeftEnabled = PlayerInfoBarHUDLeft.Enabled;
                    PlayerInfoBarHUDLeft.SetState(state);
                    break;

                case Side.RIGHT:
                    // The right side follows the same rules as the left side.
                    if (state == PlayerInfoBarHUD.INFOBAR_STATE.PLAYER_INFO)
                    {
                        // we're setting the player info bars state...don't disable the bar if we're showing the tactics bar
                        // keep track of the state it was in so we can turn it back on
                        if (PlayerInfoBarHUDRight.State == PlayerInfoBarHUD.INFOBAR_STATE.TACTICS_OFFENCE || PlayerInfoBarHUDRight.State == PlayerInfoBarHUD.INFOBAR_STATE.TACTICS_DEFENCE)
                        {
                            PlayerInfoBarRightEnabled = true;
                            return;
                        }
                    }
                    else if (state == PlayerInfoBarHUD.INFOBAR_STATE.DISABLED)
                    {
                        // we're trying to disable the bar, but if the player info bar is back enable, don't disable that bar and just turn on the player bar, and restore back the enable
                        if (PlayerInfoBarRightEnabled == true)
                        {
                            if (PlayerInfoBarHUDRight.State == PlayerInfoBarHUD.INFOBAR_STATE.TACTICS_OFFENCE || PlayerInfoBarHUDRight.State == PlayerInfoBarHUD.INFOBAR_STATE.TACTICS_DEFENCE)
                            {
                                state = PlayerInfoBarHUD.INFOBAR_STATE.PLAYER_INFO;
                            }
                        }
                    }

                    PlayerInfoBarRightEnabled = PlayerInfoBarHUDRight.Enabled;
                    PlayerInfoBarHUDRight.SetState(state);
                    break;

                // NONE applies the same request to each side in turn, and each side runs its own
                // tactics checks.
                case Side.NONE:
                    SetPlayerInfoBarState(Side.LEFT, state);
                    SetPlayerInfoBarState(Side.RIGHT, state);
                    break;
            }
        }

        /// <summary>
        /// Switches off one side's bar without touching the remembered flag. A side of NONE is
        /// ignored.
        /// </summary>
        public void HidePlayerInfoBarHUD(Side side)
        {
            switch (side)
            {
                case Side.LEFT:
                    PlayerInfoBarHUDLeft.SetEnabled(false);
                    break;

                case Side.RIGHT:
                    PlayerInfoBarHUDRight.SetEnabled(false);
                    break;
            }
        }

        /// <summary>
        /// For LEFT or RIGHT, only enabling has an effect; passing false does not disable that
        /// side's bar. NONE sets both bars to the given value. A timer is started only when
        /// displayTime is positive, so 0 or a negative value leaves the bar up with no timer.
        /// </summary>
        public void EnableKickPowerBar(Side side, bool enabled, float displayTime)
        {
            switch (side)
            {
                case Side.LEFT:
                    if (enabled)
                    {
                        KickPowerLeft.SetEnabled(enabled);
                        if (displayTime > 0f)
                        {
                            KickPowerLeft.SetTimer(displayTime);
                        }
                    }
                    break;

                case Side.RIGHT:
                    if (enabled)
                    {
                        KickPowerRight.SetEnabled(enabled);
                        if (displayTime > 0f)
                        {
                            KickPowerRight.SetTimer(displayTime);
                        }
                    }
                    break;

                // This is the only path that can switch kick bars off, and HideHUD uses it for
                // that.
                case Side.NONE:
                    KickPowerLeft.SetEnabled(enabled);
                    KickPowerRight.SetEnabled(enabled);
                    if (displayTime > 0f)
                    {
                        KickPowerLeft.SetTimer(displayTime);
                        KickPowerRight.SetTimer(displayTime);
                    }
                    break;
            }
        }

        /// <summary>
        /// Turns a bar back on only if its remembered flag says it was on. A side of NONE is
        /// ignored.
        /// </summary>
        public void ShowPlayerInfoBarHUD(Side side)
        {
            if (playerInfoBarsEnabled == false)
            {
                return;
            }

            switch (side)
            {
                case Side.LEFT:
                    PlayerInfoBarHUDLeft.SetEnabled(PlayerInfoBarLeftEnabled);
                    break;

                case Side.RIGHT:
                    PlayerInfoBarHUDRight.SetEnabled(PlayerInfoBarRightEnabled);
                    break;
            }
        }

        /// <summary>
        /// Captures each info bar's current enabled state before hiding it, so ShowHUD restores
        /// exactly what was visible. It then disables every widget, including both kick bars
        /// through the NONE case.
        /// </summary>
        public void HideHUD()
        {
            // track states
            PlayerInfoBarLeftEnabled = PlayerInfoBarHUDLeft.Enabled;
            PlayerInfoBarRightEnabled = PlayerInfoBarHUDRight.Enabled;

            HidePlayerInfoBarHUD(Side.LEFT);
            HidePlayerInfoBarHUD(Side.RIGHT);
            RefereeMessageBoxLeft.SetEnabled(false);
            RefereeMessageBoxRight.SetEnabled(false);

            ScoreClock.SetEnabled(false);

            EnableKickPowerBar(Side.NONE, false, 0f);
            HideTeamPanel(LeftTeam);
            HideTeamPanel(RightTeam);
			// The radar is deactivated as a GameObject rather than through its own Enabled flag,
			// which ShowHUD reads later.
			radar.gameObject.SetActive(false);
            WindMeterPrefab.SetEnabled(false);

            hudHidden = true;
        }

        /// <summary>
        /// Info bars come back only as far as their remembered flags allow. The score clock stays
        /// off in practice mode.
        /// </summary>
        public void ShowHUD()
        {
            ShowPlayerInfoBarHUD(Side.LEFT);
            ShowPlayerInfoBarHUD(Side.RIGHT);

            if (RugbyGame.IsPracticeMode())
            {
                ScoreClock.SetEnabled(false);
            }
            else
            {
                ScoreClock.SetEnabled(true);
            }

            ShowTeamPanel(LeftTeam);
            ShowTeamPanel(RightTeam);

            WindMeterPrefab.SetEnabled(true);
			// The radar GameObject is reactivated only if the radar's own Enabled flag is set, so
			// a radar turned off by OnScoreTry stays hidden.
			radar.gameObject.SetActive (radar.Enabled);

            hudHidden = false;

            // Messages that were queued while the HUD was hidden start playing again.
            RefereeMessageBoxLeft.ShowNextMessage();
            RefereeMessageBoxRight.ShowNextMessage();
        }

        /// <summary>
        /// Sends a banner to one side's message box. The default displayTime of -1 is passed on to
        /// RefereeMessage unchanged.
        /// </summary>
        public void SendRefereeMessage(Side side, string title, string body, float displayTime = -1f, RefereeMessage.MessageColor messageColor = RefereeMessage.MessageColor.DEFAULT, bool queueable = false)
        {
            RefMessageDisplay messageBox = null;

            // Any side other than LEFT goes to the right box, including NONE.
            if (side == Side.LEFT)
            {
                messageBox = RefereeMessageBoxLeft;
            }
            else
            {
                messageBox = RefereeMessageBoxRight;
            }

            if (messageBox != null)
            {
                // If the box is already showing a message and this one is not queueable, it
                // replaces the current message immediately. Otherwise it joins that box's queue.
                RefereeMessage message = new RefereeMessage(side, title, body, displayTime, messageColor);

                // add  the message to the queue
                if (messageBox.IsShowingMessage == true &&
                    queueable == false)
                {
                    // we need to bump the referee message off the screen here when the player can't
                    // see it properly.
                    messageBox.ShowImmediateMessage(message);
                }
                else
                {
                    messageBox.AddNewRefereeMessage(message);
                }
            }
        }

        /// <summary>
        /// Swaps the home team to the other screen side and reloads both logos to match. If
        /// GameManager or its GameData is missing, neither the side nor the logos change.
        /// </summary>
        public void SwitchTeamSides()
        {
            GameManager gameManager = GameManager.GetInstance();
            if (gameManager != null)
            {
                GameData gameData = gameManager.GetGameData();
                if (gameData != null)
                {
                    if (currentHomeTeamSide == Side.LEFT)
                    {
                        currentHomeTeamSide = Side.RIGHT;

                        // set texture for right side logo
                        WidgetOverlayStack.GetInstance().LogoLoader.LoadLogo(RightLogoTexture,
                            gameData.HomeTeam.AssetName, LogoLoaderAction.LogoType.RightFlag);

                        // set texture for left side logo
                        WidgetOverlayStack.GetInstance().LogoLoader.LoadLogo(LeftLogoTexture,
                            gameData.AwayTeam.AssetName, LogoLoaderAction.LogoType.LeftFlag);
                    }
                    else
                    {
                        currentHomeTeamSide = Side.LEFT;

                        // set texture for right side logo
                        WidgetOverlayStack.GetInstance().LogoLoader.LoadLogo(RightLogoTexture,
                            gameData.AwayTeam.AssetName, LogoLoaderAction.LogoType.RightFlag);

                        // set texture for left side logo
                        WidgetOverlayStack.GetInstance().LogoLoader.LoadLogo(LeftLogoTexture,
                            gameData.HomeTeam.AssetName, LogoLoaderAction.LogoType.LeftFlag);
                    }
                }
            }
        }

        /// <summary>
        /// Any side other than LEFT, including NONE, updates the right bar. SetHealthPercentage
        /// below routes the same way.
        /// </summary>
        public void SetEnergyPercentage(Side side, float energy)
        {
            if (side == Side.LEFT)
            {
                PlayerInfoBarHUDLeft.SetEnergyPercentage(energy);
            }
            else
            {
                PlayerInfoBarHUDRight.SetEnergyPercentage(energy);
            }
        }

        public void SetHealthPercentage(Side side, float health)
        {
            if (side == Side.LEFT)
            {
                PlayerInfoBarHUDLeft.SetHealthPercentage(health);
            }
            else
            {
                PlayerInfoBarHUDRight.SetHealthPercentage(health);
            }
        }

        /// <summary>
        /// For NONE it reports whether either kick bar is enabled.
        /// </summary>
        public bool IsKickPowerHUDEnabled(Side side)
        {
            switch (side)
            {
                case Side.LEFT:
                    return KickPowerLeft.Enabled;
                case Side.RIGHT:
                    return KickPowerRight.Enabled;
                case Side.NONE:
                    return KickPowerLeft.Enabled || KickPowerRight.Enabled;
            }

            return false;
        }

        /// <summary>
        /// Runs as a coroutine so the change waits until the end of the current frame.
        /// </summary>
        public void SetTeamLogoSideActive(Side side, bool active)
        {
            StartCoroutine(SetTeamLogoSideActiveAsync(side, active));
        }

        /// <summary>
        /// Turns the transition-event handlers on or off by setting the listenToTransitionMessages
        /// flag.
        /// </summary>
        public void EnableScreenWipeCallbacks(bool enabled)
        {
            listenToTransitionMessages = enabled;
        }

        /// <summary>
        /// Sets each NGUI tween to play in reverse and then rewinds it to its start for that
        /// direction, so the panel plays back out from its shown pose. The panel must carry both a
        /// TweenPosition and a TweenAlpha.
        /// </summary>
        private void HideTeamPanel(GameObject panel)
        {
            TweenPosition tweenPos = panel.GetComponent<TweenPosition>();
            TweenAlpha tweenAlpha = panel.GetComponent<TweenAlpha>();

            tweenPos.enabled = false;
            tweenPos.Play(false);
            tweenPos.ResetToBeginning();

            tweenAlpha.enabled = false;
            tweenAlpha.Play(false);
            tweenAlpha.ResetToBeginning();
        }

        /// <summary>
        /// Mirror of HideTeamPanel, except the tweens play forward, so the panel animates in from
        /// its start pose.
        /// </summary>
        private void ShowTeamPanel(GameObject panel)
        {
            TweenPosition tweenPos = panel.GetComponent<TweenPosition>();
            TweenAlpha tweenAlpha = panel.GetComponent<TweenAlpha>();

            tweenPos.enabled = false;
            tweenPos.PlayForward();
            tweenPos.ResetToBeginning();

            tweenAlpha.enabled = false;
            tweenAlpha.PlayForward();
            tweenAlpha.ResetToBeginning();
        }

        /// <summary>
        /// Hides one referee message box. When letTimerFinish is true and the box is running a
        /// timer, it is left up to expire on its own.
        /// </summary>
        private void HideMessageDisplay(RefMessageDisplay display, bool letTimerFinish)
        {
            // RUG-17342 - Check for null before continuing
            if (display != null)
            {
                if (letTimerFinish == false || display.IsUsingTimer == false)
                {
                    display.SetEnabled(false);
                }
            }
        }

        /// <summary>
        /// For LEFT or RIGHT, it first turns on that side's info bar if the bar is off, then sets
        /// the kick power. NONE sets the power on both sides without touching either info bar.
        /// </summary>
        private void SetKickPower(Side side, float power)
        {
            switch (side)
            {
                case Side.LEFT:
                    // if infobar isn't enabled, turn it on
                    if (PlayerInfoBarHUDLeft.Enabled == false)
                    {
                        PlayerInfoBarHUDLeft.SetEnabled(true);
                    }
                    KickPowerLeft.SetPower(power);
                    break;

                case Side.RIGHT:
                    // if infobar isn't enabled, turn it on
                    if (PlayerInfoBarHUDRight.Enabled == false)
                    {
                        PlayerInfoBarHUDRight.SetEnabled(true);
                    }
                    KickPowerRight.SetPower(power);
                    break;

                case Side.NONE:
                    KickPowerLeft.SetPower(power);
                    KickPowerRight.SetPower(power);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// For LEFT it toggles the RightTeam panel, and for RIGHT the LeftTeam panel. NONE toggles
        /// both panels. Each case waits for the end of the frame first.
        /// </summary>
        private IEnumerator SetTeamLogoSideActiveAsync(Side side, bool active)
        {
            switch (side)
            {
                case Side.LEFT:
                    yield return new WaitForEndOfFrame();
                    NGUITools.SetActive(RightTeam.gameObject, active);
                    break;

                case Side.RIGHT:
                    yield return new WaitForEndOfFrame();
                    NGUITools.SetActive(LeftTeam.gameObject, active);
                    break;

                case Side.NONE:
                    yield return new WaitForEndOfFrame();
                    NGUITools.SetActive(LeftTeam.gameObject, active);
                    NGUITools.SetActive(RightTeam.gameObject, active);
                    break;
            }

            yield return null;
        }

        /// <summary>
        /// Called when a box finishes animating out. It clears that box's current message, then
        /// either shows a held penalty popup or starts the box's next queued message, never both.
        /// </summary>
        public void DisplayNextMessage(RefMessageDisplay messageDisplay)
        {
            messageDisplay.ClearCurrentMessage();
            if (delayedPenaltyMessage != null)
            {
                // Both queues are emptied before the popup is shown, so no further banners play
                // over it.
                RefereeMessageBoxLeft.ClearPendingMessages();
                RefereeMessageBoxRight.ClearPendingMessages();

                if (RugbyGame.Exists())
                {
                    if (WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.Pause) == true)
                    {
                        // While paused, it returns early and the penalty stays held, so a later
                        // animation callback can spawn it.
                        return;
                    }
                    RefereePointer.GameMenuManager.SpawnPenaltyChoicePopUp(delayedPenaltyMessage.PopUpType, delayedPenaltyMessage.AwardedTeam, delayedPenaltyMessage.Side, delayedPenaltyMessage.IsInRangeForPenaltyKick);
                }
                // If no RugbyGame exists, the held penalty is dropped without being shown.
                delayedPenaltyMessage = null;
            }
            else if (messageDisplay.HasPendingMessages)
            {
                messageDisplay.ShowNextMessage();
            }
        }

        #region GameEvents
        /// <summary>
        /// Registers one handler per event type. RemoveEventHandlers must list the same pairs, or a
        /// destroyed HUD keeps receiving events.
        /// </summary>
        private void AddEventHandlers()
        {
            GameEventManager.Instance.AddEventListener<GameplayTransitionStarted>(OnScreenTransitionStart);
            GameEventManager.Instance.AddEventListener<GameplayTransitionHiddenTaskDone>(OnScreenTransitionHiddenTask);
            GameEventManager.Instance.AddEventListener<GameplayTransitionComplete>(OnScreenTransitionEnd);

            GameEventManager.Instance.AddEventListener<Halftime>(OnHalftime);
            GameEventManager.Instance.AddEventListener<Fulltime>(OnFulltime);
            GameEventManager.Instance.AddEventListener<ExtraTime>(OnExtratime);
            GameEventManager.Instance.AddEventListener<SuddenDeath>(OnSuddenDeath);
            GameEventManager.Instance.AddEventListener<HideRefereeMessage>(OnHideRefereeMessage);
            GameEventManager.Instance.AddEventListener<GamePauseChange>(OnPauseChange);
            GameEventManager.Instance.AddEventListener<CardGiven>(OnCard);
            GameEventManager.Instance.AddEventListener<SettingsChanged>(OnSettingsChange);
            GameEventManager.Instance.AddEventListener<PendingSubstitution>(OnPendingSubstitution);
            GameEventManager.Instance.AddEventListener<ScoreTry>(OnScoreTry);
            GameEventManager.Instance.AddEventListener<EnableKickPowerHUD>(OnEnableKickPowerHUD);
            GameEventManager.Instance.AddEventListener<UpdateKickPower>(OnUpdateKickPower);
            GameEventManager.Instance.AddEventListener<ShowPenaltyChoicePopUp>(OnShowPenaltyChoicePopUp);
        }

        /// <summary>
        /// The Exists check allows teardown in any order: if the event manager is destroyed first,
        /// there is nothing to unsubscribe from.
        /// </summary>
        private void RemoveEventHandlers()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<GameplayTransitionStarted>(OnScreenTransitionStart);
                GameEventManager.Instance.RemoveEventListener<GameplayTransitionHiddenTaskDone>(OnScreenTransitionHiddenTask);
                GameEventManager.Instance.RemoveEventListener<GameplayTransitionComplete>(OnScreenTransitionEnd);

                GameEventManager.Instance.RemoveEventListener<Halftime>(OnHalftime);
                GameEventManager.Instance.RemoveEventListener<Fulltime>(OnFulltime);
                GameEventManager.Instance.RemoveEventListener<ExtraTime>(OnExtratime);
                GameEventManager.Instance.RemoveEventListener<SuddenDeath>(OnSuddenDeath);
                GameEventManager.Instance.RemoveEventListener<HideRefereeMessage>(OnHideRefereeMessage);
                GameEventManager.Instance.RemoveEventListener<GamePauseChange>(OnPauseChange);
                GameEventManager.Instance.RemoveEventListener<CardGiven>(OnCard);
                GameEventManager.Instance.RemoveEventListener<SettingsChanged>(OnSettingsChange);
                GameEventManager.Instance.RemoveEventListener<PendingSubstitution>(OnPendingSubstitution);
                GameEventManager.Instance.RemoveEventListener<ScoreTry>(OnScoreTry);
                GameEventManager.Instance.RemoveEventListener<EnableKickPowerHUD>(OnEnableKickPowerHUD);
                GameEventManager.Instance.RemoveEventListener<UpdateKickPower>(OnUpdateKickPower);
                GameEventManager.Instance.RemoveEventListener<ShowPenaltyChoicePopUp>(OnShowPenaltyChoicePopUp);
            }
        }

        /// <summary>
        /// Acts only when the finished animation was not an animate-in and the HUD is visible.
        /// Otherwise the queue waits until ShowHUD calls ShowNextMessage.
        /// </summary>
        public void OnLeftMessageAnimDone()
        {
            if (!RefereeMessageBoxLeft.IsAnimatingIn)
            {
                if (hudHidden == false)
                {
                    DisplayNextMessage(RefereeMessageBoxLeft);
                }
            }
        }

        public void OnRightMessageAnimDone()
        {
            if (!RefereeMessageBoxRight.IsAnimatingIn)
            {
                if (hudHidden == false)
                {
                    DisplayNextMessage(RefereeMessageBoxRight);
                }
            }
        }

        /// <summary>
        /// After a try, the radar is turned off through its own flag, so ShowHUD does not bring it
        /// back until something enables it again.
        /// </summary>
        private void OnScoreTry(ScoreTry eventData)
        {
            radar.SetEnabled(false);
        }

        /// <summary>
        /// Pausing always hides the HUD. Unpausing shows it again only during live play.
        /// </summary>
        private void OnPauseChange(GamePauseChange eventData)
        {
            if (eventData.Paused == true)
            {
                HideHUD();
            }
            else
            {
                // In break, pre-match and setup states the HUD stays hidden after unpausing,
                // because those states hid it on purpose.
                switch (RefereePointer.State)
                {
                    case Referee.GameState.Halftime:
                    case Referee.GameState.Fulltime:
                    case Referee.GameState.ExtraTime1:
                    case Referee.GameState.ExtraTime2:
                    case Referee.GameState.SuddenDeath:
                    case Referee.GameState.None:
                    case Referee.GameState.Init:
                    case Referee.GameState.PreGame:
                        break;
                    default:
                        ShowHUD();
                        break;
                }
            }
        }

        /// <summary>
        /// Each period change swaps the teams' screen sides, hides the HUD and empties both message
        /// boxes. The three handlers below do the same.
        /// </summary>
        private void OnHalftime(Halftime eventData)
        {
            SwitchTeamSides();
            HideHUD();
            ClearAllRefereeMessages();
        }

        private void OnFulltime(Fulltime eventData)
        {
            SwitchTeamSides();
            HideHUD();
            ClearAllRefereeMessages();
        }

        private void OnExtratime(ExtraTime eventData)
        {
            SwitchTeamSides();
            HideHUD();
            ClearAllRefereeMessages();
        }

        private void OnSuddenDeath(SuddenDeath eventData)
        {
            SwitchTeamSides();
            HideHUD();
            ClearAllRefereeMessages();
        }

        /// <summary>
        /// Removes both the message on screen and everything queued, on both sides.
        /// </summary>
        public void ClearAllRefereeMessages()
        {
            RefereeMessageBoxLeft.ClearCurrentMessage();
            RefereeMessageBoxLeft.ClearPendingMessages();

            RefereeMessageBoxRight.ClearCurrentMessage();
            RefereeMessageBoxRight.ClearPendingMessages();
        }

        /// <summary>
        /// Any side other than LEFT or RIGHT hides both boxes.
        /// </summary>
        private void OnHideRefereeMessage(HideRefereeMessage eventData)
        {
            if (eventData.Side == Side.LEFT)
            {
                HideMessageDisplay(RefereeMessageBoxLeft, eventData.LetTimerFinish);
            }
            else if (eventData.Side == Side.RIGHT)
            {
                HideMessageDisplay(RefereeMessageBoxRight, eventData.LetTimerFinish);
            }
            else
            {
                HideMessageDisplay(RefereeMessageBoxLeft, eventData.LetTimerFinish);
                HideMessageDisplay(RefereeMessageBoxRight, eventData.LetTimerFinish);
            }
        }

        /// <summary>
        /// The substitution icon follows the event's SubstitutionComplete value.
        /// </summary>
        private void OnPendingSubstitution(PendingSubstitution eventData)
        {
            ScoreClock.EnableSubstituionIcon(eventData.SubstitutionComplete);
        }

        /// <summary>
        /// The card is placed on the screen side of the carded team's home or away setting, so it
        /// follows halftime side swaps.
        /// </summary>
        private void OnCard(CardGiven eventData)
        {

            Side side = GetTeamGUISide(eventData.TeamType);

            ScoreClock.SetCard(side, eventData.CardType, eventData.Active);
        }

        /// <summary>
        /// Besides storing the option, this shows or hides both team panels. It does not hide info
        /// bars that are already on screen.
        /// </summary>
        private void OnSettingsChange(SettingsChanged eventData)
        {
            GameManager gameManager = GameManager.GetInstance();
            if (gameManager != null)
            {
                GameOptions gameOptions = gameManager.GetGameOptions();
                if (gameOptions != null)
                {
                    playerInfoBarsEnabled = gameOptions.PlayerInfoBarsEnabled;

                    if (playerInfoBarsEnabled == false)
                    {
                        LeftTeam.gameObject.SetActive(false);
                        RightTeam.gameObject.SetActive(false);
                    }
                    else
                    {
                        LeftTeam.gameObject.SetActive(true);
                        RightTeam.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Enables the bar first and then applies the power. A LEFT or RIGHT event with enabled
        /// false still sets the power and can switch that side's info bar on.
        /// </summary>
        private void OnEnableKickPowerHUD(EnableKickPowerHUD eventData)
        {
            EnableKickPowerBar(eventData.side, eventData.enabled, eventData.displayTime);
            SetKickPower(eventData.side, eventData.power);
        }

        private void OnUpdateKickPower(UpdateKickPower eventData)
        {
            SetKickPower(eventData.side, eventData.power);
        }

        /// <summary>
        /// Finds the screen side of the team in possession and decides whether to show the penalty
        /// popup now or hold it.
        /// </summary>
        private void OnShowPenaltyChoicePopUp(ShowPenaltyChoicePopUp eventData)
        {
            Side side = Side.NONE;
            if (RefereePointer.PossessionTeam == RefereePointer.HomeTeam)
            {
                side = GetTeamGUISide(GameSettings.ControllerSettings.HOME);
            }
            else if (RefereePointer.PossessionTeam == RefereePointer.AwayTeam)
            {
                side = GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
            }

            // Example: the home team has possession on RIGHT and the right banner is disabled, so
            // the popup spawns at once. If the banner is enabled, or the side is NONE, the popup
            // is stored for DisplayNextMessage, replacing any popup already held.
            if ((side == Side.LEFT && !RefereeMessageBoxLeft.Enabled) ||
                (side == Side.RIGHT && !RefereeMessageBoxRight.Enabled))
            {
                if (RefereePointer != null)
                {
                    RefereePointer.GameMenuManager.SpawnPenaltyChoicePopUp(eventData.PopUpType, eventData.AwardedTeam, side, eventData.IsInRangeForPenaltyKick);
                }
            }
            else
            {
                //We want to save the message until the banner is off screen completely
                //because showing the popup over a sliding banner is ugly
                delayedPenaltyMessage = new PenaltyMessageStruct();
                delayedPenaltyMessage.PopUpType = eventData.PopUpType;
                delayedPenaltyMessage.AwardedTeam = eventData.AwardedTeam;
                delayedPenaltyMessage.Side = side;
                delayedPenaltyMessage.IsInRangeForPenaltyKick = eventData.IsInRangeForPenaltyKick;
            }
        }

        /// <summary>
        /// Hides the whole HUD panel by setting its alpha to zero while the screen wipe covers the
        /// view.
        /// </summary>
        private void OnScreenTransitionStart(GameplayTransitionStarted eventData)
        {
            if (listenToTransitionMessages == false)
            {
                return;
            }

            GetComponent<UIPanel>().alpha = 0f;
        }

        private void OnScreenTransitionHiddenTask(GameplayTransitionHiddenTaskDone eventData)
        {
            if (listenToTransitionMessages == false)
            {
                return;
            }

            // Brings the panel back once the wipe's hidden task finishes, except in the PostTry
            // state, where it stays invisible.
            if (RugbyGame.GetInstance().Referee.State != Referee.GameState.PostTry)
            {
                GetComponent<UIPanel>().alpha = 1f;
            }
        }

        /// <summary>
        /// Apart from the gate check, nothing happens when the transition completes.
        /// </summary>
        private void OnScreenTransitionEnd(GameplayTransitionComplete eventData)
        {
            if (listenToTransitionMessages == false)
            {
                return;
            }

        }
        #endregion
    }
}
