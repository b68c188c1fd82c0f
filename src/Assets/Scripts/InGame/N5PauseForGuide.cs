/*
 * Stops game time while enabled, and on disable restores the saved time scale, raised to at least
 * 1.
 */
using UnityEngine;

public class N5PauseForGuide : MonoBehaviour
{
	private float							oldTimeScale				= 1.0f;
	
	void OnEnable() 
	{
		oldTimeScale = Time.timeScale;
		Time.timeScale = 0.0f;
	}

	void OnDisable() 
	{
		Time.timeScale = (oldTimeScale < 1.0f) ? 1.0f : oldTimeScale;
	}
}
