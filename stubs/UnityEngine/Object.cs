// Stand-in for Unity's object model (Object, GameObject, Component, Transform, MonoBehaviour): a plain tree with Unity's life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string _name;
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		// Unity's null: a destroyed object equals null.
		public static bool operator ==(Object a, Object b) {
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o is not null && !o.destroyed; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object obj) {
			if (obj) Engine.doomed.Add(obj);
		}

		public static void DestroyImmediate(Object obj) {
			if (!obj) return;
			if (obj is GameObject g) {
				g.Kill();
				g.transform.SetParent(null);
			} else if (obj is Component c) {
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			} else obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target) {
			var g = target as GameObject ?? ((Component)target).gameObject;
			g.Root.kept = true;
		}

		public static T FindObjectOfType<T>() where T : Object {
			foreach (var r in Engine.Roots) {
				var c = r.GetComponentInChildren<T>();
				if (c != null) return c;
			}
			return null;
		}

		// Clones the tree, then copies public fields (references inside the tree point at the clones), then runs the life cycle.
		public static T Instantiate<T>(T original) where T : Object {
			var src = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var root = Clone(src, null, map);
			root.name += "(Clone)";
			foreach (var kv in map) {
				if (kv.Key is Transform || kv.Key is GameObject) continue;
				foreach (var f in kv.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
					f.SetValue(kv.Value, Remap(f.GetValue(kv.Key), map));
			}
			Engine.Refresh(root);
			return (T)map[original];
		}

		static GameObject Clone(GameObject s, Transform parent, Dictionary<Object, Object> map) {
			var g = new GameObject(s.name) { active = s.active };
			g.transform.SetParent(parent);
			g.transform.localScale = s.transform.localScale;
			g.rect.anchoredPosition = s.rect.anchoredPosition;
			g.rect.sizeDelta = s.rect.sizeDelta;
			map[s] = g;
			map[s.transform] = g.transform;
			foreach (var c in s.components)
				if (!(c is Transform)) map[c] = g.Add(c.GetType());
			foreach (var t in s.transform.children) Clone(t.gameObject, g.transform, map);
			return g;
		}

		static object Remap(object v, Dictionary<Object, Object> map) {
			if (v is Object o) return map.TryGetValue(o, out var r) ? r : o;
			var t = v?.GetType();
			if (v is Array a && typeof(Object).IsAssignableFrom(t.GetElementType())) {
				var n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList l && t.IsGenericType && typeof(Object).IsAssignableFrom(t.GetGenericArguments()[0])) {
				var n = (IList)Activator.CreateInstance(t);
				foreach (var e in l) n.Add(Remap(e, map));
				return n;
			}
			return v;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, prefab, kept;

		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }
		internal RectTransform rect { get { return (RectTransform)transform; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			// Every new object gets a RectTransform here, whereas a new GameObject in Unity gets a
			// plain Transform.
			transform = (Transform)Add(typeof(RectTransform));
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.up is null || transform.up.gameObject.activeInHierarchy); } }
		internal GameObject Root { get { var t = transform; while (t.up is not null) t = t.up; return t.gameObject; } }
		internal bool InScene { get { return !destroyed && !Root.prefab; } }

		public void SetActive(bool value) {
			active = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) {
			var c = Add(componentType);
			Engine.Refresh(this);
			return c;
		}

		internal Component Add(Type t) {
			var c = (Component)Activator.CreateInstance(t);
			c.go = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

		// Self first, then depth-first in child order; active objects only.
		public T[] GetComponentsInChildren<T>() {
			var l = new List<T>();
			if (activeInHierarchy) Collect(l);
			return l.ToArray();
		}
		void Collect<T>(List<T> l) {
			l.AddRange(components.OfType<T>());
			foreach (var t in transform.children)
				if (t.gameObject.active) t.gameObject.Collect(l);
		}

		public void SendMessage(string methodName, object value = null) {
			bool found = false;
			foreach (var c in components.ToArray()) found |= Engine.Call(c, methodName, value);
			if (!found) Console.Error.WriteLine("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		internal void Kill() {
			destroyed = true;
			Engine.objects.Remove(this);
			foreach (var c in components) c.destroyed = true;
			foreach (var t in transform.children) t.gameObject.Kill();
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName, object value = null) { go.SendMessage(methodName, value); }
	}

	public class Transform : Component {
		internal Transform up;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localScale = Vector3.one;

		// Reparenting appends as the last child and may (de)activate the subtree.
		public Transform parent {
			get { return up; }
			// Local positions stay as they are, whereas Unity's parent setter keeps the world
			// position and so changes the local one.
			set { SetParent(value); Engine.Refresh(go); }
		}
		internal void SetParent(Transform p) {
			up?.children.Remove(this);
			up = p;
			p?.children.Add(this);
		}
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// Only shifts the anchored position in x and y and ignores z; Unity's Translate moves the
		/// world position, relative to the object's own rotation by default.
		/// </summary>
		public void Translate(Vector3 translation) {
			var r = (RectTransform)this;
			r.anchoredPosition = new Vector2(r.anchoredPosition.x + translation.x, r.anchoredPosition.y + translation.y);
		}
	}

	public class RectTransform : Transform {
		public Vector2 anchoredPosition, sizeDelta;
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour {
		internal bool awoken, enabledNow, started;
		public Coroutine StartCoroutine(IEnumerator routine) {
			var c = new Coroutine(this, routine);
			Engine.routines.Add(c);
			c.Step();
			return c;
		}
		public void StopCoroutine(Coroutine routine) { routine.done = true; }
	}

	public class ScriptableObject : Object { }

	public sealed class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// A running coroutine: a stack of enumerators (nested IEnumerators run inside) and what it waits for.
	public sealed class Coroutine {
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		int frame;
		double until;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			stack.Push(routine);
		}

		// Resumes in a later frame than the yield; WWW and ResourceRequest are done when made.
		internal bool Ready {
			get {
				if (frame >= Engine.frame) return false;
				if (wait is WaitForSeconds) return Engine.now >= until - 1e-6;
				if (wait is Coroutine c) return c.done;
				return true;
			}
		}

		internal void Step() {
			try {
				while (stack.Count > 0) {
					var e = stack.Peek();
					if (!e.MoveNext()) {
						stack.Pop();
						continue;
					}
					if (e.Current is IEnumerator n) {
						stack.Push(n);
						continue;
					}
					wait = e.Current;
					frame = Engine.frame;
					if (wait is WaitForSeconds s) until = Engine.now + s.seconds;
					return;
				}
			} catch (Exception x) {
				Console.Error.WriteLine(x);
			}
			done = true;
		}
	}
}
