// Stand-in for UnityEngine's Camera: a pinhole projection from its transform and fieldOfView onto the Screen.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public int cullingMask = -1;

		// The first enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
						return c;
				return null;
			}
		}

		// Pixels per unit of depth.
		float Focal()
		{
			return Screen.height * 0.5f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float f = Focal() / (Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z);
			return new Vector3(Screen.width * 0.5f + l.x * f, Screen.height * 0.5f + l.y * f, l.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float f = Focal();
			Vector3 d = new Vector3((position.x - Screen.width * 0.5f) / f, (position.y - Screen.height * 0.5f) / f, 1f);
			return new Ray(transform.position, transform.rotation * d);
		}
	}
}
