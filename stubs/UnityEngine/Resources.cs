/*
 * Stand-in for the Unity engine (not the engine itself): Resources.Load over the Resources folder
 * beside the built assemblies. ".txt" gives a TextAsset, ".png" a Sprite sized from the PNG header,
 * ".wav" an AudioClip whose length comes from the WAV header, ".prefab" a GameObject read from the
 * plain prefab format (one object a line, two spaces of indent a level, then its components).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Type> s_componentTypes = new Dictionary<string, Type>();

		/// <summary>The asset at that path without its extension, or null when there is none.</summary>
		public static Object Load(string path)
		{
			if (s_loaded.TryGetValue(path, out Object loaded))
			{
				return loaded;
			}
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			Object asset = null;
			if (File.Exists(file + ".txt"))
			{
				asset = new TextAsset { text = File.ReadAllText(file + ".txt") };
			}
			else if (File.Exists(file + ".png"))
			{
				byte[] png = File.ReadAllBytes(file + ".png");
				asset = new Sprite { rect = new Rect(0f, 0f, BigEndian(png, 16), BigEndian(png, 20)) };
			}
			else if (File.Exists(file + ".wav"))
			{
				asset = new AudioClip { length = WavLength(File.ReadAllBytes(file + ".wav")) };
			}
			else if (File.Exists(file + ".prefab"))
			{
				asset = ReadPrefab(File.ReadAllLines(file + ".prefab"));
			}
			if (asset != null)
			{
				asset.name = Path.GetFileName(path);
			}
			s_loaded[path] = asset;
			return asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}

		private static int BigEndian(byte[] data, int offset)
		{
			return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
		}

		private static float WavLength(byte[] wav)
		{
			int byteRate = 0;
			for (int offset = 12; offset + 8 <= wav.Length; )
			{
				string chunk = System.Text.Encoding.ASCII.GetString(wav, offset, 4);
				int size = BitConverter.ToInt32(wav, offset + 4);
				if (chunk == "fmt ")
				{
					byteRate = BitConverter.ToInt32(wav, offset + 16);
				}
				else if (chunk == "data" && byteRate > 0)
				{
					return (float)size / byteRate;
				}
				offset += 8 + size + (size & 1);
			}
			return 0f;
		}

		private static GameObject ReadPrefab(string[] lines)
		{
			List<GameObject> levels = new List<GameObject>();
			foreach (string line in lines)
			{
				string text = line.Trim();
				if (text.Length == 0 || text.StartsWith("#"))
				{
					continue;
				}
				int level = (line.Length - line.TrimStart(' ').Length) / 2;
				string[] words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				Transform transform = words.Any(word => word.StartsWith("RectTransform")) ? new RectTransform() : new Transform();
				GameObject go = new GameObject(words[0], false, transform);
				if (level > 0)
				{
					transform.SetParentKeepLocal(levels[level - 1].transform);
				}
				levels.RemoveRange(level, levels.Count - level);
				levels.Add(go);
				foreach (string word in words.Skip(1))
				{
					AddPrefabComponent(go, word);
				}
			}
			return levels.Count > 0 ? levels[0] : null;
		}

		/// <summary>A component word: a type name, with values in brackets for some types.</summary>
		private static void AddPrefabComponent(GameObject go, string word)
		{
			int bracket = word.IndexOf('(');
			string typeName = bracket < 0 ? word : word.Substring(0, bracket);
			string values = bracket < 0 ? string.Empty : word.Substring(bracket + 1, word.Length - bracket - 2);
			if (typeName == "RectTransform")
			{
				if (values.Length > 0)
				{
					float[] size = values.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
					((RectTransform)go.transform).sizeDelta = new Vector2(size[0], size[1]);
				}
				return;
			}
			Component component = go.AddComponent(ComponentType(typeName));
			if (component is SpriteRenderer spriteRenderer && values.Length > 0)
			{
				spriteRenderer.sortingOrder = int.Parse(values, CultureInfo.InvariantCulture);
			}
			else if (component is Animator animator && values.Length > 0)
			{
				foreach (string trigger in values.Split(';'))
				{
					string[] pair = trigger.Split(':');
					animator.m_events[pair[0]] = pair[1].Split('+');
				}
			}
		}

		/// <summary>An engine component type or one of the project's, by its simple name.</summary>
		private static Type ComponentType(string typeName)
		{
			if (!s_componentTypes.TryGetValue(typeName, out Type type))
			{
				type = AppDomain.CurrentDomain.GetAssemblies()
					.Where(assembly => assembly == typeof(Component).Assembly || assembly.GetReferencedAssemblies().Any(reference => reference.Name == "UnityEngine"))
					.SelectMany(assembly => assembly.GetTypes())
					.FirstOrDefault(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
				if (type == null)
				{
					throw new InvalidDataException("Unknown component type in a prefab: " + typeName);
				}
				s_componentTypes[typeName] = type;
			}
			return type;
		}
	}
}
