using UnityEngine;

// Flies its object straight on at a speed (the tutorial's arrows).
public class MoveObject : MonoBehaviour
{
	Vector3 velocity;

	public void SetVelocity(float inSpeed, Vector3 inEulerAngles)
	{
		// Local forward axis turned by the Euler angles and scaled by speed, in units per second.
		velocity = Quaternion.Euler(inEulerAngles) * Vector3.forward * inSpeed;
	}

	void Update()
	{
		transform.position += velocity * Time.deltaTime;
	}
}
