// Stand-in for Unity's engine, which cannot be had here: math, time, input, prefs, audio, rendering and a
// plain 2D physics, with only the members the game's scripts call and the host settings example/ needs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			float distance = Distance(current, target);
			return distance <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / distance);
		}
	}

	public struct Quaternion
	{
		/// <summary>
		/// Holds no rotation, unlike Unity, where identity is (0, 0, 0, 1).
		/// </summary>
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf
	{
		public static float Round(float f) { return (float)Math.Round(f); }
		public static float Clamp(float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
	}

	public static class Time
	{
		// The host loop's fixed step.
		public static float deltaTime = 0.02f;
		public static float time;
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static void InitState(int seed) { random = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
		/// <summary>
		/// Never returns max itself, unlike Unity, whose float Range includes max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
	}

	public static class Screen
	{
		public static int width = 800, height = 480;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }

		// The host reloads the registered scene at the end of the frame.
		public static void LoadLevel(int index) { Engine.Pending = index; }
	}

	// Kept in memory; read from and written to the key=value file that JELLY_PREFS names, when it is set.
	public static class PlayerPrefs
	{
		static Dictionary<string, int> values;
		static string File { get { return Environment.GetEnvironmentVariable("JELLY_PREFS"); } }

		static Dictionary<string, int> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, int>();
					if (!string.IsNullOrEmpty(File) && System.IO.File.Exists(File))
						foreach (string line in System.IO.File.ReadAllLines(File).Where(l => l.Contains('=')))
							values[line.Substring(0, line.LastIndexOf('='))] = int.Parse(line.Substring(line.LastIndexOf('=') + 1));
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out int value) ? value : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void DeleteAll() { values = new Dictionary<string, int>(); }

		public static void Save()
		{
			if (!string.IsNullOrEmpty(File))
				System.IO.File.WriteAllLines(File, Values.Select(pair => pair.Key + "=" + pair.Value));
		}
	}

	public static class Input
	{
		// The touch, as the host sets it.
		public static bool Pressed;
		static bool wasPressed;
		public static bool GetMouseButton(int button) { return button == 0 && Pressed; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Pressed && !wasPressed; }
		internal static void EndFrame() { wasPressed = Pressed; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	// No device: what is played is kept, in order, for the host to print.
	public class AudioSource : Behaviour
	{
		public static readonly List<string> Played = new List<string>();
		public AudioClip clip;
		/// <summary>
		/// Stays true after Play until Stop is called, unlike Unity, where it turns false once a
		/// non-looping clip ends.
		/// </summary>
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			Played.Add(clip.name);
		}

		public void Stop() { isPlaying = false; }

		public void PlayOneShot(AudioClip clip)
		{
			if (clip)
				Played.Add(clip.name);
		}
	}

	public class SpriteRenderer : Behaviour { }

	// No renderer: the animation states set are not played.
	public class Animator : Behaviour
	{
		public void SetBool(string name, bool value) { }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public static Camera main { get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); } }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float height = orthographicSize * 2, width = height * Screen.width / Screen.height;
			Vector3 center = transform.position;
			// The z given is passed through unchanged, unlike Unity, which takes it as the
			// distance from the camera.
			return new Vector3(center.x + (position.x / Screen.width - 0.5f) * width, center.y + (position.y / Screen.height - 0.5f) * height, position.z);
		}
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
	}

	public class Rigidbody2D : Component
	{
		public bool isKinematic;
		public Vector2 velocity;

		// A force over one step on a body of mass 1, as Unity's default force mode.
		public void AddForce(Vector2 force) { velocity += force * Time.deltaTime; }
	}

	// A box around the object's position.
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 size = new Vector2(1, 1);

		internal bool Overlaps(Collider2D other)
		{
			Vector3 a = transform.position, b = other.transform.position;
			// Ignores scale, rotation and offset, all of which Unity's box collider applies.
			return Math.Abs(a.x - b.x) < (size.x + other.size.x) / 2 && Math.Abs(a.y - b.y) < (size.y + other.size.y) / 2;
		}
	}
}
