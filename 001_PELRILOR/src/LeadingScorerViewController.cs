/*
 * Shows one leading-scorer row (rank, points, player name, team logo and a title) and cross-fades
 * it with an optional TweenAlpha on the same object. SetData and SetTitle store the new value. The
 * first value is written at once; later ones start a reversed fade and are written when
 * OnAlphaTweenComplete runs, which then fades the row back in. Without a TweenAlpha, every change
 * is written immediately.
 */
using UnityEngine;

/// <summary>
/// Plain data for one row. Rank and points are shown as integers, and TeamName is the key passed to
/// the logo loader.
/// </summary>
public class LeadingScorerData
{
    public string playerName;
    public string TeamName;
    public int points;
    public int rank;
}

public class LeadingScorerViewController : MonoBehaviour {

    [SerializeField]
    private UISprite Line;

    [SerializeField]
    private UISprite TeamLogo;

    [SerializeField]
    private UILabel PlayerName;

    [SerializeField]
    private UILabel Points;

    [SerializeField]
    private UILabel Position;

    [SerializeField]
    private UILabel Title;

    private LeadingScorerData scorerData;
    private string title;
    /// <summary>
    /// Fetched in Awake. It is null when the object has no TweenAlpha, which makes every update
    /// immediate.
    /// </summary>
    private TweenAlpha Animation;

    public void Awake()
    {
        this.Animation = GetComponent<TweenAlpha>();
    }

    public void SetEnabled(bool enabled)
    {
        NGUITools.SetActive(this.gameObject, enabled);

        if (this.Line != null)
        {
            this.Line.enabled = enabled;
        }
    }

    public void SetTitle(string newTitle)
    {
        // A null title marks the first call, so passing a null newTitle makes the next call count
        // as the first again.
        if (this.title == null)
        {
            this.title = newTitle;
            OnAlphaTweenComplete();
            return;
        }        

        this.title = newTitle;
        if (this.Animation != null)
        {
            this.Animation.PlayReverse();
        }
        else
        {
            OnAlphaTweenComplete();
        }
    }

    public void SetData(LeadingScorerData data)
    {
        if (this.scorerData == null)
        {
            this.scorerData = data;
            OnAlphaTweenComplete();
            return;
        }        

        this.scorerData = data;            
        if (this.Animation != null)
        {
            this.Animation.PlayReverse();
        }
        else
        {
            OnAlphaTweenComplete();
        }
    }

    public void OnAlphaTweenComplete()
    {
        if (this.Position != null && this.scorerData != null)
        {
            this.Position.text = this.scorerData.rank.ToString().ToUpper();
        }

        if (this.Points != null && this.scorerData != null)
        {
            this.Points.text = this.scorerData.points.ToString().ToUpper();
        }

        if (this.PlayerName != null && this.scorerData != null)
        {
            this.PlayerName.text = this.scorerData.playerName.ToString().ToUpper();
        }

        if (TeamLogo != null && this.scorerData != null)
        {
            global::PELRILOR.Rugby.Menu.WidgetOverlayStack.GetInstance().LogoLoader.SetSprite(ref TeamLogo, this.scorerData.TeamName);
        }

        if (this.Title != null)
        {
            this.Title.text = title;
        }

        if (this.Animation != null)
        {
            this.Animation.PlayForward();
        }
    }
}
