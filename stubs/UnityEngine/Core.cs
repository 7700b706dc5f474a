/*
 * Stand-in for Unity's core services (UnityEngine is not available here): the simulated clock, input
 * as the host delivers it, the screen, the log, scene loading, cameras, layers, PlayerPrefs kept in a
 * file, WWW doing a real GET, and the inspector attributes the scripts carry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {

	public enum KeyCode { I, O }

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public static class Time {
		internal static double now, fixedNow;
		internal static float frame;
		internal static bool inFixedStep;
		public static int frameCount;
		public static float fixedDeltaTime = 0.02f;
		public static float time { get { return (float)(inFixedStep ? fixedNow : now); } }
		public static float fixedTime { get { return (float)fixedNow; } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frame; } }
	}

	// The host presses keys and moves the mouse before a frame; presses last that one frame.
	public static class Input {
		public static readonly HashSet<string> keysDown = new HashSet<string>();
		public static bool mouseHeld;
		static bool mouseWasHeld;
		public static Vector3 mousePosition;
		public static DeviceOrientation deviceOrientation;

		public static bool GetKeyDown(string name) { return keysDown.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key.ToString().ToLowerInvariant()); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseHeld && !mouseWasHeld; }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }

		internal static void EndFrame() {
			keysDown.Clear();
			mouseWasHeld = mouseHeld;
		}
	}

	public static class Screen {
		public static int width = 720;
		public static int height = 1280;
	}

	public static class Debug {
		public static bool isDebugBuild;
		public static readonly List<string> lines = new List<string>();
		public static Action<string> output = Console.WriteLine;

		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Write("Warning: " + message); }

		internal static void Write(string line) {
			lines.Add(line);
			if (lines.Count > 200) lines.RemoveAt(0);
			if (output != null) output(line);
		}
	}

	public static class Application {
		public static int loadedLevel { get { return Engine.loadedScene; } }
		public static int levelCount { get { return Engine.scenes.Count; } }
		// As in Unity, the level loads once the current frame has run.
		public static void LoadLevel(int index) { Engine.pendingScene = index; }
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5;

		public static Camera main {
			get {
				foreach (GameObject go in Engine.objects.ToArray()) {
					if (go.activeInHierarchy && go.CompareTag("MainCamera") && go.GetComponent<Camera>() != null) return go.GetComponent<Camera>();
				}
				return null;
			}
		}
	}

	public static class LayerMask {
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(layers, layerName); }
	}

	// Values live in memory and reach the file on Save, as Unity keeps them until it writes them out.
	public static class PlayerPrefs {
		public static string path = "PlayerPrefs.txt";
		static Dictionary<string, int> values;

		static Dictionary<string, int> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, int>();
					if (File.Exists(path)) {
						foreach (string line in File.ReadAllLines(path)) {
							int tab = line.LastIndexOf('\t');
							if (tab > 0) values[line.Substring(0, tab)] = int.Parse(line.Substring(tab + 1));
						}
					}
				}
				return values;
			}
		}

		// Forgets what is in memory, so the next read loads the file again, as after a restart.
		public static void Reload() { values = null; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) {
			int v;
			return Values.TryGetValue(key, out v) ? v : defaultValue;
		}
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save() { File.WriteAllLines(path, Values.Select(p => p.Key + "\t" + p.Value)); }
	}

	// A GET of an http(s) address or a read of a file path; isDone once it has ended either way.
	public class WWW {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<(string text, string error)> request;

		public WWW(string url) {
			request = Task.Run(() => Fetch(url));
		}

		// As in Unity, an HTTP error keeps its body as text and sets error.
		static async Task<(string, string)> Fetch(string url) {
			try {
				if (!url.StartsWith("http://") && !url.StartsWith("https://")) return (await File.ReadAllTextAsync(url), null);
				HttpResponseMessage response = await client.GetAsync(url);
				return (await response.Content.ReadAsStringAsync(), response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
			} catch (Exception e) {
				return (string.Empty, e.Message);
			}
		}

		public bool isDone { get { return request.IsCompleted; } }
		public string text { get { return request.IsCompleted ? request.Result.text : string.Empty; } }
		public string error { get { return request.IsCompleted ? request.Result.error : null; } }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute {
		public RangeAttribute(float min, float max) { }
	}

	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SpaceAttribute : Attribute {
		public SpaceAttribute() { }
		public SpaceAttribute(float height) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class MultilineAttribute : Attribute { }

	public class SelectionBaseAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		public readonly Type type;
		public RequireComponent(Type type) { this.type = type; }
	}
}
