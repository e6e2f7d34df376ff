// Stand-in for Unity's built-in components and engine services: Camera, Screen, renderers,
// Animator, audio, 2D physics, Input, Application, PlayerPrefs and Resources. Not Unity:
// nothing is drawn and no sound is heard; the state that the game reads is kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public bool orthographic = true;
		public static Camera main
		{
			get
			{
				Camera any = null;
				foreach (Camera c in Host.Live<Camera>())
				{
					// Unity gives null when no enabled camera is tagged MainCamera; this falls
					// back to the first live camera found.
					if (c.gameObject.tag == "MainCamera") return c;
					if (any == null) any = c;
				}
				return any;
			}
		}
		public Vector3 ScreenToWorldPoint(Vector3 _p)
		{
			// The mapping is always that of an unrotated orthographic camera, whatever
			// orthographic holds, while Unity uses the camera's projection and rotation. With the
			// 1280x720 screen and size 5, one pixel is 10/720 units, and pixel (640, 360) lands on
			// the camera's x and y.
			float unit = orthographicSize * 2 / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (_p.x - Screen.width * 0.5f) * unit, c.y + (_p.y - Screen.height * 0.5f) * unit, c.z + _p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 _p)
		{
			float unit = orthographicSize * 2 / Screen.height;
			Vector3 c = transform.position;
			return new Vector3((_p.x - c.x) / unit + Screen.width * 0.5f, (_p.y - c.y) / unit + Screen.height * 0.5f, _p.z - c.z);
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public class Texture {}
	public class Texture2D : Texture
	{
		public int width, height;
		public Texture2D(int _w, int _h) { width = _w; height = _h; }
		public Texture2D(int _w, int _h, TextureFormat _f, bool _mip) : this(_w, _h) {}
		public void ReadPixels(Rect _r, int _x, int _y) {}
		public void Apply() {}
	}
	public enum TextureFormat { RGB24, RGBA32, ARGB32 }
	public class RenderTexture : Texture
	{
		public int width, height;
		public static RenderTexture active;
	}

	public class Sprite : Object
	{
		public Rect rect = new Rect(0, 0, 100, 100);
		public float pixelsPerUnit = 100;
		public Texture2D texture;
		/// <summary>
		/// The bounds are always centred on the origin, because Create drops the pivot; in Unity
		/// the centre follows the pivot.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
		public static Sprite Create(Texture2D _t, Rect _r, Vector2 _pivot, float _ppu = 100) { return new Sprite { texture = _t, rect = _r, pixelsPerUnit = _ppu }; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public override Bounds bounds
		{
			get
			{
				Vector3 size = sprite != null ? sprite.bounds.size : Vector3.zero;
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
			}
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
	}

	public struct AnimatorStateInfo
	{
		internal string m_name;
		/// <summary>
		/// This is a string hash of the bare state name, which .NET randomizes per process. It is
		/// not Unity's Animator.StringToHash of the full path.
		/// </summary>
		public int fullPathHash { get { return (m_name ?? "").GetHashCode(); } }
		public float normalizedTime;
		public float length;
		public bool IsName(string _name) { return m_name == _name; }
	}

	public class Animator : Behaviour
	{
		[Serializable]
		public class Clip { public string name; public float length; public string method; public string argument; }
		// the host's: the clips of this Animator, each started by a trigger, a bool turned true, or Play, by name
		public List<Clip> clips = new List<Clip>();
		public float speed = 1;
		// the host's: the clip of the default state, the state the Animator is in from the start (as a spawned effect plays)
		public string defaultState;
		[NonSerialized] bool m_entered;
		[NonSerialized] Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
		[NonSerialized] HashSet<string> m_triggers = new HashSet<string>();
		[NonSerialized] List<(float, Clip)> m_pending = new List<(float, Clip)>();
		[NonSerialized] string m_state = "";
		[NonSerialized] float m_stateTime;

		/// <summary>The host's: gives this Animator a clip whose event sends _method (with _argument) when _length has passed.</summary>
		public Animator AddClip(string _name, float _length, string _method = null, string _argument = null)
		{
			clips.Add(new Clip { name = _name, length = _length, method = _method, argument = _argument });
			return this;
		}
		void Begin(string _name, float _normalizedTime = 0)
		{
			m_entered = true;
			m_state = _name;
			m_stateTime = 0;
			// There is no controller. A trigger, a bool turning true or Play starts the clip of
			// that same name at once, with no transitions. An event clip sends its method once,
			// when its length runs out: a 0.5 s clip played at normalized time 0.4 sends after 0.3
			// s.
			foreach (Clip c in clips) if (c.name == _name) { m_stateTime = _normalizedTime * c.length; if (c.method != null) m_pending.Add((c.length - m_stateTime, c)); }
		}
		public void SetTrigger(string _name) { m_triggers.Add(_name); Begin(_name); }
		public bool GetTrigger(string _name) { return m_triggers.Contains(_name); }
		public void SetBool(string _name, bool _value)
		{
			bool was = GetBool(_name);
			m_bools[_name] = _value;
			if (_value && !was) Begin(_name);
		}
		public bool GetBool(string _name) { return m_bools.TryGetValue(_name, out bool v) && v; }
		public void Play(string _name) { Begin(_name); }
		public void Play(string _name, int _layer, float _time = 0) { Begin(_name, _time); }
		public void Play(int _hash, int _layer, float _time) { Clip c = clips.FirstOrDefault(x => x.name.GetHashCode() == _hash); if (c != null) Begin(c.name, _time); }
		void Enter() { if (!m_entered && defaultState != null) Begin(defaultState); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _layer)
		{
			Enter();
			Clip c = clips.FirstOrDefault(x => x.name == m_state);
			float length = c != null ? c.length : 1;
			return new AnimatorStateInfo { m_name = m_state, length = length, normalizedTime = length > 0 ? m_stateTime / length : 1 };
		}
		internal void Tick(float _dt)
		{
			Enter();
			m_stateTime += _dt * speed;
			for (int i = 0; i < m_pending.Count; i++)
			{
				(float left, Clip clip) = m_pending[i];
				left -= _dt * speed;
				m_pending[i] = (left, clip);
				if (left > 0) continue;
				m_pending.RemoveAt(i--);
				// A trigger stays set until its own clip's event fires, unlike Unity, where a
				// transition consumes it.
				m_triggers.Remove(clip.name);
				Host.Send(gameObject, clip.method, clip.argument);
			}
		}
	}

	public class AudioClip : Object
	{
		public float length;
		public static AudioClip Create(string _name, int _samples, int _channels, int _frequency, bool _stream) { return new AudioClip { name = _name, length = (float)_samples / _frequency }; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		[NonSerialized] bool m_playing;
		[NonSerialized] bool m_paused;
		[NonSerialized] float m_time;
		[NonSerialized] public int playCount;
		[NonSerialized] public List<AudioClip> oneShots = new List<AudioClip>();
		public bool isPlaying { get { return m_playing && !m_paused; } }
		public float time { get { return m_time; } set { m_time = value; } }
		/// <summary>
		/// Nothing is heard. playOnAwake is kept but never acted on, while Unity plays the clip on
		/// awake.
		/// </summary>
		public void Play() { if (clip == null) return; m_playing = true; m_paused = false; m_time = 0; playCount++; }
		public void Stop() { m_playing = false; m_paused = false; m_time = 0; }
		public void Pause() { m_paused = true; }
		public void PlayOneShot(AudioClip _clip, float _volume = 1) { if (_clip != null) oneShots.Add(_clip); }
		internal void Tick(float _dt)
		{
			if (!isPlaying) return;
			m_time += _dt;
			if (m_time >= clip.length)
			{
				if (loop) m_time = clip.length > 0 ? m_time % clip.length : 0;
				else Stop();
			}
		}
	}

	// ---- 2D physics ----
	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		public bool isTrigger;
		public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); } }
		public virtual bool OverlapPoint(Vector2 _p) { return false; }
		internal bool Live { get { return !m_destroyed && m_enabled && gameObject.activeInHierarchy && !gameObject.m_asset; } }
		internal static bool Overlap(Collider2D _a, Collider2D _b)
		{
			if (_a is CircleCollider2D ca && _b is CircleCollider2D cb)
				return Vector2.Distance(ca.bounds.center, cb.bounds.center) < ca.WorldRadius + cb.WorldRadius;
			Bounds a = _a.bounds, b = _b.bounds;
			// Two circles are tested by distance. Any other pair compares unrotated axis-aligned
			// bounds, and edges that only touch do not count.
			return a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y;
		}
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
			}
		}
		public override bool OverlapPoint(Vector2 _p)
		{
			Vector3 local = transform.InverseTransformPoint(new Vector3(_p.x, _p.y, transform.position.z)) - (Vector3)offset;
			return Math.Abs(local.x) <= size.x * 0.5f && Math.Abs(local.y) <= size.y * 0.5f;
		}
	}
	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
		public override Bounds bounds { get { float r = WorldRadius; return new Bounds(transform.TransformPoint(offset), new Vector3(r * 2, r * 2, 0)); } }
		public override bool OverlapPoint(Vector2 _p) { return Vector2.Distance(_p, bounds.center) <= WorldRadius; }
	}

	public struct ContactFilter2D
	{
		public bool useTriggers;
		public void NoFilter() { useTriggers = true; }
	}

	public class Collision2D
	{
		public Collider2D collider;
		public Collider2D otherCollider;
		public Rigidbody2D rigidbody;
		public Vector2 relativeVelocity;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public class Rigidbody2D : Component
	{
		public float gravityScale = 1;
		public Vector2 velocity;
		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
		public void MovePosition(Vector2 _position)
		{
			Vector2 from = position;
			float dt = Time.deltaTime > 0 ? Time.deltaTime : 1.0f / 30.0f;
			// Unity moves the body in the next physics step; here it moves at once. Velocity comes
			// from the step: a 1-unit move at 1/30 s gives 30. OnCollisionEnter2D goes both ways
			// only for newly touching solid colliders, with no exit or trigger messages and no
			// gravity.
			velocity = (_position - from) / dt;
			Collider2D[] mine = GetComponents<Collider2D>();
			List<Collider2D> before = Physics2D.Touching(mine);
			position = _position;
			foreach (Collider2D other in Physics2D.Touching(mine))
			{
				if (before.Contains(other)) continue;
				Rigidbody2D otherBody = other.attachedRigidbody;
				Vector2 relative = velocity - (otherBody != null ? otherBody.velocity : Vector2.zero);
				Host.Send(gameObject, "OnCollisionEnter2D", new Collision2D { collider = other, otherCollider = mine.FirstOrDefault(), rigidbody = otherBody, relativeVelocity = relative });
				Host.Send(other.gameObject, "OnCollisionEnter2D", new Collision2D { collider = mine.FirstOrDefault(), otherCollider = other, rigidbody = this, relativeVelocity = -relative });
			}
		}
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 _point)
		{
			Collider2D best = null;
			foreach (Collider2D c in Host.s_colliders.ToArray().Reverse())
			{
				if (!c.Live || !c.OverlapPoint(_point)) continue;
				// On equal z, the collider registered last wins, because the list is walked in
				// reverse.
				if (best == null || c.transform.position.z < best.transform.position.z) best = c;
			}
			return best;
		}
		internal static List<Collider2D> Touching(Collider2D[] _mine)
		{
			return Host.s_colliders.Where(c => c.Live && !c.isTrigger && !_mine.Contains(c) && _mine.Any(m => m.Live && Collider2D.Overlap(m, c))).ToList();
		}
	}

	// ---- Input ----
	public enum KeyCode { None, Escape, Space, Return, Backspace, LeftArrow, RightArrow, UpArrow, DownArrow, Mouse0 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static bool s_down, s_up, s_held;
		public static Vector3 mousePosition { get { return Host.mousePosition; } }
		public static bool GetMouseButton(int _button) { return _button == 0 && s_held; }
		public static bool GetMouseButtonDown(int _button) { return _button == 0 && s_down; }
		public static bool GetMouseButtonUp(int _button) { return _button == 0 && s_up; }
		public static bool GetKeyDown(KeyCode _key) { return Host.s_keys.Contains(_key); }
		/// <summary>
		/// Touches stay until Host.Reset rather than lasting one frame.
		/// </summary>
		public static int touchCount { get { return Host.s_touches.Count; } }
		public static Touch GetTouch(int _index) { return Host.s_touches[_index]; }
	}

	// ---- Application ----
	public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, Android, IPhonePlayer, WindowsEditor, OSXEditor, LinuxEditor, WebGLPlayer }
	public enum SystemLanguage { English, Arabic, Chinese, ChineseSimplified, ChineseTraditional, Danish, Dutch, Finnish, French, German, Greek, Indonesian, Italian, Japanese, Korean, Norwegian, Portuguese, Russian, Spanish, Swedish, Thai, Turkish, Vietnamese, Unknown }
	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static string identifier = "com.torretix.game";
		/// <summary>What OpenURL and Quit were asked for, in order (nothing is opened here).</summary>
		public static readonly List<string> openedURLs = new List<string>();
		public static int quitCount;
		public static void OpenURL(string _url) { openedURLs.Add(_url); Debug.Log("Application.OpenURL: " + _url); }
		public static void Quit() { quitCount++; Debug.Log("Application.Quit"); }
		internal static void Reset() { openedURLs.Clear(); quitCount = 0; platform = RuntimePlatform.LinuxPlayer; systemLanguage = SystemLanguage.English; }
	}

	// Android's Java bridge: compiles; off Android never reached
	public class AndroidJavaObject
	{
		public AndroidJavaObject(string _className, params object[] _args) {}
		public T Call<T>(string _method, params object[] _args) { throw new PlatformNotSupportedException("Android only"); }
		public void Call(string _method, params object[] _args) { throw new PlatformNotSupportedException("Android only"); }
		public T GetStatic<T>(string _field) { throw new PlatformNotSupportedException("Android only"); }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string _className) : base(_className) {}
	}

	// ---- PlayerPrefs, kept in a file ----
	public static class PlayerPrefs
	{
		internal static string s_path = Path.Combine(AppContext.BaseDirectory, "playerprefs.json");
		static Dictionary<string, string> s_values;
		internal static void Use(string _path) { s_path = _path; s_values = null; }
		static Dictionary<string, string> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = File.Exists(s_path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(s_path)) : new Dictionary<string, string>();
				}
				return s_values;
			}
		}
		static string Get(string _key) { return Values.TryGetValue(_key, out string v) ? v : null; }
		static void Set(string _key, string _value) { Values[_key] = _value; Save(); }
		/// <summary>
		/// Every value is stored as a string, so unlike Unity a key set by SetInt to 3 also reads
		/// as 3 through GetFloat and "3" through GetString. Each Set rewrites the whole file.
		/// </summary>
		public static int GetInt(string _key, int _default = 0) { string v = Get(_key); return v != null && int.TryParse(v, out int i) ? i : _default; }
		public static float GetFloat(string _key, float _default = 0) { string v = Get(_key); return v != null && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : _default; }
		public static string GetString(string _key, string _default = "") { return Get(_key) ?? _default; }
		public static void SetInt(string _key, int _value) { Set(_key, _value.ToString()); }
		public static void SetFloat(string _key, float _value) { Set(_key, _value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString(string _key, string _value) { Set(_key, _value); }
		public static bool HasKey(string _key) { return Values.ContainsKey(_key); }
		public static void DeleteKey(string _key) { Values.Remove(_key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save() { File.WriteAllText(s_path, JsonSerializer.Serialize(Values)); }
	}

	// ---- Resources ----
	public class TextAsset : Object
	{
		public string text;
		/// <summary>
		/// These are the UTF-8 bytes of text, not the file's raw bytes as in Unity.
		/// </summary>
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public static class Resources
	{
		static string Find(string _path)
		{
			string full = Path.Combine(Host.resourcesPath, _path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(full);
			return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name).OrderBy(f => f).FirstOrDefault();
		}
		public static T Load<T>(string _path) where T : Object { return (T)Load(_path, typeof(T)); }
		public static Object Load(string _path) { return Load(_path, typeof(GameObject)); }
		public static Object Load(string _path, Type _type)
		{
			if (_type == typeof(GameObject)) return Host.GetPrefab(_path);
			string file = Find(_path);
			if (file == null) return null;
			string name = Path.GetFileNameWithoutExtension(file);
			if (_type == typeof(TextAsset)) return new TextAsset { name = name, text = File.ReadAllText(file) };
			if (_type == typeof(Sprite)) return new Sprite { name = name };
			if (_type == typeof(AudioClip)) return LoadClip(file);
			return null;
		}
		// a placeholder clip: an empty file, or one that holds its length in seconds
		static AudioClip LoadClip(string _file)
		{
			string text = File.ReadAllText(_file).Trim();
			float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float length);
			return new AudioClip { name = Path.GetFileNameWithoutExtension(_file), length = length };
		}
		public static T[] LoadAll<T>(string _path) where T : Object
		{
			string dir = Path.Combine(Host.resourcesPath, _path);
			if (!Directory.Exists(dir)) return new T[0];
			return Directory.GetFiles(dir).OrderBy(f => f).Select(f => Load(Path.Combine(_path, Path.GetFileNameWithoutExtension(f)), typeof(T))).OfType<T>().ToArray();
		}
		public static void UnloadUnusedAssets() {}
	}
}
