/*
 * Shows one league-table row for a team, taken from a TeamScore: name, games played, wins, draws,
 * losses, points, logo and a title. The data and title setters store the value and then either
 * write it at once (on the first call, or when the object has no TweenAlpha) or start a reversed
 * fade. OnAlphaTweenComplete writes every label from the stored values and fades the row in again.
 * SetEnabled shows or hides the whole row together with the Line sprite.
 */
using UnityEngine;


using PELRILOR.Rugby;
using PELRILOR.Rugby.Menu;

public class LeagueStatsViewController : MonoBehaviour {

    [SerializeField]
    private UISprite Line;

    [SerializeField]
    private UISprite TeamLogo;

    [SerializeField]
    private UILabel TeamName;

    [SerializeField]
    private UILabel TeamGamesPlayed;

    [SerializeField]
    private UILabel TeamWins;

    [SerializeField]
    private UILabel TeamDraws;

    [SerializeField]
    private UILabel TeamLosses;

    [SerializeField]
    private UILabel TeamPoints;

    [SerializeField]
    private UILabel Title;

    /// <summary>
    /// The last TeamScore handed to SetData. It is null until the first call, and every team label
    /// stays untouched while it is null.
    /// </summary>
    private TeamScore teamData;

    private string title;
    /// <summary>
    /// Taken from the same object in Awake. When it is absent, updates skip the fade.
    /// </summary>
    private TweenAlpha Animation;

    public void Awake()
    {
        this.Animation = GetComponent<TweenAlpha>();
    }

    public void SetEnabled(bool enabled)
    {
        // NGUITools.SetActive toggles the object and its children. The Line sprite's enabled flag
        // is set to match, so it follows the row's visibility.
        NGUITools.SetActive(this.gameObject, enabled);

        if (this.Line != null)
        {
            this.Line.enabled = enabled;
        }
    }

    /// <summary>
    /// The first title is written at once. Later titles play the fade in reverse, if any, and are
    /// written when OnAlphaTweenComplete runs.
    /// </summary>
    public void SetTitle(string newTitle)
    {
        if (this.title == null)
        {
            this.title = newTitle;
            OnAlphaTweenComplete();
            return;
        }

        this.title = newTitle;

        if (this.Animation != null )
        {
            this.Animation.PlayReverse();
        }
        else
        {
            OnAlphaTweenComplete();
        }
    }

    /// <summary>
    /// The first data is shown at once. Later data is stored and written only when
    /// OnAlphaTweenComplete runs after the reversed fade, or at once when there is no fade.
    /// </summary>
    public void SetData(TeamScore data)
    {
        if (this.teamData == null)
        {
            this.teamData = data;
            OnAlphaTweenComplete();
            return;
        }

        this.teamData = data;
        if (this.Animation != null)
        {
            this.Animation.PlayReverse();
        }
        else
        {
            OnAlphaTweenComplete();
        }
    }

    /// <summary>
    /// Writes every label from teamData and title, then plays the fade forward. Each label is
    /// skipped when unassigned, and all team fields are skipped until data exists.
    /// </summary>
    public void OnAlphaTweenComplete()
    {        
         if (this.TeamName != null && this.teamData != null)
        {
            this.TeamName.text = this.teamData.TeamName.ToUpper();
        }

        if(this.TeamGamesPlayed != null && this.teamData != null)
        {
            this.TeamGamesPlayed.text = this.teamData.GamesPlayed. ToString().ToUpper();
        }

        if(this.TeamWins != null && this.teamData != null)
        {
            this.TeamWins.text = this.teamData.Wins.ToString().ToUpper();
        }

        if(this.TeamDraws != null && this.teamData != null)
        {
            this.TeamDraws.text = this.teamData.Draws.ToString().ToUpper();
        }

        if(this.TeamLosses != null && this.teamData != null)
        {
            this.TeamLosses.text = this.teamData.Losses.ToString().ToUpper();
        }

        if(this.TeamPoints != null && this.teamData != null)
        {
            this.TeamPoints.text = this.teamData.Points.ToString().ToUpper();
        }

        if (TeamLogo != null && this.teamData != null)
        {
            // The logo is looked up by the team's AssetName through the overlay stack's shared
            // loader, which receives the sprite field by reference.
            global::PELRILOR.Rugby.Menu.WidgetOverlayStack.GetInstance().LogoLoader.SetSprite(ref TeamLogo, this.teamData.AssetName);
        }

        if(this.Title != null)
        {
            this.Title.text = title;
        }

        if (this.Animation != null)
        {
            this.Animation.PlayForward();
        }        
    }
}
