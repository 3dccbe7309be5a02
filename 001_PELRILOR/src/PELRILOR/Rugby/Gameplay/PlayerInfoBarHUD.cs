using UnityEngine;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Menu;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Match info bar that shows either the controlled player's details or a tactics picker. Each
    /// state turns on one widget group and turns off the other two.
    /// </summary>
    public class PlayerInfoBarHUD : MonoBehaviour
    {
        public enum INFOBAR_STATE
        {
            MIN = 0,
            PLAYER_INFO = 1,
            TACTICS_OFFENCE = 2,
            TACTICS_DEFENCE = 3,
            DISABLED = 4,
            MAX = 5,
        };

        private INFOBAR_STATE state;

        public PELRILOR.Rugby.Menu.GameHudViewController.Side side;

        public UILabel mPlayerNumber;

        public UILabel mPlayerName;

        public StaminaBarHUD mStaminaHUD;

        [SerializeField]
        private Color breadCrumHighlightColor;

        [SerializeField]
        private Color breadCrumUnHighlightColor;

        [SerializeField]
        private UISprite[] breadcrumbs;

        [SerializeField]
        private UILabel tacticsTitleText;

        [SerializeField]
        private GameObject[] PlayerInfoWidgets;

        [SerializeField]
        private GameObject[] TacticsOffenceWidgets;

        [SerializeField]
        private GameObject[] TacticsDefenceWidgets;

        [SerializeField]
        private UILabel TacticsBodyText;

        [SerializeField]
        private KickPowerMeter KickPower;

        private Team.OffensiveTactic OffensiveIndex = Team.OffensiveTactic.EXPANSIVE;
        private Team.DefensiveTactic DefensiveIndex = Team.DefensiveTactic.DRIFT;

        private TweenPosition[] tweenPositions;
        private TweenAlpha[] tweenAlphas;

        public bool Enabled
        {
            get;
            set;
        }

        public INFOBAR_STATE State
        {
            get { return state; }
        }

        /// <summary>
        /// Indexed by the tactic's integer value. Awake throws if any assigned tactic's value is
        /// not below 8 (offence) or 4 (defence).
        /// </summary>
        private string[] TacticsOffensiveStringValues = new string[8]; 
        private string[] TacticsDefensiveStringValues = new string[4]; 

        public void Awake()
        {
            // Starts true so the rewind check in SetEnabled compares against a defined value on
            // the first call.
            Enabled = true;

            tweenPositions = GetComponentsInChildren<TweenPosition>();
            tweenAlphas = GetComponentsInChildren<TweenAlpha>();

            SetState(INFOBAR_STATE.DISABLED);

            SetEnabled(false);

            //Set Strings
            TacticsOffensiveStringValues[(int)Team.OffensiveTactic.EXPANSIVE] = "STR_TACTICS_EXPANSIVE";
            TacticsOffensiveStringValues[(int)Team.OffensiveTactic.CRASH_BALL] = "STR_TACTICS_CRASH_BALL";
            TacticsOffensiveStringValues[(int)Team.OffensiveTactic.PICK_AND_GO] = "STR_TACTICS_PICK_AND_GO";
            TacticsOffensiveStringValues[(int)Team.OffensiveTactic.SET_PLAY_1] = "STR_TACTICS_SET_PLAY_1";
            TacticsOffensiveStringValues[(int)Team.OffensiveTactic.SET_PLAY_2] = "STR_TACTICS_SET_PLAY_2";
            TacticsOffensiveStringValues[(int)Team.OffensiveTactic.SET_PLAY_3] = "STR_TACTICS_SET_PLAY_3";
            TacticsOffensiveStringValues[(int)Team.OffensiveTactic.SET_PLAY_4] = "STR_TACTICS_SET_PLAY_4";
            TacticsOffensiveStringValues[(int)Team.OffensiveTactic.KICK] = "STR_TACTICS_KICK";

            TacticsDefensiveStringValues[(int)Team.DefensiveTactic.DRIFT] = "STR_TACTICS_DRIFT";
            TacticsDefensiveStringValues[(int)Team.DefensiveTactic.BLITZ] = "STR_TACTICS_BLITZ";
            TacticsDefensiveStringValues[(int)Team.DefensiveTactic.MAN_ON_MAN] = "STR_TACTICS_MAN_ON_MAN";
            TacticsDefensiveStringValues[(int)Team.DefensiveTactic.KICK] = "STR_TACTICS_KICK";
        }

        /// <summary>
        /// The state is stored before the switch because UpdateLabel and UpdateBreadCrumbUI read
        /// it. DISABLED only hides and leaves the widget groups as they were. MIN and MAX change
        /// nothing visible.
        /// </summary>
        public void SetState(INFOBAR_STATE newState)
        {
            state = newState;
            switch (state)
            {
                case INFOBAR_STATE.PLAYER_INFO:
                    {
                        SetEnabled(true);
                        SetStatePlayerInfo();
                    } break;
                case INFOBAR_STATE.TACTICS_DEFENCE:
                    {
                        SetEnabled(true);
                        SetStateTacticsDefence();
                        // Widgets are switched before the title and body are set, and UpdateLabel
                        // runs after the state is stored so it chooses the defence text.
                        tacticsTitleText.text = LocalizedTextObject.GetLocalizedText("STR_TACTICS_DEFENCE");
                        UpdateLabel();
                        HideBreadCrumbUI();
                    } break;
                case INFOBAR_STATE.TACTICS_OFFENCE:
                    {
                        SetEnabled(true);
                        SetStateTacticsOffence();
                        tacticsTitleText.text = LocalizedTextObject.GetLocalizedText("STR_TACTICS_OFFENCE");
                        UpdateLabel();
                        HideBreadCrumbUI();
                    } break;
                case INFOBAR_STATE.DISABLED:
                    {
                        SetEnabled(false);
                    } break;
                default:
                    break;
            }
        }

        public void SetStatePlayerInfo()
        {
            for (int i = 0; i < TacticsDefenceWidgets.Length; i++)
            {
                TacticsDefenceWidgets[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < TacticsOffenceWidgets.Length; i++)
            {
                TacticsOffenceWidgets[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < PlayerInfoWidgets.Length; i++)
            {
                PlayerInfoWidgets[i].gameObject.SetActive(true);
            }
        }

        public void SetStateTacticsOffence()
        {
            for (int i = 0; i < PlayerInfoWidgets.Length; i++)
            {
                PlayerInfoWidgets[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < TacticsDefenceWidgets.Length; i++)
            {
                TacticsDefenceWidgets[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < TacticsOffenceWidgets.Length; i++)
            {
                TacticsOffenceWidgets[i].gameObject.SetActive(true);
            }
        }

        public void SetStateTacticsDefence()
        {
            for (int i = 0; i < PlayerInfoWidgets.Length; i++)
            {
                PlayerInfoWidgets[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < TacticsOffenceWidgets.Length; i++)
            {
                TacticsOffenceWidgets[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < TacticsDefenceWidgets.Length; i++)
            {
                TacticsDefenceWidgets[i].gameObject.SetActive(true);
            }
        }

        public void UpdateInfoBar(float deltaTime)
        {
            mStaminaHUD.UpdateStaminaHUD(deltaTime);
        }

        public void SetPlayerInfo(string playerNumber, string playerName)
        {
            mPlayerNumber.text = playerNumber;
            mPlayerName.text = playerName;
        }

        public void SetEnabled(bool enabled)
        {   
            // A free-play drill always hides the bar, whatever the caller asked for.
            if (PracticeReferee.IsCurrentDrillOfType(PracticeReferee.DrillType.FREEPLAY))
            {
                enabled = false;
            }

            if (enabled)
            {
                GameManager PauseManager = GameManager.GetInstance();
                if (PauseManager != null)
                {
                    GameOptions options = PauseManager.GetGameOptions();
                    // When the user option is off, a show request returns before anything changes,
                    // so Enabled and the tweens stay put. A hide request still goes through. With
                    // no GameManager or options, the show proceeds.
                    if ((options != null) && (!options.PlayerInfoBarsEnabled))
                    {
                        return;
                    }
                }
            }
            // The kick meter is zeroed on every show or hide that gets past the checks above.
            KickPower.SetPower(0f);
            // If we're disabling the mesh we play the tween first, so that it can play out, then it will be disabled automatically by the tweener.
            if (enabled == false)
            {
                for (int index2 = 0; index2 < tweenPositions.Length; ++index2)
                {
                    tweenPositions[index2].enabled = true;
                    tweenPositions[index2].Play(enabled);
                }

                for (int index2 = 0; index2 < tweenAlphas.Length; ++index2)
                {
                    tweenAlphas[index2].enabled = true;
                    tweenAlphas[index2].Play(enabled);
                }
            }
            // If we're enabling the mesh, we have to set it to the beginning, enable it, and then play the tween, so that it shows up in the correct location
            else if (enabled == true)
            {
                for (int index2 = 0; index2 < tweenPositions.Length; ++index2)
                {
                    // The rewind happens only when the bar is already enabled, so a repeat show
                    // replays the slide-in from the start. Coming from hidden, the forward tween
                    // continues from wherever the hide left it.
                    if (enabled == Enabled)
                    {
                        tweenPositions[index2].ResetToBeginning();
                    }

                    tweenPositions[index2].enabled = true;
                    tweenPositions[index2].Play(enabled);
                }

                for (int index2 = 0; index2 < tweenAlphas.Length; ++index2)
                {
                    if (enabled == Enabled)
                    {
                        tweenAlphas[index2].ResetToBeginning();
                    }

                    tweenAlphas[index2].enabled = true;
                    tweenAlphas[index2].Play(enabled);
                }
            }

            // Updated last so the rewind checks above see the previous value.
            Enabled = enabled;
        }

        //Stamina bar stuff
        public void SetHealthPercentage(float health)
        {          
            mStaminaHUD.SetTargetHealthPercentage(health);
        }

        public void SetEnergyPercentage(float energy)
        {
            mStaminaHUD.SetTargetEnergyPercentage(energy);
        }

        private void HideBreadCrumbUI()
        {
            for (int i = 0; i < breadcrumbs.Length; i++)
            {
                breadcrumbs[i].enabled = false;
            }
        }

        /// <summary>
        /// Breadcrumb i is highlighted when i equals the integer value of the current tactic for
        /// the current tactics state. In any other state all breadcrumbs are unhighlighted.
        /// </summary>
        private void UpdateBreadCrumbUI()
        {
            for (int i = 0; i < breadcrumbs.Length; i++)
            {
                if ((state == INFOBAR_STATE.TACTICS_OFFENCE && i == (int)OffensiveIndex) ||
                    (state == INFOBAR_STATE.TACTICS_DEFENCE && i == (int)DefensiveIndex))
                {
                    breadcrumbs[i].color = breadCrumHighlightColor;
                }
                else
                {
                    breadcrumbs[i].color = breadCrumUnHighlightColor;
                }
            }
        }

        /// <summary>
        /// Outside the two tactics states the body text is left unchanged.
        /// </summary>
        private void UpdateLabel()
        {
            if (state == INFOBAR_STATE.TACTICS_DEFENCE)
            {
                TacticsBodyText.text = LocalizedTextObject.GetLocalizedText(TacticsDefensiveStringValues[(int)DefensiveIndex]);
            }
            else if(state == INFOBAR_STATE.TACTICS_OFFENCE)
            {
                TacticsBodyText.text = LocalizedTextObject.GetLocalizedText(TacticsOffensiveStringValues[(int)OffensiveIndex]);
            }
        }

        /// <summary>
        /// This can be called in any state. The tactic is stored and shown once SetState switches
        /// to offence, because that path calls UpdateLabel again.
        /// </summary>
        public void SetOffenceTactic(Team.OffensiveTactic tactic)
        {
            OffensiveIndex = tactic;
            UpdateLabel();
            UpdateBreadCrumbUI();
        }

        public void SetDefenceTactic(Team.DefensiveTactic tactic)
        {
            DefensiveIndex = tactic;
            UpdateLabel();
            UpdateBreadCrumbUI();
        }
    }
}
