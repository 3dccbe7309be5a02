/*
 * Shows one team row for ScrollingList, with a name label, a rating label, a normal and a
 * highlighted background, and a user-player marker. InstanceID ties the row to a team's
 * mInstanceID, which is how the list finds rows to keep, add or destroy. OnHover swaps the two
 * backgrounds, and SetPlayer toggles the marker.
 */
using UnityEngine;

public class ScrollingListItem : MonoBehaviour
{
    public UISprite baseImage;
    public UISprite rolloverImage;
    public UISprite userPlayerImage;

    public UILabel TeamName;
    public UILabel TeamRating;

    private bool mUserRollOver = false;

    public int mItemID;
    public string mTextLabel;
    public int mRating;

    /// <summary>
    /// Setting the text also parents the name label under this item so it moves with the row.
    /// </summary>
    public string Text
    {
        get { return mTextLabel; }
        set
        {
            mTextLabel = value;
            if ( TeamName != null )
            {
                TeamName.text = value;
                TeamName.transform.parent = transform;
            }
        }
    }

    /// <summary>
    /// Stores the rating, shows it as text, and parents the rating label under this item.
    /// </summary>
    public int Rating
    {
        get { return mRating; }
        set
        {
            mRating = value;
            if ( TeamRating != null )
            {
                TeamRating.text = value.ToString();
                TeamRating.transform.parent = transform;
            }
        }
    }

    public int InstanceID
    {
        get { return mItemID; }
        set { mItemID = value; }
    }
    
    /// <summary>
    /// Syncs both backgrounds with the stored hover state, which may have been set before Start
    /// ran, and hides the user marker until SetPlayer is called.
    /// </summary>
    public void Start()
    {
        if ( rolloverImage != null )
        {
            rolloverImage.enabled = mUserRollOver;
        }

        if ( baseImage != null )
        {
            baseImage.enabled = !mUserRollOver;
        }

        if ( userPlayerImage != null )
        {
            userPlayerImage.enabled = false;
        }

    }

    /// <summary>
    /// Exactly one of the two backgrounds is visible, chosen by the hover flag.
    /// </summary>
    public void OnHover( bool hover )
    {
        mUserRollOver = hover;

        if ( baseImage != null )
        {
            baseImage.enabled = !hover;
        }

        if ( rolloverImage != null )
        {
            rolloverImage.enabled = hover;
        }
    }

    public void SetPlayer( bool isUserPlayer )
    {
        if ( userPlayerImage != null )
        {
            userPlayerImage.enabled = isUserPlayer;
        }
    }
}
