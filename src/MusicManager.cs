/*
 * Plays background music as a shuffled playlist of "music/theme_N" clips, fading each track in and
 * starting another once the current clip's length has run out. Update waits for GameApp to be
 * initialized and runs Init once. It then counts down the clip time and calls StartMusic at zero,
 * provided a board with a type is active.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class			MusicManager : MonoBehaviour
{
	static private MusicManager m_instance = null;

	private float			m_audioClipTime;

	private	AudioSource		m_audioSource;
	private	bool			m_inited;

	private List<string>	m_allMusicFileNames = new List<string>();
	private List<string>	m_usedMusicFileNames = new List<string>();
	
	private string			m_playedMusicFileName = string.Empty;
	
	/// <summary>
	/// Cleared during the first fade-down so that Update does not call StartMusic again before
	/// PlayMusic has started a track. PlayMusic sets it back.
	/// </summary>
	private bool			m_needStartNewTrack = true;

	// Constructor
	public MusicManager()
	{
	}

	// C# Properies
	static public MusicManager Instance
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

		m_audioSource = GetComponent<AudioSource>();
		m_audioSource.volume = 1.0f;

		InitPossibleMusicTracks();

		m_inited = true;
	}

	private void BuildShuffledMusicFileNames()
	{
		m_usedMusicFileNames = CommonFunctions.ShuffleList(m_allMusicFileNames);
	}

	void InitPossibleMusicTracks()
	{
		// Probes theme_1, theme_2 and so on, stopping at the first missing number, so clips must
		// be numbered without gaps. At most 99 are found.
		for (int i = 1; i < 100; ++i)
		{
			string path = "music/theme_" + i.ToString();

			UnityEngine.Object testAudio = Resources.Load<AudioClip>(path);
			if (testAudio == null)
			{
				break;
			}
			m_allMusicFileNames.Add(path);
		}
	}

	private bool IsPlaying()
	{
		if (m_audioClipTime <= 0)
		{
			return(false);
		}
		return(true);
	}

	// Public methods
	public void StartMusic()
	{
		if (Globals.gNeedPlayMusic == false)
		{
			return;
		}

		if (m_playedMusicFileName.Length == 0)
		{
			m_needStartNewTrack = false;
			// Before the first track, the current volume fades to zero over 1 second, and
			// PlayMusic runs as the completion callback.
			FadeDownMusicVolume(PlayMusic, 1.0f);
		}
		else
		{
			PlayMusic();
		}
	}

	void PlayMusic()
	{
		// The shuffled list is consumed from the front and rebuilt when empty, so every track
		// plays once per round. If no tracks were found, indexing it throws.
		if (m_usedMusicFileNames.Count == 0)
		{
			BuildShuffledMusicFileNames();
		}

		string prevMusicFileName = m_playedMusicFileName;
		m_playedMusicFileName = m_usedMusicFileNames[0];
		m_usedMusicFileNames.RemoveAt(0);

		while (prevMusicFileName == m_playedMusicFileName)
		{
			m_playedMusicFileName = m_usedMusicFileNames[0];
			m_usedMusicFileNames.RemoveAt(0);
		}

		m_audioSource.clip = Resources.Load<AudioClip>(m_playedMusicFileName);
		m_audioClipTime = m_audioSource.clip.length;

		m_audioSource.volume = 0.0f;
		m_audioSource.Play();

		FadeUpMusicVolume(5.0f);

		m_needStartNewTrack = true;
	}

	public void FadeUpMusicVolume(float time = 5.0f)
	{
		float startValue = m_audioSource.volume;
		LeanTween.value(gameObject, startValue, 1.0f, time).setOnUpdate( (float value) => { SetVolume(value); } );
	}

	public void FadeDownMusicVolume(System.Action onComplete = null, float time = 5.0f)
	{
		float startValue = m_audioSource.volume;
		LeanTween.value(gameObject, startValue, 0.0f, time).setOnUpdate( (float value) => { SetVolume(value); } ).setOnComplete(onComplete);
	}

	public void SetVolume(float volumeValue)
	{
		if (m_audioSource != null)
		{
			m_audioSource.volume = volumeValue;
		}
	}

	public void StopMusic()
	{
		if (m_audioSource != null)
		{
			m_audioSource.Stop();
		}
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

		if (Globals.gGameApp.Board == null)
		{
			return;
		}

		if (Globals.gGameApp.Board.Type == BoardType.NO_TYPE)
		{
			return;
		}

		m_audioClipTime -= Time.deltaTime;
		m_audioClipTime = CommonFunctions.ClampDown(m_audioClipTime, 0.0f);

		if (m_audioClipTime <= 0.0f)
		{
			if (m_needStartNewTrack == true)
			{
				StartMusic();
			}
		}
	}
}
