// A plain stand-in for the Unity engine, not the real one: a script component whose messages are found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal bool awoken;
		internal bool started;
		bool enableSent;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine);
		}

		/// <summary>Starts the IEnumerator method of that name (any visibility) as a coroutine.</summary>
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo method = FindMessage(GetType(), methodName);
			if (method == null || method.GetParameters().Length != 0)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine((IEnumerator)method.Invoke(this, null));
		}

		public void StopAllCoroutines() { Coroutine.StopAll(this); }

		/// <summary>Awake once, then OnEnable if enabled; called when the component is on an active GameObject.</summary>
		internal void Activate()
		{
			if (!awoken)
			{
				awoken = true;
				Call("Awake");
			}
			UpdateEnabledState();
		}

		/// <summary>Sends OnEnable or OnDisable when "enabled and on an active GameObject" has changed since the last one sent.</summary>
		internal void UpdateEnabledState()
		{
			bool on = awoken && !destroyed && enabled && gameObject.activeInHierarchy;
			if (on == enableSent) return;
			enableSent = on;
			Call(on ? "OnEnable" : "OnDisable");
		}

		/// <summary>OnDisable, OnDestroy (if it was ever awake) and the end of its coroutines.</summary>
		internal void Teardown()
		{
			if (enableSent)
			{
				enableSent = false;
				Call("OnDisable");
			}
			if (awoken) Call("OnDestroy");
			Coroutine.StopAll(this);
		}

		/// <summary>Calls the message method if the script has one; logs what it throws; an IEnumerator result runs as a coroutine.</summary>
		internal void Call(string message, object arg = null)
		{
			MethodInfo method = FindMessage(GetType(), message);
			if (method == null) return;
			int count = method.GetParameters().Length;
			if (count > 1) return;
			try
			{
				IEnumerator routine = method.Invoke(this, count == 0 ? null : new[] { arg }) as IEnumerator;
				if (routine != null) StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException, this);
			}
		}

		/// <summary>The most derived instance method of that name, public or private, up the base-class chain.</summary>
		static MethodInfo FindMessage(Type type, string message)
		{
			Dictionary<string, MethodInfo> methods;
			if (!messageCache.TryGetValue(type, out methods)) messageCache[type] = methods = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (methods.TryGetValue(message, out found)) return found;
			const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (m.Name == message && !m.IsGenericMethodDefinition && (found == null || m.GetParameters().Length < found.GetParameters().Length)) found = m;
				}
			}
			return methods[message] = found;
		}
	}
}
