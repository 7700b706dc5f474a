/*
 * Stand-in for Unity's object model (UnityEngine is not available here): objects, game objects,
 * components and behaviours. Engine.cs runs their lifecycle; Transform.cs holds the hierarchy.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class Object {
		[NonSerialized] internal bool destroyed;

		public virtual string name { get; set; }

		// As in Unity, a destroyed object tests false although the reference is still there.
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static T Instantiate<T>(T original) where T : Object { return Engine.Clone(original, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Engine.Clone(original, t => {
				t.position = position;
				t.rotation = rotation;
			});
		}

		public static void Destroy(Object o) { Engine.Destroy(o); }

		public static T FindObjectOfType<T>() where T : Object {
			foreach (GameObject go in Engine.objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) {
					if (c is T) return (T)(Object)c;
				}
			}
			return null;
		}

		/// <summary>
		/// Only the name is returned here, unlike Unity, which adds the type name in brackets after
		/// it.
		/// </summary>
		public override string ToString() { return name; }
	}

	public sealed class GameObject : Object {
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool inScene;
		[NonSerialized] Transform _transform;
		[NonSerialized] bool active = true;
		string _name;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) {
			_name = name;
			_transform = new Transform();
			_transform.Attach(this);
			components.Add(_transform);
			Engine.Register(this);
		}

		public GameObject() : this("New Game Object") { }

		public override string name { get { return _name; } set { _name = value; } }
		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return inScene && !destroyed && active && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (active == value) return;
			active = value;
			if (value) Engine.Wake(this);
		}

		public bool CompareTag(string t) { return tag == t; }

		public T GetComponent<T>() where T : class {
			foreach (Component c in components) {
				if (c is T) return c as T;
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : class { return _transform.GetComponentInChildren<T>(); }

		public T AddComponent<T>() where T : Component, new() {
			// As in Unity, the components that T requires are added first, where missing.
			foreach (RequireComponent r in typeof(T).GetCustomAttributes(typeof(RequireComponent), true)) {
				if (!components.Exists(r.type.IsInstanceOfType)) Add((Component)Activator.CreateInstance(r.type));
			}
			return Add(new T());
		}

		T Add<T>(T c) where T : Component {
			if (c is Transform) {
				// A RectTransform takes the place of the plain Transform, as Unity does for UI objects.
				components.Remove(_transform);
				_transform = c as Transform;
				components.Insert(0, _transform);
			} else {
				components.Add(c);
			}
			c.Attach(this);
			Engine.Added(c);
			return c;
		}
	}

	public class Component : Object {
		[NonSerialized] GameObject _gameObject;

		internal void Attach(GameObject go) { _gameObject = go; }

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
		public bool CompareTag(string t) { return _gameObject.tag == t; }

		public T GetComponent<T>() where T : class { return _gameObject.GetComponent<T>(); }

		public T GetComponentInChildren<T>() where T : class {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		// Like Unity, only components on active objects are found.
		public T[] GetComponentsInChildren<T>() where T : class {
			List<T> found = new List<T>();
			Collect(transform, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, List<T> found) where T : class {
			if (!t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.components) {
				if (c is T) found.Add(c as T);
			}
			foreach (Transform child in t) Collect(child, found);
		}

		/// <summary>
		/// Inactive objects in the parent chain are searched here too, unlike Unity, whose
		/// GetComponentInParent skips inactive objects by default.
		/// </summary>
		public T GetComponentInParent<T>() where T : class {
			for (Transform t = transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return null;
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class Coroutine {
		internal IEnumerator routine;
		internal object waitingFor;
		internal MonoBehaviour owner;
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken, started;

		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}
}
