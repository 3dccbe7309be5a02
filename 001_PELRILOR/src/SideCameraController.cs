/*
 * Each LateUpdate, keeps its own height, sits distance units toward negative x from target, and
 * faces it.
 */
using UnityEngine;

public class SideCameraController : MonoBehaviour
{
	public Transform target;
	public float distance = 5.0f;

	void Awake()
	{

	}

	void LateUpdate() {
		transform.position = new Vector3 (target.position.x - distance, transform.position.y, target.position.z);
		transform.LookAt (target);
	}
}
