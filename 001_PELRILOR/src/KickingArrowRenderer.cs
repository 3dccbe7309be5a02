using UnityEngine;

/// <summary>
/// Runs in edit mode too. The plane's visibility follows show every frame, including in the editor.
/// </summary>
[ExecuteInEditMode]
public class KickingArrowRenderer : MonoBehaviour {
	public bool show = false;
	public Vector3 position;
	public Vector3 target;

	[SerializeField]
	GameObject plane;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		plane.renderer.enabled = show;
		if (show) {
			transform.LookAt(target);
			transform.position = position;
		}
	}

}
