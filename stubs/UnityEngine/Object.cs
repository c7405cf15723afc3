/*
 * Stand-in for the Unity engine (not the engine itself): the object tree. Objects, GameObjects,
 * components and transforms with only the members the game's scripts call. A destroyed object
 * compares equal to null and is false as a bool, as in Unity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Holds the object tree as plain lists with no engine behind it, so several engine calls
	/// behave differently, as noted below.
	/// </summary>
	public class Object
	{
		internal bool m_destroyed;
		private string m_name;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		internal virtual bool IsAlive
		{
			get { return !m_destroyed; }
		}

		private static bool Alive(Object obj)
		{
			return (object)obj != null && obj.IsAlive;
		}

		public static implicit operator bool(Object obj)
		{
			return Alive(obj);
		}

		public static bool operator ==(Object a, Object b)
		{
			if (!Alive(a) || !Alive(b))
			{
				return !Alive(a) && !Alive(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return (other == null || other is Object) && this == (Object)other;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be copied here, and a component fails the cast, whereas Unity
			// copies the component's object and returns the copied component.
			return Host.Instantiate((GameObject)original);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)(Object)Host.Instantiate(original as GameObject);
		}

		public static void Destroy(Object obj)
		{
			Host.Destroy(obj);
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			go.m_keep = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_keep;
		internal readonly bool m_inScene;

		public GameObject(string name, params Type[] components)
			: this(name, true, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform())
		{
			foreach (Type type in components)
			{
				if (!typeof(Transform).IsAssignableFrom(type))
				{
					AddComponent(type);
				}
			}
		}

		internal GameObject(string name, bool inScene, Transform transform)
		{
			this.name = name;
			m_inScene = inScene;
			Attach(transform);
			if (inScene)
			{
				Host.s_objects.Add(this);
			}
		}

		public Transform transform
		{
			get { return (Transform)m_components[0]; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get { return m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			// Only the flag changes here, while Unity would also call OnEnable or OnDisable.
			m_activeSelf = value;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in m_components)
			{
				if (component is T found)
				{
					return found;
				}
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			return m_components.OfType<T>().ToArray();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			return Attach((Component)Activator.CreateInstance(type));
		}

		internal Component Attach(Component component)
		{
			component.m_gameObject = this;
			m_components.Add(component);
			// Awake runs here even on an inactive object, while Unity waits until the object is
			// first active.
			if (m_inScene && component is MonoBehaviour behaviour)
			{
				Host.Register(behaviour);
			}
			return component;
		}

		/// <summary>Finds an active object of the scene by name.</summary>
		public static GameObject Find(string name)
		{
			return Host.s_objects.FirstOrDefault(go => go.IsAlive && go.name == name && go.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject.transform; }
		}

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		internal override bool IsAlive
		{
			get { return !m_destroyed && m_gameObject != null && m_gameObject.IsAlive; }
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return m_gameObject.GetComponents<T>();
		}

		/// <summary>The copy that Instantiate puts on a new object: the same values.</summary>
		internal virtual Component Clone()
		{
			return (Component)MemberwiseClone();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_started;
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 eulerAngles;

		public Transform parent
		{
			get { return m_parent; }
		}

		public Vector3 lossyScale
		{
			get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			// Rotation is left out, so eulerAngles never moves a child here, unlike in Unity.
			get { return m_parent == null ? localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, localPosition); }
			set
			{
				if (m_parent == null)
				{
					localPosition = value;
					return;
				}
				Vector3 scale = m_parent.lossyScale;
				Vector3 offset = value - m_parent.position;
				localPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
			}
		}

		private static float Divide(float value, float scale)
		{
			return scale == 0f ? 0f : value / scale;
		}

		/// <summary>Moves the transform under a new parent, keeping its world position.</summary>
		public void SetParent(Transform newParent)
		{
			Vector3 world = position;
			SetParentKeepLocal(newParent);
			position = world;
		}

		internal void SetParentKeepLocal(Transform newParent)
		{
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = newParent;
			if (newParent != null)
			{
				newParent.m_children.Add(this);
			}
		}

		public void SetAsFirstSibling()
		{
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
				m_parent.m_children.Insert(0, this);
			}
		}

		public void SetAsLastSibling()
		{
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
				m_parent.m_children.Add(this);
			}
		}

		/// <summary>A direct child by name, active or not.</summary>
		public Transform Find(string childName)
		{
			// Only direct children match here, while Unity also follows a path with slashes.
			return m_children.FirstOrDefault(child => child.name == childName);
		}

		public IEnumerator GetEnumerator()
		{
			return m_children.ToArray().GetEnumerator();
		}

		internal override Component Clone()
		{
			Transform copy = (Transform)base.Clone();
			copy.m_parent = null;
			copy.m_children = new List<Transform>();
			return copy;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;

		public Rect rect
		{
			// The rectangle is always centred here, while Unity's depends on the pivot.
			get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); }
		}
	}
}
