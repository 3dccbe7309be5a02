/*
 * Stretches and turns an arrow to show a kick from a start point to an end point, scaling against
 * the original scale captured in Awake, which also hides the arrow.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay {

public class KickArrow : MonoBehaviour {
	float mDefaultScaleY;
    float mDefaultScaleZ;
	
	public void Awake() {
		mDefaultScaleY = this.transform.localScale.y;
		mDefaultScaleZ = this.transform.localScale.z;
		SetEnabled(false);
	}
	
	
	public void SetKickPosition(Vector3 startPosition, Vector3 endPosition, float height)
	{
		this.transform.position = startPosition;	
		Vector3 vecDistance	= endPosition - startPosition;
		float distance	= vecDistance.magnitude;
		this.transform.localScale = new Vector3 (this.transform.localScale.x, height * mDefaultScaleY, distance * mDefaultScaleZ);
		// Example: a vector of (3, 0, 4) gives a length of 5 and a yaw of about 36.9 degrees; the
		// sign of x picks the side of forward the arrow turns to.
		float theta		= Vector3.Angle (vecDistance, Vector3.forward) * Mathf.Sign(vecDistance.x);
		this.transform.rotation	= Quaternion.AngleAxis (theta, Vector3.up);
		this.SetEnabled (true);
	}
	
	public void SetEnabled(bool enabled)
	{
		NGUITools.SetActive (this.gameObject, enabled);
	}
	
	
}

}
