// Stand-in for Unity's UI (UnityEngine.UI), its event system (UnityEngine.EventSystems),
// UnityEngine.Events and UnityEngine.SceneManagement. Not Unity: nothing is drawn; a canvas
// is in screen space, one unit a pixel, and the pointer events follow the mouse that the host sets.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 _arg0);

	public abstract class UnityEventBase {}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> m_calls = new List<UnityAction>();
		public void AddListener(UnityAction _call) { m_calls.Add(_call); }
		public void RemoveListener(UnityAction _call) { m_calls.Remove(_call); }
		public void RemoveAllListeners() { m_calls.Clear(); }
		public void Invoke() { foreach (UnityAction call in m_calls.ToArray()) call(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> _call) { m_calls.Add(_call); }
		public void RemoveListener(UnityAction<T0> _call) { m_calls.Remove(_call); }
		public void RemoveAllListeners() { m_calls.Clear(); }
		public void Invoke(T0 _arg) { foreach (UnityAction<T0> call in m_calls.ToArray()) call(_arg); }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int handle;
		string m_name;
		internal Scene(int _handle, string _name) { handle = _handle; m_name = _name; }
		public string name { get { return m_name; } }
		public bool isLoaded { get { return handle != 0; } }
		/// <summary>
		/// Always -1 in this stub, while Unity gives the scene's index in the build settings when
		/// it has one.
		/// </summary>
		public int buildIndex { get { return -1; } }
		public int rootCount { get { return Host.Roots(handle).Length; } }
		public GameObject[] GetRootGameObjects() { return Host.Roots(handle); }
	}

	public static class SceneManager
	{
		internal static Scene s_active = new Scene(1, "");
		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		internal static void ClearHandlers() { sceneLoaded = null; }
		/// <summary>
		/// Here sceneLoaded always reports Single, whatever mode the load asked for.
		/// </summary>
		internal static void Loaded(Scene _scene) { sceneLoaded?.Invoke(_scene, LoadSceneMode.Single); }
		public static Scene GetActiveScene() { return s_active; }
		public static void LoadScene(string _name) { Host.LoadScene(_name); }
		/// <summary>
		/// The mode is ignored in this stub, so an additive load goes the same way as a single one,
		/// while Unity keeps the scenes already loaded for Additive.
		/// </summary>
		public static void LoadScene(string _name, LoadSceneMode _mode) { Host.LoadScene(_name); }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 _arg0, T1 _arg1);
}

namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public class PointerEventData
	{
		public Vector2 position;
		public PointerEventData(EventSystem _eventSystem) {}
	}

	public interface IEventSystemHandler {}
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData _eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData _eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData _eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData _eventData); }

	public class UIBehaviour : MonoBehaviour {}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current;
		GameObject m_press, m_enter;

		void OnEnable() { current = this; }
		void OnDisable() { if (ReferenceEquals(current, this)) current = null; }

		public void RaycastAll(PointerEventData _data, List<RaycastResult> _results)
		{
			_results.Clear();
			List<UI.Graphic> hits = new List<UI.Graphic>();
			foreach (UI.Graphic g in Host.Live<UI.Graphic>())
			{
				if (!g.raycastTarget || !g.enabled || !UI.Graphic.Blocks(g)) continue;
				RectTransform rt = g.transform as RectTransform;
				if (rt != null && rt.Contains(_data.position)) hits.Add(g);
			}
			// drawn last is on top: the last in hierarchy order is hit first
			hits.Reverse();
			// Hits are ordered here only by reversed hierarchy order, while Unity sorts them by
			// canvas sorting order and graphic depth.
			foreach (UI.Graphic g in hits) _results.Add(new RaycastResult { gameObject = g.gameObject });
		}

		// the handler of that kind on the object or the nearest parent, as Unity's event execution bubbles up
		static T Handler<T>(GameObject _go, out GameObject _owner) where T : class
		{
			for (Transform t = _go != null ? _go.transform : null; t != null; t = t.parent)
			{
				foreach (Component c in t.gameObject.m_components)
				{
					if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) { _owner = t.gameObject; return h; }
				}
			}
			_owner = null;
			return null;
		}

		// the input module's work for the frame
		internal void Process()
		{
			List<RaycastResult> results = new List<RaycastResult>();
			PointerEventData data = new PointerEventData(this) { position = Input.mousePosition };
			RaycastAll(data, results);
			GameObject hit = results.Count > 0 ? results[0].gameObject : null;

			if (hit != m_enter)
			{
				if (m_enter) Handler<IPointerExitHandler>(m_enter, out _)?.OnPointerExit(data);
				m_enter = hit;
				if (hit) Handler<IPointerEnterHandler>(hit, out _)?.OnPointerEnter(data);
			}
			if (Input.GetMouseButtonDown(0) && hit)
			{
				Handler<IPointerDownHandler>(hit, out GameObject owner)?.OnPointerDown(data);
				Handler<IPointerClickHandler>(hit, out GameObject clickOwner);
				m_press = clickOwner ?? owner ?? hit;
			}
			if (Input.GetMouseButtonUp(0) && m_press)
			{
				GameObject press = m_press;
				m_press = null;
				IPointerClickHandler click = Handler<IPointerClickHandler>(hit, out GameObject clickOwner);
				if (click != null && clickOwner == press) click.OnPointerClick(data);
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Canvas : Behaviour
	{
		public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution = new Vector2(1280, 720);
	}

	/// <summary>
	/// A plain Component in this stub, unlike Unity, where CanvasGroup is a Behaviour, so there is
	/// no enabled flag to switch a group off.
	/// </summary>
	public class CanvasGroup : Component
	{
		public float alpha = 1;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public class GraphicRaycaster : UIBehaviour {}

	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
		// a CanvasGroup above that does not block raycasts lets the pointer through
		internal static bool Blocks(Graphic _g)
		{
			for (Transform t = _g.transform; t != null; t = t.parent)
			{
				CanvasGroup cg = t.GetComponent<CanvasGroup>();
				if (cg != null && !cg.blocksRaycasts) return false;
			}
			return true;
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : Events.UnityEvent {}
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public void OnPointerClick(PointerEventData _eventData)
		{
			if (!isActiveAndEnabled || !interactable) return;
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup cg = t.GetComponent<CanvasGroup>();
				if (cg != null && !cg.interactable) return;
			}
			onClick.Invoke();
		}
	}

	public class HorizontalLayoutGroup : UIBehaviour
	{
		public float spacing;
	}
}
