// Stand-in for UnityEngine.GameObject (Unity 4): components, active state, tags and layers, Find,
// and SendMessage/SendMessageUpwards/BroadcastMessage delivered by name through reflection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		internal bool isAsset;
		bool activeFlag = true;

		public int layer;
		public string tag = "Untagged";

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform();
			transform.owner = this;
			this.components.Add(transform);
			Engine.AddRoot(this);
			foreach (var t in components) AddComponent(t);
		}

		public bool activeSelf { get { return activeFlag; } }

		public bool activeInHierarchy
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
					if (!t.gameObject.activeFlag) return false;
				return !isDestroyed;
			}
		}

		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		internal bool IsAsset { get { return transform.root.gameObject.isAsset; } }

		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			bool wasActive = activeInHierarchy;
			activeFlag = value;
			Engine.ActiveChanged(this, wasActive);
		}

		public bool CompareTag(string t) { return tag == t; }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(string className)
		{
			var type = Engine.FindType(className);
			if (type == null)
			{
				Debug.LogError("AddComponent: no script class named " + className);
				return null;
			}
			return AddComponent(type);
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.owner = this;
			Serializer.FillDefaults(c);
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (type.IsInstanceOfType(c) && !c.isDestroyed) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (var c in components)
				if (c.GetType().Name == type && !c.isDestroyed) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() where T : Component
		{
			return components.OfType<T>().Where(c => !c.isDestroyed).ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component { return GetComponentsInChildren<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			var found = new List<T>();
			Collect(transform, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> found) where T : Component
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			found.AddRange(t.gameObject.GetComponents<T>());
			foreach (var child in t.children.ToArray()) Collect(child, includeInactive, found);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (var t = transform; t != null; t = t.parent)
				received |= Messages.Deliver(t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (var t in Descendants(transform))
				if (t.gameObject.activeInHierarchy) received |= Messages.Deliver(t.gameObject, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		internal static IEnumerable<Transform> Descendants(Transform t)
		{
			yield return t;
			foreach (var child in t.children.ToArray())
				foreach (var d in Descendants(child)) yield return d;
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var parts = name.Trim('/').Split('/');
				foreach (var root in Engine.SceneRoots())
				{
					if (root.name != parts[0] || !root.activeInHierarchy) continue;
					var found = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
					if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
				}
				return null;
			}
			foreach (var go in Engine.AllSceneObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

		/// <summary>
		/// Any tag string is matched as it is. A tag the project never defined gives an empty array
		/// here, and null from FindGameObjectWithTag, while Unity throws for an undefined tag.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.AllSceneObjects().Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
