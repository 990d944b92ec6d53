// Stand-in for Unity's player loop and scene manager: the host registers one builder per scene
// (its index is the build order), loads scenes and runs frames. A frame runs Start, FixedUpdate,
// the physics step, Update, coroutines and Invokes, animations, LateUpdate, OnRenderObject and
// OnGUI, end-of-frame coroutines, then destroys and a pending LoadLevel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Each Step advances time by exactly this much, times timeScale, so a frame lasts a fixed
		/// 1/30 s whatever the real clock does. In Unity, a frame's deltaTime follows the real time
		/// the frame took.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		const float Epsilon = 1e-4f;

		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static int wakeSuspended;
		static bool inEndOfFrame;
		static string pendingLevel;

		internal static float time, unscaledTime, levelLoadTime;
		internal static int frameCount;
		internal static float timeScale = 1f;
		internal static string loadedLevelName = "";
		internal static int loadedLevel = -1;
		internal static bool isLoadingLevel;
		static bool levelJustLoaded;

		/// <summary>What the stand-ins record for a person to see: opened URLs, quits, submitted
		/// scores, purchases asked for.</summary>
		public static readonly List<string> Records = new List<string>();
		public static event Action<string> RecordAdded;
		public static bool QuitRequested { get; private set; }

		sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float fireTime, repeatRate;
		}

		public static void Record(string line)
		{
			Records.Add(line);
			RecordAdded?.Invoke(line);
		}

		// ---- scenes ----

		public static void RegisterScene(string name, Action builder)
		{
			scenes.RemoveAll(s => s.Key == name);
			scenes.Add(new KeyValuePair<string, Action>(name, builder));
		}

		internal static void RequestLoad(string name) { pendingLevel = name; }

		/// <summary>Loads a scene at once: the old scene's roots go (but those kept by
		/// DontDestroyOnLoad), the builder makes the new ones, which then wake.</summary>
		public static void LoadNow(string name)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0)
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			isLoadingLevel = true;
			foreach (var root in roots.ToArray())
				if (!root.keepOnLoad) DestroyNow(root);
			wakeSuspended++;
			try { scenes[index].Value(); }
			finally { wakeSuspended--; }
			loadedLevelName = name;
			loadedLevel = index;
			foreach (var root in roots.ToArray()) Wake(root);
			foreach (var b in behaviours.ToArray())
				if (b.awoken && Alive(b) && b.gameObject.activeInHierarchy) Messages.Call(b, "OnLevelWasLoaded", index);
			isLoadingLevel = false;
			levelJustLoaded = true;
			levelLoadTime = time;
			RunDestroys();
		}

		/// <summary>Forgets every object and all state, for a fresh start (tests); the registered
		/// scenes stay.</summary>
		public static void Reset(string prefsFile)
		{
			foreach (var root in roots.ToArray())
				foreach (var t in GameObject.Descendants(root.transform).ToArray())
				{
					t.gameObject.isDestroyed = true;
					foreach (var c in t.gameObject.components) c.isDestroyed = true;
				}
			roots.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroys.Clear();
			Records.Clear();
			pendingLevel = null;
			time = unscaledTime = levelLoadTime = 0f;
			frameCount = 0;
			timeScale = 1f;
			loadedLevelName = "";
			loadedLevel = -1;
			QuitRequested = false;
			AudioListener.volume = 1f;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			Application.targetFrameRate = -1;
			RenderSettings.skybox = null;
			Physics.Clear();
			Input.Clear();
			GUI.Clear();
			PlayerPrefs.UseFile(prefsFile);
		}

		// ---- the frame ----

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		public static void Step()
		{
			frameCount++;
			unscaledTime += FrameTime;
			time += FrameTime * timeScale;
			if (levelJustLoaded)
			{
				levelLoadTime = time;
				levelJustLoaded = false;
			}
			for (int pass = 0; pass < 10 && StartPending(); pass++) { }
			Phase("FixedUpdate");
			// FixedUpdate and the physics step run exactly once per frame here, with the frame's
			// own deltaTime. Unity runs them zero or more times a frame, at its own fixed
			// timestep.
			Physics.Step(Time.deltaTime);
			Phase("Update");
			RunCoroutines(false);
			RunInvokes();
			foreach (var a in AllSceneObjects().SelectMany(go => go.GetComponents<Animation>()).ToArray())
				if (a.enabled && a.gameObject.activeInHierarchy) a.Advance(Time.deltaTime);
			Phase("LateUpdate");
			Phase("OnRenderObject");
			GUI.BeginFrame();
			// Each behaviour's OnGUI runs once per frame here. Unity calls OnGUI once for each GUI
			// event, which as a rule means at least a layout pass and a repaint pass every frame.
			Phase("OnGUI");
			GUI.EndFrame();
			inEndOfFrame = true;
			RunCoroutines(true);
			inEndOfFrame = false;
			RunDestroys();
			if (pendingLevel != null)
			{
				var level = pendingLevel;
				pendingLevel = null;
				LoadNow(level);
			}
			PlayerPrefs.SaveIfChanged();
			Input.EndFrame();
		}

		static bool Alive(MonoBehaviour b) { return !b.isDestroyed && !b.gameObject.isDestroyed; }

		static bool Running(MonoBehaviour b) { return b.started && b.enabled && Alive(b) && b.gameObject.activeInHierarchy; }

		static bool StartPending()
		{
			bool any = false;
			foreach (var b in behaviours.ToArray())
			{
				if (b.started || !b.awoken || !b.enabled || !Alive(b) || !b.gameObject.activeInHierarchy) continue;
				b.started = true;
				any = true;
				Messages.Call(b, "Start", null);
			}
			return any;
		}

		static void Phase(string method)
		{
			foreach (var b in behaviours.ToArray())
				if (Running(b)) Messages.Call(b, method, null);
		}

		// ---- lifecycle ----

		internal static void AddRoot(GameObject go) { if (!go.isAsset) roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

		internal static IEnumerable<GameObject> SceneRoots() { return roots.Where(r => !r.isDestroyed).ToArray(); }

		/// <summary>Every object of the scene, depth first, roots in the order they were made.</summary>
		public static IEnumerable<GameObject> SceneObjects() { return AllSceneObjects().ToArray(); }

		internal static IEnumerable<GameObject> AllSceneObjects()
		{
			foreach (var root in SceneRoots())
				foreach (var t in GameObject.Descendants(root.transform))
					if (!t.gameObject.isDestroyed) yield return t.gameObject;
		}

		/// <summary>Turns a hierarchy made in code into a prefab: an asset outside the scene that
		/// never wakes and is only copied by Instantiate.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			go.isAsset = true;
			roots.Remove(go);
			foreach (var t in GameObject.Descendants(go.transform))
				foreach (var c in t.gameObject.components)
					if (c is MonoBehaviour b) behaviours.Remove(b);
			return go;
		}

		internal static Type FindType(string name)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				var t = assembly.GetType(name, false) ?? assembly.GetType("UnityEngine." + name, false);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		internal static void SuspendWake() { wakeSuspended++; }
		internal static void ResumeWake(GameObject go) { wakeSuspended--; Wake(go); }

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour b) || c.gameObject.IsAsset) return;
			behaviours.Add(b);
			if (wakeSuspended == 0 && c.gameObject.activeInHierarchy) WakeBehaviour(b);
		}

		static void WakeBehaviour(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Messages.Call(b, "Awake", null);
			}
			if (b.enabled && !b.onEnableCalled && Alive(b) && b.gameObject.activeInHierarchy)
			{
				b.onEnableCalled = true;
				Messages.Call(b, "OnEnable", null);
			}
		}

		/// <summary>Awake then OnEnable for every behaviour of the hierarchy that is active.</summary>
		internal static void Wake(GameObject go)
		{
			if (wakeSuspended > 0 || go.IsAsset) return;
			foreach (var t in GameObject.Descendants(go.transform).ToArray())
			{
				var g = t.gameObject;
				if (g.isDestroyed || !g.activeInHierarchy) continue;
				foreach (var c in g.components.ToArray())
					if (c is MonoBehaviour b && Alive(b)) WakeBehaviour(b);
			}
		}

		static void Sleep(GameObject go)
		{
			foreach (var t in GameObject.Descendants(go.transform).ToArray())
				foreach (var c in t.gameObject.components.ToArray())
					if (c is MonoBehaviour b)
					{
						coroutines.RemoveAll(co => co.owner == (object)b);
						Disable(b);
					}
		}

		static void Disable(MonoBehaviour b)
		{
			if (!b.onEnableCalled) return;
			b.onEnableCalled = false;
			Messages.Call(b, "OnDisable", null);
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if (wakeSuspended > 0 || go.IsAsset || go.isDestroyed) return;
			bool nowActive = go.activeInHierarchy;
			if (nowActive == wasActive) return;
			if (nowActive) Wake(go);
			else Sleep(go);
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			if (!(behaviour is MonoBehaviour b) || !b.awoken || wakeSuspended > 0 || !Alive(b) || !b.gameObject.activeInHierarchy) return;
			if (b.enabled && !b.onEnableCalled)
			{
				b.onEnableCalled = true;
				Messages.Call(b, "OnEnable", null);
			}
			else if (!b.enabled) Disable(b);
		}

		// ---- destroying ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, time + delay));
		}

		static void RunDestroys()
		{
			var due = pendingDestroys.Where(p => p.Value <= time + Epsilon).ToList();
			pendingDestroys.RemoveAll(p => p.Value <= time + Epsilon);
			foreach (var p in due)
				if (p.Key) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go) DestroyGameObject(go);
			else if (obj is Component c) DestroyComponent(c);
			else obj.isDestroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.isDestroyed) return;
			if (c is MonoBehaviour b) Retire(b);
			c.isDestroyed = true;
			c.gameObject.components.Remove(c);
		}

		static void Retire(MonoBehaviour b)
		{
			coroutines.RemoveAll(co => co.owner == (object)b);
			invokes.RemoveAll(i => i.owner == (object)b);
			Disable(b);
			if (b.awoken) Messages.Call(b, "OnDestroy", null);
			behaviours.Remove(b);
		}

		/// <summary>Parent first, then the children it still has once its OnDestroy has run.</summary>
		static void DestroyGameObject(GameObject go)
		{
			if (go.isDestroyed) return;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour b) Retire(b);
			go.isDestroyed = true;
			foreach (var c in go.components) c.isDestroyed = true;
			foreach (var child in go.transform.children.ToArray()) DestroyGameObject(child.gameObject);
			var parent = go.transform.parentTransform;
			if (parent != null) parent.children.Remove(go.transform);
			else roots.Remove(go);
		}

		// ---- coroutines and invokes ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			if (!owner.gameObject.activeInHierarchy || owner.isDestroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			co.lastStepFrame = frameCount;
			co.waitingFor = null;
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			var current = co.routine.Current;
			co.waitingFor = current;
			if (current is WaitForSeconds w) co.resumeTime = time + w.seconds;
			if (current is WaitForEndOfFrame) co.resumeFrame = inEndOfFrame ? frameCount + 1 : frameCount;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done || !coroutines.Contains(co)) continue;
				if (!Alive(co.owner) || !co.owner.gameObject.activeInHierarchy)
				{
					coroutines.Remove(co);
					continue;
				}
				bool ready;
				if (co.waitingFor is WaitForEndOfFrame) ready = endOfFrame && co.resumeFrame <= frameCount;
				else if (endOfFrame) ready = false;
				else if (co.waitingFor is WaitForSeconds) ready = time + Epsilon >= co.resumeTime;
				else if (co.waitingFor is Coroutine inner) ready = inner.done && co.lastStepFrame < frameCount;
				else ready = co.lastStepFrame < frameCount;
				if (ready) Advance(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (var co in coroutines.Where(c => c.owner == (object)owner && (methodName == null || c.methodName == methodName)).ToArray())
			{
				co.done = true;
				coroutines.Remove(co);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeatRate)
		{
			invokes.Add(new Invocation { owner = owner, method = method, fireTime = time + delay, repeatRate = repeatRate });
		}

		static void RunInvokes()
		{
			foreach (var inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv)) continue;
				if (!Alive(inv.owner))
				{
					invokes.Remove(inv);
					continue;
				}
				if (time + Epsilon < inv.fireTime) continue;
				if (inv.repeatRate > 0f) inv.fireTime += inv.repeatRate;
				else invokes.Remove(inv);
				if (!Messages.Call(inv.owner, inv.method, null))
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
			}
		}

		// ---- quitting ----

		internal static void Quit()
		{
			Record("Application.Quit");
			foreach (var b in behaviours.ToArray())
				if (b.awoken && Alive(b)) Messages.Call(b, "OnApplicationQuit", null);
			QuitRequested = true;
			PlayerPrefs.SaveIfChanged();
		}
	}
}
