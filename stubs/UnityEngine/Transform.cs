// Stand-in for UnityEngine's Transform and RectTransform: the hierarchy with local and world position, rotation, scale.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Vector3 m_Pos, m_Scale = Vector3.one;
		internal Quaternion m_Rot = Quaternion.identity;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		public Transform parent { get { return m_Parent; } set { SetParent(value); } }
		public Transform root { get { return m_Parent is null ? this : m_Parent.root; } }
		public int childCount { get { return m_Children.Count; } }
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
		/// reports that the transform child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return m_Children[index]; }

		public Vector3 localPosition { get { return m_Pos; } set { m_Pos = value; } }
		public Quaternion localRotation { get { return m_Rot; } set { m_Rot = value; } }
		public Vector3 localScale { get { return m_Scale; } set { m_Scale = value; } }

		public Vector3 position
		{
			get { return m_Parent is null ? m_Pos : m_Parent.TransformPoint(m_Pos); }
			set { m_Pos = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent is null ? m_Rot : m_Parent.rotation * m_Rot; }
			set { m_Rot = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 lossyScale { get { return m_Parent is null ? m_Scale : Vector3.Scale(m_Parent.lossyScale, m_Scale); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		/// <summary>
		/// This is internal here, though Unity's TransformPoint is public and also has an x, y, z
		/// overload.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 p)
		{
			p = m_Pos + m_Rot * Vector3.Scale(m_Scale, p);
			return m_Parent is null ? p : m_Parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (!(m_Parent is null))
				p = m_Parent.InverseTransformPoint(p);
			return Vector3.Scale(Quaternion.Inverse(m_Rot) * (p - m_Pos), Inverse(m_Scale));
		}

		static Vector3 Inverse(Vector3 s) { return new Vector3(s.x == 0f ? 0f : 1f / s.x, s.y == 0f ? 0f : 1f / s.y, s.z == 0f ? 0f : 1f / s.z); }

		/// <summary>
		/// Only the float overload exists; Unity also has TransformDirection(Vector3).
		/// </summary>
		public Vector3 TransformDirection(float x, float y, float z) { return rotation * new Vector3(x, y, z); }

		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-10f)
				rotation = Quaternion.LookRotation(d, worldUp);
		}

		// a path of child names separated by '/'
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.m_Children.Find(c => c.name == part);
				if (t is null)
					return null;
			}
			return t;
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (!(m_Parent is null))
				m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (!(p is null))
				p.m_Children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				m_Scale = p is null ? scale : Vector3.Scale(scale, Inverse(p.lossyScale));
			}
			StandIn.Sync(gameObject);
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta;

		// centred anchors: the anchored position is the local one
		public Vector2 anchoredPosition
		{
			get { return m_Pos; }
			set { m_Pos = new Vector3(value.x, value.y, m_Pos.z); }
		}
	}
}
