/*
 * Stand-in for the Unity engine (not the engine itself): the host's side of it. The program that
 * plays the game registers a builder for each scene, loads the first one, runs frames and gives the
 * input. A frame: Time.deltaTime, the press or the click on release, last frame's animation events,
 * Start then Update on the behaviours, then the frame's destroys and the scene load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<KeyValuePair<Animator, string>> s_triggers = new List<KeyValuePair<Animator, string>>();
		internal static string s_pendingScene;
		/// <summary>Unscaled seconds since the start.</summary>
		internal static float s_time;

		private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		private static readonly List<Object> s_toDestroy = new List<Object>();
		private static readonly Dictionary<string, Action> s_sceneBuilders = new Dictionary<string, Action>();
		private static readonly Dictionary<Tuple<Type, string>, MethodInfo> s_methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
		/// <summary>While not null, Awake waits here until the objects being made are complete.</summary>
		private static List<MonoBehaviour> s_awakeQueue;
		private static bool s_pressPending;
		private static bool s_releasePending;
		private static Button s_pressedButton;

		public static void RegisterScene(string sceneName, Action build)
		{
			s_sceneBuilders[sceneName] = build;
		}

		/// <summary>The scene's root objects, in the order they were made.</summary>
		public static GameObject[] Roots
		{
			get { return s_objects.Where(go => go.transform.parent == null).ToArray(); }
		}

		/// <summary>Every object of the scene in the tree's order, each before its children.</summary>
		public static IEnumerable<GameObject> Objects
		{
			get { return Roots.SelectMany(Subtree); }
		}

		/// <summary>Replaces the scene at once: the objects not kept go, the builder runs, then every Awake.</summary>
		public static void LoadScene(string sceneName)
		{
			foreach (GameObject go in s_objects)
			{
				Transform root = go.transform;
				while (root.parent != null)
				{
					root = root.parent;
				}
				go.m_destroyed |= !root.gameObject.m_keep;
			}
			RemoveDestroyed();
			s_awakeQueue = new List<MonoBehaviour>();
			s_sceneBuilders[sceneName]();
			RunAwakes();
		}

		/// <summary>Ends every object and pending step, as a new start of the program would.</summary>
		public static void Reset()
		{
			s_objects.ForEach(go => go.m_destroyed = true);
			RemoveDestroyed();
			s_toDestroy.Clear();
			s_triggers.Clear();
			s_pendingScene = null;
			s_pressPending = s_releasePending = false;
			s_pressedButton = null;
			Input.s_buttonDown = false;
			Time.timeScale = 1f;
		}

		/// <summary>A press at a screen point, seen in the next frame, on the given button or the one under the point.</summary>
		public static void Press(Vector3 screenPoint, Button button = null)
		{
			Input.mousePosition = screenPoint;
			s_pressPending = true;
			s_pressedButton = button ?? ButtonAt(screenPoint);
		}

		/// <summary>The release: the pressed button's onClick fires in the next frame.</summary>
		public static void Release()
		{
			s_releasePending = true;
		}

		public static void Frame(float step)
		{
			s_time += step;
			Time.deltaTime = step * Time.timeScale;
			Input.s_buttonDown = s_pressPending;
			s_pressPending = false;
			if (s_releasePending)
			{
				s_releasePending = false;
				Click();
			}
			FireTriggers();

			MonoBehaviour[] behaviours = s_behaviours.ToArray();
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (Runs(behaviour) && !behaviour.m_started)
				{
					behaviour.m_started = true;
					Call(behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (Runs(behaviour) && behaviour.m_started)
				{
					Call(behaviour, "Update");
				}
			}

			foreach (Object obj in s_toDestroy.ToArray())
			{
				if (obj is GameObject go)
				{
					go.transform.SetParentKeepLocal(null);
					MarkDestroyed(go);
				}
				else
				{
					obj.m_destroyed = true;
					((Component)obj).gameObject.m_components.Remove((Component)obj);
				}
			}
			s_toDestroy.Clear();
			RemoveDestroyed();
			if (s_pendingScene != null)
			{
				string sceneName = s_pendingScene;
				s_pendingScene = null;
				LoadScene(sceneName);
			}
		}

		/// <summary>A button that a click reaches: active, enabled, and under no CanvasGroup that blocks input.</summary>
		public static bool IsClickable(Button button)
		{
			if (!button || !button.enabled || !button.interactable || !button.gameObject.activeInHierarchy)
			{
				return false;
			}
			for (Transform t = button.transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && (!group.interactable || !group.blocksRaycasts))
				{
					return false;
				}
			}
			return true;
		}

		internal static void Register(MonoBehaviour behaviour)
		{
			s_behaviours.Add(behaviour);
			if (s_awakeQueue != null)
			{
				s_awakeQueue.Add(behaviour);
			}
			else
			{
				Call(behaviour, "Awake");
			}
		}

		internal static GameObject Instantiate(GameObject original)
		{
			bool outermost = s_awakeQueue == null;
			if (outermost)
			{
				s_awakeQueue = new List<MonoBehaviour>();
			}
			GameObject copy = Copy(original, null);
			if (outermost)
			{
				RunAwakes();
			}
			return copy;
		}

		internal static void Destroy(Object obj)
		{
			if (obj)
			{
				s_toDestroy.Add(obj);
			}
		}

		/// <summary>Built-in components copy their values; each behaviour is a new instance of its type.</summary>
		private static GameObject Copy(GameObject original, Transform parent)
		{
			GameObject copy = new GameObject(original.name, true, (Transform)original.transform.Clone());
			copy.m_activeSelf = original.m_activeSelf;
			copy.transform.SetParentKeepLocal(parent);
			foreach (Component component in original.m_components.Skip(1))
			{
				if (component is MonoBehaviour)
				{
					copy.AddComponent(component.GetType());
				}
				else
				{
					copy.Attach(component.Clone());
				}
			}
			foreach (Transform child in original.transform)
			{
				Copy(child.gameObject, copy.transform);
			}
			return copy;
		}

		private static void RunAwakes()
		{
			List<MonoBehaviour> queue = s_awakeQueue;
			s_awakeQueue = null;
			foreach (MonoBehaviour behaviour in queue)
			{
				if (behaviour)
				{
					Call(behaviour, "Awake");
				}
			}
		}

		private static void MarkDestroyed(GameObject go)
		{
			go.m_destroyed = true;
			foreach (Transform child in go.transform)
			{
				MarkDestroyed(child.gameObject);
			}
		}

		private static void RemoveDestroyed()
		{
			s_objects.RemoveAll(go => go.m_destroyed);
			s_behaviours.RemoveAll(behaviour => !behaviour);
		}

		private static bool Runs(MonoBehaviour behaviour)
		{
			return behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
		}

		private static void Click()
		{
			Button button = s_pressedButton;
			s_pressedButton = null;
			if (IsClickable(button))
			{
				EventSystem.current.currentSelectedGameObject = button.gameObject;
				try
				{
					button.onClick.Invoke();
				}
				catch (Exception e)
				{
					Debug.LogError(e);
				}
			}
		}

		/// <summary>The last clickable button in the tree's order (the one drawn on top) whose rectangle holds the point.</summary>
		private static Button ButtonAt(Vector3 point)
		{
			Button found = null;
			foreach (GameObject go in Objects)
			{
				Button button = go.GetComponent<Button>();
				RectTransform rect = go.transform as RectTransform;
				if (button != null && rect != null && IsClickable(button))
				{
					Vector3 centre = Camera.main.WorldToScreenPoint(rect.position);
					Vector3 scale = rect.lossyScale;
					if (Math.Abs(point.x - centre.x) <= rect.sizeDelta.x * scale.x / 2f &&
						Math.Abs(point.y - centre.y) <= rect.sizeDelta.y * scale.y / 2f)
					{
						found = button;
					}
				}
			}
			return found;
		}

		private static IEnumerable<GameObject> Subtree(GameObject go)
		{
			return new[] { go }.Concat(go.transform.m_children.SelectMany(child => Subtree(child.gameObject)));
		}

		/// <summary>Last frame's triggers call their animation events' methods on the object's behaviours.</summary>
		private static void FireTriggers()
		{
			KeyValuePair<Animator, string>[] due = s_triggers.ToArray();
			s_triggers.Clear();
			foreach (KeyValuePair<Animator, string> trigger in due)
			{
				Animator animator = trigger.Key;
				if (!animator || !animator.enabled)
				{
					continue;
				}
				if (animator.speed == 0f)
				{
					s_triggers.Add(trigger);
					continue;
				}
				foreach (string methodName in animator.m_events[trigger.Value])
				{
					foreach (MonoBehaviour behaviour in animator.GetComponents<MonoBehaviour>())
					{
						Call(behaviour, methodName);
					}
				}
			}
		}

		/// <summary>Calls a method by name whatever its visibility, as the engine calls Awake, Start and Update.</summary>
		private static void Call(MonoBehaviour behaviour, string methodName)
		{
			Tuple<Type, string> key = Tuple.Create(behaviour.GetType(), methodName);
			if (!s_methods.TryGetValue(key, out MethodInfo method))
			{
				for (Type type = key.Item1; method == null && type != typeof(MonoBehaviour); type = type.BaseType)
				{
					method = type.GetMethod(methodName, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				}
				s_methods[key] = method;
			}
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(behaviour, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}
	}
}
