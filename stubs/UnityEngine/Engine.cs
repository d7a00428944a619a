// Stand-in for the Unity player loop, which the host drives (this class is stand-in-only API):
// scene builders and LoadLevel, the object lifecycle (Awake, OnEnable, Start, OnDisable, OnDestroy),
// the frame (fixed steps with physics, Update, coroutines, LateUpdate, camera messages, end-of-frame
// destroys, pending scene load), SendMessage by name, and Instantiate's hierarchy clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private static List<GameObject> s_objects = new List<GameObject>();
		private static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
		private static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
		private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		private static readonly List<Action> s_resetHooks = new List<Action>();
		private static readonly List<Action> s_frameHooks = new List<Action>();
		private static List<MonoBehaviour> s_deferred;
		private static string s_pendingScene;
		private static bool s_dirty, s_startsPending;

		// What the game did, for the host to show or check.
		public static readonly List<string> LoadedScenes = new List<string>();
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static readonly List<string> Log = new List<string>();
		public static bool EchoLog;

		// Stand-in parts that keep static state register how to clear it, and per-frame work.
		internal static void AddResetHook(Action a) { s_resetHooks.Add(a); }
		internal static void AddFrameHook(Action a) { s_frameHooks.Add(a); }

		// ---- host API ----

		public static void RegisterScene(string name, Action builder) { s_builders[name] = builder; }

		// Clears everything (objects, scenes, time and the other stand-ins' state) for a fresh start.
		public static void Reset()
		{
			// Destroyed as a scene unload destroys them (OnDisable, OnDestroy), so that the game's
			// static registries let go of them; what that teardown creates goes too.
			for (int round = 0; round < 3; round++)
				foreach (GameObject go in s_objects.ToArray())
					if (!go.m_destroyed && go.transform.m_parent == null)
						DestroyNow(go);
			foreach (GameObject go in s_objects)
				go.m_destroyed = true;
			s_objects = new List<GameObject>();
			s_builders.Clear();
			s_pendingDestroy.Clear();
			s_coroutines.Clear();
			s_deferred = null;
			s_pendingScene = null;
			LoadedScenes.Clear();
			Exceptions.Clear();
			Log.Clear();
			Time.Reset();
			Application.Reset();
			foreach (Action a in s_resetHooks)
				a();
		}

		// Loads a scene now, as Unity loads the start-up scene or a level at the end of a frame.
		public static void LoadScene(string name)
		{
			foreach (GameObject go in s_objects.ToArray())
				if (go.transform.m_parent == null && !go.m_dontDestroyOnLoad && !go.m_destroyed)
					DestroyNow(go);
			Application.s_loadedLevelName = name;
			LoadedScenes.Add(name);
			Action builder;
			if (s_builders.TryGetValue(name, out builder))
				Build(builder);
		}

		// Runs a builder that creates scene objects: their Awake and OnEnable come after it, all in creation order.
		public static void Build(Action builder)
		{
			if (s_deferred != null)
			{
				builder();
				return;
			}
			s_deferred = new List<MonoBehaviour>();
			try { builder(); }
			finally
			{
				HashSet<MonoBehaviour> list = new HashSet<MonoBehaviour>(s_deferred);
				s_deferred = null;
				foreach (GameObject go in s_objects.ToArray())
					foreach (Component c in go.m_components.ToArray())
						if (c is MonoBehaviour mb && list.Contains(mb) && !go.m_prefab && !go.m_destroyed && go.activeInHierarchy)
							Wake(mb);
			}
		}

		// Marks a hierarchy as a prefab: kept out of the scene, never updated, only cloned.
		public static T MakePrefab<T>(T obj) where T : Object
		{
			GameObject root = obj as GameObject ?? (obj as Component).gameObject;
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
				t.gameObject.m_prefab = true;
			s_objects.RemoveAll(go => go.m_prefab);
			return obj;
		}

		public static void Step() { Step(1f / 60f); }
		public static void Step(float dt)
		{
			Time.s_frameDeltaTime = dt;
			Time.s_fixedAccumulator += dt;
			// Every fixed step that dt has built up runs in this frame, with no cap. Unity is
			// different: there, Time.maximumDeltaTime limits how much time a single long frame can
			// feed into fixed steps and physics.
			while (Time.s_fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
			{
				Time.s_fixedAccumulator -= Time.fixedDeltaTime;
				Time.s_inFixed = true;
				Time.s_time += Time.fixedDeltaTime;
				RunStarts();
				CallAll("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				Time.s_inFixed = false;
			}
			foreach (Action hook in s_frameHooks.ToArray())
				Guard(hook);
			RunStarts();
			CallAll("Update");
			RunCoroutines();
			RunStarts();
			CallAll("LateUpdate");
			foreach (Camera cam in FindObjects(typeof(Camera), false))
				if (cam.enabled)
					foreach (string m in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
						Send(cam.gameObject, m, null, false);
			EndOfFrame();
			Time.s_frameCount++;
		}
		public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }
		public static void RunSeconds(float seconds) { Run(Mathf.CeilToInt(seconds * 60f)); }
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Step();
			}
			return done();
		}

		// Sends a message to every active object, as Unity does with network events.
		public static void Broadcast(string message, object value = null)
		{
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy)
					Send(go, message, value, true);
		}

		// ---- registry ----

		internal static void Register(GameObject go) { s_objects.Add(go); }
		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed)
					yield return go;
		}

		internal static Object[] FindObjects(Type type, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			// The type first: walking up to test activeInHierarchy costs more, and few objects match.
			foreach (GameObject go in SceneObjects())
			{
				if (type.IsInstanceOfType(go))
				{
					if (includeInactive || go.activeInHierarchy)
						found.Add(go);
				}
				else
					foreach (Component c in go.m_components)
						if (type.IsInstanceOfType(c) && !c.m_destroyed && (includeInactive || go.activeInHierarchy))
							found.Add(c);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				result.SetValue(found[i], i);
			return (Object[])result;
		}

		// ---- lifecycle ----

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.m_gameObject.m_prefab)
				return;
			if (s_deferred != null)
				s_deferred.Add(mb);
			else if (c.m_gameObject.activeInHierarchy)
				Wake(mb);
		}

		private static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_awoken && !mb.m_destroyed)
			{
				mb.m_awoken = true;
				Call(mb, "Awake");
			}
			if (mb.m_enabled && !mb.m_enabledState && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
				CallEnable(mb);
		}
		internal static void CallEnable(MonoBehaviour mb)
		{
			mb.m_enabledState = true;
			s_startsPending |= !mb.m_started;
			Call(mb, "OnEnable");
		}
		internal static void CallDisable(MonoBehaviour mb) { mb.m_enabledState = false; Call(mb, "OnDisable"); }

		// Called when a GameObject's activeInHierarchy changed: Awake/OnEnable or OnDisable down its subtree.
		internal static void ActiveChanged(GameObject root, bool nowActive)
		{
			if (root.m_prefab || s_deferred != null && nowActive)
				return;
			foreach (GameObject go in Subtree(root))
			{
				if (nowActive != go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_destroyed)
					{
						if (nowActive) Wake(mb);
						else if (mb.m_enabledState) CallDisable(mb);
					}
			}
		}

		private static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject> { root };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform child in list[i].transform.m_children)
					list.Add(child.gameObject);
			return list;
		}

		// A behaviour whose object is destroyed before its first frame never starts (as in Unity), so never updates.
		// The scene is walked only when a behaviour was enabled before its first frame (or its object was dying).
		private static void RunStarts()
		{
			if (!s_startsPending)
				return;
			s_startsPending = false;
			HashSet<GameObject> dying = new HashSet<GameObject>();
			foreach (KeyValuePair<Object, float> p in s_pendingDestroy)
				if (p.Key is GameObject g && p.Value <= Time.time + 1e-4f)
					dying.Add(g);
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (Dying(go, dying))
				{
					s_startsPending = true;
					continue;
				}
				foreach (Component c in go.m_components.ToArray())
					if (c is MonoBehaviour mb && mb.m_enabledState && !mb.m_started && !mb.m_destroyed)
					{
						mb.m_started = true;
						if (Call(mb, "Start") is IEnumerator e)
							StartCoroutine(mb, e);
					}
			}
		}

		private static bool Dying(GameObject go, HashSet<GameObject> dying)
		{
			for (Transform t = go.transform; dying.Count > 0 && t != null; t = t.m_parent)
				if (dying.Contains(t.gameObject))
					return true;
			return false;
		}

		private static void CallAll(string method)
		{
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_components.ToArray())
						if (c is MonoBehaviour mb && mb.m_enabledState && mb.m_started && !mb.m_destroyed && go.activeInHierarchy)
							Call(mb, method);
		}

		// ---- messages ----

		private static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();

		private static MethodInfo[] Methods(Type type, string name)
		{
			MethodInfo[] found;
			if (s_methods.TryGetValue((type, name), out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
						list.Add(m);
			return s_methods[(type, name)] = list.ToArray();
		}

		private static object Call(MonoBehaviour mb, string method)
		{
			foreach (MethodInfo m in Methods(mb.GetType(), method))
				if (m.GetParameters().Length == 0)
					return Invoke(m, mb, null);
			return null;
		}

		// Calls the named method on every MonoBehaviour of the object (one argument or none); a method
		// that returns IEnumerator is started as a coroutine. Returns whether any receiver was found.
		internal static bool Send(GameObject go, string method, object value, bool withArgument)
		{
			bool found = false;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed)
					continue;
				MethodInfo[] ms = Methods(mb.GetType(), method);
				MethodInfo pick = null;
				foreach (MethodInfo m in ms)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && withArgument && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
					{ pick = m; break; }
					if (ps.Length == 0 && pick == null)
						pick = m;
				}
				if (pick == null && ms.Length > 0 && withArgument)
					pick = ms[0];
				if (pick == null)
					continue;
				found = true;
				object[] args = pick.GetParameters().Length == 1 ? new object[] { value } : null;
				object r = Invoke(pick, mb, args);
				if (r is IEnumerator e)
					StartCoroutine(mb, e);
			}
			return found;
		}

		// Exceptions thrown by the game are logged, as Unity logs them, and the frame goes on.
		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
			catch (ArgumentException ex) { Debug.LogException(ex); }
			return null;
		}

		private static void Guard(Action a)
		{
			try { a(); }
			catch (Exception ex) { Debug.LogException(ex); }
		}

		internal static void RecordException(Exception ex) { Exceptions.Add(ex); }

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { m_routine = routine, m_owner = owner, m_frame = Time.frameCount };
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		private static void Advance(Coroutine co)
		{
			try
			{
				if (!co.m_routine.MoveNext())
				{
					co.m_done = true;
					return;
				}
				co.m_waitFor = co.m_routine.Current;
			}
			catch (Exception ex)
			{
				co.m_done = true;
				Debug.LogException(ex);
			}
		}

		private static void RunCoroutines()
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done || co.m_frame == Time.frameCount)
					continue;
				if (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.activeInHierarchy)
				{
					co.m_done = true;
					continue;
				}
				// Only a Coroutine or a WWW is waited for here. Any other yielded value, such as
				// WaitForSeconds or WaitForFixedUpdate, lets the routine go on at the next frame.
				// Unity instead holds the routine until that wait is over.
				if (co.m_waitFor is Coroutine inner && !inner.m_done)
					continue;
				if (co.m_waitFor is WWW www && !www.isDone)
					continue;
				Advance(co);
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		// ---- destruction ----

		internal static void Destroy(Object obj, float delay)
		{
			if (obj is null || obj.m_destroyed)
				return;
			s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.m_destroyed)
				return;
			if (obj is GameObject go)
			{
				List<GameObject> tree = Subtree(go);
				if (go.activeInHierarchy)
					foreach (GameObject g in tree)
						foreach (Component c in g.m_components.ToArray())
							if (c is MonoBehaviour mb && mb.m_enabledState && !mb.m_destroyed)
								CallDisable(mb);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed)
							Call(mb, "OnDestroy");
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_components)
						c.m_destroyed = true;
					g.m_destroyed = true;
				}
				Transform t = go.transform;
				if (t.m_parent != null)
					t.m_parent.m_children.Remove(t);
				s_dirty = true;
			}
			else if (obj is Component comp && !(obj is Transform))
			{
				if (comp is MonoBehaviour mb)
				{
					if (mb.m_enabledState) CallDisable(mb);
					if (mb.m_awoken) Call(mb, "OnDestroy");
				}
				comp.m_destroyed = true;
				comp.m_gameObject.m_components.Remove(comp);
			}
			else
				obj.m_destroyed = true;
		}

		private static void EndOfFrame()
		{
			for (int i = 0; i < s_pendingDestroy.Count; i++)
				if (s_pendingDestroy[i].Value <= Time.time + 1e-4f)
				{
					Object obj = s_pendingDestroy[i].Key;
					s_pendingDestroy.RemoveAt(i--);
					DestroyNow(obj);
				}
			if (s_dirty)
			{
				s_objects.RemoveAll(go => go.m_destroyed);
				s_dirty = false;
			}
			if (s_pendingScene != null)
			{
				string name = s_pendingScene;
				s_pendingScene = null;
				LoadScene(name);
			}
		}

		internal static void RequestScene(string name) { s_pendingScene = name; }

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null)
				return original.CloneAsset();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<MonoBehaviour> created = new List<MonoBehaviour>();
			GameObject clone = CloneTree(srcRoot.transform, null, map, created);
			clone.name = srcRoot.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component sc)
					CopyFields(sc, (Component)pair.Value, map);
			if (position.HasValue)
			{
				clone.transform.localPosition = position.Value;
				clone.transform.localRotation = rotation.Value;
			}
			foreach (MonoBehaviour mb in created)
				ComponentAdded(mb);
			return map[original];
		}

		private static GameObject CloneTree(Transform src, Transform parent, Dictionary<Object, Object> map, List<MonoBehaviour> created)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.gameObject.tag;
			go.layer = src.gameObject.layer;
			go.m_activeSelf = src.gameObject.m_activeSelf;
			map[src.gameObject] = go;
			map[src] = go.transform;
			if (parent != null)
			{
				go.transform.m_parent = parent;
				parent.m_children.Add(go.transform);
			}
			go.transform.localPosition = src.localPosition;
			go.transform.localRotation = src.localRotation;
			go.transform.localScale = src.localScale;
			foreach (Component c in src.gameObject.m_components)
			{
				if (c is Transform || c.m_destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = go;
				if (c is Behaviour b)
					((Behaviour)copy).m_enabled = b.m_enabled;
				go.m_components.Add(copy);
				map[c] = copy;
				if (copy is MonoBehaviour mb)
					created.Add(mb);
			}
			foreach (Transform child in src.m_children.ToArray())
				CloneTree(child, go.transform, map, created);
			return go;
		}

		private static readonly Assembly s_engineAssembly = typeof(Object).Assembly;

		private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			{
				bool engineType = t.Assembly == s_engineAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly)
						continue;
					if (engineType)
						f.SetValue(dst, Remap(f.GetValue(src), map));
					else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
						f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object mapped;
			if (value is Object o && map.TryGetValue(o, out mapped))
				return mapped;
			if (value is Array arr)
			{
				Array copy = (Array)arr.Clone();
				if (value is Object[])
					for (int i = 0; i < arr.Length; i++)
						copy.SetValue(Remap(arr.GetValue(i), map), i);
				return copy;
			}
			return value;
		}

		// Unity's serialization rules, as far as the game's fields need them.
		private static bool Serializable(Type type)
		{
			if (type.IsArray)
				return type.GetArrayRank() == 1 && SerializableElement(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return SerializableElement(type.GetGenericArguments()[0]);
			return SerializableElement(type);
		}
		private static bool SerializableElement(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
				return true;
			if (type.IsArray || type.IsGenericType || type.IsAbstract || type.IsInterface)
				return false;
			return type.IsValueType && type.Assembly == s_engineAssembly || type.IsDefined(typeof(SerializableAttribute), false);
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			// A null array, list or serializable-class field stays null in the clone here. Unity's
			// serializer gives the clone an empty array or list, or a new instance of the class.
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
				return value;
			if (value is Object)
				return Remap(value, map);
			if (value is Array arr)
			{
				Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
					copy.SetValue(CopyValue(arr.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(CopyValue(item, map));
				return copy;
			}
			Type type = value.GetType();
			if (type.Assembly == s_engineAssembly)
				return value;
			object obj = Activator.CreateInstance(type, true);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
					f.SetValue(obj, CopyValue(f.GetValue(value), map));
			return obj;
		}
	}
}
