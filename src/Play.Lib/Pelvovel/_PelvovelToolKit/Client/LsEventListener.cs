using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Message bus: a listener registers an event name and gets its method of that name called on Broadcast.
public static class LsEventListener
{
	static Dictionary<string, List<MonoBehaviour>> dicListener = new Dictionary<string, List<MonoBehaviour>>();

	public static void AddListener(string inEventName, MonoBehaviour inListener)
	{
		List<MonoBehaviour> list;
		if (!dicListener.TryGetValue(inEventName, out list))
			dicListener[inEventName] = list = new List<MonoBehaviour>();
		if (!list.Contains(inListener))
			list.Add(inListener);
	}

	// Removes the listener from every event.
	public static void RemoveListener(MonoBehaviour inListener)
	{
		foreach (List<MonoBehaviour> list in dicListener.Values)
			list.Remove(inListener);
	}

	public static void Broadcast(string inEventName, params object[] inArgs)
	{
		Send(inEventName, null, inArgs);
	}

	// Calls the event only on the listeners that sit on the target object.
	public static void BroadcastToTarget(string inEventName, GameObject targetObject)
	{
		Send(inEventName, targetObject, new object[0]);
	}

	static void Send(string inEventName, GameObject inTarget, object[] inArgs)
	{
		List<MonoBehaviour> list;
		if (!dicListener.TryGetValue(inEventName, out list))
			return;

		foreach (MonoBehaviour listener in list.ToArray())
		{
			if (!listener)
			{
				list.Remove(listener);	// destroyed
				continue;
			}
			if (!list.Contains(listener) || ((object)inTarget != null && listener.gameObject != inTarget))
				continue;

			object[] args;
			MethodInfo method = FindMethod(listener.GetType(), inEventName, inArgs, out args);
			if (method != null)
				method.Invoke(listener, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}

	// The method of that name (any access, own or inherited) whose parameters take the arguments.
	static MethodInfo FindMethod(Type type, string inName, object[] inArgs, out object[] outArgs)
	{
		outArgs = null;
		for (; type != null; type = type.BaseType)
		{
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (method.Name != inName)
					continue;
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length != inArgs.Length)
					continue;
				try
				{
					outArgs = new object[inArgs.Length];
					for (int i = 0; i < inArgs.Length; i++)
						outArgs[i] = ConvertArg(inArgs[i], parameters[i].ParameterType);
					return method;
				}
				catch (Exception)
				{
					// arguments do not fit this overload
				}
			}
		}
		return null;
	}

	// Enum ids and numbers convert into each other as a cast would.
	static object ConvertArg(object inArg, Type inType)
	{
		if (inArg == null || inType.IsInstanceOfType(inArg))
			return inArg;
		if (inType.IsEnum)
			return Enum.ToObject(inType, Convert.ToInt64(inArg));
		return Convert.ChangeType(inArg, inType);
	}
}
