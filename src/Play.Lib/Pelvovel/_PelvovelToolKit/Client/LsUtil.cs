using UnityEngine;

// Camera, sound and layer helpers.
public class LsUtil
{
	static AudioSource audioSource;

	// Where the ray through the screen point meets the plane of the canvas.
	public static Vector3 CameraRayIntersectFromScreen(Camera inCamera, GameObject inCanvas, Vector3 inScreenPosition)
	{
		Ray ray = inCamera.ScreenPointToRay(inScreenPosition);
		return IntersectPlane(ray, inCanvas.transform.position, inCanvas.transform.forward);
	}

	public static Vector2 GetScreenFromWorld(Vector3 inPosition, Camera inCamera)
	{
		Vector3 screen = inCamera.WorldToScreenPoint(inPosition);
		return new Vector2(screen.x, screen.y);
	}

	// Where the ray through the screen point meets the plane z = 0 (callers set z themselves).
	public static Vector3 GetWorldFromScreen(Vector2 inPosition, Camera inCamera)
	{
		Ray ray = inCamera.ScreenPointToRay(new Vector3(inPosition.x, inPosition.y, 0));
		return IntersectPlane(ray, Vector3.zero, Vector3.forward);
	}

	// Plays the clip on one shared AudioSource.
	public static void PlaySound(AudioClip audioClip, float volume, float pitch)
	{
		if (!audioClip)
			return;
		if (!audioSource)
		{
			GameObject obj = new GameObject("LsUtil.PlaySound");
			Object.DontDestroyOnLoad(obj);
			audioSource = obj.AddComponent<AudioSource>();
			obj.AddComponent<N5SoundControl>(); // off with the game's effect sounds
		}
		audioSource.clip = audioClip;
		audioSource.volume = volume;
		audioSource.pitch = pitch;
		audioSource.Play();
	}

	public static void SetLayerReculsively(GameObject inObject, int inLayer)
	{
		inObject.layer = inLayer;
		Transform parent = inObject.transform;
		for (int i = 0; i < parent.childCount; i++)
			SetLayerReculsively(parent.GetChild(i).gameObject, inLayer);
	}

	static Vector3 IntersectPlane(Ray inRay, Vector3 inPoint, Vector3 inNormal)
	{
		float denom = Vector3.Dot(inRay.direction, inNormal);
		if (Mathf.Abs(denom) < 1e-6f)
			return inRay.origin;
		return inRay.origin + inRay.direction * (Vector3.Dot(inPoint - inRay.origin, inNormal) / denom);
	}
}
