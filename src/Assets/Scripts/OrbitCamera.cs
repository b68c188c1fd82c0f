using UnityEngine;

// Main camera: orbits the target, pitched _y degrees and _distance away (the zoom).
public class OrbitCamera : MonoBehaviour
{
	public Transform target;	// none: the world origin

	public float _distance = 200;
	public float _y = 30;

	// the dead camera action flies the camera itself
	public bool pauseUpdate;

	public float GetZoom()
	{
		return _distance;
	}

	public void SetZoom(float inZoom)
	{
		_distance = inZoom;
	}

	void LateUpdate()
	{
		if (pauseUpdate)
			return;

		Vector3 center = target ? target.position : Vector3.zero;
		transform.rotation = Quaternion.Euler(_y, 0, 0);
		transform.position = center - transform.forward * _distance;
	}
}
