using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UITexture))]
public class DownloadTexture : MonoBehaviour
{
	/// <summary>
	/// Only this component holds it, so OnDestroy frees it when non-null.
	/// </summary>
	Texture2D mTex;

	public string url = "http://www.yourwebsite.com/logo.png";

	IEnumerator Start ()
	{
		mTex = null;
		yield break;
	}

	void OnDestroy ()
	{
		// This isn't a problem for Unity, but could be a problem with the Flash player if loading textures from external servers
		if (mTex != null) Object.Destroy(mTex);
	}
}
