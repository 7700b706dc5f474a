/*
 * Stand-in for Unity's rendering and sound components (Unity is not available here). Nothing is drawn
 * or heard: they keep their state, and AudioSource records what plays so a run can show it.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Material : Object {
		[NonSerialized] internal Renderer owner;
		public Color color = Color.white;
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

		public Material(string name) { this.name = name; }

		public Material(Material source) {
			name = source.name;
			color = source.color;
			vectors = new Dictionary<string, Vector4>(source.vectors);
		}

		public Vector4 GetVector(string property) {
			Vector4 v;
			vectors.TryGetValue(property, out v);
			return v;
		}

		public void SetVector(string property, Vector4 value) { vectors[property] = value; }
	}

	public class Renderer : Behaviour {
		public Material sharedMaterial;

		// Reading material gives this renderer its own copy, as in Unity.
		public Material material {
			get {
				if (sharedMaterial != null && sharedMaterial.owner != this) sharedMaterial = new Material(sharedMaterial) { owner = this };
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}
	}

	public class Light : Behaviour {
		public Color color = Color.white;
	}

	public class ParticleSystem : Component {
		/// <summary>
		/// Play does nothing in this stub, unlike Unity, where it starts the system emitting
		/// particles.
		/// </summary>
		public void Play() { }
	}

	public class Animation : Behaviour {
		/// <summary>
		/// Play returns true for any name in this stub and changes nothing, unlike Unity, which
		/// returns false when no animation of that name can be played.
		/// </summary>
		public bool Play(string animation) { return true; }
	}

	public class LineRenderer : Renderer {
		public readonly List<Vector3> positions = new List<Vector3>();
		public int positionCount {
			get { return positions.Count; }
			set {
				while (positions.Count > value) positions.RemoveAt(positions.Count - 1);
				while (positions.Count < value) positions.Add(Vector3.zero);
			}
		}
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class AudioClip : Object {
		public float length = 1;
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour {
		// What has played, newest last: the clip's name, marked when nobody could hear it.
		public static readonly List<string> played = new List<string>();
		public AudioClip clip;
		public bool loop, mute, playOnAwake = true;
		public float volume = 1, pitch = 1;
		[NonSerialized] bool playing;
		[NonSerialized] float startTime;

		public bool isPlaying {
			get { return playing && clip != null && (loop || Time.time - startTime < clip.length); }
		}

		public void Play() {
			playing = true;
			startTime = Time.time;
			played.Add((clip == null ? "(none)" : clip.name) + (mute || volume == 0 ? " (silent)" : ""));
			if (played.Count > 50) played.RemoveAt(0);
		}

		public void Stop() { playing = false; }
	}

	public static class GUI {
		public static string TextArea(Rect position, string text) { return text; }
	}

	public static class Gizmos {
		public static Color color;
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
