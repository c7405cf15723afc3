/*
 * Plays one-shot or looping sound effects through a fixed pool of AudioSource components on the
 * same object. Update waits for GameApp to be initialized, then runs Init once to register the
 * instance and collect the sources. PlaySound loads clips from "sounds/" on first use, caches them
 * by name, and hands each one to the first source that is not playing.
 */
using System.Collections.Generic;

using UnityEngine;


public class			SoundsManager : MonoBehaviour 
{
	/// <summary>
	/// Null until the first Update after GameApp reports it is initialized, because Init assigns
	/// it.
	/// </summary>
	static private SoundsManager m_instance = null;

	private bool		m_inited;

	private List<AudioSource>			m_audioSources = new List<AudioSource>();
	private Dictionary<string, AudioClip>	m_loadedAudioClips = new Dictionary<string, AudioClip>();

	// Constructor
	public SoundsManager()
	{
	}

	// C# Properies
	static public SoundsManager Instance
	{
		get
		{
			return(m_instance);
		}
	}

	// Private methods
	private void Init()
	{
		m_instance = this;

		AudioSource[] audioSources = GetComponents<AudioSource>();
		for (int i = 0; i < audioSources.Length; ++i)
		{
			m_audioSources.Add(audioSources[i]);
		}

		SetVolume(1.0f);

		m_inited = true;
	}

	// Public methods
	public void SetVolume(float volumeValue)
	{
		for (int i = 0; i < m_audioSources.Count; ++i)
		{
			m_audioSources[i].volume = volumeValue;
		}
	}

	public AudioSource PlaySound(string soundName, float delay = 0.0f, bool needLoop = false)
	{
		if (Globals.gNeedPlaySounds == false)
		{
			return null;
		}


		string path = "sounds/" + soundName;

		AudioClip clip = null;
		// A failed load is cached as null, so a missing sound calls Resources.Load again on every
		// request.
		if (m_loadedAudioClips.ContainsKey(soundName))
		{
			clip = m_loadedAudioClips[soundName];
		}

		if (clip == null)
		{
			clip = Resources.Load<AudioClip>(path);
			m_loadedAudioClips[soundName] = clip;
		}

		if (clip != null)
		{
			// When every source is busy, the sound is dropped with an assert and null is returned.
			// The pool size is the number of AudioSource components on the object.
			AudioSource asrc = GetFreeAudioSource();
			if (asrc != null)
			{
				asrc.clip = clip;
				asrc.loop = needLoop;
				if (delay > 0.0f)
				{
					asrc.PlayDelayed(delay);
				}
				else
				{
					asrc.Play();
				}
				return asrc;
			}
			else
			{
				CommonFunctions.myassert(false, string.Empty);
				return null;
			}
		}
		else
		{
			CommonFunctions.myassert(false, soundName + "sound not found");

			return null;
		}
	}
	
	private AudioSource GetFreeAudioSource()
	{
		foreach(AudioSource src in m_audioSources)
		{
			if (src.isPlaying == true)
			{
				continue;
			}

			return(src);
		}

		CommonFunctions.myassert(false, string.Empty);
		return null;
	}

	// MonoBehaviour methods
	public void Update()
	{
		if (Globals.gGameApp == null)
			return;
		
		if (Globals.gGameApp.Inited == false)
			return;
		
		if (m_inited == false)
		{
			Init();
		}
	}
}
