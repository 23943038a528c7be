// Stand-in for the Unity engine (UnityEngine): the values, device services, input, GUI and web calls that the game's scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color red { get { return new Color(1, 0, 0); } }
		public static Color white { get { return new Color(1, 1, 1); } }
		/// <summary>
		/// Prints the floats as they are; Unity's Color.ToString gives three decimals, as
		/// RGBA(1.000, 0.000, 0.000, 1.000).
		/// </summary>
		public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit { public Collider collider; }

	public class Collider : Component { }

	public class BoxCollider : Collider { public Vector3 size = new Vector3(1, 1, 1); }

	public static class Physics
	{
		// Seen from the top: the ray falls straight down through x, z onto the boxes of the layers in layerMask.
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = default(RaycastHit);
			// Distance, direction and rotation are ignored, and the first box in object order is
			// hit, not the nearest one that Unity's Raycast returns.
			foreach (GameObject o in Engine.Live().Where(o => (layerMask & (1 << o.layer)) != 0))
			{
				BoxCollider box = o.GetComponent<BoxCollider>();
				Vector3 p = o.transform.position;
				if (box && Math.Abs(ray.origin.x - p.x) <= box.size.x / 2 && Math.Abs(ray.origin.z - p.z) <= box.size.z / 2)
				{
					hit.collider = box;
					return true;
				}
			}
			return false;
		}
	}

	public class Camera : Behaviour
	{
		public float depth;
		/// <summary>
		/// Ignores enabled; Unity's Camera.main takes the first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return Engine.Live().Where(o => o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c); } }
		/// <summary>
		/// Maps screen x and y straight to world x and z at height 10, aiming down, with no
		/// projection, unlike Unity.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, 10, position.y), new Vector3(0, -1, 0)); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component { public Mesh mesh; }

	public class Mesh : Object { }

	public class Material : Object { }

	public class Texture : Object { }

	public enum TextureFormat { RGB24 }

	public class Texture2D : Texture
	{
		public int width, height;
		public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGB24, bool mipmap = false) { this.width = width; this.height = height; }
		// There is no renderer: the pixels stay blank.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = false) { }
		public byte[] EncodeToPNG()
		{
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal)) z.Write(new byte[(width * 3 + 1) * height]);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
		static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
			}
			png.Write(BigEndian(data.Length));
			png.Write(body);
			png.Write(BigEndian((int)~crc));
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Load falls back to a new texture for a path with no prefab, where Unity's Resources.Load
		/// returns null.
		/// </summary>
		public static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		// A prefab the host registered, else a blank placeholder texture of that name.
		public static Object Load(string path) { return prefabs.TryGetValue(path, out Object o) ? o : new Texture2D(2, 2) { name = path }; }
	}

	public class AudioSource : Behaviour
	{
		public int plays;
		public void Play() { plays++; }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

	public static class Application
	{
		public static int loadedLevel;
		/// <summary>
		/// Fixed to Android; Unity reports the platform the game runs on.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "chess-persistent");
		/// <summary>
		/// An unknown name gives -1, which leaves no level pending, so nothing loads and nothing is
		/// logged, where Unity logs an error.
		/// </summary>
		public static void LoadLevel(string name) { Engine.pendingLevel = Array.IndexOf(Engine.levels, name); }
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
		// There is no renderer: the shot is a blank PNG, written where Android writes it.
		public static void CaptureScreenshot(string filename)
		{
			string path = Path.Combine(persistentDataPath, filename);
			Directory.CreateDirectory(persistentDataPath);
			// Written during the call; Unity writes the file after the frame is rendered.
			File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
			Debug.Log("[Unity] screenshot written: " + path);
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Kept in memory only, for the process; Unity saves them on the device between runs.
		/// </summary>
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
		public static string GetString(string key) { return prefs.TryGetValue(key, out object v) && v is string s ? s : string.Empty; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static int GetInt(string key) { return prefs.TryGetValue(key, out object v) && v is int i ? i : 0; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteAll() { prefs.Clear(); }
	}

	public static class QualitySettings
	{
		static int level;
		public static void SetQualityLevel(int index) { level = index; }
		public static int GetQualityLevel() { return level; }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public static class Screen
	{
		public static int width { get { return 800; } }
		public static int height { get { return 480; } }
	}

	public enum KeyCode { None, C, J, LeftAlt, RightAlt }

	// Set by the host for one frame.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool mouseUp;
		public static readonly Dictionary<KeyCode, bool> keys = new Dictionary<KeyCode, bool>();
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static bool GetKey(KeyCode key) { return keys.TryGetValue(key, out bool up) && !up; }
		public static bool GetKeyUp(KeyCode key) { return keys.TryGetValue(key, out bool up) && up; }
	}

	public enum TouchScreenKeyboardType { Default }

	// The host types into the last keyboard opened and finishes it.
	public class TouchScreenKeyboard
	{
		public static TouchScreenKeyboard current;
		public string text;
		public bool done, wasCanceled;
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type)
		{
			Debug.Log("[Keyboard] open: " + text);
			return current = new TouchScreenKeyboard { text = text };
		}
	}

	public class GUIStyle { }

	public class GUILayoutOption { }

	// What OnGUI draws in a frame is shown when it differs from the frame before; a button is true on the frame the host presses its text.
	public static class GUI
	{
		public static string pressed;
		static readonly List<string> drawn = new List<string>();
		static string shown = string.Empty;
		public static void Label(Rect position, string text, GUIStyle style = null) { if (text != string.Empty) drawn.Add(text); }
		public static void DrawTexture(Rect position, Texture image) { drawn.Add("<" + image.name + ">"); }
		public static bool Button(Rect position, string text)
		{
			drawn.Add("[" + text + "]");
			return text == pressed;
		}
		internal static void Show()
		{
			string now = string.Join(" ", drawn);
			drawn.Clear();
			if (now != shown) Debug.Log("[GUI] " + (now == string.Empty ? "(nothing)" : now));
			shown = now;
		}
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(default(Rect), text); }
		public static void EndHorizontal() { }
		public static void EndArea() { }
	}

	public class WaitForSeconds
	{
		public float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame { }

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	// A real HTTP POST of the form; it is done before the coroutine that yields it resumes.
	public class WWW
	{
		public string text = string.Empty, error;
		public bool isDone = true;
		public WWW(string url, WWWForm form)
		{
			try
			{
				// Blocks until the answer comes or ten seconds pass; Unity's WWW returns at once
				// and keeps isDone false until the answer arrives.
				using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
				{
					HttpResponseMessage answer = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
					if (answer.IsSuccessStatusCode) text = answer.Content.ReadAsStringAsync().Result;
					else error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = (e.InnerException ?? e).Message;
			}
		}
	}
}
