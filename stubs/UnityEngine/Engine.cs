// Part of the engine stand-in (UnityEngine): the engine loop the host drives (Engine), scene
// loading, message dispatch by name, deferred Destroy; also the UnityEngine.SceneManagement namespace.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
	// Only the namespace is needed (src has `using UnityEngine.SceneManagement;`).
	public static class SceneManager { }
}

namespace UnityEngine
{
	public static class Engine
	{
		// ---- registries (scene objects only; prefabs are in none of them) ----
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider> s_colliders = new List<Collider>();
		internal static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();
		internal static readonly List<AudioSource> s_audio = new List<AudioSource>();
		internal static readonly List<Animation> s_animations = new List<Animation>();
		internal static readonly List<Camera> s_cameras = new List<Camera>();
		static List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_deferredAwake = new List<MonoBehaviour>();
		static readonly List<Object> s_pendingDestroy = new List<Object>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly List<string> s_sceneOrder = new List<string>();
		static string s_pendingLevel;
		static bool s_building;
		internal static bool s_makingPrefab;
		static double s_fixedAccumulator;

		public static bool quit;
		public static Exception lastException;
		public static event Action<string> SceneLoaded;

		// ---- scenes ----
		public static void RegisterScene(string name, Action build)
		{
			if (!s_scenes.ContainsKey(name)) s_sceneOrder.Add(name);
			s_scenes[name] = build;
		}
		public static void LoadScene(string name)
		{
			if (!s_scenes.TryGetValue(name, out Action build)) throw new ArgumentException("No scene registered under the name '" + name + "'");
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.m_transform.m_parent is null && !go.m_keep) DestroyNow(go);
			Cleanup();
			Application.s_loadedLevelName = name;
			// The level number is the scene's place in registration order, counting from 0, while
			// Unity's loadedLevel is the scene's index in the build settings.
			Application.s_loadedLevel = s_sceneOrder.IndexOf(name);
			s_building = true;
			try { build(); }
			finally { s_building = false; }
			RunDeferredAwake();
			int level = Application.s_loadedLevel;
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_destroyed || !mb.m_awoken || !mb.m_gameObject.activeInHierarchy) continue;
				Messages m = Messages.Of(mb.GetType());
				if (m.levelLoaded != null) Invoke(mb, m.levelLoaded, m.levelLoadedTakesInt ? new object[] { level } : null);
			}
			SceneLoaded?.Invoke(name);
		}
		internal static void RequestLoad(string name) { s_pendingLevel = name; }

		public static GameObject CreatePrefab(string name)
		{
			s_makingPrefab = true;
			try { return new GameObject(name); }
			finally { s_makingPrefab = false; }
		}

		// ---- frames ----
		public static void Frame()
		{
			Input.BeginFrame();
			RunStarts();

			s_fixedAccumulator += Time.s_deltaTime;
			float step = Time.fixedDeltaTime;
			while (step > 0 && s_fixedAccumulator >= step - 1e-6)
			{
				s_fixedAccumulator -= step;
				Time.s_inFixedStep = true;
				try
				{
					Send(Msg.FixedUpdate);
					Physics.Step(step);
				}
				finally { Time.s_inFixedStep = false; }
			}

			Send(Msg.Update);
			foreach (Animation a in s_animations.ToArray()) if (!a.m_destroyed) a.Tick(Time.deltaTime);
			Send(Msg.LateUpdate);
			GUI.drawnText.Clear();
			// OnGUI runs once per frame here, while Unity calls it several times a frame, once for
			// each GUI event such as layout and repaint.
			Send(Msg.OnGUI);
			foreach (AudioSource s in s_audio.ToArray()) if (!s.m_destroyed) s.Tick(Time.s_frameTime);

			// end of frame
			Object[] doomed = s_pendingDestroy.ToArray();
			s_pendingDestroy.Clear();
			foreach (Object o in doomed) DestroyNow(o);
			Cleanup();
			if (s_pendingLevel != null)
			{
				string level = s_pendingLevel;
				s_pendingLevel = null;
				if (s_scenes.ContainsKey(level)) LoadScene(level);
				else Report(new ArgumentException("Level '" + level + "' couldn't be loaded: no scene registered under that name"), "Application.LoadLevel");
			}
			Time.EndFrame();
		}

		// Tests: destroys every scene object (kept ones too), clears pending loads, time, input,
		// the layer collision table, PlayerPrefs' cache, lastException; re-seeds Random with 0.
		// Registered scenes, Resources and prefabs stay.
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.m_transform.m_parent is null) DestroyNow(go);
			Cleanup();
			s_objects.Clear(); s_behaviours.Clear(); s_colliders.Clear(); s_bodies.Clear();
			s_audio.Clear(); s_animations.Clear(); s_cameras.Clear();
			s_pendingStart = new List<MonoBehaviour>();
			s_deferredAwake.Clear(); s_pendingDestroy.Clear();
			s_pendingLevel = null; s_building = false; s_fixedAccumulator = 0;
			quit = false; lastException = null;
			Application.s_loadedLevelName = ""; Application.s_loadedLevel = -1;
			Time.Reset(); Input.Reset(); Physics.Reset(); PlayerPrefs.Reset(); GUI.Reset(); Screen.Reset();
			AudioListener.volume = 1; AudioListener.pause = false;
			Random.seed = 0;
		}

		// ---- registration, Awake and Start ----
		internal static void Register(Component c)
		{
			switch (c)
			{
				case MonoBehaviour mb: s_behaviours.Add(mb); s_pendingStart.Add(mb); break;
				case Collider col: s_colliders.Add(col); break;
				case Rigidbody rb: s_bodies.Add(rb); break;
				case AudioSource a: s_audio.Add(a); break;
				case Animation an: s_animations.Add(an); break;
				case Camera cam: s_cameras.Add(cam); break;
			}
		}
		internal static void Unregister(Component c)
		{
			switch (c)
			{
				case MonoBehaviour mb: s_behaviours.Remove(mb); s_pendingStart.Remove(mb); s_deferredAwake.Remove(mb); break;
				case Collider col: s_colliders.Remove(col); break;
				case Rigidbody rb: s_bodies.Remove(rb); break;
				case AudioSource a: s_audio.Remove(a); break;
				case Animation an: s_animations.Remove(an); break;
				case Camera cam: s_cameras.Remove(cam); break;
			}
		}
		// A scene object parented under a prefab becomes part of the prefab.
		internal static void MakePrefab(GameObject go)
		{
			go.m_prefab = true;
			s_objects.Remove(go);
			foreach (Component c in go.m_components) Unregister(c);
			foreach (Transform t in go.m_transform.m_children) MakePrefab(t.m_gameObject);
		}

		internal static void AwakeOrDefer(MonoBehaviour mb)
		{
			if (s_building) s_deferredAwake.Add(mb);
			else if (mb.m_gameObject.activeInHierarchy) CallAwake(mb);
		}
		static void CallAwake(MonoBehaviour mb)
		{
			if (mb.m_awoken || mb.m_destroyed || mb.m_gameObject.m_prefab) return;
			mb.m_awoken = true;
			Call(mb, Msg.Awake);
		}
		static void RunDeferredAwake()
		{
			MonoBehaviour[] list = s_deferredAwake.ToArray();
			s_deferredAwake.Clear();
			foreach (MonoBehaviour mb in list)
				if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy) CallAwake(mb);
		}
		static void RunStarts()
		{
			List<MonoBehaviour> list = s_pendingStart, waiting = new List<MonoBehaviour>();
			for (int i = 0; i < list.Count; i++) // Start may add components: they are started too
			{
				MonoBehaviour mb = list[i];
				if (mb.m_destroyed || mb.m_started) continue;
				if (!mb.m_awoken || !mb.enabled || !mb.m_gameObject.activeInHierarchy) { waiting.Add(mb); continue; }
				mb.m_started = true;
				Call(mb, Msg.Start);
			}
			s_pendingStart = waiting;
		}

		// ---- messages ----
		internal enum Msg { Awake, Start, FixedUpdate, Update, LateUpdate, OnGUI, Count }
		internal sealed class Messages
		{
			static readonly Dictionary<Type, Messages> s_cache = new Dictionary<Type, Messages>();
			internal readonly MethodInfo[] plain = new MethodInfo[(int)Msg.Count];
			internal MethodInfo collisionStay, levelLoaded;
			internal bool levelLoadedTakesInt;
			internal static Messages Of(Type type)
			{
				if (s_cache.TryGetValue(type, out Messages m)) return m;
				m = new Messages();
				for (int i = 0; i < (int)Msg.Count; i++) m.plain[i] = Find(type, ((Msg)i).ToString(), Type.EmptyTypes);
				m.collisionStay = Find(type, "OnCollisionStay", new[] { typeof(Collision) });
				m.levelLoaded = Find(type, "OnLevelWasLoaded", Type.EmptyTypes);
				if (m.levelLoaded == null) { m.levelLoaded = Find(type, "OnLevelWasLoaded", new[] { typeof(int) }); m.levelLoadedTakesInt = m.levelLoaded != null; }
				return s_cache[type] = m;
			}
			static MethodInfo Find(Type type, string name, Type[] args)
			{
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
					if (mi != null && !mi.ContainsGenericParameters) return mi;
				}
				return null;
			}
		}

		static void Send(Msg msg)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (Messages.Of(mb.GetType()).plain[(int)msg] == null) continue;
				if (mb.m_destroyed || !mb.m_started || !mb.enabled || !mb.m_gameObject.activeInHierarchy) continue;
				if (msg == Msg.OnGUI) GUI.BeginScript();
				Call(mb, msg);
			}
		}
		static void Call(MonoBehaviour mb, Msg msg)
		{
			MethodInfo mi = Messages.Of(mb.GetType()).plain[(int)msg];
			if (mi == null) return;
			if (mb.m_calls == null) mb.m_calls = new Action[(int)Msg.Count];
			Action a = mb.m_calls[(int)msg];
			if (a == null)
			{
				if (mi.ReturnType == typeof(void)) a = (Action)Delegate.CreateDelegate(typeof(Action), mb, mi);
				else a = () => mi.Invoke(mb, null);
				mb.m_calls[(int)msg] = a;
			}
			try { a(); }
			catch (Exception e) { Report(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e, mb.GetType().Name + "." + msg); }
		}
		internal static void Invoke(MonoBehaviour mb, MethodInfo mi, object[] args)
		{
			try { mi.Invoke(mb, args); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e, mb.GetType().Name + "." + mi.Name); }
		}
		// As Unity does, an exception in a script is printed and the frame goes on.
		internal static void Report(Exception e, string where)
		{
			lastException = e;
			Console.Out.WriteLine("Exception in " + where + ": " + e.GetType().Name + ": " + e.Message);
			string[] lines = (e.StackTrace ?? "").Split('\n');
			for (int i = 0; i < lines.Length && i < 4; i++) if (lines[i].Trim().Length > 0) Console.Out.WriteLine("  " + lines[i].Trim());
		}

		// ---- destruction ----
		internal static void DestroyLater(Object obj)
		{
			if (obj is null || obj.m_destroyed) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			if (!s_pendingDestroy.Contains(obj)) s_pendingDestroy.Add(obj);
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.m_destroyed) return;
			switch (obj)
			{
				case GameObject go:
					go.m_transform.SetParentRaw(null);
					DestroyTree(go);
					break;
				case Transform _:
					Debug.LogError("Destroying the transform component is not allowed.");
					break;
				case Component comp:
					comp.m_destroyed = true;
					comp.m_gameObject.m_components.Remove(comp);
					break;
				default:
					obj.m_destroyed = true;
					break;
			}
		}
		static void DestroyTree(GameObject go)
		{
			go.m_destroyed = true;
			foreach (Component c in go.m_components) c.m_destroyed = true;
			foreach (Transform child in go.m_transform.m_children) DestroyTree(child.m_gameObject);
			go.m_transform.m_children.Clear();
		}
		// Destroyed objects leave the registries here (at the end of the frame, on loads and resets).
		static void Cleanup()
		{
			s_objects.RemoveAll(o => o.m_destroyed);
			s_behaviours.RemoveAll(o => o.m_destroyed);
			s_colliders.RemoveAll(o => o.m_destroyed);
			s_bodies.RemoveAll(o => o.m_destroyed);
			s_audio.RemoveAll(o => o.m_destroyed);
			s_animations.RemoveAll(o => o.m_destroyed);
			s_cameras.RemoveAll(o => o.m_destroyed);
			s_pendingStart.RemoveAll(o => o.m_destroyed);
		}
	}
}
