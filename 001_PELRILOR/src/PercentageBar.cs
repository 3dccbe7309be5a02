/*
 * Draws a fill level between 0 and 1 by setting foreground sprite widths as a fraction of a
 * reference width and, if a label is set, showing the whole-number percentage. The reference width
 * comes from the first background sprite, or from a child sprite named Background, and is read on
 * the first Percentage set; Awake may also read it earlier. Without an explicit foreground list,
 * children named foreground are used instead. The remaining methods recolor, show or hide the
 * sprites.
 */
using UnityEngine;

public class PercentageBar : MonoBehaviour
{
    const float ONE_HUNDRED = 100.0f;

	public UISprite[] BackgroundSprites;
	public UISprite[] ForegroundSprites;
    public UISprite[] ArrowSprites;
	public UILabel PercentageText;
    public UILabel PercentSign;
	public UIWidget.Pivot Pivot;
	
	private float percentage;
	private float width;
    /// <summary>
    /// Once set, the reference width is never read again, so later size changes to the background
    /// are not reflected.
    /// </summary>
    private bool widthSet = false;
	private float foregroundWidth;
	private bool foregroundWidthSet = false;

	public float Percentage
	{
		get { return percentage; }
		set
		{
			percentage = value;

			UISprite[] sprites = GetComponentsInChildren<UISprite>();

			if( !widthSet )
			{
				if( BackgroundSprites.Length > 0 )
				{
					width = BackgroundSprites[0].width;
                    widthSet = true;
				}
				else
				{
					// The loop does not stop at the first match, so with several Background
					// children the last one's width is used.
					for( int i = 0; i < sprites.Length; i++ )
					{
						if( sprites[i].name == "Background" )
						{
							width = sprites[i].width;
	                        widthSet = true;
						}
					}
				}
			}
	
			if( ForegroundSprites.Length > 0 )
			{
				for( int i = 0; i < ForegroundSprites.Length; i++ )
				{
					ForegroundSprites[ i ].pivot = Pivot;
					// With a reference width of 200 and a percentage of 0.25, the fill is 50
					// pixels; the int cast drops any fraction.
					ForegroundSprites[ i ].width = (int)(percentage * width);
				}
			}
			else
			{
				// Without assigned foreground sprites, child sprites named "foreground" are scaled
				// relative to the foreground width captured on the first set.
				for( int i = 0; i < sprites.Length; i++ )
				{
					if( sprites[i].name == "foreground" )
					{
						if( !foregroundWidthSet )
						{
							// Only the first foreground child's width is captured, and it serves
							// as the full width for every foreground child.
							foregroundWidth = sprites[i].width;
							foregroundWidthSet = true;
						}
						sprites[i].width = (int)(percentage * foregroundWidth);
					}
				}
			}

			if( PercentageText != null )
			{
				PercentageText.pivot = Pivot;
				// The value is truncated, not rounded, so 0.999 shows as 99.
				PercentageText.text = ((int)(ONE_HUNDRED * percentage)).ToString();
			}
		}
	}

	public void Awake()
	{
		if( !widthSet && BackgroundSprites.Length > 0 )
		{
			width = BackgroundSprites[ 0 ].width;
		}
	}

	public void SetForeGroundColor( Color color )
	{
		for( int i = 0; i < ForegroundSprites.Length; i++ )
		{
			ForegroundSprites[ i ].color = color;
		}
	}

	public void SetBackgroundColor( Color color )
	{
		for( int i = 0; i < BackgroundSprites.Length; i++ )
		{
			BackgroundSprites[ i ].color = color;
		}
	}

    /// <summary>
    /// Toggles only the sprite and label components. Arrows are handled separately by EnableArrows,
    /// which toggles their game objects.
    /// </summary>
    public void SetEnabled( bool enabled )
    {
        for( int i = 0; i < BackgroundSprites.Length; i++ )
        {
            BackgroundSprites[ i ].enabled = enabled;
        }

        for( int i = 0; i < ForegroundSprites.Length; i++ )
        {
            ForegroundSprites[ i ].enabled = enabled;
        }

        if( PercentageText != null )
        {
            PercentageText.enabled = enabled;
        }

        if( PercentSign != null )
        {
            PercentSign.enabled = enabled;
        }
    }
    
    public void EnableArrows( bool enabled )
    {
        for( int i = 0; i < ArrowSprites.Length; i++ )
        {
            ArrowSprites[i].transform.gameObject.SetActive( enabled );
        }
    }
}
