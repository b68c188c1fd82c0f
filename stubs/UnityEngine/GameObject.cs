// Stand-in for UnityEngine's GameObject: a named node with a Transform and components, active or not.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>(); // [0] is the Transform
		internal bool m_Active = true, m_Asset, m_Keep;
		public int layer;
		public bool isStatic;
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			Add(typeof(Transform));
			StandIn.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)comps[0]; } }
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy
		{
			get
			{
				Transform p = transform.m_Parent;
				return m_Active && (p is null || p.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if (m_Active == value)
				return;
			m_Active = value;
			StandIn.Sync(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = Add(type);
			c.Sync();
			return c;
		}

		// attaches without messages; a RectTransform replaces the Transform
		internal Component Add(Type type)
		{
			if (comps.Count > 0 && typeof(Transform).IsAssignableFrom(type))
			{
				Transform old = transform;
				if (type != typeof(RectTransform) || old is RectTransform)
					return old;
				var rt = new RectTransform { m_GameObject = this, m_Pos = old.m_Pos, m_Rot = old.m_Rot, m_Scale = old.m_Scale, m_Parent = old.m_Parent };
				rt.m_Children.AddRange(old.m_Children);
				foreach (Transform child in rt.m_Children)
					child.m_Parent = rt;
				if (!(old.m_Parent is null))
					old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
				comps[0] = rt;
				old.m_Dead = true;
				return rt;
			}
			// Only the RectTransform is added for a Graphic here, while Unity also adds the
			// CanvasRenderer that Graphic requires.
			if (typeof(UI.Graphic).IsAssignableFrom(type))
				Add(typeof(RectTransform));
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			comps.Add(c);
			if (c is MonoBehaviour mb)
				StandIn.behaviours.Add(mb);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in comps)
				if (c is T t)
					return t;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in comps)
				if (c is T t)
					list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in comps)
				if (c is T t)
					list.Add(t);
			foreach (Transform child in transform.m_Children)
				child.gameObject.Collect(list, includeInactive);
		}

		// calls the method of that name on every behaviour, with the value if it takes one
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy)
				return;
			foreach (Component c in comps.ToArray())
				if (c is MonoBehaviour mb)
					mb.Message(methodName, value);
		}
	}
}
