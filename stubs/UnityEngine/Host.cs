// Stand-in for Unity's player loop. Not Unity: the engine is not rebuilt here.
// Host is the host's part (what the editor, a scene file or the player does); every other
// type in these stubs is a Unity name. Only Host's public members are calls Unity does not have.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		// ---- the host's calls ----

		/// <summary>Folder of the game's Resources (the build copies src/Assets/Resources beside the output).</summary>
		public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>File that PlayerPrefs keeps.</summary>
		public static string prefsPath { get { return PlayerPrefs.s_path; } set { PlayerPrefs.Use(value); } }
		/// <summary>Set by the host: the screen position of the mouse and whether its left button is held.</summary>
		public static Vector3 mousePosition;
		public static bool mouseHeld;

		public static void RegisterScene(string _name, Action _build) { s_scenes[_name] = _build; }
		/// <summary>Registers a prefab, built on its first load as an asset: it never wakes or updates.</summary>
		public static void RegisterPrefab(string _path, Func<GameObject> _build) { s_prefabBuilders[_path] = _build; s_prefabs.Remove(_path); }
		/// <summary>Builds an asset now (a prefab that a field holds): it never wakes or updates.</summary>
		public static GameObject BuildPrefab(Func<GameObject> _build)
		{
			bool was = m_buildingAsset;
			m_buildingAsset = true;
			try { return _build(); }
			finally { m_buildingAsset = was; }
		}
		public static void PressKey(KeyCode _key) { s_keysNext.Add(_key); }
		public static void AddTouch(Touch _touch) { s_touches.Add(_touch); }

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Frame(float _deltaTime = 1.0f / 30.0f)
		{
			Time.deltaTime = _deltaTime;
			Time.time += _deltaTime;
			Time.frameCount++;
			s_keys = s_keysNext;
			s_keysNext = new HashSet<KeyCode>();
			Input.s_down = mouseHeld && !s_wasHeld;
			Input.s_up = !mouseHeld && s_wasHeld;
			Input.s_held = mouseHeld;
			s_wasHeld = mouseHeld;

			RunStarts();
			SendMouseEvents();
			if (EventSystem.current) EventSystem.current.Process();
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				// Only Update and LateUpdate go out each frame; unlike Unity, FixedUpdate is never
				// called.
				if (!b.m_destroyed && b.m_started && b.isActiveAndEnabled && !b.gameObject.m_asset) Send(b, "Update", null);
			}
			foreach (Animator a in s_animators.ToArray()) if (!a.m_destroyed && a.isActiveAndEnabled) a.Tick(_deltaTime);
			foreach (AudioSource a in s_audio.ToArray()) if (!a.m_destroyed) a.Tick(_deltaTime);
			RunCoroutines(false);
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b.m_destroyed && b.m_started && b.isActiveAndEnabled && !b.gameObject.m_asset) Send(b, "LateUpdate", null);
			}
			RunCoroutines(true);
			EndOfFrame();
		}
		public static void Frames(int _count, float _deltaTime = 1.0f / 30.0f) { for (int i = 0; i < _count; i++) Frame(_deltaTime); }
		public static void Seconds(float _seconds, float _deltaTime = 1.0f / 30.0f) { for (float t = 0; t < _seconds; t += _deltaTime) Frame(_deltaTime); }

		/// <summary>Forgets every object, scene and queued work: a fresh player (registrations stay).</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_roots.ToArray()) Mark(go);
			s_roots.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_destroyQueue.Clear();
			s_animators.Clear(); s_audio.Clear(); s_colliders.Clear(); s_pendingScene = null; s_mouseTarget = null; s_hover = null;
			mouseHeld = false; s_wasHeld = false; s_keys.Clear(); s_keysNext.Clear(); s_touches.Clear();
			Time.time = 0; Time.frameCount = 0;
			SceneManager.s_active = new Scene(++s_sceneCounter, "");
			SceneManager.ClearHandlers();
			EventSystem.current = null;
			Application.Reset();
			UnityEngine.Purchasing.UnityPurchasing.Reset();
		}

		// ---- internals: the engine's side ----

		internal static bool m_buildingAsset;
		static bool s_loading;
		static int s_sceneCounter = 1;
		internal static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Func<GameObject>> s_prefabBuilders = new Dictionary<string, Func<GameObject>>();
		internal static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
		static readonly List<GameObject> s_roots = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Animator> s_animators = new List<Animator>();
		internal static readonly List<AudioSource> s_audio = new List<AudioSource>();
		internal static readonly List<Collider2D> s_colliders = new List<Collider2D>();
		static readonly List<Object> s_destroyQueue = new List<Object>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static string s_pendingScene;
		internal static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_keysNext = new HashSet<KeyCode>();
		internal static readonly List<Touch> s_touches = new List<Touch>();
		static bool s_wasHeld;
		static GameObject s_mouseTarget, s_hover;

		internal static GameObject GetPrefab(string _path)
		{
			if (s_prefabs.TryGetValue(_path, out GameObject go) && go) return go;
			if (!s_prefabBuilders.TryGetValue(_path, out Func<GameObject> build)) return null;
			return s_prefabs[_path] = BuildPrefab(build);
		}

		internal static void RegisterRoot(GameObject _go)
		{
			if (_go.m_asset) return;
			_go.m_sceneHandle = SceneManager.s_active.handle;
			if (!s_roots.Contains(_go)) s_roots.Add(_go);
		}
		internal static void UnregisterRoot(GameObject _go) { s_roots.Remove(_go); }
		internal static GameObject[] Roots(int _scene) { return s_roots.Where(g => !g.m_destroyed && !g.m_keep && g.m_sceneHandle == _scene).ToArray(); }

		internal static void ComponentAdded(Component _c)
		{
			if (_c is Animator an) s_animators.Add(an);
			if (_c is AudioSource au) s_audio.Add(au);
			if (_c is Collider2D co) s_colliders.Add(co);
			MonoBehaviour b = _c as MonoBehaviour;
			if (b == null) return;
			s_behaviours.Add(b);
			if (_c.gameObject.activeInHierarchy && !_c.gameObject.m_asset && !s_loading) WakeBehaviour(b);
		}

		static void WakeBehaviour(MonoBehaviour _b)
		{
			if (_b.m_destroyed) return;
			if (!_b.m_awoken)
			{
				_b.m_awoken = true;
				Send(_b, "Awake", null);
			}
			if (_b.m_enabled && !_b.m_enabledSent && !_b.m_destroyed && _b.gameObject.activeInHierarchy)
			{
				_b.m_enabledSent = true;
				Send(_b, "OnEnable", null);
			}
		}

		internal static void EnabledChanged(Behaviour _b)
		{
			if (_b.gameObject.m_asset || s_loading || !_b.gameObject.activeInHierarchy) return;
			MonoBehaviour b = _b as MonoBehaviour;
			if (b == null) return;
			if (b.m_enabled) WakeBehaviour(b);
			else if (b.m_enabledSent) { b.m_enabledSent = false; Send(b, "OnDisable", null); }
		}

		internal static void ActiveChanged(GameObject _go, bool _was)
		{
			if (_go.m_asset || s_loading) return;
			bool now = _go.activeInHierarchy;
			if (now == _was) return;
			foreach (GameObject g in Hierarchy(_go))
			{
				if (!g.activeInHierarchy && now) continue;
				foreach (Component c in g.m_components.ToArray())
				{
					if (c is MonoBehaviour b)
					{
						if (now) WakeBehaviour(b);
						else
						{
							if (b.m_enabledSent) { b.m_enabledSent = false; Send(b, "OnDisable", null); }
							StopCoroutines(b);
						}
					}
				}
			}
		}
		/// <summary>Wakes an object (and its children) that was built or copied with its waking held back.</summary>
		public static void Wake(GameObject _go) { ActiveChanged(_go, false); }

		internal static IEnumerable<T> Live<T>()
		{
			foreach (GameObject root in s_roots.ToArray())
			{
				if (root.m_destroyed || !root.activeInHierarchy) continue;
				foreach (GameObject g in Hierarchy(root))
				{
					if (!g.activeInHierarchy) continue;
					foreach (Component c in g.m_components.ToArray())
					{
						if (c is T t && !c.m_destroyed && (!(c is Behaviour b) || b.m_enabled)) yield return t;
					}
				}
			}
		}

		internal static IEnumerable<GameObject> Hierarchy(GameObject _go)
		{
			yield return _go;
			foreach (Transform c in _go.transform.m_children.ToArray())
				foreach (GameObject g in Hierarchy(c.gameObject)) yield return g;
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b.m_started && !b.m_destroyed && b.m_awoken && b.isActiveAndEnabled && !b.gameObject.m_asset)
				{
					b.m_started = true;
					Send(b, "Start", null);
				}
			}
		}

		// ---- messages ----
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMethod(Type _type, string _name)
		{
			if (s_methods.TryGetValue((_type, _name), out MethodInfo m)) return m;
			for (Type t = _type; t != null && m == null; t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == _name && x.GetParameters().Length <= 1);
			}
			s_methods[(_type, _name)] = m;
			return m;
		}
		internal static void Send(Component _target, string _method, object _arg)
		{
			MethodInfo m = FindMethod(_target.GetType(), _method);
			if (m == null) return;
			object[] args = m.GetParameters().Length == 1 ? new object[] { _arg } : null;
			object result;
			try { result = m.Invoke(_target, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
			if (result is IEnumerator routine && _target is MonoBehaviour mb) StartCoroutine(mb, routine);
		}
		internal static void Send(GameObject _go, string _method, object _arg, bool _enabledOnly = false)
		{
			foreach (Component c in _go.m_components.ToArray())
			{
				if (c is MonoBehaviour b && !b.m_destroyed && (!_enabledOnly || b.m_enabled)) Send(b, _method, _arg);
			}
		}

		// ---- mouse messages on 2D colliders ----
		static void SendMouseEvents()
		{
			GameObject hit = null;
			Camera cam = Camera.main;
			if (cam != null)
			{
				Vector2 world = cam.ScreenToWorldPoint(Input.mousePosition);
				Collider2D best = Physics2D.OverlapPoint(world);
				hit = best != null ? best.gameObject : null;
			}
			if (hit != s_hover)
			{
				if (s_hover) Send(s_hover, "OnMouseExit", null, true);
				s_hover = hit;
				if (hit) Send(hit, "OnMouseEnter", null, true);
			}
			if (hit) Send(hit, "OnMouseOver", null, true);
			if (Input.s_down && hit)
			{
				s_mouseTarget = hit;
				Send(hit, "OnMouseDown", null, true);
			}
			if (Input.s_held && s_mouseTarget) Send(s_mouseTarget, "OnMouseDrag", null, true);
			if (Input.s_up && s_mouseTarget)
			{
				GameObject target = s_mouseTarget;
				s_mouseTarget = null;
				Send(target, "OnMouseUp", null, true);
				if (target == hit) Send(target, "OnMouseUpAsButton", null, true);
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour _owner, IEnumerator _routine)
		{
			Coroutine co = new Coroutine { m_owner = _owner };
			co.m_stack.Push(_routine);
			Advance(co);
			if (!co.m_done) s_coroutines.Add(co);
			return co;
		}
		static void Advance(Coroutine _co)
		{
			while (_co.m_stack.Count > 0 && !_co.m_done)
			{
				IEnumerator top = _co.m_stack.Peek();
				if (top.MoveNext())
				{
					object cur = top.Current;
					if (cur is IEnumerator nested) { _co.m_stack.Push(nested); continue; }
					// WaitForSeconds becomes an absolute time. Yielded at Time.time 1.0 with 0.5
					// s, it resumes in the first frame whose Time.time reaches 1.49999.
					if (cur is WaitForSeconds w) cur = Time.time + w.m_seconds;
					_co.m_wait = cur;
					_co.m_frame = Time.frameCount;
					return;
				}
				_co.m_stack.Pop();
			}
			_co.m_done = true;
		}
		static void RunCoroutines(bool _endOfFrame)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done || co.m_owner.m_destroyed || !co.m_owner.gameObject.activeInHierarchy) { co.m_done = true; s_coroutines.Remove(co); continue; }
				object w = co.m_wait;
				if (w == null && co.m_frame == Time.frameCount) continue;
				bool ready = _endOfFrame ? w is WaitForEndOfFrame
					: w == null || (w is float until && Time.time >= until - 1e-5f) || (w is Coroutine c && c.m_done) || (!(w is WaitForEndOfFrame) && !(w is float) && !(w is Coroutine));
				if (!ready) continue;
				Advance(co);
				if (co.m_done) s_coroutines.Remove(co);
			}
		}
		internal static void StopCoroutines(MonoBehaviour _owner)
		{
			foreach (Coroutine co in s_coroutines) if (ReferenceEquals(co.m_owner, _owner)) co.m_done = true;
		}

		// ---- destruction and scene loads, at the end of the frame ----
		internal static void QueueDestroy(Object _obj) { if (!s_destroyQueue.Contains(_obj)) s_destroyQueue.Add(_obj); }
		internal static void LoadScene(string _name) { s_pendingScene = _name; }

		static void EndOfFrame()
		{
			while (s_destroyQueue.Count > 0)
			{
				Object o = s_destroyQueue[0];
				s_destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			if (s_pendingScene != null)
			{
				string name = s_pendingScene;
				s_pendingScene = null;
				DoLoadScene(name);
			}
		}

		internal static void DestroyNow(Object _obj)
		{
			if (_obj.m_destroyed) return;
			if (_obj is GameObject go)
			{
				if (go.m_asset) return;
				bool was = go.activeInHierarchy;
				go.m_active = false;
				ActiveChanged(go, was);
				foreach (GameObject g in Hierarchy(go).ToList())
				{
					foreach (Component c in g.m_components.ToArray())
					{
						if (c is MonoBehaviour b && b.m_awoken) Send(b, "OnDestroy", null);
						c.m_destroyed = true;
					}
					g.m_destroyed = true;
					if (s_hover == g) s_hover = null;
					if (s_mouseTarget == g) s_mouseTarget = null;
				}
				if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
				s_roots.Remove(go);
				Prune();
			}
			else if (_obj is Component c)
			{
				if (c is MonoBehaviour b)
				{
					if (b.m_enabledSent) { b.m_enabledSent = false; Send(b, "OnDisable", null); }
					if (b.m_awoken) Send(b, "OnDestroy", null);
				}
				c.m_destroyed = true;
				c.gameObject.m_components.Remove(c);
				Prune();
			}
		}
		static void Mark(GameObject _go)
		{
			foreach (GameObject g in Hierarchy(_go).ToList()) { g.m_destroyed = true; foreach (Component c in g.m_components) c.m_destroyed = true; }
		}
		static void Prune()
		{
			s_behaviours.RemoveAll(b => b.m_destroyed);
			s_animators.RemoveAll(b => b.m_destroyed);
			s_audio.RemoveAll(b => b.m_destroyed);
			s_colliders.RemoveAll(b => b.m_destroyed);
		}

		static void DoLoadScene(string _name)
		{
			string key = _name.Contains("/") ? _name.Substring(_name.LastIndexOf('/') + 1) : _name;
			if (!s_scenes.TryGetValue(key, out Action build))
			{
				Debug.LogError("Scene '" + _name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (GameObject go in s_roots.ToArray()) if (!go.m_keep && !go.m_destroyed) DestroyNow(go);
			Scene scene = new Scene(++s_sceneCounter, key);
			SceneManager.s_active = scene;
			s_loading = true;
			try { build(); }
			finally { s_loading = false; }
			foreach (GameObject root in Roots(scene.handle)) Wake(root);
			SceneManager.Loaded(scene);
		}

		// ---- Instantiate ----
		internal static Object Copy(Object _original, Transform _parent, bool _worldStays, bool _deferWake = false)
		{
			GameObject src = _original as GameObject ?? ((Component)_original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			bool wasAsset = m_buildingAsset, wasLoading = s_loading;
			m_buildingAsset = false;
			s_loading = true;
			GameObject copy;
			try
			{
				copy = CopyObject(src, map);
				copy.name = src.name + "(Clone)";
				foreach (KeyValuePair<object, object> pair in map.ToList())
				{
					if (pair.Key is Component sc) CopyFields(sc, (Component)pair.Value, map);
				}
				if (_parent != null) copy.transform.SetParent(_parent, _worldStays);
			}
			finally { m_buildingAsset = wasAsset; s_loading = wasLoading; }
			if (!_deferWake && !s_loading) Wake(copy);
			return _original is GameObject ? copy : (Object)map[_original];
		}

		static GameObject CopyObject(GameObject _src, Dictionary<object, object> _map)
		{
			GameObject go = new GameObject(_src.name);
			go.m_active = _src.m_active;
			go.tag = _src.tag;
			go.layer = _src.layer;
			_map[_src] = go;
			foreach (Component c in _src.m_components)
			{
				Component nc = c is Transform ? (c.GetType() == typeof(Transform) ? go.transform : go.AddInternal(c.GetType())) : go.AddInternal(c.GetType());
				if (!(c is Transform)) ComponentAdded(nc);
				_map[c] = nc;
			}
			Transform st = _src.transform, nt = go.transform;
			nt.localPosition = st.localPosition;
			nt.localRotation = st.localRotation;
			nt.localScale = st.localScale;
			foreach (Transform child in st.m_children)
			{
				GameObject cc = CopyObject(child.gameObject, _map);
				UnregisterRoot(cc);
				cc.transform.m_parent = nt;
				nt.m_children.Add(cc.transform);
			}
			return go;
		}

		static readonly Assembly s_engine = typeof(Host).Assembly;
		static void CopyFields(Component _src, Component _dst, Dictionary<object, object> _map)
		{
			if (_src is Transform && !(_src is RectTransform)) return;
			bool engine = _src.GetType().Assembly == s_engine;
			for (Type t = _src.GetType(); t != null && t != typeof(Transform) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f, engine || t.Assembly == s_engine)) continue;
					f.SetValue(_dst, CopyValue(f.GetValue(_src), _map, engine || t.Assembly == s_engine));
				}
			}
			if (_src is Behaviour b) ((Behaviour)_dst).m_enabled = b.m_enabled;
		}
		static bool Serialized(FieldInfo _f, bool _engine)
		{
			if (_f.IsInitOnly || _f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(_f.FieldType)) return false;
			if (_f.DeclaringType == typeof(Behaviour) || _f.DeclaringType == typeof(MonoBehaviour)) return false;
			if (_engine) return true;
			return (_f.IsPublic || _f.GetCustomAttribute<SerializeField>() != null) && Serializable(_f.FieldType);
		}
		static bool Serializable(Type _t)
		{
			if (_t.IsPrimitive || _t.IsEnum || _t == typeof(string) || typeof(Object).IsAssignableFrom(_t)) return true;
			if (_t.IsArray) return Serializable(_t.GetElementType());
			if (_t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(_t.GetGenericArguments()[0]);
			if (_t.Assembly == s_engine) return !typeof(Delegate).IsAssignableFrom(_t);
			return _t.IsSerializable && !typeof(Delegate).IsAssignableFrom(_t);
		}
		internal static object CopyValue(object _v, Dictionary<object, object> _map, bool _engine)
		{
			if (_v == null) return null;
			if (_v is Object o) return _map.TryGetValue(o, out object m) ? m : o;
			Type t = _v.GetType();
			if (t.IsPrimitive || t.IsEnum || _v is string || t.IsValueType) return _v;
			// Unity keeps no delegates when copying. Here a delegate inside a copied serializable
			// object is kept, and rebound to the clone when its target was copied too.
			if (_v is Delegate d) return d.Target != null && _map.TryGetValue(d.Target, out object target) ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d;
			if (_v is Array a)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), _map, _engine), i);
				return na;
			}
			if (_v is IList list && t.IsGenericType)
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in list) nl.Add(CopyValue(e, _map, _engine));
				return nl;
			}
			if (!t.IsSerializable && !(_engine && t.Assembly == s_engine)) return null;
			object copy = Activator.CreateInstance(t, true);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
			{
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized) continue;
					if (f.FieldType.IsSubclassOf(typeof(Delegate)) && !(f.GetValue(_v) is Delegate)) continue;
					f.SetValue(copy, CopyValue(f.GetValue(_v), _map, _engine || bt.Assembly == s_engine));
				}
			}
			return copy;
		}
	}
}
