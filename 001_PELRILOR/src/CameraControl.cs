using UnityEngine;

/// <summary>
/// Orbit camera for the tool scenes (the tackle editor): dragging with the right mouse button held
/// turns the camera around Pivot, about the vertical axis. A tool turns this off while its
/// on-screen placement must stay lined up with the view.
/// </summary>
public class CameraControl : MonoBehaviour
{
	public Vector3 Pivot = Vector3.zero;
	public float DegreesPerPixel = 0.25f;

	private bool rotationEnabled = true;
	private Vector3 lastMousePosition;

	public void EnableRotation()
	{
		rotationEnabled = true;
	}

	public void DisableRotation()
	{
		rotationEnabled = false;
	}

	private void Update()
	{
		Vector3 mousePosition = Input.mousePosition;
		// The frame the button goes down only records where the drag starts.
		if (rotationEnabled && Input.GetMouseButton(1) && !Input.GetMouseButtonDown(1))
		{
			Quaternion turn = Quaternion.AngleAxis((mousePosition.x - lastMousePosition.x) * DegreesPerPixel, Vector3.up);
			transform.position = Pivot + turn * (transform.position - Pivot);
			transform.rotation = turn * transform.rotation;
		}
		lastMousePosition = mousePosition;
	}
}
