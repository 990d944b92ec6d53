// Stand-in for Unity's cameras and placeholders for what is drawn (Unity 4): Camera projection
// math, Renderer, Material, Texture2D (EncodeToPNG writes a real blank PNG), ParticleEmitter
// counts, TrailRenderer, Light, Mesh, Terrain, RenderSettings, GUI, Gizmos (never drawn) and
// Animation, whose clips only run their AnimationEvents at their times.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{

		public float fieldOfView = 60f, orthographicSize = 5f, nearClipPlane = 0.3f;
		public bool orthographic, useOcclusionCulling = true;
		public int cullingMask = -1;

		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		/// <summary>
		/// Read-only here and always Screen.width / Screen.height, so it is 800/480 in this stub;
		/// Unity's Camera.aspect can also be set.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					var cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled) return cam;
				}
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(local.z);
			if (Mathf.Abs(h) < 1e-6f) h = 1e-6f;
			return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			var local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
			return transform.position + transform.rotation * local;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float vx = position.x / Screen.width, vy = position.y / Screen.height;
			if (orthographic)
				return new Ray(ViewportToWorldPoint(new Vector3(vx, vy, nearClipPlane)), transform.forward);
			var far = ViewportToWorldPoint(new Vector3(vx, vy, 1f));
			return new Ray(transform.position, far - transform.position);
		}
	}

	public class Renderer : Component
	{
		bool isEnabled = true;
		Material ownMaterial;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public Material sharedMaterial { get; set; }
		public Material material { get { return ownMaterial ?? (ownMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material(name)); } set { ownMaterial = value; } }
		/// <summary>
		/// A box centred on the transform and sized by its lossy scale; Unity takes renderer bounds
		/// from the drawn geometry.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 1f;
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Texture mainTexture;
		public Color color = Color.white;

		public Material(string name) { this.name = name; }

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			color = source.color;
			foreach (var p in source.floats) floats[p.Key] = p.Value;
		}

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { return floats.TryGetValue(propertyName, out float v) ? v : 0f; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// The format and mipmap arguments are ignored in this stub.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		/// <summary>
		/// ReadPixels and Apply do nothing here, unlike Unity, where ReadPixels copies pixels from
		/// the active render target, so EncodeToPNG always gives a black image.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		/// <summary>A black RGB image of the texture's size.</summary>
		public byte[] EncodeToPNG()
		{
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new MemoryStream();
			WriteBigEndian(header, width);
			WriteBigEndian(header, height);
			header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", header.ToArray());
			var pixels = new MemoryStream();
			using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + width * 3];
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteBigEndian(Stream s, int v)
		{
			s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			WriteBigEndian(s, data.Length);
			var typed = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(typed, 0, typed.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in typed)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteBigEndian(s, (int)~crc);
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool enabled = true;
		public int minEmission = 1, maxEmission = 1;
		public int particleCount { get; private set; }

		/// <summary>
		/// Particles never expire in this stub, unlike Unity's legacy particles, which die after
		/// their energy runs out, so particleCount only grows until ClearParticles.
		/// </summary>
		public void Emit() { particleCount += Random.Range(minEmission, maxEmission + 1); }
		public void Emit(int count) { particleCount += count; }
		public void ClearParticles() { particleCount = 0; }
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public Color color = Color.white;
	}

	public class Mesh : Object
	{
		public Bounds bounds;
		public void RecalculateBounds() { }
	}

	public class MeshFilter : Component
	{
		Mesh ownMesh;
		public Mesh mesh { get { return ownMesh ?? (ownMesh = new Mesh()); } set { ownMesh = value; } }
	}

	public class Terrain : Behaviour
	{
		public int heightmapMaximumLOD;

		public static Terrain activeTerrain
		{
			get { return (Terrain)Object.FindObjectsOfType(typeof(Terrain)).FirstOrDefault(t => ((Terrain)t).enabled); }
		}
	}

	public static class RenderSettings
	{
		public static Material skybox { get; set; }
	}

	[Serializable]
	public class GUIStyle { }

	/// <summary>Immediate-mode GUI: each frame records what OnGUI showed; a button returns true once
	/// when the host clicked its text for that frame.</summary>
	public static class GUI
	{
		static List<string> current = new List<string>();
		static string pendingClick;

		public static IReadOnlyList<string> Shown { get; private set; } = new List<string>();

		public static void Click(string text) { pendingClick = text; }

		internal static void BeginFrame() { current = new List<string>(); }

		internal static void EndFrame()
		{
			Shown = current;
			pendingClick = null;
		}

		internal static void Clear()
		{
			current = new List<string>();
			Shown = current;
			pendingClick = null;
		}

		public static void Label(Rect position, string text) { current.Add("label: " + text); }
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, text); }

		public static bool Button(Rect position, string text)
		{
			current.Add("button: " + text);
			if (pendingClick != text) return false;
			pendingClick = null;
			return true;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public sealed class AnimationEvent
	{
		public string functionName;
		public float time;
	}

	public class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		public float length { get; private set; }

		public void AddEvent(AnimationEvent evt) { events.Add(evt); }

		/// <summary>Only the curve's last key time is kept, as the clip's length.</summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (curve.keys.Length > 0) length = Math.Max(length, curve.keys.Max(k => k.time));
		}
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		string playing;
		float clipTime;

		public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }
		public void Rewind(string name) { if (playing == name) clipTime = 0f; }

		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			if (!clips.ContainsKey(animation)) return false;
			playing = animation;
			clipTime = 0f;
			return true;
		}

		/// <summary>Moves the clip on; its events between the old and new times are sent.</summary>
		internal void Advance(float dt)
		{
			if (playing == null) return;
			var clip = clips[playing];
			float from = clipTime;
			clipTime = Math.Min(clipTime + dt, clip.length);
			foreach (var e in clip.events.ToArray())
				if (e.time >= from && e.time <= clipTime && (e.time > from || from == 0f))
					gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
			if (clipTime >= clip.length) playing = null;
		}
	}
}
