// A plain stand-in for the Unity engine, not the real one: a scene object holding components, with finding by name, path and tag.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		bool activeSelfValue = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			tag = "Untagged";
			transform = new Transform();
			Attach(transform);
			EngineHost.gameObjects.Add(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type type in components) AddComponent(type);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
		/// the project's tag list.
		/// </summary>
		public string tag { get; set; }
		/// <summary>
		/// Any int is kept as the layer here, while Unity takes only 0 to 31 and logs an error for
		/// other values.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == activeSelfValue) return;
			bool wasActive = activeInHierarchy;
			activeSelfValue = value;
			ActiveChanged(wasActive);
		}

		/// <summary>After activeInHierarchy may have changed: wakes or disables the scripts below, and stops their coroutines when deactivated.</summary>
		internal void ActiveChanged(bool wasActive)
		{
			if (activeInHierarchy == wasActive) return;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (wasActive)
				{
					mb.UpdateEnabledState();
					Coroutine.StopAll(mb);
				}
				else
				{
					mb.Activate();
				}
			}
			foreach (Transform child in transform.children.ToArray())
			{
				if (child.gameObject.activeSelf) child.gameObject.ActiveChanged(wasActive);
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds the components the type requires first; a script on an active GameObject gets Awake and OnEnable at once.</summary>
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(required.type) == null) AddComponent(required.type);
			}
			Component component = Attach((Component)Activator.CreateInstance(componentType, true));
			if (!(component is Transform)) FillSerializedNulls(component, 0);
			MonoBehaviour mb = component as MonoBehaviour;
			if (mb != null && activeInHierarchy) mb.Activate();
			return component;
		}

		/// <summary>Adds a component by class name, searched in every loaded assembly.</summary>
		public Component AddComponent(string className)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				Type type = types.FirstOrDefault(t => (t.Name == className || t.FullName == className) && typeof(Component).IsAssignableFrom(t));
				if (type != null) return AddComponent(type);
			}
			Debug.LogError("AddComponent asking for invalid class name '" + className + "'");
			return null;
		}

		Component Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		internal void Detach(Component component)
		{
			MonoBehaviour mb = component as MonoBehaviour;
			if (mb != null) mb.Teardown();
			component.destroyed = true;
			components.Remove(component);
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }

		/// <summary>Depth first, this object first; inactive GameObjects are skipped.</summary>
		public T GetComponentInChildren<T>() where T : Component { return GetComponentsInChildren<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			var found = new List<T>();
			CollectInChildren(found);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found) where T : Component
		{
			if (!activeInHierarchy) return;
			found.AddRange(components.OfType<T>());
			foreach (Transform child in transform.children) child.gameObject.CollectInChildren(found);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		/// <summary>An active GameObject by name, or by path "A/B/C" (a leading "/" anchors it at a root).</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			return EngineHost.gameObjects.FirstOrDefault(go => go.activeInHierarchy && go.MatchesPath(parts, name.StartsWith("/")));
		}

		bool MatchesPath(string[] parts, bool fromRoot)
		{
			Transform t = transform;
			for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
			{
				if (t == null || t.gameObject.name != parts[i]) return false;
			}
			return !fromRoot || t == null;
		}

		/// <summary>
		/// A tag that is not defined gives null here, and an empty array from
		/// FindGameObjectsWithTag, while Unity throws for a tag missing from the project's tag
		/// list.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineHost.gameObjects.Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
		}

		/// <summary>OnDisable and OnDestroy for every script in the tree, then the objects are gone.</summary>
		internal void DestroyTree()
		{
			if (destroyed) return;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
			foreach (Component c in components.ToArray().Reverse()) Detach(c);
			destroyed = true;
			transform.DetachFromParent();
			EngineHost.gameObjects.Remove(this);
		}

		/// <summary>Instantiate's copy of the tree: new objects and components, the root inactive so nothing wakes before the fields are copied.</summary>
		internal static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelfValue = parent != null && source.activeSelf };
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.transform.CopyLocal(source.transform, parent);
			foreach (Component c in source.components)
			{
				if (!(c is Transform)) map[c] = clone.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			}
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, clone.transform, map);
			return clone;
		}

		/// <summary>Copies what Unity serializes from each original component to its clone; references into the tree point at the clones. An engine
		/// component keeps its own run-time state (its readonly tables: an animator's states and parameters).</summary>
		internal static void CopyComponentFields(Dictionary<Object, Object> map)
		{
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
			}
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			for (Type t = source.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour)) continue;
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo field in t.GetFields(flags))
				{
					if ((engineType && !field.IsInitOnly) || IsSerialized(field)) field.SetValue(target, CloneValue(field.GetValue(source), map, depth));
				}
			}
		}

		/// <summary>As Unity's serializer does for a new component: a null serialized array or list becomes empty, a null serializable class a new instance.</summary>
		static void FillSerializedNulls(object target, int depth)
		{
			const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(flags))
				{
					Type ft = field.FieldType;
					if (!IsSerialized(field) || field.GetValue(target) != null || typeof(Object).IsAssignableFrom(ft) || ft == typeof(string) || ft.Assembly == typeof(Object).Assembly) continue;
					if (ft.IsArray) field.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType) field.SetValue(target, Activator.CreateInstance(ft));
					else if (depth < 8 && ft.IsClass && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					{
						object value = Activator.CreateInstance(ft, true);
						FillSerializedNulls(value, depth + 1);
						field.SetValue(target, value);
					}
				}
			}
		}

		static bool IsSerialized(FieldInfo field)
		{
			return (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(field.FieldType);
		}

		static bool IsSerializable(Type t)
		{
			// Jagged arrays such as int[][] and lists of lists count as serializable here, while
			// Unity's serializer skips such nested collections.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly) return true;
			return !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
		{
			Object obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			if (value == null || value is string || value.GetType().IsValueType) return value;
			Type type = value.GetType();
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) copy.Add(CloneValue(item, map, depth));
				return copy;
			}
			if (depth < 8 && IsSerializable(type) && type.Assembly != typeof(Object).Assembly)
			{
				bool hasDefaultConstructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
				object copy = hasDefaultConstructor ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return value;
		}
	}
}
