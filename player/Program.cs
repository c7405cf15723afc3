/*
 * The host's part: loads the "loading" scene, then reads the player's commands from standard input
 * until it ends: "wait SECONDS" runs frames of 1/30 s; "tap [X Y]" presses and releases at a screen
 * point (the centre by default); "press NAME" clicks the active button of that name; "show [NAME]"
 * prints the active objects, or those so named, as a tree.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public const float FrameStep = 1f / 30f;

	public static void Main()
	{
		Scenes.Register();
		Host.LoadScene("loading");

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			switch (words[0])
			{
				case "wait":
					Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
					break;
				case "tap":
					Tap(words.Length >= 3 ? new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)) : new Vector3(960f, 540f), null);
					break;
				case "press":
					Press(words.Length > 1 ? words[1] : string.Empty);
					break;
				case "show":
					Show(words.Length > 1 ? words[1] : null);
					break;
				default:
					Console.WriteLine("Unknown command: " + words[0]);
					break;
			}
		}
	}

	public static void Wait(float seconds)
	{
		for (int frames = (int)Math.Round(seconds / FrameStep); frames > 0; --frames)
		{
			Host.Frame(FrameStep);
		}
	}

	/// <summary>A press in one frame and the release in the next.</summary>
	public static void Tap(Vector3 screenPoint, Button button)
	{
		Host.Press(screenPoint, button);
		Host.Frame(FrameStep);
		Host.Release();
		Host.Frame(FrameStep);
	}

	/// <summary>Clicks the active button of that name, pressing over its centre.</summary>
	public static bool Press(string name)
	{
		Button button = Host.Objects.Select(go => go.GetComponent<Button>())
			.FirstOrDefault(b => b != null && b.name == name && Host.IsClickable(b));
		if (button == null)
		{
			Console.WriteLine("No active button " + name);
			return false;
		}
		Tap(Camera.main.WorldToScreenPoint(button.transform.position), button);
		return true;
	}

	private static void Show(string name)
	{
		foreach (GameObject root in Host.Roots)
		{
			Show(root, 0, name);
		}
	}

	private static void Show(GameObject go, int depth, string name)
	{
		if (!go.activeSelf)
		{
			return;
		}
		bool shown = name == null || go.name == name;
		if (shown)
		{
			Vector3 position = go.transform.localPosition;
			string line = new string(' ', depth * 2) + go.name + " (" + Number(position.x) + ", " + Number(position.y) + ")";
			Text text = go.GetComponent<Text>();
			CanvasGroup group = go.GetComponent<CanvasGroup>();
			if (text != null)
			{
				line += " text \"" + text.text + "\"";
			}
			if (group != null)
			{
				line += " alpha " + Number(group.alpha);
			}
			Console.WriteLine(line);
		}
		foreach (Transform child in go.transform)
		{
			Show(child.gameObject, shown ? depth + 1 : depth, shown ? null : name);
		}
	}

	private static string Number(float value)
	{
		return Math.Round(value, 2).ToString(CultureInfo.InvariantCulture);
	}
}
