// The host's part: what the Unity editor's scenes and prefabs hold (objects, fields, clip events,
// blank art), built in code. Not Unity and not the game: the start program and the tests use it.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Build
{
	public static GameObject Obj(string _name, Transform _parent = null, float _x = 0, float _y = 0)
	{
		GameObject go = new GameObject(_name);
		if (_parent != null)
		{
			go.transform.SetParent(_parent, false);
		}
		go.transform.localPosition = new Vector3(_x, _y, 0);
		return go;
	}

	public static T Add<T>(string _name, Transform _parent = null, float _x = 0, float _y = 0) where T : Component
	{
		return Obj(_name, _parent, _x, _y).AddComponent<T>();
	}

	/// <summary>A world object that takes mouse clicks: a box collider of the given size.</summary>
	public static T Clickable<T>(string _name, Transform _parent, float _x, float _y, float _w = 1, float _h = 1) where T : Component
	{
		GameObject go = Obj(_name, _parent, _x, _y);
		go.AddComponent<SpriteRenderer>().sprite = Blank(_w, _h);
		go.AddComponent<BoxCollider2D>().size = new Vector2(_w, _h);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>A sprite object with blank art, inactive unless asked.</summary>
	public static GameObject Part(string _name, Transform _parent, bool _active = false, float _x = 0, float _y = 0)
	{
		GameObject go = Obj(_name, _parent, _x, _y);
		go.AddComponent<SpriteRenderer>().sprite = Blank();
		go.SetActive(_active);
		return go;
	}

	/// <summary>A clickable ColliderClick that reports _index.</summary>
	public static ColliderClick Clicker(string _name, Transform _parent, float _x, float _y, float _w = 1, float _h = 1, int _index = -1)
	{
		ColliderClick click = Clickable<ColliderClick>(_name, _parent, _x, _y, _w, _h);
		click.index = _index;
		return click;
	}

	public static Sprite Blank(float _w = 1, float _h = 1, string _name = "blank")
	{
		Sprite sprite = Sprite.Create(new Texture2D((int)(_w * 100), (int)(_h * 100)), new Rect(0, 0, _w * 100, _h * 100), new Vector2(0.5f, 0.5f), 100);
		sprite.name = _name;
		return sprite;
	}

	/// <summary>A UI element: a RectTransform at _x, _y (canvas pixels from its parent's centre).</summary>
	public static RectTransform Ui(string _name, Transform _parent, float _x = 0, float _y = 0, float _w = 100, float _h = 100)
	{
		GameObject go = Obj(_name, _parent, _x, _y);
		RectTransform rect = go.AddComponent<RectTransform>();
		rect.sizeDelta = new Vector2(_w, _h);
		return rect;
	}

	public static Image Image(string _name, Transform _parent, float _x = 0, float _y = 0, float _w = 100, float _h = 100)
	{
		return Ui(_name, _parent, _x, _y, _w, _h).gameObject.AddComponent<Image>();
	}

	public static Text Text(string _name, Transform _parent, float _x = 0, float _y = 0, float _w = 200, float _h = 40)
	{
		Text text = Ui(_name, _parent, _x, _y, _w, _h).gameObject.AddComponent<Text>();
		text.raycastTarget = false;
		return text;
	}

	public static Button Button(string _name, Transform _parent, float _x, float _y, UnityEngine.Events.UnityAction _onClick, float _w = 100, float _h = 60)
	{
		Image image = Image(_name, _parent, _x, _y, _w, _h);
		Button button = image.gameObject.AddComponent<Button>();
		button.targetGraphic = image;
		if (_onClick != null)
		{
			button.onClick.AddListener(_onClick);
		}
		return button;
	}

	/// <summary>A screen-space canvas covering the screen, with an EventSystem when asked.</summary>
	public static Canvas Canvas(string _name, Transform _parent = null, bool _eventSystem = false)
	{
		RectTransform rect = Ui(_name, _parent, Screen.width * 0.5f, Screen.height * 0.5f, Screen.width, Screen.height);
		Canvas canvas = rect.gameObject.AddComponent<Canvas>();
		rect.gameObject.AddComponent<CanvasScaler>();
		rect.gameObject.AddComponent<GraphicRaycaster>();
		if (_eventSystem)
		{
			Obj("EventSystem", rect).AddComponent<EventSystem>();
		}
		return canvas;
	}

	/// <summary>A main camera at z = -10, orthographic size 5.</summary>
	public static Camera Camera(string _name, Transform _parent = null)
	{
		GameObject go = Obj(_name, _parent);
		go.transform.localPosition = new Vector3(0, 0, -10);
		go.tag = "MainCamera";
		Camera camera = go.AddComponent<Camera>();
		camera.orthographicSize = 5;
		return camera;
	}

	/// <summary>An Animator whose clips send their events (method, string argument) once their length has passed.</summary>
	public static Animator Animator(GameObject _go, params (string clip, float length, string method, string argument)[] _clips)
	{
		Animator animator = _go.GetComponent<Animator>() ?? _go.AddComponent<Animator>();
		foreach ((string clip, float length, string method, string argument) in _clips)
		{
			animator.AddClip(clip, length, method, argument);
		}
		return animator;
	}
}
