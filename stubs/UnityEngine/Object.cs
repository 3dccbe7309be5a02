// A plain stand-in for the Unity engine, not the real one: the base of every engine object, with Unity's null semantics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		static int lastInstanceId;
		int instanceId = Interlocked.Increment(ref lastInstanceId);
		string objectName = "";

		/// <summary>Set once the object is destroyed: from then on it compares equal to null.</summary>
		internal bool destroyed;

		/// <summary>A component's name is its GameObject's name.</summary>
		public string name
		{
			get { Component c = this as Component; return c != null && (object)c.gameObject != null ? c.gameObject.name : objectName; }
			set { Component c = this as Component; if (c != null && (object)c.gameObject != null) c.gameObject.name = value; else objectName = value; }
		}

		public int GetInstanceID() { return instanceId; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && IsNull(this); }

		public override int GetHashCode() { return instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Takes effect at the end of the current frame; a destroyed or null object is ignored.</summary>
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj)) EngineHost.DestroyLater(obj);
		}

		public static void DestroyObject(Object obj) { Destroy(obj); }

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj)) EngineHost.DestroyNow(obj);
		}

		/// <summary>Keeps the object's root GameObject alive when a level is loaded.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			Component c = target as Component;
			GameObject go = c != null ? c.gameObject : target as GameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Clone(original, null, Quaternion.identity); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		/// <summary>A GameObject (or a component's GameObject) is copied with its whole tree; the copy wakes once placed and filled.</summary>
		static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component c = original as Component;
			if (go == null && c == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.instanceId = Interlocked.Increment(ref lastInstanceId);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = go ?? c.gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject clone = GameObject.CloneTree(source, null, map);
			clone.name = source.name + "(Clone)";
			clone.transform.position = position ?? source.transform.position;
			clone.transform.rotation = position.HasValue ? rotation : source.transform.rotation;
			GameObject.CopyComponentFields(map);
			clone.SetActive(source.activeSelf);
			return go != null ? clone : map[c];
		}

		/// <summary>The first live object of the type on an active GameObject, or null.</summary>
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		/// <summary>Every live GameObject and component of the type on an active GameObject; the array's element type is the type asked for.</summary>
		public static Object[] FindObjectsOfType(Type type) { return EngineHost.FindObjects(type, false); }

		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
	}
}
