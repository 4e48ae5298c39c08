// Stand-in of the engine API (UnityEngine), headless: the frame loop and the host's side of it (EngineHost), scene
// loading, message dispatch by reflection, and the runtime services Time, Application, Resources, Debug, Random, Screen.
// Nothing here reads the wall clock: time advances only through EngineHost.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	// Stand-in only: the host's side of the engine (scene loading, frame loop, input feed, what was drawn).
	public static class EngineHost
	{
		public static void RegisterScene(string name, Action build)
		{
			if (!Engine.sceneOrder.Contains(name))
				Engine.sceneOrder.Add(name);
			Engine.scenes[name] = build;
		}

		// Resources.Load(path) returns it; Instantiate copies it. A registered prefab is kept out of the scene.
		public static void RegisterPrefab(string resourcePath, GameObject prefab) { RegisterPrefab(resourcePath, (Object)prefab); }

		// An asset (Texture2D, AudioClip, TextAsset, ...) that Resources.Load returns under the path.
		public static void RegisterResource(string resourcePath, Object asset) { RegisterPrefab(resourcePath, asset); }

		public static void RegisterPrefab(string resourcePath, Object prefab)
		{
			if (prefab is GameObject go)
				Engine.MarkPrefab(go.transform.root.gameObject);
			Engine.prefabs[resourcePath] = prefab;
		}

		public static void LoadScene(string name) { Engine.LoadScene(name); }
		public static void Step() { Engine.Step(); }
		public static bool QuitRequested { get { return Engine.quitRequested; } }
		public static event Action<string> SceneLoaded;
		internal static void RaiseSceneLoaded(string name) { SceneLoaded?.Invoke(name); }

		public static void ResetAll() { Engine.ResetAll(); }

		// Application.persistentDataPath: this when set, else $VOLLEY_DATA_DIR, else ~/.beachvolley.
		public static string PersistentDataPath { get; set; }

		static string s_resourcesFolder;
		public static string ResourcesFolder { get { return s_resourcesFolder ?? (s_resourcesFolder = FindResourcesFolder()); } }

		static string FindResourcesFolder()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppDomain.CurrentDomain.BaseDirectory })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string p = Path.Combine(d.FullName, "Resources");
					if (Directory.Exists(p))
						return p;
				}
			}
			return null;
		}

		// input feed, applied at the start of the next Step
		public static void SetMousePosition(float x, float y) { Input.pendingMouse = new Vector3(x, y, 0f); }
		public static void SetMouseButton(int button, bool down) { Input.queue.Add(new KeyValuePair<int, bool>(-1 - button, down)); }
		public static void SetKey(KeyCode key, bool down) { Input.queue.Add(new KeyValuePair<int, bool>((int)key, down)); }

		// What the last finished frame drew in OnGUI (Repaint pass only), in order.
		public static List<GuiDraw> LastFrameDraws { get; internal set; } = new List<GuiDraw>();

		public static event Action<string> Log;
		internal static void WriteLog(string text) { Log?.Invoke(text); }
	}

	public class GuiDraw
	{
		public string Kind;
		public Rect Rect;
		public string Text;
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<string> sceneOrder = new List<string>();
		internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		internal static readonly Dictionary<string, Object> resourceCache = new Dictionary<string, Object>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static int loopDepth;
		internal static int building;
		internal static bool quitRequested;
		static bool quitSent;
		internal static int loadedLevel = -1;
		internal static string pendingLevel;
		internal static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
		static int behaviourOrder;

		internal static void RegisterObject(GameObject go) { objects.Add(go); }

		internal static void RegisterBehaviour(MonoBehaviour mb)
		{
			mb.order = behaviourOrder++;
			behaviours.Add(mb);
		}

		internal static bool InScene(GameObject go) { return !go.destroyed && !go.transform.root.gameObject.prefab; }

		internal static IEnumerable<GameObject> SceneObjects()
		{
			for (int i = 0; i < objects.Count; i++)
				if (InScene(objects[i]))
					yield return objects[i];
		}

		internal static void MarkPrefab(GameObject root)
		{
			root.prefab = true;
			pendingAwake.RemoveAll(mb => mb.gameObject.transform.root.gameObject == root);
		}

		// Awake (then OnEnable) when the object is active; while a scene builder runs, or while the host sets up objects
		// outside the frame loop, it waits until the builder ends or the next Step, as scene objects get their fields first.
		internal static void Awaken(MonoBehaviour mb, bool now)
		{
			if (mb.awoken || mb.destroyed || !InScene(mb.gameObject) || !mb.gameObject.activeInHierarchy)
				return;
			// Unity runs Awake inside Instantiate or AddComponent, before the call returns. This
			// stub defers it while a scene builder runs or while no Step is running, so a script
			// the host adds outside the frame loop wakes only on the next Step.
			if (!now && (building > 0 || loopDepth == 0))
			{
				if (!pendingAwake.Contains(mb))
					pendingAwake.Add(mb);
				return;
			}
			mb.awoken = true;
			Send(mb, "Awake");
			if (mb.enabledRaw && !mb.destroyed && mb.gameObject.activeInHierarchy)
				Send(mb, "OnEnable");
		}

		internal static void FlushPendingAwake()
		{
			while (pendingAwake.Count > 0)
			{
				MonoBehaviour[] list = pendingAwake.ToArray();
				pendingAwake.Clear();
				foreach (MonoBehaviour mb in list)
					Awaken(mb, true);
			}
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (!IsUnder(mb.gameObject, go))
					continue;
				if (nowActive)
				{
					if (!mb.awoken)
						Awaken(mb, false);
					else if (mb.enabledRaw)
						Send(mb, "OnEnable");
				}
				else if (mb.awoken && mb.enabledRaw)
					Send(mb, "OnDisable");
			}
		}

		static bool IsUnder(GameObject go, GameObject ancestor)
		{
			for (Transform t = go.transform; t != null; t = t.parentRaw)
				if (t.gameObject == ancestor)
					return true;
			return false;
		}

		static MonoBehaviour[] Behaviours()
		{
			behaviours.RemoveAll(b => b.destroyed);
			return behaviours.ToArray();
		}

		// ---- message dispatch ----

		static MethodInfo FindMethod(Type type, string name, int argc)
		{
			Dictionary<string, MethodInfo> byName;
			if (!methodCache.TryGetValue(type, out byName))
				methodCache[type] = byName = new Dictionary<string, MethodInfo>();
			string key = name + "/" + argc;
			MethodInfo found;
			if (byName.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == argc && !m.IsAbstract)
					{
						found = m;
						break;
					}
				}
				if (found != null)
					break;
			}
			byName[key] = found;
			return found;
		}

		internal static bool HasMethod(MonoBehaviour mb, string name) { return FindMethod(mb.GetType(), name, 0) != null; }

		internal static bool Send(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
			if (m == null)
				return false;
			Invoke(mb, m, args);
			return true;
		}

		internal static bool SendWithValue(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 1);
			if (m != null && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
			{
				Invoke(mb, m, new[] { value });
				return true;
			}
			m = FindMethod(mb.GetType(), name, 0);
			if (m == null)
				return false;
			Invoke(mb, m, new object[0]);
			return true;
		}

		static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(mb, args);
				if (r is IEnumerator routine)
					mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}

		internal static bool Runs(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.awoken && mb.enabledRaw && InScene(mb.gameObject) && mb.gameObject.activeInHierarchy;
		}

		static void Broadcast(string name)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && Runs(mb))
					Send(mb, name);
		}

		internal static void BroadcastAll(string name, params object[] args)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.destroyed && mb.awoken && InScene(mb.gameObject) && mb.gameObject.activeInHierarchy)
					Send(mb, name, args);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (!mb.started && Runs(mb))
				{
					mb.started = true;
					Send(mb, "Start");
				}
			}
		}

		// ---- the frame ----

		internal static void Step()
		{
			loopDepth++;
			try
			{
				Input.BeginFrame();
				Time.frameCount++;
				Time.s_deltaTime = Time.frameStep * Time.timeScale;
				Time.s_time += Time.s_deltaTime;
				Time.s_realtime += Time.frameStep;
				FlushPendingAwake();
				RunStarts();

				Time.s_fixedAccumulator += Time.s_deltaTime;
				while (Time.s_fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
				{
					Time.s_fixedAccumulator -= Time.fixedDeltaTime;
					Time.inFixedStep = true;
					try
					{
						Broadcast("FixedUpdate");
						Physics.Step();
					}
					finally
					{
						Time.inFixedStep = false;
					}
				}

				RunStarts();
				Broadcast("Update");
				RunCoroutines();
				ProcessDestroyQueue();
				foreach (GameObject go in SceneObjects())
				{
					if (!go.activeInHierarchy)
						continue;
					foreach (Component c in go.components.ToArray())
					{
						if (c is Animation a && a.enabled)
							a.Sample(Time.deltaTime);
						else if (c is AudioSource s)
							s.Advance(Time.frameStep);
					}
				}
				Broadcast("LateUpdate");
				ProcessDestroyQueue();
				GUI.RunFrame(Behaviours());
				ProcessDestroyQueue();

				if (pendingLevel != null)
				{
					string level = pendingLevel;
					pendingLevel = null;
					LoadScene(level);
				}
				if (quitRequested && !quitSent)
				{
					quitSent = true;
					BroadcastAll("OnApplicationQuit");
				}
			}
			finally
			{
				loopDepth--;
			}
		}

		static void RunCoroutines()
		{
			coroutines.RemoveAll(c => c.done);
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done)
					continue;
				MonoBehaviour o = c.owner;
				if (o.destroyed || !InScene(o.gameObject) || !o.gameObject.activeInHierarchy)
				{
					c.done = true;
					continue;
				}
				if (c.lastFrame == Time.frameCount || Time.time < c.resumeAt - 1e-5f || (c.waitFor != null && !c.waitFor.done))
					continue;
				c.Advance();
			}
		}

		internal static void ProcessDestroyQueue()
		{
			if (destroyQueue.Count == 0)
				return;
			foreach (KeyValuePair<Object, float> kv in destroyQueue.ToArray())
			{
				if (kv.Value > Time.time + 1e-6f)
					continue;
				destroyQueue.Remove(kv);
				DestroyNow(kv.Key, true);
			}
		}

		internal static void DestroyNow(Object obj, bool messages)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject, messages);
				foreach (Component c in go.components.ToArray())
					DestroyComponent(c, messages);
				go.transform.SetParentRaw(null);
				go.destroyed = true;
				objects.Remove(go);
			}
			else if (obj is Transform t)
				DestroyNow(t.gameObject, messages);
			else if (obj is Component c)
			{
				DestroyComponent(c, messages);
				c.gameObject.components.Remove(c);
			}
			else
				obj.destroyed = true;
		}

		static void DestroyComponent(Component c, bool messages)
		{
			if (c.destroyed)
				return;
			if (messages && c is MonoBehaviour mb && mb.awoken)
			{
				if (mb.enabledRaw && mb.gameObject.activeInHierarchy)
					Send(mb, "OnDisable");
				Send(mb, "OnDestroy");
			}
			c.destroyed = true;
		}

		// ---- scenes ----

		internal static void LoadScene(string name)
		{
			Action build;
			if (name == null || !scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			loopDepth++;
			try
			{
				foreach (GameObject go in new List<GameObject>(SceneObjects()))
					if (go.transform.parentRaw == null && !go.keepOnLoad)
						DestroyNow(go, true);
				destroyQueue.RemoveAll(kv => kv.Key.destroyed);
				loadedLevel = sceneOrder.IndexOf(name);
				building++;
				try
				{
					build?.Invoke();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				finally
				{
					building--;
				}
				FlushPendingAwake();
				BroadcastAll("OnLevelWasLoaded", loadedLevel);
			}
			finally
			{
				loopDepth--;
			}
			// In Unity an async load finishes over later frames. Here every pending operation is
			// marked done as soon as the requested scene has been built, so its progress goes
			// straight from 0.9 to 1.
			foreach (AsyncOperation op in pendingOps.ToArray())
				op.isDone = true;
			pendingOps.Clear();
			EngineHost.RaiseSceneLoaded(name);
		}

		internal static void RequestLevel(string name)
		{
			if (loopDepth > 0)
				pendingLevel = name;
			else
				LoadScene(name);
		}

		internal static void ResetAll()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parentRaw == null)
					DestroyNow(go, !go.prefab);
			objects.Clear();
			behaviours.Clear();
			pendingAwake.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			sceneOrder.Clear();
			prefabs.Clear();
			resourceCache.Clear();
			pendingOps.Clear();
			pendingLevel = null;
			quitRequested = false;
			quitSent = false;
			loadedLevel = -1;
			Time.Reset();
			Input.Reset();
			Random.seed = Random.DefaultSeed;
			Screen.SetResolution(1024, 768, false);
			GUI.Reset();
			Physics.Reset();
			EngineHost.LastFrameDraws = new List<GuiDraw>();
		}

		// ---- Instantiate: copies the tree with its components and their serialized fields ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original.destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				Object copy = (Object)CloneAsset(original);
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneTree(srcGo, null, map, pairs);
			clone.name = srcGo.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyFields(p.Key, p.Value, map);
			if (position.HasValue)
				clone.transform.localPosition = position.Value;
			if (rotation.HasValue)
				clone.transform.localRotation = rotation.Value;
			if (!position.HasValue)
			{
				clone.transform.localPosition = srcGo.transform.position;
				clone.transform.localRotation = srcGo.transform.rotation;
			}
			foreach (KeyValuePair<Component, Component> p in pairs)
				if (p.Value is MonoBehaviour mb)
					Awaken(mb, building == 0);
			return original is GameObject ? clone : map[original];
		}

		static object CloneAsset(Object original)
		{
			MethodInfo mc = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			return mc.Invoke(original, null);
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name, true);
			go.tag = src.tag;
			go.activeSelfRaw = src.activeSelfRaw;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.SetParentRaw(parent);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component n = go.AddComponentRaw(c.GetType());
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.transform.children)
				CloneTree(child.gameObject, go.transform, map, pairs);
			return go;
		}

		static readonly object Skip = new object();

		static bool EngineType(Type t) { return t.Assembly == typeof(Engine).Assembly; }

		// The engine's serialization rule: public (or engine-owned) fields of serializable types are copied by value;
		// references to objects inside the copied tree point at the copies; other references are shared.
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly)
						continue;
					// Unity also copies private fields marked SerializeField. This stub copies
					// only the public fields of game types, so a private serialized field in a
					// clone keeps its initializer value.
					if (!EngineType(t) && !f.IsPublic)
						continue;
					object v = CloneValue(f.GetValue(src), f.FieldType, map, depth);
					if (v != Skip)
						f.SetValue(dst, v);
				}
			}
			if (src is Behaviour b)
				((Behaviour)dst).enabledRaw = b.enabledRaw;
		}

		static object CloneValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
		{
			if (v == null)
				return null;
			if (v is Object o)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsValueType || v is string)
				return v;
			if (depth > 7)
				return null;
			if (v is Array arr)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
				{
					object e = CloneValue(arr.GetValue(i), t.GetElementType(), map, depth + 1);
					copy.SetValue(e == Skip ? null : e, i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
				{
					object c = CloneValue(e, t.GetGenericArguments()[0], map, depth + 1);
					copy.Add(c == Skip ? null : c);
				}
				return copy;
			}
			if (t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !(v is IDictionary))
			{
				object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true)
					: System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
				CopyFields(v, copy, map, depth + 1);
				return copy;
			}
			return Skip;
		}
	}

	public static class Time
	{
		/// <summary>
		/// Unity measures how long each frame takes. Here every Step lasts exactly this long, so
		/// outside FixedUpdate deltaTime is always 0.02 times timeScale.
		/// </summary>
		internal const float frameStep = 0.02f;
		internal static float s_deltaTime;
		internal static float s_time;
		internal static float s_realtime;
		internal static float s_fixedAccumulator;
		internal static bool inFixedStep;
		const float fixedStep = 0.02f;
		static float s_timeScale = 1f;

		public static float deltaTime { get { return inFixedStep ? fixedStep : s_deltaTime; } }
		public static float fixedDeltaTime { get { return fixedStep; } }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = Math.Max(0f, value); } }
		public static float time { get { return s_time; } }
		/// <summary>
		/// Unity reads the real clock for this. Here it grows by 0.02 per Step, whatever the time
		/// scale or the wall time.
		/// </summary>
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			s_deltaTime = 0f;
			s_time = 0f;
			s_realtime = 0f;
			s_fixedAccumulator = 0f;
			s_timeScale = 1f;
			frameCount = 0;
		}
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum SystemLanguage
	{
		Chinese = 6, Dutch = 9, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23,
		Portuguese = 28, Russian = 30, Spanish = 34, Swedish = 35
	}

	public sealed class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1f : 0.9f; } }
	}

	public static class Application
	{
		/// <summary>
		/// Unity reports the platform it runs on and the user's language. This stub always reports
		/// LinuxPlayer and English.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		/// <summary>
		/// The value is stored but nothing reads it: each Step advances time by a fixed amount.
		/// Unity uses it to cap the frame rate.
		/// </summary>
		public static int targetFrameRate { get; set; } = -1;

		// Where saved data goes: EngineHost.PersistentDataPath, else $VOLLEY_DATA_DIR, else ~/.beachvolley (created on first use).
		public static string persistentDataPath
		{
			get
			{
				string dir = EngineHost.PersistentDataPath;
				if (string.IsNullOrEmpty(dir))
					dir = Environment.GetEnvironmentVariable("VOLLEY_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".beachvolley");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		// Within a frame the level loads at the end of the frame, as in the engine.
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }

		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.pendingOps.Add(op);
			Engine.RequestLevel(name);
			return op;
		}

		/// <summary>
		/// Unity closes the player. Here the call only sets the flag that the host reads through
		/// EngineHost.QuitRequested. OnApplicationQuit goes out at the end of the Step that is
		/// running, or of the next one.
		/// </summary>
		public static void Quit() { Engine.quitRequested = true; }
	}

	public class TextAsset : Object
	{
		string m_text;

		public TextAsset(string text) { m_text = text ?? ""; }

		public string text { get { return m_text; } }
	}

	public static class Resources
	{
		static readonly string[] TextExtensions = { ".txt", ".csv", ".xml", ".json", ".bytes", ".html", ".htm", ".yaml" };
		static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp" };

		public static Object Load(string path) { return Load(path, null); }

		// Registered prefabs/assets first, then files under EngineHost.ResourcesFolder (text as TextAsset, pictures as a
		// blank Texture2D of the picture's size), else null.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
				return null;
			Object o;
			if (Engine.prefabs.TryGetValue(path, out o) && o && (systemTypeInstance == null || systemTypeInstance.IsInstanceOfType(o)))
				return o;
			if (!Engine.resourceCache.TryGetValue(path, out o))
			{
				o = LoadFile(path);
				Engine.resourceCache[path] = o;
			}
			if (o != null && systemTypeInstance != null && !systemTypeInstance.IsInstanceOfType(o))
				return null;
			return o;
		}

		static Object LoadFile(string path)
		{
			string folder = EngineHost.ResourcesFolder;
			if (folder == null)
				return null;
			string full = Path.Combine(folder, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
				return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(full))
					continue;
				string ext = Path.GetExtension(file).ToLowerInvariant();
				if (Array.IndexOf(TextExtensions, ext) >= 0)
					return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(full) };
				if (Array.IndexOf(ImageExtensions, ext) >= 0)
				{
					// Unity decodes the image. Here only a PNG gets its real size, read from the
					// width and height fields of its header, and any other format comes out 64 by
					// 64.
					int w = 64, h = 64;
					byte[] head = new byte[24];
					using (FileStream fs = File.OpenRead(file))
					{
						if (ext == ".png" && fs.Read(head, 0, 24) == 24)
						{
							w = head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19];
							h = head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23];
						}
					}
					return new Texture2D(w, h) { name = Path.GetFileName(full) };
				}
			}
			return null;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Unity writes to its console and its log file. This stub only raises EngineHost.Log, and
		/// it marks warnings, errors and exceptions with a text prefix.
		/// </summary>
		public static void Log(object message) { EngineHost.WriteLog(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { EngineHost.WriteLog("Warning: " + message); }
		public static void LogError(object message) { EngineHost.WriteLog("Error: " + message); }
		public static void LogException(Exception exception) { EngineHost.WriteLog("Exception: " + exception); }
		/// <summary>
		/// Unity draws these lines and rays in the Scene view. In this stub the bodies are empty
		/// and nothing is drawn.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	// Seedable and deterministic; the whole generator state is the seed, so reading the seed and setting it later
	// replays the same numbers from that point.
	public static class Random
	{
		/// <summary>
		/// Unity seeds its generator differently at each start. This stub starts from this fixed
		/// seed in every run and again after ResetAll.
		/// </summary>
		internal const int DefaultSeed = 5489;
		static uint s_state = DefaultSeed;

		public static int seed { get { return (int)s_state; } set { s_state = (uint)value; } }

		static uint Next()
		{
			uint s = s_state;
			s_state = s * 747796405u + 2891336453u;
			uint w = ((s >> (int)((s >> 28) + 4u)) ^ s) * 277803737u;
			return (w >> 22) ^ w;
		}

		// Both ends included.
		public static float Range(float min, float max) { return min + (max - min) * (Next() / (float)uint.MaxValue); }

		// The maximum is excluded.
		public static int Range(int min, int max)
		{
			if (max > min)
				return min + (int)(Next() % (uint)(max - min));
			if (max < min)
				return max + 1 + (int)(Next() % (uint)(min - max));
			return min;
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static bool showCursor { get; set; } = true;

		/// <summary>
		/// The fullscreen argument is ignored here, while Unity also switches the window mode. Only
		/// the reported width and height change.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}
}
