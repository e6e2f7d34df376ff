/*
 * Static helpers shared across the game: build flags that switch off the shop and rate-me,
 * achievement ids, logging (TrackEvent only logs), hex colour parsing, a UI hit test under the
 * mouse, rounding, a pixel-to-world scale and quadratic easing, whose Vector3 forms apply the
 * float form to each axis.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Utils
{
	// Builds for the Hatch subscription service: nothing is sold and no ads run
	public static bool isHatchRenrinor = false;
	public static bool isHatchXendex = false;

	public static string achievementChapter1 = "achievement_chapter_1";
	public static string achievementChapter2 = "achievement_chapter_2";
	public static string achievementChapter3 = "achievement_chapter_3";
	public static string achievementMinigame1 = "achievement_minigame_1";
	public static string achievementMinigame2 = "achievement_minigame_2";
	public static string achievementMinigame3 = "achievement_minigame_3";
	public static string achievementPerfectGame = "achievement_perfect_game";

	public static string rateMeURL = "market://details?id=" + Application.identifier;

	public static void Log(string _message)
	{
		Debug.Log(_message);
	}

	// Analytics
	public static void TrackEvent(string _event)
	{
		Log("TrackEvent: " + _event);
	}

	public static bool IsShopSupported()
	{
		// Either Hatch flag on its own turns the shop off.
		return !isHatchRenrinor && !isHatchXendex;
	}

	public static bool IsRatemeSupported()
	{
		return !isHatchRenrinor && !isHatchXendex;
	}

	public static bool IsUniWebViewSupported()
	{
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}

	public static void ShowRateMe()
	{
		Application.OpenURL(rateMeURL);
	}

	// "#RRGGBB" or "#RRGGBBAA"; white when empty
	public static Color ParseColor(string _color)
	{
		// The length is checked before the '#' is trimmed, so a short form such as "#FFF" returns
		// white.
		if (_color == null || _color.Length < 6)
		{
			return Color.white;
		}
		string hex = _color.TrimStart('#');
		float[] values = { 1.0f, 1.0f, 1.0f, 1.0f };
		// Pairs are read until no full pair remains, and unread components stay 1, so "#FF8000"
		// gives (1, 0.502, 0, 1).
		for (int i = 0; i < values.Length && i * 2 + 1 < hex.Length; i++)
		{
			values[i] = int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255.0f;
		}
		return new Color(values[0], values[1], values[2], values[3]);
	}

	public static bool IsPointerOverUIObject()
	{
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
		eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
		return results.Count > 0;
	}

	public static float RoundToNearest(float _step, float _value)
	{
		// For step 0.5 and value 1.3, 2.6 rounds to 3, giving 1.5; a zero step divides by zero.
		return Mathf.Round(_value / _step) * _step;
	}

	// World units per screen pixel of the main camera
	public static float InputScale()
	{
		// Orthographic size is half the view height, so size 5 on a 1080-pixel screen gives 10 /
		// 1080 ≈ 0.0093 units per pixel.
		return Camera.main.orthographicSize * 2.0f / Screen.height;
	}

	// Penner easing: _time from 0 to _duration, from _start by _change
	public static Vector3 EaseInOutQuad(float _time, Vector3 _start, Vector3 _change, float _duration)
	{
		return new Vector3(EaseInOutQuad(_time, _start.x, _change.x, _duration), EaseInOutQuad(_time, _start.y, _change.y, _duration), EaseInOutQuad(_time, _start.z, _change.z, _duration));
	}

	public static float EaseInOutQuad(float _time, float _start, float _change, float _duration)
	{
		// Dividing by half the duration maps the first half to 0..1 (ease in); at the midpoint the
		// second branch gives start plus half the change.
		_time /= _duration * 0.5f;
		if (_time < 1.0f)
		{
			return _change * 0.5f * _time * _time + _start;
		}
		_time--;
		return -_change * 0.5f * (_time * (_time - 2.0f) - 1.0f) + _start;
	}

	public static Vector3 EaseOutQuad(float _time, Vector3 _start, Vector3 _change, float _duration)
	{
		return new Vector3(EaseOutQuad(_time, _start.x, _change.x, _duration), EaseOutQuad(_time, _start.y, _change.y, _duration), EaseOutQuad(_time, _start.z, _change.z, _duration));
	}

	public static float EaseOutQuad(float _time, float _start, float _change, float _duration)
	{
		// At half the duration this gives start plus 0.75 of the change, since 0.5 × (0.5 − 2) =
		// −0.75.
		_time /= _duration;
		return -_change * _time * (_time - 2.0f) + _start;
	}
}
