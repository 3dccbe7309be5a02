/*
 * Drives the on-screen kick meter: a power bar whose colour and size follow the power, percentage
 * labels, a distance-to-goal label and a line drawn once per kick to show the result.
 * SetEnabled(true) activates the object, moves it to the anchor for the side set by SetSide and
 * arms the line; OnKickMeterDone then draws the line through CalculateLine, which samples
 * PointOnCurve. Disabling only clears a flag, and Update switches the GameObject off on the next
 * frame it runs.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay {
public class KickMeter : MonoBehaviour {
	float mCurrentPower = 0;

	float mKickDistanceToGoal=0;
	
	private const float POWER_BAR_ALPHA = 0.352f;
    private bool mEnabled = false;

    public UILabel distanceToGoal;
    public UILabel[] kickPowerPercentage;
    public UITexture kickMeterPowerBar;
    public GameObject KickMechanic;

	public LineRenderer line;
	private bool mCalculateLine = false;
	private PELRILOR.Rugby.Menu.GameHudViewController.Side kickMeterSide;
	const float LineScale = 300f;
	const float lineDeflection = 100f;
	Vector3 lineBottom = new Vector3(1f, -1f*LineScale, -5f);
	Vector3 lineTop = new Vector3(1f, 1f*LineScale, -5f);
    /// <summary>
    /// Places the first Catmull-Rom control point 1800 units below lineBottom, which shapes how the
    /// curve leaves its base.
    /// </summary>
    const float bottomSplineOffset = -6f * LineScale;

	/// <summary>
	/// Start and end colour of the power bar as 0-255 components, blended by power in
	/// SetKickPowerPercentage.
	/// </summary>
	public int mInitialRedValue;
	public int mInitialGreenValue;
	public int mInitialBlueValue;
	public int mEndRedValue;
	public int mEndGreenValue;
	public int mEndBlueValue;

    private Vector3 leftOffset = new Vector3(-200f, 228f, 1f);
    private Vector3 rightOffset = new Vector3(200f, 228f, 1f);

	public float mLineWidth = 0.005f;
	public int mLinePrecision = 50;	

	public GameObject analogAnimation;
    public GameObject analogAnimationPositionLeft;
    public GameObject analogAnimationPositionRight;

    [SerializeField]
    private GameObject leftAnchor;
    [SerializeField]
    private GameObject rightAnchor;
    [SerializeField]
    private GameObject PercentBackingLeft;
    [SerializeField]
    private GameObject PercentBackingRight;

    /// <summary>
    /// SetKickerAccuracy maps accuracy 40..100 onto 0.7..1.0 of the mechanic's original horizontal
    /// scale.
    /// </summary>
    private int KickAccuracyMin = 40;
    private int KickAccuracyMax = 100;
    private float KickAccuracyScaleMin = 0.7f;
    private float KickAccuracyScaleMax = 1.0f;
    private Vector3 prefabLocalScale = Vector3.one;

	void Start () {
        if (KickMechanic != null)
        {
            // The original scale is captured here; if SetKickerAccuracy runs before Start, it
            // scales against Vector3.one.
            prefabLocalScale = KickMechanic.transform.localScale;
        }

        line.renderer.enabled = false;
		SetEnabled (false);
	}

    /// <summary>
    /// Reparents the mechanic under the left or right anchor at the matching offset; any other side
    /// value leaves it where it is.
    /// </summary>
    private void UpdatePosition()
    {
        if (kickMeterSide == PELRILOR.Rugby.Menu.GameHudViewController.Side.RIGHT)
        {
            KickMechanic.transform.parent = rightAnchor.transform;
            KickMechanic.transform.localPosition = rightOffset;
        }
        else if (kickMeterSide == PELRILOR.Rugby.Menu.GameHudViewController.Side.LEFT)
        {
            KickMechanic.transform.parent = leftAnchor.transform;
            KickMechanic.transform.localPosition = leftOffset;
        }
    }

    public void SetKickPowerPercentage(float power)
    {
        // Only the upper bound is clamped; a power below zero passes through unchanged.
        if (power > 1.0f)
            power = 1.0f;

        for (int i = 0; i < kickPowerPercentage.Length; i++)
        {
            if (kickPowerPercentage[i] != null)
            {
                kickPowerPercentage[i].text = ((100.0f * power).ToString("##")) + "%";
            }
        }

        float initRed = (float)mInitialRedValue / 255.0f;
        float initGreen = (float)mInitialGreenValue / 255.0f;
        float initBlue = (float)mInitialBlueValue / 255.0f;
        float endRed = (float)mEndRedValue / 255.0f;
        float endGreen = (float)mEndGreenValue / 255.0f;
        float endBlue = (float)mEndBlueValue / 255.0f;

        // Example: power 0.5 blends the colour halfway from start to end and scales the bar to 0.5
        // on every axis.
        float currentRed = initRed + (power * (endRed - initRed));
        float currentGreen = initGreen + (power * (endGreen - initGreen));
        float currentBlue = initBlue + (power * (endBlue - initBlue));

        kickMeterPowerBar.color = new Color(currentRed, currentGreen, currentBlue, POWER_BAR_ALPHA);
        kickMeterPowerBar.transform.localScale = new Vector3(power, power, power);

    }

    public void OnKickMeterDone(float x, float y)
	{
		// The line is drawn once per enable, because CalculateLine clears mCalculateLine and only
		// SetEnabled(true) sets it again; x is mirrored before use.
		if(mCalculateLine == true)
		{
			CalculateLine(-x, y);
			line.renderer.enabled = true;
		}
	}
	
	public void Update()
    {
        // SetEnabled(false) only clears mEnabled, so the GameObject is switched off here instead.
        if (mEnabled == false)
            this.gameObject.SetActive(mEnabled);
	}
	
	/// <summary>
	/// Example: position 0.5 and topY 1 give a top at (51, 300, -5), control points (1, -2100, -5)
	/// and (101, 300, -5), and a curve from lineBottom up to that top.
	/// </summary>
	void CalculateLine(float position, float topY)
	{
		mCalculateLine = false;
		line.SetWidth(mLineWidth, mLineWidth);
		
        lineTop.y = topY*LineScale;
		Vector3 lineTopPosition = lineTop + new Vector3(lineDeflection*position, 0, 0);
		
		// A zero position draws a straight two-point line; any other value samples a curve that
		// bends toward the side given by its sign.
		if(position != 0)
		{
			line.SetVertexCount(mLinePrecision);
            Vector3 middlePoint1 = new Vector3 (lineBottom.x, lineBottom.y + bottomSplineOffset, lineBottom.z);
			Vector3 middlePoint2 = new Vector3 (lineBottom.x + Mathf.Sign(position)* lineDeflection, lineTop.y, lineTop.z);			
			for(int i=0; i < mLinePrecision; ++i)
			{
				Vector3 currentPoint;

				// t runs from 0 to 1 inclusive, so the first sample is lineBottom and the last is
				// lineTopPosition.
				currentPoint = PointOnCurve(middlePoint1, lineBottom, lineTopPosition, middlePoint2, i/(float)(mLinePrecision-1));
				
				// PointOnCurve leaves z at 0, so the line's depth is restored here.
				currentPoint.z = lineBottom.z;
				
				line.SetPosition(i, currentPoint);
			}
		}
		else
		{
			line.SetVertexCount(2);
			line.SetPosition(0, lineBottom);
			line.SetPosition(1, lineTopPosition);
		}
	}
	
	/// <summary>
	/// Evaluates one Catmull-Rom segment that runs from p1 at t=0 to p2 at t=1, with p0 and p3
	/// shaping its tangents; only x and y are computed.
	/// </summary>
	public Vector3 PointOnCurve(Vector3 p0,Vector3 p1,Vector3 p2,Vector3 p3,float t)
	{
		Vector3 p = new Vector3();
		float t2 = t*t;
		float t3 = t2*t;
		
		p.x = 0.5f * ( ( 2.0f * p1.x ) +
					  ( -p0.x + p2.x ) * t +
					  ( 2.0f * p0.x - 5.0f * p1.x + 4 * p2.x - p3.x ) * t2 +
					  ( -p0.x + 3.0f * p1.x - 3.0f * p2.x + p3.x ) * t3 );
		
		p.y = 0.5f * ( ( 2.0f * p1.y ) +
					  ( -p0.y + p2.y ) * t +
					  ( 2.0f * p0.y - 5.0f * p1.y + 4 * p2.y - p3.y ) * t2 +
					  ( -p0.y + 3.0f * p1.y - 3.0f * p2.y + p3.y ) * t3 );
		
		return p;
	}
	
	public void SetKickDistanceToGoal(float distance)
	{
		// The distance is truncated, not rounded: 23.7 shows as 23 followed by the localized unit
		// text.
		if(distanceToGoal)
			distanceToGoal.text = (int)distance + LocalizedTextObject.GetLocalizedText("STR_M");			
	}

    public void SetKickerAccuracy(float accuracy)
    {
        // Example: accuracy 70 gives range01 0.5 and scale 0.85.
        accuracy = Mathf.Clamp(accuracy, KickAccuracyMin, KickAccuracyMax);
        float range01 = (accuracy - KickAccuracyMin) / (KickAccuracyMax - KickAccuracyMin);
        float scale = KickAccuracyScaleMin + (range01 * (KickAccuracyScaleMax - KickAccuracyScaleMin));
        KickMechanic.transform.localScale = new Vector3(prefabLocalScale.x * scale, 
                                                        prefabLocalScale.y, 
                                                        prefabLocalScale.z);
    }
    
    public void SetEnabled(bool enabled)
    {

        // Acts only when the state changes, so repeated calls do nothing; either direction resets
        // the power display to zero.
        if (mEnabled != enabled)
        {

            mEnabled = enabled;

            if (enabled)
            {
                NGUITools.SetActive(this.gameObject, enabled);
                if (kickMeterPowerBar)
                {
                    kickMeterPowerBar.enabled = true;
                }

                UpdatePosition();

                mCalculateLine = true;

                line.renderer.enabled = false;
                
            }

            SetKickPowerPercentage(0);

        }
    }
    
    /// <summary>
    /// The percentage backing and analog animation go opposite the meter side: LEFT shows the right
    /// backing and uses the right animation position.
    /// </summary>
    public void SetSide(PELRILOR.Rugby.Menu.GameHudViewController.Side side)
    {
        kickMeterSide = side;
        if (side == PELRILOR.Rugby.Menu.GameHudViewController.Side.LEFT)
        {
            if (PercentBackingLeft != null)
            {
                PercentBackingLeft.SetActive(false);
            }

            if (PercentBackingRight != null)
            {
                PercentBackingRight.SetActive(true);
            }
            analogAnimation.transform.localPosition = analogAnimationPositionRight.transform.localPosition;
        }
        else
        {
            if (PercentBackingLeft != null)
            {
                PercentBackingLeft.SetActive(true);
            }

            if (PercentBackingRight != null)
            {
                PercentBackingRight.SetActive(false);
            }
            analogAnimation.transform.localPosition = analogAnimationPositionLeft.transform.localPosition;
        }

        UpdatePosition();
    }
 }
}
