// Stand-in for Unity's player: starts the init scene, runs frames and takes text commands in place of taps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Player {

	readonly TextWriter Out;

	public Player (TextWriter output) {
		Out = output;
		Engine.Out = output;
		Scenes.Register ();
		Engine.LoadScene ("init");
		Engine.Run (1f);
	}

	public static void Main (string[] args) {
		Player p = new Player (Console.Out);
		string line;
		while ((line = Console.ReadLine ()) != null && p.Do (line)) {
		}
	}

	/// <summary>
	/// Runs one command, then one simulated second (or the seconds of wait); false on quit.
	/// </summary>
	public bool Do (string line) {
		string[] w = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) {
			return true;
		}
		float seconds = 1f;
		try {
			switch (w[0]) {
			case "quit":
				return false;
			case "show":
				Out.Write (Show ());
				break;
			case "send":
				Send (Find (w[1]), w[2], w.Length > 3 ? string.Join (" ", w.Skip (3)) : null);
				break;
			case "click":
				// A click here reaches only the handlers on the named object itself. Unlike
				// Unity's EventSystem, there is no raycast and no bubbling to parent objects.
				foreach (IPointerClickHandler h in Handlers<IPointerClickHandler> (w[1])) h.OnPointerClick (Pointer (w, 0));
				break;
			case "enter":
				foreach (IPointerEnterHandler h in Handlers<IPointerEnterHandler> (w[1])) h.OnPointerEnter (Pointer (w, 0));
				break;
			case "exit":
				foreach (IPointerExitHandler h in Handlers<IPointerExitHandler> (w[1])) h.OnPointerExit (Pointer (w, UnityEngine.Screen.height / 2));
				break;
			case "press":
			case "release":
				Engine.MouseButton = w[0] == "press";
				break;
			case "set":
				GameObject go = Find (w[1]);
				if (go.GetComponent<Slider> () != null) {
					go.GetComponent<Slider> ().value = float.Parse (w[2], CultureInfo.InvariantCulture);
				} else {
					go.GetComponent<ComboBox> ().SelectedIndex = int.Parse (w[2]);
				}
				break;
			case "wait":
				seconds = float.Parse (w[1], CultureInfo.InvariantCulture);
				break;
			case "pause":
			case "resume":
				Engine.Broadcast ("OnApplicationPause", w[0] == "pause");
				break;
			default:
				Out.WriteLine ("unknown command: " + w[0]);
				return true;
			}
		} catch (Exception e) {
			Out.WriteLine ("error: " + (e.InnerException ?? e).Message);
		}
		Engine.Run (seconds);
		return true;
	}

	/// <summary>
	/// Every active object with a visible Text as path: text, and every image with its texture.
	/// </summary>
	public string Show () {
		StringWriter s = new StringWriter ();
		foreach (GameObject root in Engine.Roots) {
			Show (s, root, root.name);
		}
		return s.ToString ();
	}

	void Show (StringWriter s, GameObject go, string path) {
		if (!go.activeSelf) {
			return;
		}
		Text t = go.GetComponent<Text> ();
		RawImage r = go.GetComponent<RawImage> ();
		Vector2 at = go.GetComponent<RectTransform> ().anchoredPosition;
		if (t != null && t.color.a > 0 && t.text.Length > 0) {
			s.WriteLine (path + ": " + t.text.Replace ("\n", "\n    "));
		} else if (r != null && r.texture != null) {
			s.WriteLine (path + ": [" + r.texture.name + "]");
		} else if (t == null && r == null && (at.x != 0 || at.y != 0)) {
			s.WriteLine (path + ": (moved " + at.x + "," + at.y + ")");
		}
		// Siblings that share a name go by index, so every path can be typed back.
		for (int i = 0; i < go.transform.childCount; i++) {
			GameObject c = go.transform.GetChild (i).gameObject;
			bool twin = Enumerable.Range (0, go.transform.childCount).Count (j => go.transform.GetChild (j).name == c.name) > 1;
			Show (s, c, path + "/" + (twin ? i.ToString () : c.name));
		}
	}

	// What a wired button does: the method on each component that has it, else on the object itself.
	void Send (GameObject go, string method, string arg) {
		bool found = false;
		foreach (object target in go.GetComponents<Component> ().Cast<object> ().Append (go)) {
			MethodInfo m = target.GetType ().GetMethods (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
				.FirstOrDefault (x => x.Name == method && x.GetParameters ().Length == (arg == null ? 0 : 1));
			if (m == null || (found && target == go)) {
				continue;
			}
			found = true;
			m.Invoke (target, arg == null ? null : new[] { Arg (m.GetParameters ()[0].ParameterType, arg) });
		}
		if (!found) {
			Out.WriteLine ("no method " + method + " on " + go.name);
		}
	}

	static object Arg (Type type, string arg) {
		if (typeof (Component).IsAssignableFrom (type)) {
			return Find (arg).GetComponent (type);
		}
		return Convert.ChangeType (arg, type, CultureInfo.InvariantCulture);
	}

	static IEnumerable<T> Handlers<T> (string path) {
		return Find (path).GetComponents<MonoBehaviour> ().OfType<T> ().ToList ();
	}

	static PointerEventData Pointer (string[] w, float y) {
		PointerEventData e = new PointerEventData ();
		e.position = new Vector2 (0, w.Length > 2 ? float.Parse (w[2], CultureInfo.InvariantCulture) : y);
		return e;
	}

	/// <summary>
	/// An object by name (active ones first), or a path of names and child indexes such as DictList/3.
	/// </summary>
	public static GameObject Find (string path) {
		string[] parts = path.Split ('/');
		GameObject go = Engine.Roots.SelectMany (Tree).Where (g => g.name == parts[0]).OrderBy (g => g.activeInHierarchy ? 0 : 1).FirstOrDefault ();
		if (go == null) {
			throw new ArgumentException ("no object " + path);
		}
		foreach (string p in parts.Skip (1)) {
			int i;
			go = int.TryParse (p, out i) ? go.transform.GetChild (i).gameObject : Tree (go).Skip (1).First (g => g.name == p);
		}
		return go;
	}

	public static IEnumerable<GameObject> Tree (GameObject go) {
		yield return go;
		for (int i = 0; i < go.transform.childCount; i++) {
			foreach (GameObject c in Tree (go.transform.GetChild (i).gameObject)) {
				yield return c;
			}
		}
	}
}
