/*
 * Keeps the player's profile: music and sound volumes, a coin count, and a string-to-string flag
 * map, stored as profile.xml under Application.persistentDataPath. Changes call Save(), which by
 * default only marks the profile dirty. Update then writes the whole file, so several changes
 * within one frame become one write. Load reads the same layout back: volumes and coins as root
 * attributes, and flags as name/value pairs under a "flags" element.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using System.Xml;


public class User
{
	private float			m_musicVolume = 0.4f;
	private float			m_soundsVolume = 0.5f;
	
	private int				m_coins;
	
	private bool			m_needSave;
	
	private Dictionary<string, string> m_flags = new Dictionary<string, string>();
	
	// Constructor
	public User()
	{
	}
	
	// C# Properies
	
	public float MusicVolume
	{
		set
		{
			m_musicVolume = value;
			Save();
		}
		get
		{
			return(m_musicVolume);
		}
		
	}
	public float SoundsVolume
	{
		set
		{
			m_soundsVolume = value;
			Save();
		}
		get
		{
			return(m_soundsVolume);
		}
		
	}

	public int Coins
	{
		set
		{
			m_coins = value;
			Save();
		}
		get
		{
			return(m_coins);
		}
	}
	
	// Public methods

	public void ClearFlag(string flagName)
	{
		if (m_flags.ContainsKey(flagName))
		{
			m_flags.Remove(flagName);
		}
		Save();
	}

	public bool IsHaveCoins(int coinsCount)
	{
		if (coinsCount <= m_coins)
		{
			return(true);
		}

		return(false);
	}

	public void ChangeCoinsCount(string itemName, int delta)
	{
		// Only the item name "coins" changes the count; any other name still schedules a save.
		if (itemName == "coins")
		{
			m_coins += delta;
		}

		Save();
	}
	
	public bool IsFullScreen()
	{
		// A missing flag reads as an empty string, so full screen counts as on until "full_screen"
		// holds something other than "True".
		string flagName = GetFlagByName("full_screen");
		if (flagName == "True" ||
			flagName == string.Empty)
		{
			return(true);
		}

		return(false);
	}

	public void SetFlagByName(string flagName, string flagValue)
	{
		m_flags[flagName] = flagValue;
		Save();
	}

	public string GetFlagByName(string flagName)
	{
		if (m_flags.ContainsKey(flagName))
		{
			return(m_flags[flagName]);
		}

		return(string.Empty);
	}

	public int GetIntFlagByName(string flagName)
	{
		if (m_flags.ContainsKey(flagName))
		{
			// A non-numeric flag value throws here, and a missing flag reads as 0, so
			// SaveBestResult accepts any positive first result.
			return(Convert.ToInt32(m_flags[flagName]));
		}
		
		return(0);
	}

	public void SaveBestResult(int result)
	{
		int bestResult = GetIntFlagByName("best_result");
		if (result > bestResult)
		{
			SetFlagByName("best_result", result.ToString());
		}
	}
	
	public bool IsWasRealPurchase(string sku)
	{
		// Scans flags real_purchase_0 through real_purchase_9 for a value containing sku as a
		// substring. A missing flag is empty and never contains a non-empty sku.
		for (int i = 0; i < 10; ++i)
		{
			if (GetFlagByName("real_purchase_" + i.ToString()).IndexOf(sku) != -1)
			{
				return(true);
			}
		}

		return(false);
	}
	
	public void Save(bool delay = true)
	{
		if (delay == true)
		{
			m_needSave = true;
			return;
		}

		// Passing false writes immediately from the in-memory values and clears the dirty mark
		// first.
		m_needSave = false;
		
		string filename = System.IO.Path.Combine(Application.persistentDataPath, "profile.xml");
		XmlDocument doc = new XmlDocument();
		
		XmlNode docNode = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
		doc.AppendChild(docNode);
		
		XmlNode root = doc.CreateElement("root");
		doc.AppendChild(root);
		
		XmlAttribute coinsAttr = doc.CreateAttribute("coins");
		coinsAttr.Value = m_coins.ToString();
		root.Attributes.Append(coinsAttr);
		
		XmlAttribute attr = doc.CreateAttribute("music_volume");
		// Floats are written with the current culture's formatting and read back with
		// Convert.ToDecimal, which also uses the current culture.
		attr.Value = m_musicVolume.ToString();
		root.Attributes.Append(attr);
		
		attr = doc.CreateAttribute("sounds_volume");
		attr.Value = m_soundsVolume.ToString();
		root.Attributes.Append(attr);




		XmlNode flags = doc.CreateElement("flags");
		root.AppendChild(flags);
		foreach(KeyValuePair<string, string> pair in m_flags)
		{
			XmlNode flag = doc.CreateElement("flag");
			flags.AppendChild(flag);

			XmlAttribute nameAttr = doc.CreateAttribute("name");
			flag.Attributes.Append(nameAttr);
			nameAttr.Value = pair.Key;

			XmlAttribute valueAttr = doc.CreateAttribute("value");
			flag.Attributes.Append(valueAttr);
			valueAttr.Value = pair.Value;
		}
		
		doc.Save(filename);
		
	}
	
	public void Load()
	{
		string filename = System.IO.Path.Combine(Application.persistentDataPath, "profile.xml");
		Debug.Log("SAVE : " + filename);
		
		if (File.Exists(filename) == false)
		{
			return;
		}
		
		XmlDocument doc = new XmlDocument();
		// A null resolver keeps loading from fetching external DTDs or entities.
		doc.XmlResolver = null;
		doc.Load(filename);
		
		XmlElement root = doc.DocumentElement;
		if (root == null)
		{
			CommonFunctions.myassert(false, "Root element not found or xml doesn't load!");
			return;
		}
		
		foreach(XmlAttribute attr in root.Attributes)
		{
			if (attr.Name == "music_volume")
			{
				m_musicVolume = (float)Convert.ToDecimal(attr.Value);
			}
			else if (attr.Name == "sounds_volume")
			{
				m_soundsVolume = (float)Convert.ToDecimal(attr.Value);
			}
			else if (attr.Name == "coins")
			{
				m_coins = Convert.ToInt32(attr.Value);
			}

		}




		XmlNode flagsNode = root.SelectSingleNode("flags");
		 
		// If the root has no "flags" element, flagsNode is null and this loop throws. A flag
		// without a name attribute is stored under the empty key.
		foreach(XmlNode node in flagsNode.ChildNodes)
		{
			string name = string.Empty;
			string value = string.Empty;
			foreach(XmlAttribute attr in node.Attributes)
			{
				if (attr.Name == "name")
				{
					name = attr.Value;
				}

				if (attr.Name == "value")
				{
					value = attr.Value;
				}
			}

			m_flags[name] = value;
		}
	}

	// MonoBehaviour methods
	public void Update()
	{
		// User is not a MonoBehaviour, so Unity does not call this. Whatever owns it has to, or a
		// delayed save is written only by an explicit Save(false).
		if (m_needSave)
		{
			Save(false);
		}
	}

}
