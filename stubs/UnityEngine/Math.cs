// Stand-in for Unity's maths types, Random, Time and Debug. Not Unity: plain replacements.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Value types and static helpers for vectors, rotations, colours, rectangles, bounds, scalar
	/// maths, random numbers, frame time and logging, built on System.Math, System.Random and
	/// Console rather than on an engine.
	/// </summary>
	public struct Vector2
	{
		public float x, y;
		public Vector2(float _x, float _y) { x = _x; y = _y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 one { get { return new Vector2(1, 1); } }
		public static Vector2 up { get { return new Vector2(0, 1); } }
		public static Vector2 down { get { return new Vector2(0, -1); } }
		public static Vector2 left { get { return new Vector2(-1, 0); } }
		public static Vector2 right { get { return new Vector2(1, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public float sqrMagnitude { get { return x * x + y * y; } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		/// <summary>
		/// Any index other than 0 reads or writes y in this stub, unlike Unity, which throws
		/// IndexOutOfRangeException for an index outside 0 and 1.
		/// </summary>
		public float this[int _i] { get { return _i == 0 ? x : y; } set { if (_i == 0) x = value; else y = value; } }
		public static float Distance(Vector2 _a, Vector2 _b) { return (_a - _b).magnitude; }
		public static Vector2 Lerp(Vector2 _a, Vector2 _b, float _t) { _t = Mathf.Clamp01(_t); return _a + (_b - _a) * _t; }
		public static Vector2 Scale(Vector2 _a, Vector2 _b) { return new Vector2(_a.x * _b.x, _a.y * _b.y); }
		public static Vector2 operator +(Vector2 _a, Vector2 _b) { return new Vector2(_a.x + _b.x, _a.y + _b.y); }
		public static Vector2 operator -(Vector2 _a, Vector2 _b) { return new Vector2(_a.x - _b.x, _a.y - _b.y); }
		public static Vector2 operator -(Vector2 _a) { return new Vector2(-_a.x, -_a.y); }
		public static Vector2 operator *(Vector2 _a, float _d) { return new Vector2(_a.x * _d, _a.y * _d); }
		public static Vector2 operator *(float _d, Vector2 _a) { return new Vector2(_a.x * _d, _a.y * _d); }
		public static Vector2 operator /(Vector2 _a, float _d) { return new Vector2(_a.x / _d, _a.y / _d); }
		public static bool operator ==(Vector2 _a, Vector2 _b) { return (_a - _b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector2 _a, Vector2 _b) { return !(_a == _b); }
		public static implicit operator Vector2(Vector3 _v) { return new Vector2(_v.x, _v.y); }
		public static implicit operator Vector3(Vector2 _v) { return new Vector3(_v.x, _v.y, 0); }
		public override bool Equals(object _o) { return _o is Vector2 v && v == this; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2; }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float _x, float _y, float _z) { x = _x; y = _y; z = _z; }
		public Vector3(float _x, float _y) { x = _x; y = _y; z = 0; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 back { get { return new Vector3(0, 0, -1); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		/// <summary>
		/// Any index other than 0 or 1 reads or writes z here, unlike Unity, which throws
		/// IndexOutOfRangeException for an index outside 0 to 2.
		/// </summary>
		public float this[int _i]
		{
			get { return _i == 0 ? x : _i == 1 ? y : z; }
			set { if (_i == 0) x = value; else if (_i == 1) y = value; else z = value; }
		}
		public static float Distance(Vector3 _a, Vector3 _b) { return (_a - _b).magnitude; }
		public void Normalize() { this = normalized; }
		public static Vector3 RotateTowards(Vector3 _current, Vector3 _target, float _maxRadians, float _maxMagnitude)
		{
			float cm = _current.magnitude, tm = _target.magnitude;
			float m = cm + Mathf.Clamp(tm - cm, -_maxMagnitude, _maxMagnitude);
			if (cm < 1e-6f || tm < 1e-6f) return MoveTowards(_current, _target, _maxMagnitude);
			Vector3 a = _current / cm, b = _target / tm;
			float angle = (float)Math.Acos(Mathf.Clamp(Dot(a, b), -1, 1));
			if (angle < 1e-6f) return b * m;
			Vector3 axis = Cross(a, b);
			if (axis.sqrMagnitude < 1e-12f) axis = Math.Abs(a.z) < 0.9f ? Cross(a, forward) : Cross(a, right);
			Vector3 dir = Quaternion.AngleAxis(Math.Min(angle, _maxRadians) * Mathf.Rad2Deg, axis) * a;
			return dir * m;
		}
		public static float Dot(Vector3 _a, Vector3 _b) { return _a.x * _b.x + _a.y * _b.y + _a.z * _b.z; }
		public static Vector3 Cross(Vector3 _a, Vector3 _b) { return new Vector3(_a.y * _b.z - _a.z * _b.y, _a.z * _b.x - _a.x * _b.z, _a.x * _b.y - _a.y * _b.x); }
		public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t) { _t = Mathf.Clamp01(_t); return _a + (_b - _a) * _t; }
		public static Vector3 Scale(Vector3 _a, Vector3 _b) { return new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z); }
		public static Vector3 MoveTowards(Vector3 _a, Vector3 _b, float _d) { Vector3 v = _b - _a; float m = v.magnitude; return m <= _d || m == 0 ? _b : _a + v / m * _d; }
		public static Vector3 operator +(Vector3 _a, Vector3 _b) { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
		public static Vector3 operator -(Vector3 _a, Vector3 _b) { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
		public static Vector3 operator -(Vector3 _a) { return new Vector3(-_a.x, -_a.y, -_a.z); }
		public static Vector3 operator *(Vector3 _a, float _d) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
		public static Vector3 operator *(float _d, Vector3 _a) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
		public static Vector3 operator /(Vector3 _a, float _d) { return new Vector3(_a.x / _d, _a.y / _d, _a.z / _d); }
		public static bool operator ==(Vector3 _a, Vector3 _b) { return (_a - _b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector3 _a, Vector3 _b) { return !(_a == _b); }
		public override bool Equals(object _o) { return _o is Vector3 v && v == this; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float _x, float _y, float _z, float _w) { x = _x; y = _y; z = _z; w = _w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
		public static Quaternion AngleAxis(float _angle, Vector3 _axis)
		{
			Vector3 n = _axis.normalized;
			double h = _angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(h);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
		}
		// Unity's order: z, then x, then y
		public static Quaternion Euler(float _x, float _y, float _z) { return AngleAxis(_y, Vector3.up) * AngleAxis(_x, Vector3.right) * AngleAxis(_z, Vector3.forward); }
		public static Quaternion Euler(Vector3 _e) { return Euler(_e.x, _e.y, _e.z); }
		public static Quaternion Inverse(Quaternion _q) { return new Quaternion(-_q.x, -_q.y, -_q.z, _q.w); }
		public static Quaternion operator *(Quaternion _a, Quaternion _b)
		{
			return new Quaternion(
				_a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
				_a.w * _b.y + _a.y * _b.w + _a.z * _b.x - _a.x * _b.z,
				_a.w * _b.z + _a.z * _b.w + _a.x * _b.y - _a.y * _b.x,
				_a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);
		}
		public static Vector3 operator *(Quaternion _q, Vector3 _v)
		{
			Vector3 u = new Vector3(_q.x, _q.y, _q.z);
			Vector3 t = Vector3.Cross(u, _v) * 2;
			return _v + t * _q.w + Vector3.Cross(u, t);
		}
		public Vector3 eulerAngles
		{
			get
			{
				// inverse of Euler(): z, x, y order; angles read back in [0, 360)
				double sinx = 2 * (w * x - y * z);
				double ex = Math.Abs(sinx) >= 1 ? Math.PI / 2 * Math.Sign(sinx) : Math.Asin(sinx);
				double ey = Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
				double ez = Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
				return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
			}
			set { this = Euler(value); }
		}
		static float Wrap(double _rad)
		{
			float d = (float)(_rad * Mathf.Rad2Deg) % 360f;
			if (d < 0) d += 360f;
			if (d > 359.9995f) d = 0;
			return (float)Math.Round(d, 3);
		}
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float _r, float _g, float _b, float _a = 1) { r = _r; g = _g; b = _b; a = _a; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color clear { get { return new Color(0, 0, 0, 0); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color blue { get { return new Color(0, 0, 1, 1); } }
		public static Color yellow { get { return new Color(1, 0.92156863f, 0.015686275f, 1); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
		public static Color gray { get { return grey; } }
		public static Color Lerp(Color _a, Color _b, float _t) { _t = Mathf.Clamp01(_t); return new Color(_a.r + (_b.r - _a.r) * _t, _a.g + (_b.g - _a.g) * _t, _a.b + (_b.b - _a.b) * _t, _a.a + (_b.a - _a.a) * _t); }
		/// <summary>
		/// The channels are compared exactly in this stub, while Unity's Color equality allows a
		/// small tolerance, so two colours that differ only by float rounding compare unequal here.
		/// </summary>
		public static bool operator ==(Color _x, Color _y) { return _x.r == _y.r && _x.g == _y.g && _x.b == _y.b && _x.a == _y.a; }
		public static bool operator !=(Color _x, Color _y) { return !(_x == _y); }
		public static Color operator *(Color _c, float _d) { return new Color(_c.r * _d, _c.g * _d, _c.b * _d, _c.a * _d); }
		public override bool Equals(object _o) { return _o is Color c && c == this; }
		public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode(); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float _x, float _y, float _w, float _h) { x = _x; y = _y; width = _w; height = _h; }
		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
		public Vector2 center { get { return new Vector2(x + width / 2, y + height / 2); } }
		public Vector2 size { get { return new Vector2(width, height); } }
		public bool Contains(Vector2 _p) { return _p.x >= x && _p.x < x + width && _p.y >= y && _p.y < y + height; }
	}

	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 _center, Vector3 _size) { center = _center; extents = _size * 0.5f; }
		public Vector3 size { get { return extents * 2; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public bool Intersects(Bounds _b) { return min.x <= _b.max.x && max.x >= _b.min.x && min.y <= _b.max.y && max.y >= _b.min.y && min.z <= _b.max.z && max.z >= _b.min.z; }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static float Abs(float _v) { return Math.Abs(_v); }
		public static int Abs(int _v) { return Math.Abs(_v); }
		public static float Sin(float _v) { return (float)Math.Sin(_v); }
		public static float Cos(float _v) { return (float)Math.Cos(_v); }
		public static float Atan(float _v) { return (float)Math.Atan(_v); }
		public static float Atan2(float _y, float _x) { return (float)Math.Atan2(_y, _x); }
		public static float Min(float _a, float _b) { return _a < _b ? _a : _b; }
		public static int Min(int _a, int _b) { return _a < _b ? _a : _b; }
		public static float Max(float _a, float _b) { return _a > _b ? _a : _b; }
		public static int Max(int _a, int _b) { return _a > _b ? _a : _b; }
		public static float Clamp(float _v, float _min, float _max) { return _v < _min ? _min : _v > _max ? _max : _v; }
		public static int Clamp(int _v, int _min, int _max) { return _v < _min ? _min : _v > _max ? _max : _v; }
		public static float Clamp01(float _v) { return Clamp(_v, 0, 1); }
		public static float Lerp(float _a, float _b, float _t) { return _a + (_b - _a) * Clamp01(_t); }
		public static int RoundToInt(float _v) { return (int)Math.Round(_v, MidpointRounding.ToEven); }
		public static float Round(float _v) { return (float)Math.Round(_v, MidpointRounding.ToEven); }
	}

	public static class Random
	{
		static System.Random s_random = new System.Random();
		public static void InitState(int _seed) { s_random = new System.Random(_seed); }
		/// <summary>
		/// System.Random.NextDouble stays below 1, so _max itself is never returned (Range(0f, 1f)
		/// never gives 1), unlike Unity, whose float Range includes both ends.
		/// </summary>
		public static float Range(float _min, float _max) { return _min + (float)s_random.NextDouble() * (_max - _min); }
		public static int Range(int _min, int _max) { return _max <= _min ? _min : s_random.Next(_min, _max); }
		/// <summary>
		/// This value also stays below 1, while Unity's Random.value can return 1.
		/// </summary>
		public static float value { get { return (float)s_random.NextDouble(); } }
	}

	public static class Time
	{
		/// <summary>
		/// These are plain writable fields that nothing in this file advances, so they stay 0 until
		/// the host sets them, unlike Unity, where they are read-only properties the engine updates
		/// each frame.
		/// </summary>
		public static float deltaTime;
		public static float time;
		public static int frameCount;
	}

	public static class Debug
	{
		/// <summary>Where the log goes; the host may point it elsewhere.</summary>
		public static Action<string> sink = Console.WriteLine;
		public static void Log(object _message) { sink(_message?.ToString() ?? "Null"); }
		/// <summary>
		/// Warnings and errors reach the sink as text with a prefix added, unlike Unity, which logs
		/// them under their own log type.
		/// </summary>
		public static void LogWarning(object _message) { sink("Warning: " + _message); }
		public static void LogError(object _message) { sink("Error: " + _message); }
	}
}
