/*
 * Stand-in for the LeanTween tween library (no registry serves it): a small working tween engine
 * written from the game's calls, with only the members they use. One hidden behaviour, on an object
 * kept over scene changes, advances every tween by Time.deltaTime each frame. A tween reads its
 * start value when it starts, after its delay; its last step sets the end value exactly, then its
 * onComplete runs. A tween whose GameObject has been destroyed ends quietly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
	linear,
	easeOutBack,
	easeInBack,
	easeInOutQuint
}

public class LTDescr
{
	public int uniqueId;

	internal GameObject m_target;
	internal bool m_hasTarget;
	internal float m_time;
	internal float m_delay;
	internal float m_passed;
	internal bool m_started;
	internal bool m_paused;
	internal bool m_ended;
	internal LeanTweenType m_ease = LeanTweenType.linear;
	/// <summary>Reads the start value; runs when the tween starts.</summary>
	internal Action m_begin;
	/// <summary>Applies the eased ratio, 1 on the last step.</summary>
	internal Action<float> m_apply;
	internal Action<float> m_onUpdate;
	internal Action m_onComplete;

	public LTDescr setOnUpdate(Action<float> onUpdate)
	{
		m_onUpdate = onUpdate;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		m_onComplete = onComplete;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		m_delay = delay;
		return this;
	}

	public LTDescr setEase(LeanTweenType ease)
	{
		m_ease = ease;
		return this;
	}
}

public class LeanTween : MonoBehaviour
{
	private static LeanTween s_instance;
	private static int s_lastId;

	private readonly List<LTDescr> m_tweens = new List<LTDescr>();

	public static LTDescr value(float from, float to, float time)
	{
		return value(null, from, to, time);
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		LTDescr tween = Add(gameObject, time);
		tween.m_apply = ratio =>
		{
			if (tween.m_onUpdate != null)
			{
				tween.m_onUpdate(Lerp(from, to, ratio));
			}
		};
		return tween;
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => t.localScale, value => t.localScale = value, to);
	}

	public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
	{
		return Add(canvasGroup.gameObject, time, () => canvasGroup.alpha, value => canvasGroup.alpha = value, to);
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => t.position, value => t.position = value, to);
	}

	/// <summary>Follows cubic Bezier curves whose points come in groups of four: start, control, control, end.</summary>
	public static LTDescr move(GameObject gameObject, Vector3[] path, float time)
	{
		int curves = path.Length / 4;
		LTDescr tween = Add(gameObject, time);
		tween.m_apply = ratio =>
		{
			// Each group of four gets an equal share of the time, with the second and third points
			// as the first and second controls; the real LeanTween reads a group as point, second
			// handle, first handle, point, and shares the time among the curves by their length.
			int curve = Math.Max(0, Math.Min((int)(ratio * curves), curves - 1));
			float t = ratio * curves - curve;
			float u = 1f - t;
			int i = curve * 4;
			gameObject.transform.position = ratio == 1f ? path[path.Length - 1] :
				path[i] * (u * u * u) + path[i + 1] * (3f * u * u * t) + path[i + 2] * (3f * u * t * t) + path[i + 3] * (t * t * t);
		};
		return tween;
	}

	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => t.eulerAngles, value => t.eulerAngles = value, to);
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => t.localPosition.x, value => t.localPosition.x = value, to);
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, () => t.localPosition.y, value => t.localPosition.y = value, to);
	}

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return Add(null, delayTime).setOnComplete(callback);
	}

	/// <summary>Ends the tween without completing it; an id that has ended is ignored.</summary>
	public static void cancel(int uniqueId)
	{
		LTDescr tween = Find(uniqueId);
		if (tween != null)
		{
			tween.m_ended = true;
			s_instance.m_tweens.Remove(tween);
		}
	}

	public static void pause(int uniqueId)
	{
		LTDescr tween = Find(uniqueId);
		if (tween != null)
		{
			tween.m_paused = true;
		}
	}

	public static void resume(int uniqueId)
	{
		LTDescr tween = Find(uniqueId);
		if (tween != null)
		{
			tween.m_paused = false;
		}
	}

	private static LTDescr Find(int uniqueId)
	{
		return s_instance ? s_instance.m_tweens.Find(tween => tween.uniqueId == uniqueId) : null;
	}

	private static LTDescr Add(GameObject target, float time)
	{
		if (!s_instance)
		{
			GameObject go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			s_instance = go.AddComponent<LeanTween>();
		}
		LTDescr tween = new LTDescr { uniqueId = ++s_lastId, m_target = target, m_hasTarget = target != null, m_time = time };
		s_instance.m_tweens.Add(tween);
		return tween;
	}

	/// <summary>A tween from the value read at its start to the end value.</summary>
	private static LTDescr Add(GameObject target, float time, Func<float> read, Action<float> write, float to)
	{
		float from = 0f;
		LTDescr tween = Add(target, time);
		tween.m_begin = () => from = read();
		tween.m_apply = ratio => write(Lerp(from, to, ratio));
		return tween;
	}

	private static LTDescr Add(GameObject target, float time, Func<Vector3> read, Action<Vector3> write, Vector3 to)
	{
		Vector3 from = Vector3.zero;
		LTDescr tween = Add(target, time);
		tween.m_begin = () => from = read();
		tween.m_apply = ratio => write(Lerp(from, to, ratio));
		return tween;
	}

	private static float Lerp(float from, float to, float ratio)
	{
		return ratio == 1f ? to : from + (to - from) * ratio;
	}

	private static Vector3 Lerp(Vector3 from, Vector3 to, float ratio)
	{
		return ratio == 1f ? to : from + (to - from) * ratio;
	}

	private static float Ease(LeanTweenType ease, float t)
	{
		const float s = 1.70158f;
		switch (ease)
		{
			case LeanTweenType.easeOutBack:
				t -= 1f;
				return t * t * ((s + 1f) * t + s) + 1f;
			case LeanTweenType.easeInBack:
				return t * t * ((s + 1f) * t - s);
			case LeanTweenType.easeInOutQuint:
				return t < 0.5f ? 16f * t * t * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 5) / 2f;
			default:
				return t;
		}
	}

	void Update()
	{
		foreach (LTDescr tween in m_tweens.ToArray())
		{
			if (tween.m_ended || tween.m_paused)
			{
				continue;
			}
			if (tween.m_hasTarget && !tween.m_target)
			{
				tween.m_ended = true;
				m_tweens.Remove(tween);
				continue;
			}
			tween.m_passed += Time.deltaTime;
			if (!tween.m_started)
			{
				if (tween.m_passed < tween.m_delay)
				{
					continue;
				}
				tween.m_started = true;
				tween.m_passed -= tween.m_delay;
				if (tween.m_begin != null)
				{
					tween.m_begin();
				}
			}
			bool last = tween.m_passed >= tween.m_time;
			if (tween.m_apply != null)
			{
				tween.m_apply(last ? 1f : Ease(tween.m_ease, tween.m_passed / tween.m_time));
			}
			if (last)
			{
				tween.m_ended = true;
				m_tweens.Remove(tween);
				if (tween.m_onComplete != null)
				{
					tween.m_onComplete();
				}
			}
		}
	}
}
