using UnityEngine;

public class AdBoardColliderCreatorUtility : MonoBehaviour
{
	/// <summary>
	/// The collider object to clone.
	/// </summary>
	public GameObject colliderObjectToClone;

	[ContextMenu("Config Colliders")]
	/// <summary>
	/// Determines whether this instance config colliders on advertiser sponsors element.
	/// </summary>
	public void ConfigColliders()
	{
		if (!this.colliderObjectToClone)
		{
			Debug.LogError("Set colliderObjectToClone");
			return;
		}
		foreach (Transform childAd in this.transform)
		{
			// Only the first collider found under each board is checked and replaced; any others
			// stay.
			Collider col = childAd.GetComponentInChildren<Collider>();
			if (col)
			{
				GameObject colGameObejct = col.gameObject;
				if (colGameObejct == this.colliderObjectToClone)
				{
					// Already config the collider for this advertiser board (could happen after data reload)
					// Skip collider creation
					continue;
				}
				// Clear all the previous physics settings and collider
				if (Application.isPlaying)
				{
					// Destroy is deferred to the end of the frame and is for play mode only; edit
					// mode needs DestroyImmediate.
					Destroy(colGameObejct);
				}
				else
				{
					DestroyImmediate(colGameObejct);
				}
			}
			GameObject newCollider = Instantiate(this.colliderObjectToClone) as GameObject;
			// Keeps the template's name instead of the "(Clone)" suffix that Instantiate adds.
			newCollider.name = colliderObjectToClone.name;
			newCollider.transform.parent = childAd;
			// The local transform is copied after parenting, so each clone sits on its board as
			// the template sits under its own parent.
			newCollider.transform.localPosition = colliderObjectToClone.transform.localPosition;
			newCollider.transform.localRotation = colliderObjectToClone.transform.localRotation;
			newCollider.transform.localScale = colliderObjectToClone.transform.localScale;
		}
	}
}
