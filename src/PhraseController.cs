/*
 * Shows a speech bubble beside a fighter in reaction to battle events. PushEvent queues events. In
 * each frame with no bubble showing, Update takes one queued event, rolls its show chance through
 * RandomProb, may fade the bubble in, and clears the queue. A shown bubble stays about 2 seconds,
 * then fades out. Init must run before any event is handled, since it creates the bubble.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class			PhraseController : MonoBehaviour 
{
	private GameObject 				m_bubble;
	private Text					m_phraseLabel;

	private List<EventPhraseType>	m_events = new List<EventPhraseType>();
	/// <summary>
	/// Per-event show chance in percent; the rest up to 100 is the skip weight. An event type with
	/// no entry asserts and clears the queue.
	/// </summary>
	private Dictionary<EventPhraseType, int>	m_eventsProb = new Dictionary<EventPhraseType, int>();

	private bool					m_accelerated;
	
	private bool					m_onShowPhrase = false;
	private float					m_showTime = 0;
	
	// Constructor
	public PhraseController()
	{
	}

	void Awake()
	{
	}
	
	// C# Properies
	public bool Accelerated
	{
		set
		{
			m_accelerated = value;
			// Turning acceleration on drops queued events, fades out a shown bubble and frees the
			// bubble state at once, and PushEvent ignores new events while it stays on.
			if (m_accelerated == true)
			{
				m_events.Clear();
				if (m_onShowPhrase == true)
				{
					m_showTime = 0.0f;
					HidePhrase();
				}
				m_onShowPhrase = false;
			}
		}
	}
	
	// Public methods
	public void Init(bool isEnemy)
	{
		m_bubble = Instantiate(Resources.Load("prefabs/interface/battle_phrase_bubble") as GameObject);
		m_bubble.transform.SetParent(gameObject.transform);
		m_bubble.transform.SetAsLastSibling();

		// x is -200 for the player and 200 for the enemy, which puts the bubble on opposite sides.
		// The back image is flipped horizontally for the player.
		Vector3 posByPlayer = new Vector3(-200.0f, 550.0f, 0.0f);
		if (isEnemy == true)
		{
			posByPlayer.x = 200.0f;
		}
		m_bubble.transform.localPosition = posByPlayer;

		GameObject back = m_bubble.transform.Find("back").gameObject;
		Vector3 backLocalScale = new Vector3(1.0f, 1.0f, 1.0f);
		if (isEnemy == false)
		{
			backLocalScale.x = -1.0f;
		}
		back.transform.localScale = backLocalScale;
		
		m_phraseLabel = m_bubble.transform.Find("phrase_label").gameObject.GetComponent<Text>();

		CanvasGroup canvasGroup = m_bubble.GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0.0f;

		InitEventsProb();
	}

	private void InitEventsProb()
	{
	}
	
	public void PushEvent(EventPhraseType type)
	{
		if (m_accelerated == true)
		{
			return;
		}

		m_events.Add(type);
	}
	
	private void ShowPhrase(EventPhraseType type)
	{
		m_onShowPhrase = true;

		CanvasGroup canvasGroup = m_bubble.GetComponent<CanvasGroup>();
		LeanTween.alphaCanvas(canvasGroup, 1.0f, 0.2f);
	}

	private void HidePhrase()
	{
		CanvasGroup canvasGroup = m_bubble.GetComponent<CanvasGroup>();
		// m_onShowPhrase stays true until the 0.5 second fade completes, so no new phrase starts
		// while the bubble is still fading.
		LeanTween.alphaCanvas(canvasGroup, 0.0f, 0.5f).setOnComplete( () =>
		                                                             {
			m_onShowPhrase = false;
		});
	}
	
	public bool IsPhraseWasShown()
	{
		if (m_events.Count > 0)
		{
			return(false);
		}

		if (m_accelerated == true)
		{
			return(true);
		}

		return(!m_onShowPhrase);
	}

	// MonoBehaviour methods
	void Update()
	{
		if (m_onShowPhrase == true)
		{
			m_showTime += Time.deltaTime;
			if (m_showTime >= 2.0f)
			{
				m_showTime = 0.0f;
				HidePhrase();
			}
		}
		else
		{
			if (m_events.Count <= 0)
			{
				return;
			}
			
			EventPhraseType highPriorityType = GetHighPriorityEvent();
			if (m_eventsProb.ContainsKey(highPriorityType) == true)
			{
				// Example: a chance of 30 makes "show" cover [0,30) and "skip" [30,100), so the
				// bubble appears about 30% of the time. The queue is cleared either way.
				RandomProb prob = new RandomProb();
				prob.AddValue("show", m_eventsProb[highPriorityType]);
				prob.AddValue("skip", 100 - m_eventsProb[highPriorityType]);
				
				string val = prob.GetRandomValue();
				if (val == "show")
				{
					ShowPhrase(highPriorityType);
				}
				
				m_events.Clear();
			}
			else
			{
				CommonFunctions.myassert(false, string.Empty);
				m_events.Clear();
			}
			
		}
	}
	
	public EventPhraseType GetHighPriorityEvent()
	{
		EventPhraseType res = EventPhraseType.NONE;
		int resPriority = -1;
		
		foreach (EventPhraseType type in m_events)
		{
			if (resPriority == -1)
			{
				res = type;
			}
			
			int i = 0;
			foreach (EventPhraseType k in m_eventsProb.Keys)
			{
				if (k == type && i > resPriority)
				{
					res = k;
					resPriority = i;
					break;
				}
				
				++i;
			}
		}
		
		return(res);
	}
}
