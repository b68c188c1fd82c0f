// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour: messages found by name, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		internal virtual void Sync() { }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				Sync();
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Live, m_Started;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return StandIn.Run(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			if (Find(GetType(), methodName) == null)
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return StandIn.Run(this, Message(methodName, value) as IEnumerator, methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (!(routine is null) && routine.owner == this)
				routine.done = true;
		}

		public void StopCoroutine(string methodName) { StandIn.Stop(this, methodName); }
		public void StopAllCoroutines() { StandIn.Stop(this, null); }

		// Awake when first active, OnEnable/OnDisable as active-and-enabled changes
		internal override void Sync()
		{
			if (m_Dead || StandIn.building || m_GameObject.m_Asset)
				return;
			if (!m_GameObject.activeInHierarchy)
				StandIn.Stop(this, null);
			if (!m_Awoken)
			{
				if (!m_GameObject.activeInHierarchy)
					return;
				m_Awoken = true;
				Message("Awake");
			}
			bool live = !m_Dead && m_Enabled && m_GameObject.activeInHierarchy;
			if (live == m_Live)
				return;
			m_Live = live;
			Message(live ? "OnEnable" : "OnDisable");
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		// the most derived method of that name taking at most one argument, any access level
		internal static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m))
				return m;
			for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo k in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (k.Name == name && k.GetParameters().Length <= 1)
					{
						m = k;
						break;
					}
			return methods[(type, name)] = m;
		}

		internal object Message(string name, object arg = null)
		{
			MethodInfo m = Find(GetType(), name);
			if (m == null)
				return null;
			try
			{
				return m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (Exception e)
			{
				Debug.LogError((e as TargetInvocationException)?.InnerException ?? e);
				return null;
			}
		}
	}
}
