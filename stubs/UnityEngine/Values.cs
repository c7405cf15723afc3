/*
 * Stand-in for the Unity engine (not the engine itself): vectors, colours, time, random numbers,
 * input, the camera's pixel mapping, logging and the application's data folder.
 */
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Plain value types and static settings that mostly give the engine's results, with the
	/// differences noted below.
	/// </summary>
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero
		{
			get { return new Vector2(0f, 0f); }
		}

		public static Vector2 operator *(Vector2 v, float d)
		{
			return new Vector2(v.x * d, v.y * d);
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0f);
		}

		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y) : this(x, y, 0f)
		{
		}

		public static Vector3 zero
		{
			get { return new Vector3(0f, 0f, 0f); }
		}

		public static Vector3 one
		{
			get { return new Vector3(1f, 1f, 1f); }
		}

		public float magnitude
		{
			get { return (float)Math.Sqrt(x * x + y * y + z * z); }
		}

		public Vector3 normalized
		{
			// Only a length of exactly zero gives zero here, while Unity also returns zero for
			// very small lengths.
			get { float m = magnitude; return m > 0f ? this / m : zero; }
		}

		public static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 v, float d)
		{
			return new Vector3(v.x * d, v.y * d, v.z * d);
		}

		public static Vector3 operator *(float d, Vector3 v)
		{
			return v * d;
		}

		public static Vector3 operator /(Vector3 v, float d)
		{
			return new Vector3(v.x / d, v.y / d, v.z / d);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white
		{
			get { return new Color(1f, 1f, 1f); }
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Random
	{
		private static readonly System.Random s_random = new System.Random();

		public static float Range(float min, float max)
		{
			// NextDouble stays below 1, so max is never returned, while Unity's float Range can
			// return max.
			return min + (float)s_random.NextDouble() * (max - min);
		}

		/// <summary>An integer from min up to, not including, max.</summary>
		public static int Range(int min, int max)
		{
			return s_random.Next(min, max);
		}
	}

	public static class Time
	{
		/// <summary>The frame's step times timeScale.</summary>
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public static class Input
	{
		internal static bool s_buttonDown;

		public static Vector3 mousePosition { get; internal set; }

		/// <summary>True only in the frame of the press.</summary>
		public static bool GetMouseButtonDown(int button)
		{
			// Any button other than 0 is always false here, unlike in Unity.
			return button == 0 && s_buttonDown;
		}
	}

	/// <summary>One world unit is one pixel of a 1920x1080 screen whose centre is world (0,0).</summary>
	public class Camera
	{
		private static readonly Vector3 s_halfScreen = new Vector3(960f, 540f, 0f);

		public static Camera main { get; } = new Camera();

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return position + s_halfScreen;
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return position - s_halfScreen;
		}
	}

	public enum CursorMode
	{
		Auto
	}

	public static class Cursor
	{
		internal static Texture2D s_texture;

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			// The hotspot and mode are ignored and no cursor is drawn; the texture is only stored.
			s_texture = texture;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}

	public static class Application
	{
		/// <summary>The folder named by the setting PERSISTENT_DATA_PATH, else "profile" under the working folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Directory.GetCurrentDirectory(), "profile");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}
}
