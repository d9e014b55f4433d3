// Stand-in for Unity's player loop and loading (Engine host API, Time, Application, Resources, WWW): frames in simulated time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine {
	public static class Engine {
		public static string WwwRoot = Environment.GetEnvironmentVariable("DDD_WWW_ROOT") ?? Path.Combine(AppContext.BaseDirectory, "www");
		public static SystemLanguage Language = Enum.TryParse(Environment.GetEnvironmentVariable("DDD_LANG"), out SystemLanguage l) ? l : SystemLanguage.English;
		public static TextWriter Out = Console.Out;
		public static bool MouseButton;

		internal static readonly List<GameObject> objects = new List<GameObject>();	// live objects, creation order
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Object> doomed = new List<Object>();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static int frame;
		static int hold, busy;
		static string pending;

		internal static double now { get { return frame / 30.0; } }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterPrefab(string path, GameObject prefab) { prefabs[path] = prefab; }
		public static GameObject NewPrefab(string name) { return new GameObject(name) { prefab = true }; }

		public static List<GameObject> Roots {
			get { return objects.Where(o => o.transform.up is null && !o.prefab).ToList(); }
		}

		public static void LoadScene(string name) {
			if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("Unknown scene: " + name);
			busy++;
			try {
				foreach (var r in Roots)
					if (!r.kept) Object.DestroyImmediate(r);
				hold++;
				try {
					build();
				} finally {
					hold--;
				}
				foreach (var r in Roots) Refresh(r);
			} finally {
				busy--;
			}
		}

		internal static void Load(string name) {
			if (busy > 0) pending = name;
			else LoadScene(name);
		}

		public static void Frame() {
			frame++;
			busy++;
			try {
				var live = new List<MonoBehaviour>();
				foreach (var r in Roots) Live(r, live);
				foreach (var b in live)
					if (!b.started && Alive(b)) {
						b.started = true;
						Call(b, "Start");
					}
				foreach (var b in live)
					if (b.started && Alive(b)) Call(b, "Update");
				routines.RemoveAll(r => r.done || r.owner.destroyed);
				foreach (var r in routines.ToArray())
					if (!r.done && !r.owner.destroyed && r.Ready) r.Step();
				routines.RemoveAll(r => r.done || r.owner.destroyed);
				while (doomed.Count > 0) {
					var d = doomed[0];
					doomed.RemoveAt(0);
					Object.DestroyImmediate(d);
				}
				if (pending != null) {
					var n = pending;
					pending = null;
					LoadScene(n);
				}
			} finally {
				busy--;
			}
		}

		public static void Run(float seconds) {
			for (int i = (int)Math.Ceiling(seconds * 30 - 1e-4); i > 0; i--) Frame();
		}

		public static void Broadcast(string method, object arg) {
			foreach (var r in Roots)
				foreach (var c in r.GetComponentsInChildren<Component>()) Call(c, method, arg);
		}

		public static void Reset() {
			foreach (var o in objects.ToArray()) Object.DestroyImmediate(o);
			routines.Clear();
			doomed.Clear();
			prefabs.Clear();
			scenes.Clear();
			pending = null;
			frame = hold = busy = 0;
			MouseButton = false;
		}

		static bool Alive(MonoBehaviour b) { return !b.destroyed && b.enabledNow; }

		static void Live(GameObject g, List<MonoBehaviour> l) {
			if (!g.active) return;
			l.AddRange(g.components.OfType<MonoBehaviour>().Where(b => b.enabledNow));
			foreach (var t in g.transform.children) Live(t.gameObject, l);
		}

		// Brings the life cycle of a subtree up to date: Awake (once) and OnEnable for behaviours that became active.
		internal static void Refresh(GameObject g) {
			if (hold > 0 || !g.InScene) return;
			foreach (var b in g.components.OfType<MonoBehaviour>().ToArray()) {
				if (b.destroyed || g.destroyed) continue;
				if (!g.activeInHierarchy) b.enabledNow = false;
				else if (!b.enabledNow) {
					b.enabledNow = true;
					if (!b.awoken) {
						b.awoken = true;
						Call(b, "Awake");
					}
					Call(b, "OnEnable");
				}
			}
			foreach (var t in g.transform.children.ToArray()) Refresh(t.gameObject);
		}

		// Calls a method found by name (public or private, cached per type); false when the type has none.
		internal static bool Call(Component c, string name, object arg = null) {
			var t = c.GetType();
			if (!methods.TryGetValue((t, name), out var m)) {
				for (var x = t; m == null && x != null; x = x.BaseType)
					m = x.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
						.FirstOrDefault(i => i.Name == name && i.GetParameters().Length <= 1);
				methods[(t, name)] = m;
			}
			if (m == null) return false;
			try {
				var ps = m.GetParameters();
				if (ps.Length == 0) m.Invoke(c, null);
				else {
					var p = ps[0].ParameterType;
					if (arg is IConvertible && !p.IsInstanceOfType(arg)) arg = Convert.ChangeType(arg, p);
					m.Invoke(c, new[] { arg });
				}
			} catch (Exception x) {
				Console.Error.WriteLine(x is TargetInvocationException ? x.InnerException : x);
			}
			return true;
		}
	}

	public static class Time {
		/// <summary>
		/// Fixed at 1/30 s because frames are simulated, unlike Unity, where deltaTime follows the
		/// real frame time.
		/// </summary>
		public static float deltaTime { get { return 1f / 30; } }
		public static float time { get { return (float)Engine.now; } }
		/// <summary>
		/// Simulated time in this stub, unlike Unity, which returns wall-clock time since startup.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)Engine.now; } }
	}

	public static class Application {
		/// <summary>
		/// Always Android here, whatever machine runs the program.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return Engine.Language; } }
		/// <summary>
		/// A plain field that is ignored: simulated frames always run at 30 per second.
		/// </summary>
		public static int targetFrameRate;
		public static void LoadLevel(string name) { Engine.Load(name); }
		/// <summary>
		/// Returns nothing in this stub, unlike Unity, which returns an AsyncOperation.
		/// </summary>
		public static void LoadLevelAsync(string name) { Engine.Load(name); }
		/// <summary>
		/// Prints the URL instead of opening it, unlike Unity.
		/// </summary>
		public static void OpenURL(string url) { Engine.Out.WriteLine("[OpenURL] " + url); }
		public static void ExternalCall(string functionName) { Engine.Out.WriteLine("[ExternalCall] " + functionName); }
	}

	public class AsyncOperation {
		/// <summary>
		/// Always true, so waits on these operations end at once.
		/// </summary>
		public bool isDone { get { return true; } }
	}

	public class ResourceRequest : AsyncOperation {
		public Object asset { get; internal set; }
	}

	public static class Resources {
		// TextAsset: Resources/<path>.json or .txt beside the program; GameObject: the prefab registered under path.
		public static ResourceRequest LoadAsync<T>(string path) where T : Object {
			var rr = new ResourceRequest();
			if (typeof(T) == typeof(GameObject)) {
				Engine.prefabs.TryGetValue(path, out var p);
				rr.asset = p;
			} else {
				var f = Path.Combine(AppContext.BaseDirectory, "Resources", path);
				f = File.Exists(f + ".json") ? f + ".json" : f + ".txt";
				if (File.Exists(f)) rr.asset = new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) };
			}
			return rr;
		}
	}

	// http://HOST/PATH is read from <Engine.WwwRoot>/HOST/PATH at construction.
	public class WWW {
		public readonly string text = "", error;
		public readonly byte[] bytes;
		public readonly Texture2D texture;
		/// <summary>
		/// Always true because the file is read in the constructor, unlike Unity's WWW, which
		/// downloads in the background.
		/// </summary>
		public bool isDone { get { return true; } }

		public WWW(string url) {
			var m = Regex.Match(url ?? "", "^https?://([^/]+)/(.*)$");
			var f = m.Success ? Path.Combine(Engine.WwwRoot, m.Groups[1].Value, m.Groups[2].Value) : null;
			if (f == null || !File.Exists(f)) {
				error = "404 Not Found: " + url;
				return;
			}
			bytes = File.ReadAllBytes(f);
			text = Encoding.UTF8.GetString(bytes);
			texture = new Texture2D { name = Path.GetFileName(f) };
			// Only a PNG header sets width and height. Other image files keep their default size
			// and are not decoded, unlike Unity.
			if (bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G') {
				texture.width = BigEndian(16);
				texture.height = BigEndian(20);
			}
		}

		int BigEndian(int i) { return bytes[i] << 24 | bytes[i + 1] << 16 | bytes[i + 2] << 8 | bytes[i + 3]; }
	}
}
