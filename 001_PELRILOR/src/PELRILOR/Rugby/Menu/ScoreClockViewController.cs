/*
 * Drives the in-match scoreboard: clock, competition name, the two team names, scores, colour
 * strips, and yellow and red card sprites for the left and right sides. Start subscribes to game
 * events and fills the labels from the current GameData, using GameHudViewController.HomeSide to
 * decide which team sits on the left. Event handlers then update the clock text and colour, push
 * new scores, and swap every left and right value at halftime, fulltime, extra time and sudden
 * death. OnDestroy removes the same handlers. SetCard and EnableSubstituionIcon are the public
 * entry points for cards and the substitution icon.
 */
using PELRILOR.Rugby.GameEvents;
using System.Collections;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    public class ScoreClockViewController : ViewController
    {
        public UILabel clock;
        public UILabel competitionName;
        public UILabel leftTeamScore;
        public UILabel leftTeamName;
        public UISprite leftTeamColor;
        /// <summary>
        /// Each card array acts as two slots, 0 and 1, shared between yellow and red, so index 0 of
        /// both arrays is the first slot. SetCard reads indexes 0 and 1, so each array needs at
        /// least two sprites, and SwapCards expects the left and right arrays to be the same
        /// length.
        /// </summary>
        public UISprite[] leftYellowCards;
        public UISprite[] leftRedCards;

        public UILabel rightTeamScore;
        public UILabel rightTeamName;
        public UISprite rightTeamColor;
        public UISprite[] rightYellowCards;
        public UISprite[] rightRedCards;

        public GameObject SubstitutionICon;

        /// <summary>
        /// The clock colour captured in Start. The phase-change handlers restore it after the
        /// extra-time red.
        /// </summary>
        private Color defaultClockColor;

        /// <summary>
        /// Reads and writes the clock label text directly; OnUpdateClock writes through it.
        /// </summary>
        public string ClockTime
        {
            get { return this.clock.text; }
            set { this.clock.text = value; }
        }
        public Color ClockColor
        {
            set { this.clock.color = value; }
        }

        public string CompetitionName
        {
            set { this.competitionName.text = value; }
        }
        /// <summary>
        /// Rejects any text that does not parse as an int. For example, "12" is shown, while an
        /// empty or non-numeric string leaves the label unchanged.
        /// </summary>
        public string LeftScore
        {
            get { return this.leftTeamScore.text; }
            set
            {
                int i;
                if (int.TryParse(value, out i))
                {
                    this.leftTeamScore.text = value;
                }
            }
        }
        public string RightScore
        {
            get { return this.rightTeamScore.text; }
            set
            {
                int i;
                if (int.TryParse(value, out i))
                {
                    this.rightTeamScore.text = value;
                }
            }
        }

        private void Start()
        {
            // Listeners are added here and removed in OnDestroy, so the two lists must stay in
            // step when handlers are added.
            AddEventHandlers();

            // Read before anything recolours the clock, so it holds the colour set up on the
            // label.
            this.defaultClockColor = this.clock.color;

            this.clock.text = "00:00";
            this.leftTeamScore.text = "0";
            this.rightTeamScore.text = "0";

            // The substitution icon starts hidden until EnableSubstituionIcon turns it on.
            this.SubstitutionICon.SetActive(false);

            GameManager gameManager = GameManager.GetInstance();
            if (gameManager != null)
            {
                GameData gameData = gameManager.GetGameData();
                if (gameData != null)
                {
                    // Each side takes the home team when HomeSide names it, otherwise the away
                    // team. For example, HomeSide LEFT puts the home abbreviation and colour on
                    // the left and the away ones on the right.
                    this.leftTeamName.text = GameHudViewController.HomeSide == GameHudViewController.Side.LEFT ? gameData.HomeTeam.GetTeamNameAbbreviation() : gameData.AwayTeam.GetTeamNameAbbreviation();
                    this.leftTeamColor.color = GameHudViewController.HomeSide == GameHudViewController.Side.LEFT ? gameData.HomeTeam.GetTeamColor() : gameData.AwayTeam.GetTeamColor();
                    this.rightTeamName.text = GameHudViewController.HomeSide == GameHudViewController.Side.RIGHT ? gameData.HomeTeam.GetTeamNameAbbreviation() : gameData.AwayTeam.GetTeamNameAbbreviation();
                    this.rightTeamColor.color = GameHudViewController.HomeSide == GameHudViewController.Side.RIGHT ? gameData.HomeTeam.GetTeamColor() : gameData.AwayTeam.GetTeamColor();
                }
            }

            // All card sprites start hidden, so a new match begins with empty slots.
            for (int i = 0; i < this.leftYellowCards.Length; i++)
            {
                this.leftYellowCards[i].enabled = false;
            }
            for (int i = 0; i < this.rightYellowCards.Length; i++)
            {
                this.rightYellowCards[i].enabled = false;
            }
            for (int i = 0; i < this.leftRedCards.Length; i++)
            {
                this.leftRedCards[i].enabled = false;
            }
            for (int i = 0; i < this.rightRedCards.Length; i++)
            {
                this.rightRedCards[i].enabled = false;
            }
        }
        /// <summary>
        /// Swaps the name, score text and colour strip between the sides, then each card slot's
        /// visibility, so every value follows its team to the other end.
        /// </summary>
        private void SwapTeamSides()
        {
            string tempName = this.leftTeamName.text;
            string tempScore = this.leftTeamScore.text;
            Color tempColor = this.leftTeamColor.color;

            this.leftTeamName.text = this.rightTeamName.text;
            this.leftTeamScore.text = this.rightTeamScore.text;
            this.leftTeamColor.color = this.rightTeamColor.color;

            this.rightTeamName.text = tempName;
            this.rightTeamScore.text = tempScore;
            this.rightTeamColor.color = tempColor;

            this.SwapCards(this.leftYellowCards, this.rightYellowCards);
            this.SwapCards(this.leftRedCards, this.rightRedCards);
        }
        private void SwapCards(UISprite[] left, UISprite[] right)
        {
            if (left.Length != right.Length)
            {
                // The mismatch is logged and the loop still runs, indexing both arrays up to
                // left.Length.
                Debug.LogError("Cards arrays aren't the same length.");
            }

            for (int i = 0; i < left.Length; i++)
            {
                // Only the enabled flags move; the sprites stay where they are.
                bool swap = left[i].enabled;
                left[i].enabled = right[i].enabled;
                right[i].enabled = swap;
            }
        }
        /// <summary>
        /// There is nothing to prepare asynchronously, so the coroutine ends at once.
        /// </summary>
        public override IEnumerator Init()
        {
            yield break;
        }
        public void SetEnabled(bool enabled)
        {
            NGUITools.SetActive(this.gameObject, enabled);
        }

        /// <summary>
        /// Places or removes one card on one side. Activating uses slot 0 when it holds neither
        /// colour, otherwise slot 1; for example, a yellow then a red gives yellow in slot 0 and
        /// red in slot 1. Deactivating clears slot 1 of that colour first, else slot 0. When a red
        /// leaves slot 0 and a yellow sits in slot 1, that yellow moves down to slot 0 so the first
        /// slot is filled again. Sides other than LEFT and RIGHT, and card types other than Yellow
        /// and Red, change nothing.
        /// </summary>
        public void SetCard(GameHudViewController.Side side, Gameplay.CardManager.CardType card, bool activate)
        {
            if (side == GameHudViewController.Side.LEFT)
            {
                switch (card)
                {
                    case Gameplay.CardManager.CardType.Yellow:
                        if (activate)
                        {
                            // Slot 0 counts as taken if either colour occupies it.
                            if (!this.leftYellowCards[0].enabled && !this.leftRedCards[0].enabled)
                            {
                                this.leftYellowCards[0].enabled = true;
                            }
                            else
                            {
                                this.leftYellowCards[1].enabled = true;
                            }
                        }
                        else
                        {
                            // Removing a yellow takes the later one first, so with two yellows
                            // shown, slot 1 clears before slot 0.
                            if (this.leftYellowCards[1].enabled)
                            {
                                this.leftYellowCards[1].enabled = false;
                            }
                            else
                            {
                                this.leftYellowCards[0].enabled = false;
                            }
                        }
                        break;
                    case Gameplay.CardManager.CardType.Red:
                        if (activate)
                        {
                            if (!this.leftRedCards[0].enabled && !this.leftYellowCards[0].enabled)
                            {
                                this.leftRedCards[0].enabled = true;
                            }
                            else
                            {
                                this.leftRedCards[1].enabled = true;
                            }
                        }
                        else
                        {
                            if (this.leftRedCards[1].enabled)
                            {
                                this.leftRedCards[1].enabled = false;
                            }
                            else
                            {
                                this.leftRedCards[0].enabled = false;

                                if (this.leftYellowCards[1].enabled)
                                {
                                    this.leftYellowCards[1].enabled = false;
                                    this.leftYellowCards[0].enabled = true;
                                }
                            }
                        }
                        break;
                }
            }
            else if (side == GameHudViewController.Side.RIGHT)
            {
                // Mirrors the left-side logic using the right arrays.
                switch (card)
                {
                    case Gameplay.CardManager.CardType.Yellow:
                        if (activate)
                        {
                            if (!this.rightYellowCards[0].enabled && !this.rightRedCards[0].enabled)
                            {
                                this.rightYellowCards[0].enabled = true;
                            }
                            else
                            {
                                this.rightYellowCards[1].enabled = true;
                            }
                        }
                        else
                        {
                            if (this.rightYellowCards[1].enabled)
                            {
                                this.rightYellowCards[1].enabled = false;
                            }
                            else
                            {
                                this.rightYellowCards[0].enabled = false;
                            }
                        }
                        break;
                    case Gameplay.CardManager.CardType.Red:
                        if (activate)
                        {
                            if (!this.rightRedCards[0].enabled && !this.rightYellowCards[0].enabled)
                            {
                                this.rightRedCards[0].enabled = true;
                            }
                            else
                            {
                                this.rightRedCards[1].enabled = true;
                            }
                        }
                        else
                        {
                            if (this.rightRedCards[1].enabled)
                            {
                                this.rightRedCards[1].enabled = false;
                            }
                            else
                            {
                                this.rightRedCards[0].enabled = false;

                                if (this.rightYellowCards[1].enabled)
                                {
                                    this.rightYellowCards[1].enabled = false;
                                    this.rightYellowCards[0].enabled = true;
                                }
                            }
                        }
                        break;
                }
            }
        }
        public void EnableSubstituionIcon(bool enabled)
        {
            this.SubstitutionICon.SetActive(enabled);
        }

        /// <summary>
        /// Adds seven listeners, one per event type; RemoveEventHandlers must list the same pairs.
        /// </summary>
        private void AddEventHandlers()
        {
            GameEventManager.Instance.AddEventListener<InExtraTime>(OnInExtraTime);
            GameEventManager.Instance.AddEventListener<Halftime>(OnHalftime);
            GameEventManager.Instance.AddEventListener<GameEvents.Fulltime>(OnFulltime);
            GameEventManager.Instance.AddEventListener<GameEvents.ExtraTime>(OnExtratime);
            GameEventManager.Instance.AddEventListener<GameEvents.SuddenDeath>(OnSuddenDeath);
            GameEventManager.Instance.AddEventListener<ScoreChange>(OnScoreChange);
            GameEventManager.Instance.AddEventListener<UpdateClock>(OnUpdateClock);
        }
        private void RemoveEventHandlers()
        {
            // During teardown the event manager may already be gone, so Exists avoids touching
            // Instance then.
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<InExtraTime>(OnInExtraTime);
                GameEventManager.Instance.RemoveEventListener<Halftime>(OnHalftime);
                GameEventManager.Instance.RemoveEventListener<GameEvents.Fulltime>(OnFulltime);
                GameEventManager.Instance.RemoveEventListener<GameEvents.ExtraTime>(OnExtratime);
                GameEventManager.Instance.RemoveEventListener<GameEvents.SuddenDeath>(OnSuddenDeath);
                GameEventManager.Instance.RemoveEventListener<ScoreChange>(OnScoreChange);
                GameEventManager.Instance.RemoveEventListener<UpdateClock>(OnUpdateClock);
            }
        }
        private void OnDestroy()
        {
            RemoveEventHandlers();
        }

        /// <summary>
        /// Extra time in progress turns the clock red. The phase-change handlers below restore the
        /// default colour.
        /// </summary>
        private void OnInExtraTime(InExtraTime eventData)
        {
            this.ClockColor = Color.red;
        }
        /// <summary>
        /// Each of these four phase events resets the clock colour and swaps the two sides' values.
        /// </summary>
        private void OnHalftime(Halftime eventData)
        {
            this.ClockColor = this.defaultClockColor;
            SwapTeamSides();
        }
        private void OnFulltime(GameEvents.Fulltime eventData)
        {
            this.ClockColor = this.defaultClockColor;
            SwapTeamSides();
        }
        private void OnExtratime(GameEvents.ExtraTime eventData)
        {
            ClockColor = this.defaultClockColor;
            SwapTeamSides();
        }
        private void OnSuddenDeath(GameEvents.SuddenDeath eventData)
        {
            this.ClockColor = this.defaultClockColor;
            SwapTeamSides();
        }
        private void OnScoreChange(ScoreChange eventData)
        {
            // Scores arrive as home and away and are mapped to sides with the same HomeSide rule
            // used in Start.
            int leftScore = GameHudViewController.HomeSide == GameHudViewController.Side.LEFT ? eventData.HomeScore : eventData.AwayScore;
            int rightScore = GameHudViewController.HomeSide == GameHudViewController.Side.RIGHT ? eventData.HomeScore : eventData.AwayScore;

            this.LeftScore = leftScore.ToString();
            this.RightScore = rightScore.ToString();
        }
        private void OnUpdateClock(UpdateClock eventData)
        {
            // The clock label shows whatever the event's Clock value formats to.
            this.ClockTime = eventData.Clock.ToString();
        }
    }
}
