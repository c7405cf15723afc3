/*
 * Stand-in for the Unity engine (not the engine itself): the built-in components and assets the
 * game's scripts use. They keep the values the code sets; nothing is drawn or simulated. Animator
 * triggers fire the animation events a prefab lists; AudioSource prints a line when it plays.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text;
	}

	public class Sprite : Object
	{
		public Rect rect;
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class Texture2D : Object
	{
	}

	public class Font : Object
	{
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;

		/// <summary>Trigger name to the methods its animation events call, from the prefab.</summary>
		internal Dictionary<string, string[]> m_events = new Dictionary<string, string[]>();

		/// <summary>The events fire in the next frame, not while disabled or at speed 0.</summary>
		public void SetTrigger(string triggerName)
		{
			if (m_events.ContainsKey(triggerName))
			{
				Host.s_triggers.Add(new KeyValuePair<Animator, string>(this, triggerName));
			}
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		private bool m_playing;
		private float m_endTime;

		public bool isPlaying
		{
			get { return m_playing && (loop || Host.s_time < m_endTime); }
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			m_playing = true;
			m_endTime = Host.s_time + delay + clip.length;
			Debug.Log("Play " + clip.name + (delay > 0f ? " after " + delay + " s" : string.Empty));
		}

		public void Stop()
		{
			m_playing = false;
		}
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public int sortingOrder;
		public Color color = Color.white;
	}

	public enum RigidbodyType2D
	{
		Dynamic,
		Kinematic
	}

	public enum ForceMode2D
	{
		Impulse
	}

	public class Rigidbody2D : Component
	{
		public RigidbodyType2D bodyType;
		public bool simulated = true;

		public void AddForce(Vector2 force, ForceMode2D mode)
		{
		}

		public void AddTorque(float torque, ForceMode2D mode)
		{
		}
	}

	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
	}

	public class CapsuleCollider2D : Collider2D
	{
	}

	public class PolygonCollider2D : Collider2D
	{
	}

	public class HingeJoint2D : Behaviour
	{
	}

	public static class Physics2D
	{
		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
		{
		}
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public int fontSize = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;

		public float preferredWidth
		{
			get { return sprite ? sprite.rect.width : 0f; }
		}

		public void SetNativeSize()
		{
			if (sprite && rectTransform)
			{
				rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
			}
		}
	}

	public struct ColorBlock
	{
		public Color disabledColor;
	}

	public class Button : Behaviour
	{
		public class ButtonClickedEvent
		{
			private readonly List<Action> m_listeners = new List<Action>();

			public void AddListener(Action call)
			{
				m_listeners.Add(call);
			}

			internal void Invoke()
			{
				foreach (Action call in m_listeners.ToArray())
				{
					call();
				}
			}
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public bool interactable = true;
		public ColorBlock colors;

		internal override Component Clone()
		{
			Button copy = (Button)base.Clone();
			copy.onClick = new ButtonClickedEvent();
			return copy;
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem
	{
		public static EventSystem current { get; } = new EventSystem();

		/// <summary>The button being clicked.</summary>
		public GameObject currentSelectedGameObject { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadScene(string sceneName)
		{
			Host.s_pendingScene = sceneName;
		}
	}
}
