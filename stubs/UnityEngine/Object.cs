// Stand-in for Unity's UnityEngine objects (Object, GameObject, Component, MonoBehaviour, Transform).
// Not Unity: a plain replacement that lets the game's scripts run under the host loop in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Game objects, components and transforms are plain C# objects that hand their lifetime,
	/// activation, copying and coroutines to the Host class, and destroyed objects compare equal to
	/// null through the overloaded operators.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute {}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type _type) { type = _type; }
	}

	public class Object
	{
		internal bool m_destroyed;
		string m_name = "";
		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool IsNull(Object _o) { return ReferenceEquals(_o, null) || _o.m_destroyed; }
		public static bool operator ==(Object _a, Object _b)
		{
			bool an = IsNull(_a), bn = IsNull(_b);
			if (an || bn) return an && bn;
			return ReferenceEquals(_a, _b);
		}
		public static bool operator !=(Object _a, Object _b) { return !(_a == _b); }
		public static implicit operator bool(Object _o) { return !IsNull(_o); }
		public override bool Equals(object _o) { return _o is Object o ? this == o : (_o == null && m_destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>
		/// _t is ignored, so the object is queued with Host no matter what delay is given, unlike
		/// Unity, which destroys it after _t seconds.
		/// </summary>
		public static void Destroy(Object _obj, float _t = 0) { if (!IsNull(_obj)) Host.QueueDestroy(_obj); }
		public static void DestroyImmediate(Object _obj) { if (!IsNull(_obj)) Host.DestroyNow(_obj); }
		public static void DontDestroyOnLoad(Object _obj)
		{
			GameObject go = _obj as GameObject ?? (_obj as Component)?.gameObject;
			// This marks the root of the object's hierarchy, so passing a child keeps its whole
			// tree, unlike Unity, which applies DontDestroyOnLoad only to root objects and warns
			// for any other.
			if (go != null) go.transform.root.gameObject.m_keep = true;
		}

		public static T FindAnyObjectByType<T>() where T : Object { foreach (T t in Host.Live<T>()) return t; return null; }
		public static T FindObjectOfType<T>() where T : Object { return FindAnyObjectByType<T>(); }
		public static T Instantiate<T>(T _original) where T : Object { return (T)Host.Copy(_original, null, false); }
		public static T Instantiate<T>(T _original, Transform _parent) where T : Object { return (T)Host.Copy(_original, _parent, false); }
		public static T Instantiate<T>(T _original, Transform _parent, bool _worldPositionStays) where T : Object { return (T)Host.Copy(_original, _parent, _worldPositionStays); }
		public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation) where T : Object
		{
			T copy = (T)Host.Copy(_original, null, false, true);
			Transform t = (copy as GameObject)?.transform ?? (copy as Component).transform;
			t.position = _position;
			t.rotation = _rotation;
			Host.Wake(t.gameObject);
			return copy;
		}
		public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation, Transform _parent) where T : Object
		{
			T copy = (T)Host.Copy(_original, null, false, true);
			Transform t = (copy as GameObject)?.transform ?? (copy as Component).transform;
			t.SetParent(_parent, false);
			t.position = _position;
			t.rotation = _rotation;
			Host.Wake(t.gameObject);
			return copy;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_active = true;
		internal bool m_keep;
		internal bool m_asset;
		internal bool m_awoken;
		internal int m_sceneHandle;
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") {}
		public GameObject(string _name)
		{
			name = _name;
			m_asset = Host.m_buildingAsset;
			AddInternal(typeof(Transform));
			Host.RegisterRoot(this);
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy { get { return !m_destroyed && m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool _value)
		{
			if (m_active == _value) return;
			bool was = activeInHierarchy;
			m_active = _value;
			Host.ActiveChanged(this, was);
		}

		internal Component AddInternal(Type _type)
		{
			Component c = (Component)Activator.CreateInstance(_type, true);
			c.m_gameObject = this;
			if (c is Transform && m_components.Count > 0)
			{
				// a RectTransform replaces the Transform, keeping its place in the hierarchy
				Transform old = transform;
				Transform nt = (Transform)c;
				nt.CopyFrom(old);
				m_components[0] = nt;
				old.m_destroyed = true;
				return nt;
			}
			m_components.Add(c);
			return c;
		}

		public Component AddComponent(Type _type)
		{
			foreach (RequireComponent r in _type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(r.type) == null) AddComponent(r.type);
			}
			if (typeof(Transform).IsAssignableFrom(_type) && GetComponent(_type) != null) return GetComponent(_type);
			Component c = AddInternal(_type);
			if (c is Transform) return c;
			Host.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type _type)
		{
			foreach (Component c in m_components) if (!c.m_destroyed && _type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return m_components.Where(c => !c.m_destroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool _includeInactive = false) { return GetComponentsInChildren<T>(_includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool _includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(this, list, _includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(GameObject _go, List<T> _list, bool _inactive)
		{
			if (!_inactive && !_go.activeInHierarchy) return;
			_list.AddRange(_go.GetComponents<T>());
			foreach (Transform child in _go.transform.m_children.ToArray()) Collect(child.gameObject, _list, _inactive);
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public Component GetComponent(Type _type) { return m_gameObject.GetComponent(_type); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool _includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(_includeInactive); }
		public T[] GetComponentsInChildren<T>(bool _includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(_includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				Host.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled { get { return m_enabled && gameObject.activeInHierarchy; } }
	}

	public class YieldInstruction {}
	public sealed class WaitForEndOfFrame : YieldInstruction {}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float _seconds) { m_seconds = _seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal MonoBehaviour m_owner;
		internal object m_wait;
		internal int m_frame;
		internal bool m_done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal bool m_enabledSent;

		public Coroutine StartCoroutine(IEnumerator _routine) { return Host.StartCoroutine(this, _routine); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition = Vector3.zero;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;

		internal void CopyFrom(Transform _t)
		{
			m_parent = _t.m_parent;
			m_children = _t.m_children;
			m_localPosition = _t.m_localPosition;
			m_localRotation = _t.m_localRotation;
			m_localScale = _t.m_localScale;
			if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(_t)] = this;
			foreach (Transform c in m_children) c.m_parent = this;
			localPosition = _t.m_localPosition;
		}

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int _index) { return m_children[_index]; }
		public IEnumerator GetEnumerator() { return m_children.ToList().GetEnumerator(); }
		/// <summary>
		/// Only direct children are matched, by exact name, unlike Unity's Find, which also takes a
		/// path with slashes to reach deeper descendants.
		/// </summary>
		public Transform Find(string _name)
		{
			foreach (Transform c in m_children) if (c.name == _name) return c;
			return null;
		}

		public void SetParent(Transform _parent) { SetParent(_parent, true); }
		public void SetParent(Transform _parent, bool _worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool was = gameObject.activeInHierarchy;
			if (m_parent != null) m_parent.m_children.Remove(this);
			else Host.UnregisterRoot(gameObject);
			m_parent = _parent;
			if (_parent != null) _parent.m_children.Add(this);
			else Host.RegisterRoot(gameObject);
			if (_worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = _parent != null ? _parent.lossyScale : Vector3.one;
				m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Host.ActiveChanged(gameObject, was);
		}
		static float Div(float _a, float _b) { return _b == 0 ? _a : _a / _b; }

		public virtual Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }
		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 position
		{
			get { return TransformPoint(Vector3.zero); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 _p)
		{
			Vector3 local = m_localRotation * Vector3.Scale(m_localScale, _p) + localPosition;
			return m_parent == null ? local : m_parent.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 _p)
		{
			Vector3 p = m_parent == null ? _p : m_parent.InverseTransformPoint(_p);
			p = Quaternion.Inverse(m_localRotation) * (p - localPosition);
			return new Vector3(Div(p.x, m_localScale.x), Div(p.y, m_localScale.y), Div(p.z, m_localScale.z));
		}
		public void Rotate(Vector3 _euler) { m_localRotation = m_localRotation * Quaternion.Euler(_euler); }
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 anchoredPosition;

		// the point of the parent's rectangle that the anchors and pivot give, in the parent's space
		Vector2 AnchorReference()
		{
			RectTransform parentRect = parent as RectTransform;
			if (parentRect == null) return Vector2.zero;
			Rect r = parentRect.rect;
			return new Vector2(r.x + r.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x), r.y + r.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
		}
		public override Vector3 localPosition
		{
			get { Vector2 p = AnchorReference() + anchoredPosition; return new Vector3(p.x, p.y, base.localPosition.z); }
			set { anchoredPosition = (Vector2)value - AnchorReference(); base.localPosition = new Vector3(0, 0, value.z); }
		}
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set { Vector2 max = offsetMax; sizeDelta = max - value; anchoredPosition = value + Vector2.Scale(sizeDelta, pivot); }
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set { Vector2 min = offsetMin; sizeDelta = value - min; anchoredPosition = min + Vector2.Scale(sizeDelta, pivot); }
		}
		public Rect rect
		{
			get
			{
				RectTransform parentRect = parent as RectTransform;
				Vector2 parentSize = parentRect != null ? parentRect.rect.size : Vector2.zero;
				Vector2 size = Vector2.Scale(parentSize, anchorMax - anchorMin) + sizeDelta;
				return new Rect(-size.x * pivot.x, -size.y * pivot.y, size.x, size.y);
			}
		}
		// the screen rectangle that this element covers (canvas in screen space, one unit a pixel)
		internal bool Contains(Vector2 _screen)
		{
			Vector3 s = lossyScale;
			Vector3 p = position;
			Rect r = rect;
			float x0 = p.x + r.x * s.x, y0 = p.y + r.y * s.y;
			return _screen.x >= x0 && _screen.x <= x0 + r.width * s.x && _screen.y >= y0 && _screen.y <= y0 + r.height * s.y;
		}
	}
}
