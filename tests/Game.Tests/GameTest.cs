using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh player for each test: no objects, an empty save file, the host's prefabs and scenes registered
public abstract class GameTest : IDisposable
{
	readonly string m_prefs = Path.Combine(Path.GetTempPath(), "ratchet_prefs_" + Guid.NewGuid().ToString("N") + ".json");

	protected GameTest()
	{
		// Tests run one at a time, with parallelization off, because Host and the game's
		// singletons are static. Reset clears the prefs path, as the restart in SaveTests shows by
		// keeping the path around Reset, so the path is set after it.
		Host.Reset();
		Host.prefsPath = m_prefs;
		// The mouse starts off screen, so no hover or click lands on anything before a test moves
		// it.
		Host.mousePosition = new Vector3(-100, -100, 0);
		GameHost.Register();
		// These are static, so an earlier test's scene and callback would otherwise remain.
		Level.m_currentScene = "c1a1_housefront";
		Level.m_sceneLoadedCallback = null;
		// a fresh process: the game's static store from an earlier test is gone
		typeof(IAP).GetField("m_StoreController", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	protected Mainmenu m_menu;
	protected readonly List<string> m_clips = new List<string>();

	/// <summary>Opens the main menu as a launch does and closes what shows over it (minigame popup, cross-promotion).</summary>
	protected Mainmenu Open(bool _closePopup = true)
	{
		SceneManager.LoadScene("mainmenu");
		return Ready(_closePopup);
	}

	protected Mainmenu Ready(bool _closePopup = true)
	{
		Until(() => Object.FindObjectOfType<Mainmenu>() != null);
		Frames(2);
		m_menu = Object.FindObjectOfType<Mainmenu>();
		m_clips.Clear();
		foreach (Animator panel in new[] { m_menu.m_mainmenuAnimator, m_menu.m_chapterAnimator, m_menu.m_minigamesAnimator })
		{
			// Each Open loads a fresh scene with new panels, so handlers added here do not pile
			// up. Clips are recorded as "panel:clip".
			panel.GetComponent<AnimatedObject>().onAnimationCallback += _clip => m_clips.Add(panel.name + ":" + _clip);
		}
		if (_closePopup && Object.FindObjectOfType<GenericPopup>() != null)
		{
			Press("confirm");
			Until(() => Object.FindObjectOfType<GenericPopup>() == null);
		}
		CrossPromoScreen promo = Object.FindObjectOfType<CrossPromoScreen>();
		if (_closePopup && promo != null)
		{
			// This waits until the back button can be pressed.
			Until(() => promo.btnBack.interactable);
			Press("back");
			Until(() => promo == null);
		}
		return m_menu;
	}

	protected static Button B(string _name, Component _in = null)
	{
		GameObject[] roots = _in != null ? new[] { _in.gameObject } : SceneManager.GetActiveScene().GetRootGameObjects();
		// GetComponentsInChildren skips inactive objects, so a hidden button is not found and null
		// comes back.
		return roots.SelectMany(r => r.GetComponentsInChildren<Button>()).FirstOrDefault(b => b.name == _name);
	}

	/// <summary>After a frame (a popup lays itself out on Start), clicks the named button.</summary>
	protected static void Press(string _name, Component _in = null)
	{
		Frames(1);
		ClickUi(B(_name, _in));
	}

	/// <summary>Opens a minigame as a player whose save reached chapter 3 act 3 does: the main menu, its minigames panel,
	/// the minigame's button; returns the scene's MinigameConnect4 once the fade that opens it has gone.</summary>
	protected MinigameConnect4 OpenMinigame(int _number)
	{
		Model.Instance.UpdateSavedAct(3, 3);
		Open();
		Press("minigames");
		Until(() => m_clips.Contains("minigames:show"));
		Press("minigame_" + _number);
		Until(() => Object.FindObjectOfType<MinigameConnect4>() != null && Object.FindObjectOfType<Fade>() == null);
		return Object.FindObjectOfType<MinigameConnect4>();
	}

	protected static bool EndShown(MinigameConnect4 _minigame) { return _minigame.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("show"); }

	/// <summary>Runs frames until the condition holds, failing after _seconds.</summary>
	protected static void Until(System.Func<bool> _condition, float _seconds = 10)
	{
		// Each frame counts as 1/30 s, so the default allows 300 frames; a condition that is
		// already true runs none.
		for (float t = 0; !_condition(); t += 1.0f / 30.0f)
		{
			Assert.True(t < _seconds, "timed out");
			Host.Frame();
		}
	}

	/// <summary>Starts an act as its act button does and runs until its level shows a scene.</summary>
	protected static Level StartAct(int _chapter, int _act, string _scene = null)
	{
		Model.Instance.Load();
		Model.Instance.LoadAct(_chapter, _act);
		Until(() => Level.Instance != null && Level.Instance.IsLoaded(), 20);
		// If no scene is asked for, or it is already showing, there is no transition.
		if (_scene != null && _scene != Level.m_currentScene)
		{
			Level.Instance.TransitionToScene(_scene, Transition.TransitionType.TRANSITION_ZOOM);
			Until(() => Level.m_currentScene == _scene);
			Frames(2);
		}
		return Level.Instance;
	}

	/// <summary>Registers a scene built by _fill (the objects its scene file holds) and plays it in a running act.</summary>
	protected static Level PlayScene(int _chapter, int _act, string _scene, System.Action<GameScene> _fill, float _width = 17.8f)
	{
		// The scene is registered before the act starts, so the act plays this scene rather than
		// the game's own.
		Scenes.Level(_scene, _width, _fill);
		return StartAct(_chapter, _act, _scene);
	}

	protected static Vector3 ScreenOf(Vector3 _world) { return Camera.main.WorldToScreenPoint(_world); }

	/// <summary>Presses and releases the mouse at a screen point, a frame each.</summary>
	protected static void ClickScreen(Vector3 _screen)
	{
		Host.mousePosition = _screen;
		Host.mouseHeld = true;
		Host.Frame();
		Host.mouseHeld = false;
		Host.Frame();
	}

	protected static void Click(GameObject _world) { ClickScreen(ScreenOf(_world.transform.position)); }

	/// <summary>Presses the mouse on a world point, drags it to another over _frames frames, and releases it.</summary>
	protected static void Drag(Vector3 _fromWorld, Vector3 _toWorld, int _frames = 10)
	{
		Host.mousePosition = ScreenOf(_fromWorld);
		Host.mouseHeld = true;
		Host.Frame();
		// The loop starts at 1 so the last step lands exactly on _toWorld; a whole drag takes
		// _frames + 2 frames.
		for (int i = 1; i <= _frames; i++)
		{
			Host.mousePosition = ScreenOf(Vector3.Lerp(_fromWorld, _toWorld, (float)i / _frames));
			Host.Frame();
		}
		Host.mouseHeld = false;
		Host.Frame();
	}

	/// <summary>Clicks a UI element at its centre.</summary>
	protected static void ClickUi(Component _ui) { ClickScreen(_ui.transform.position); }

	public void Dispose()
	{
		Host.Reset();
		// File.Delete does not throw when the file was never written.
		File.Delete(m_prefs);
	}

	protected static void Frames(int _count) { Host.Frames(_count); }
	protected static void Seconds(float _seconds) { Host.Seconds(_seconds); }
}
