/*
 * Stand-in for the Unity player loop (Unity is not available here). The host (example/ or a test)
 * lists its scenes as builders, loads one and calls Frame; this class runs the scripts as Unity does:
 * Awake and OnEnable once a scene is built or an object wakes, Start before the first frame update,
 * FixedUpdate with the box-overlap physics on fixed steps, Update, Invoke and coroutines, LateUpdate.
 * Exceptions thrown by scripts are logged and kept in errors, and the loop carries on, as Unity's does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		public static readonly List<Action> scenes = new List<Action>();
		public static readonly List<Exception> errors = new List<Exception>();
		public static int loadedScene = -1;
		internal static int pendingScene = -1;
		// The scene's objects in the order they were made, and their components.
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static Component[] Components(GameObject go) { return go.components.ToArray(); }
		static bool building;
		static double fixedAccumulator;
		static readonly List<KeyValuePair<double, KeyValuePair<MonoBehaviour, string>>> invokes = new List<KeyValuePair<double, KeyValuePair<MonoBehaviour, string>>>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static HashSet<KeyValuePair<Component, Component>> touching = new HashSet<KeyValuePair<Component, Component>>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Takes a template out of the scene: it is not woken, updated or found until it is instantiated.
		public static GameObject Prefab(GameObject go) {
			go.inScene = false;
			objects.Remove(go);
			foreach (Transform child in go.transform) Prefab(child.gameObject);
			return go;
		}

		public static void LoadScene(int index) {
			pendingScene = -1;
			foreach (GameObject go in objects.ToArray()) Destroy(go);
			objects.Clear();
			invokes.Clear();
			coroutines.Clear();
			touching.Clear();
			loadedScene = index;
			building = true;
			try {
				scenes[index]();
			} finally {
				building = false;
			}
			foreach (GameObject go in objects.ToArray()) {
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray()) {
					if (go.activeInHierarchy && !mb.awoken) WakeOne(mb);
				}
				// A scene's source with a clip plays it on awake, as Unity's playOnAwake does.
				foreach (AudioSource source in go.components.OfType<AudioSource>()) {
					if (go.activeInHierarchy && source.playOnAwake && source.clip != null) source.Play();
				}
			}
		}

		public static void Frame(float dt) {
			if (pendingScene >= 0) LoadScene(pendingScene);
			Time.frameCount++;
			Time.frame = dt;
			Time.now += dt;
			foreach (MonoBehaviour mb in Running(false)) {
				if (mb.started || !mb.gameObject.activeInHierarchy || !mb.enabled) continue;
				mb.started = true;
				Call(mb, "Start");
			}
			// Every fixed step the frame covers runs here, however large dt is; Unity limits the
			// catch-up with Time.maximumDeltaTime.
			for (fixedAccumulator += dt; fixedAccumulator >= Time.fixedDeltaTime - 1e-6; fixedAccumulator -= Time.fixedDeltaTime) {
				Time.fixedNow += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				foreach (MonoBehaviour mb in Running(true)) Call(mb, "FixedUpdate");
				PhysicsStep();
				Time.inFixedStep = false;
			}
			foreach (MonoBehaviour mb in Running(true)) Call(mb, "Update");
			RunInvokes();
			RunCoroutines();
			foreach (MonoBehaviour mb in Running(true)) Call(mb, "LateUpdate");
			Input.EndFrame();
			if (pendingScene >= 0) LoadScene(pendingScene);
		}

		public static void Run(float seconds, float dt) {
			for (int i = (int)Math.Round(seconds / dt); i > 0; i--) Frame(dt);
		}

		static List<MonoBehaviour> Running(bool startedOnly) {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && mb.enabled && (mb.started || !startedOnly)) list.Add(mb);
				}
			}
			return list;
		}

		internal static void Register(GameObject go) {
			go.inScene = true;
			objects.Add(go);
		}

		// Runs Awake and OnEnable for what has just become active, unless a scene is being built.
		internal static void Wake(GameObject go) {
			if (building || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || !go.activeInHierarchy) continue;
				if (!mb.awoken) WakeOne(mb);
				else if (mb.enabled) Call(mb, "OnEnable");
			}
			foreach (Transform child in go.transform) Wake(child.gameObject);
		}

		// A component added at run time wakes at once, on its own.
		internal static void Added(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !building && mb.gameObject.activeInHierarchy) WakeOne(mb);
		}

		static void WakeOne(MonoBehaviour mb) {
			mb.awoken = true;
			Call(mb, "Awake");
			if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		internal static MethodInfo Find(Type type, string name) {
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType) {
				m = t.GetMethods(AnyInstance).FirstOrDefault(x => x.Name == name);
			}
			methods[key] = m;
			return m;
		}

		internal static void Call(Component c, string name, params object[] args) {
			MethodInfo m = Find(c.GetType(), name);
			if (m == null || c.destroyed) return;
			try {
				m.Invoke(c, m.GetParameters().Length == args.Length ? args : null);
			} catch (TargetInvocationException e) {
				errors.Add(e.InnerException);
				Debug.Write("Exception in " + c.GetType().Name + "." + name + ": " + e.InnerException);
			}
		}

		internal static void Invoke(MonoBehaviour mb, string method, float delay) {
			invokes.Add(new KeyValuePair<double, KeyValuePair<MonoBehaviour, string>>(Time.now + delay, new KeyValuePair<MonoBehaviour, string>(mb, method)));
		}

		static void RunInvokes() {
			foreach (var due in invokes.OrderBy(i => i.Key).ToArray()) {
				if (due.Key > Time.now + 1e-6) break;
				invokes.Remove(due);
				if (due.Value.Key) Call(due.Value.Key, due.Value.Value);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine) {
			Coroutine co = new Coroutine { routine = routine, owner = mb };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void RunCoroutines() {
			foreach (Coroutine co in coroutines.ToArray()) {
				WWW www = co.waitingFor as WWW;
				// Only a WWW yield is waited for. Any other value, a WaitForSeconds included,
				// resumes the coroutine at the next pass here, and for a coroutine started in
				// Update that pass comes later the same frame; Unity waits out a WaitForSeconds
				// and resumes a null yield on the next frame.
				if (www == null || www.isDone) Step(co);
			}
		}

		static void Step(Coroutine co) {
			bool more = false;
			try {
				more = co.owner && co.owner.gameObject.activeInHierarchy && co.routine.MoveNext();
			} catch (Exception e) {
				errors.Add(e);
				Debug.Write("Exception in coroutine of " + co.owner.GetType().Name + ": " + e);
			}
			if (more) co.waitingFor = co.routine.Current;
			else coroutines.Remove(co);
		}

		// Copies a hierarchy with its components and field values; references into it lead to the copies.
		internal static T Clone<T>(T original, Action<Transform> pose) where T : Object {
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasBuilding = building;
			building = true;
			GameObject copy;
			try {
				copy = CopyTree(source.transform, null, map);
				copy.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map) {
					if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
				}
				if (pose != null) pose(copy.transform);
			} finally {
				building = wasBuilding;
			}
			Wake(copy);
			return (T)map[original];
		}

		static GameObject CopyTree(Transform source, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.name);
			go.tag = source.gameObject.tag;
			go.layer = source.gameObject.layer;
			if (source is RectTransform) go.AddComponent<RectTransform>();
			map[source.gameObject] = go;
			map[source] = go.transform;
			if (parent != null) go.transform.SetParent(parent, false);
			foreach (Component c in source.gameObject.components) {
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.components.Add(n);
				n.Attach(go);
				map[c] = n;
			}
			go.SetActive(source.gameObject.activeSelf);
			foreach (Transform child in source) CopyTree(child, go.transform, map);
			return go;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(AnyInstance)) {
					// Every instance field not marked NonSerialized or readonly is copied, private
					// ones included, while Unity's Instantiate copies only serialized fields,
					// public or marked SerializeField.
					if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly) f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map) {
			Object o = value as Object;
			if (o != null) {
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array array = value as Array;
			if (array != null) {
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			// Serializable plain classes are copied by value, as Unity serializes them.
			if (value != null && value.GetType().IsClass && value.GetType().IsDefined(typeof(SerializableAttribute), false)
				&& !(value is string) && !(value is Delegate) && !(value is IEnumerable)) {
				// Lists and other collections besides arrays keep the original's reference, shared
				// by both objects, whereas Unity would give the copy its own serialized List.
				return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
			}
			return value;
		}

		/// <summary>
		/// Destruction happens at once and calls neither OnDisable nor OnDestroy, while Unity's
		/// Destroy takes effect after the current Update loop and calls both.
		/// </summary>
		internal static void Destroy(Object o) {
			GameObject go = o as GameObject;
			Component c = o as Component;
			if (go != null) {
				go.transform.SetParent(null, false);
				DestroyTree(go);
			} else if (c != null) {
				c.gameObject.components.Remove(c);
			}
			o.destroyed = true;
		}

		static void DestroyTree(GameObject go) {
			go.destroyed = true;
			objects.Remove(go);
			foreach (Component c in go.components) c.destroyed = true;
			foreach (Transform child in go.transform) DestroyTree(child.gameObject);
		}

		// Box overlaps between colliders of which at least one moves with a body, as the physics engine
		// reports them: a message when an overlap begins, and for triggers when it ends.
		static void PhysicsStep() {
			List<Collider> cols = new List<Collider>();
			List<Collider2D> cols2 = new List<Collider2D>();
			foreach (GameObject go in objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) {
					if (c is Collider && ((Collider)c).enabled) cols.Add((Collider)c);
					if (c is Collider2D && ((Collider2D)c).enabled) cols2.Add((Collider2D)c);
				}
			}
			// No Stay messages are sent while an overlap lasts, where Unity sends OnTriggerStay
			// and OnCollisionStay.
			HashSet<KeyValuePair<Component, Component>> now = new HashSet<KeyValuePair<Component, Component>>();
			Component[] bodies = cols.Select(c => (Component)c.GetComponentInParent<Rigidbody>()).ToArray();
			Overlaps(cols, bodies, c => c.min, c => c.max, now, (i, j, point) => {
				if (cols[i].isTrigger || cols[j].isTrigger) {
					Send(cols[i], bodies[i], "OnTriggerEnter", cols[j]);
					Send(cols[j], bodies[j], "OnTriggerEnter", cols[i]);
				} else {
					Send(cols[i], bodies[i], "OnCollisionEnter", new Collision(cols[j].gameObject, point));
					Send(cols[j], bodies[j], "OnCollisionEnter", new Collision(cols[i].gameObject, point));
				}
			});
			Component[] bodies2 = cols2.Select(c => (Component)c.GetComponentInParent<Rigidbody2D>()).ToArray();
			Overlaps(cols2, bodies2, c => c.min, c => c.max, now, (i, j, point) => {
				// Every 2D overlap is reported as a trigger, even between two solid colliders, for
				// which Unity would send OnCollisionEnter2D.
				Send(cols2[i], bodies2[i], "OnTriggerEnter2D", cols2[j]);
				Send(cols2[j], bodies2[j], "OnTriggerEnter2D", cols2[i]);
			});
			foreach (KeyValuePair<Component, Component> pair in touching) {
				if (now.Contains(pair) || !pair.Key || !pair.Value) continue;
				string exit = pair.Key is Collider2D ? "OnTriggerExit2D" : "OnTriggerExit";
				// Solid 3D pairs end silently here, where Unity would send them OnCollisionExit.
				if (pair.Key is Collider && !((Collider)pair.Key).isTrigger && !((Collider)pair.Value).isTrigger) continue;
				Send(pair.Key, null, exit, pair.Value);
				Send(pair.Value, null, exit, pair.Key);
			}
			touching = now;
		}

		// Pairs that do not move together and whose boxes overlap; enter runs for those that just began.
		static void Overlaps<C>(List<C> cols, Component[] bodies, Func<C, Vector3> min, Func<C, Vector3> max,
			HashSet<KeyValuePair<Component, Component>> now, Action<int, int, Vector3> enter) where C : Component {
			for (int i = 0; i < cols.Count; i++) {
				for (int j = i + 1; j < cols.Count; j++) {
					if ((bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j]) continue;
					Vector3 point;
					if (!Overlap(min(cols[i]), max(cols[i]), min(cols[j]), max(cols[j]), out point)) continue;
					KeyValuePair<Component, Component> pair = new KeyValuePair<Component, Component>(cols[i], cols[j]);
					now.Add(pair);
					if (!touching.Contains(pair) && cols[i].gameObject.activeInHierarchy && cols[j].gameObject.activeInHierarchy) enter(i, j, point);
				}
			}
		}

		static bool Overlap(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB, out Vector3 point) {
			point = Vector3.zero;
			for (int k = 0; k < 3; k++) {
				float lo = Math.Max(minA[k], minB[k]), hi = Math.Min(maxA[k], maxB[k]);
				if (lo >= hi) return false;
				point[k] = (lo + hi) / 2;
			}
			return true;
		}

		static void Send(Component collider, Component body, string message, object arg) {
			foreach (Component c in collider.gameObject.components.ToArray()) {
				if (c is MonoBehaviour) Call(c, message, arg);
			}
			if (body != null && body.gameObject != collider.gameObject) {
				foreach (Component c in body.gameObject.components.ToArray()) {
					if (c is MonoBehaviour) Call(c, message, arg);
				}
			}
		}
	}
}
