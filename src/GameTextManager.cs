/*
 * Loads the text table for the current language from a Resources text asset into an id-to-string
 * map when constructed, and answers lookups by id. Each kept line is an integer id, a space, then
 * the text. For the "_en" postfix, every loaded text then has "click" and "Click" rewritten to
 * "tap" and "Tap". A missing id asserts and returns an empty string.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class GameTextManager
{
	private Dictionary<int, string> m_gameTexts = new Dictionary<int, string>();

	public GameTextManager()
	{
		ParseGameText();

		if (Globals.gCurrentLangPostfix == "_en")
		{
			ReplaceWord("click", "tap");
			ReplaceWord("Click", "Tap");
		}
	}

	public string GetGameText(int textId)
	{
		if (m_gameTexts.ContainsKey(textId))
		{
			return m_gameTexts[textId];
		}
		else
		{
			CommonFunctions.myassert(false, "Text not found! TextId " + textId);

			return string.Empty;
		}
	}

	private void ReplaceWord(string from, string to)
	{
		Dictionary<int, string> newTexts = new Dictionary<int, string>();

		// Changes are collected in a second map and written back afterwards, because assigning
		// into m_gameTexts while enumerating it would invalidate the enumerator.
		foreach (KeyValuePair<int, string> pair in m_gameTexts)
		{
			int index = pair.Value.IndexOf(from);
			if (index >= 0)
			{
				string newString = pair.Value.Replace(from, to);
				newTexts[pair.Key] = newString;
			}
		}

		foreach (KeyValuePair<int, string> pair in newTexts)
		{
			m_gameTexts[pair.Key] = pair.Value;
		}
	}

	private void ParseGameText()
	{
		TextAsset textAsset = Resources.Load("data/game_texts" + Globals.gCurrentLangPostfix) as TextAsset;
		// Splitting on both '\r' and '\n' with RemoveEmptyEntries accepts either line ending and
		// drops blank lines.
		string [] lines = textAsset.text.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
		if (lines.Length == 0)
		{
			CommonFunctions.myassert(false, "File not found or can't read!");
			return;
		}

		foreach (string line in lines)
		{
			if (line.Length == 0)
			{
				continue;
			}

			// A line containing "//" or "--/" anywhere, not just at its start, is skipped as a
			// comment.
			if (line.IndexOf("//") != -1 ||
			    line.IndexOf("--/") != -1)
			{
				continue;
			}

			string[] pair = line.Split(' ');
			if (pair.Length < 2)
			{
				continue;
			}

			if (pair[0] == string.Empty)
			{
				continue;
			}

			int textId = -1;
			int spaceIndex = line.IndexOf(' ');
			if (spaceIndex != -1)
			{
				// Example: "12 Press start " stores "Press start" under id 12 with one trailing
				// space trimmed. A later line with id 12 overwrites it, and a non-numeric id
				// throws from Convert.ToInt32.
				textId = Convert.ToInt32(line.Substring(0, spaceIndex));
				string value = line.Substring(spaceIndex + 1, line.Length - spaceIndex - 1);
				string outString = value;
				if (outString != string.Empty)
				{
					char lastChar = value[value.Length - 1];
					if (lastChar == ' ')
					{
						outString = value.Substring(0, value.Length - 1);
					}
				}
				m_gameTexts[textId] = outString;
			}
			else
			{
				textId = Convert.ToInt32(line);
				m_gameTexts[textId] = " ";
			}
		}
	}
}
