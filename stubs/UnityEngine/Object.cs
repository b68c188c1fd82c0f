// Stand-in for UnityEngine's Object: a name, reads as null once destroyed; Instantiate copies, Destroy at frame end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int serial;
		internal int m_Id = ++serial; // creation order
		internal bool m_Dead;
		string m_Name;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		internal static int Serial { get { return serial; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_Dead; }

		public static bool operator ==(Object a, Object b)
		{
			bool la = a, lb = b;
			return la && lb ? ReferenceEquals(a, b) : la == lb;
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		// destroyed at the end of the frame
		public static void Destroy(Object obj)
		{
			if (obj)
				StandIn.doomed.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			// Any object is marked here, nested or not, while Unity keeps only root objects and
			// logs a warning for others.
			if (g)
				g.m_Keep = true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject g in StandIn.objects)
				if (!g.m_Dead && !g.m_Asset && g.activeInHierarchy)
					foreach (Component c in g.comps)
						if (type.IsInstanceOfType(c))
							found.Add(c);
			Object[] array = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(array);
			return array;
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

		public static T Instantiate<T>(T original) where T : Object { return Clone(original, false, Vector3.zero, Quaternion.identity); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Clone(original, true, position, rotation); }

		static T Clone<T>(T original, bool place, Vector3 position, Quaternion rotation) where T : Object
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src is null)
			{
				// Other objects are copied shallowly here, so arrays and lists stay shared with
				// the original and the name gets no "(Clone)", while Unity copies their serialized
				// data and renames the copy.
				Object o = (Object)original.MemberwiseClone();
				o.m_Id = ++serial;
				return (T)o;
			}
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(src, map);
			foreach (var pair in map)
				if (pair.Key is Component c)
					CopyFields(c, (Component)pair.Value, map);
			copy.name = src.name + "(Clone)";
			if (place)
			{
				copy.transform.position = position;
				copy.transform.rotation = rotation;
			}
			StandIn.Sync(copy);
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject s, Dictionary<Object, Object> map)
		{
			var g = new GameObject(s.name) { layer = s.layer, isStatic = s.isStatic, tag = s.tag, m_Active = s.m_Active };
			map[s] = g;
			for (int i = 0; i < s.comps.Count; i++)
				map[s.comps[i]] = i == 0 && !(s.comps[0] is RectTransform) ? g.transform : g.Add(s.comps[i].GetType());
			Transform t = g.transform, st = s.transform;
			t.m_Pos = st.m_Pos;
			t.m_Rot = st.m_Rot;
			t.m_Scale = st.m_Scale;
			foreach (Transform child in st.m_Children)
			{
				Transform ct = CopyTree(child.gameObject, map).transform;
				ct.m_Parent = t;
				t.m_Children.Add(ct);
			}
			return g;
		}

		static readonly Type[] core = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		// Unity copies serialized fields: public ones of the game's classes, all of the engine's own
		static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
		{
			if (s is Behaviour b)
				((Behaviour)d).m_Enabled = b.m_Enabled;
			for (Type t = s.GetType(); Array.IndexOf(core, t) < 0; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Unity also copies private fields marked SerializeField and the contents of
					// [Serializable] class instances, but this stub leaves both at the copy's own
					// values.
					if (!(f.IsPublic || t.Assembly == typeof(Object).Assembly) || f.IsInitOnly)
						continue;
					object v = f.GetValue(s);
					if (v is Object o)
						v = Remap(o, map);
					else if (v is Array a)
					{
						Array na = (Array)a.Clone();
						for (int i = 0; i < na.Length; i++)
							if (na.GetValue(i) is Object e)
								na.SetValue(Remap(e, map), i);
						v = na;
					}
					else if (v is IList l && v.GetType().IsGenericType)
					{
						var nl = (IList)Activator.CreateInstance(v.GetType());
						foreach (object e in l)
							nl.Add(e is Object eo ? Remap(eo, map) : e);
						v = nl;
					}
					else if (v != null && !(v is string) && !v.GetType().IsValueType)
						continue; // not serialized: the copy keeps its own
					f.SetValue(d, v);
				}
		}

		static Object Remap(Object o, Dictionary<Object, Object> map) { return map.TryGetValue(o, out Object c) ? c : o; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}
}
