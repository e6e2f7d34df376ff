using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh player for each test: no objects, an empty save file, the host's prefabs and scenes registered
public abstract class GameTest : IDisposable
{
	readonly string m_prefs = Path.Combine(Path.GetTempPath(), "ratchet_prefs_" + Guid.NewGuid().ToString("N") + ".json");

	protected GameTest()
	{
		Host.Reset();
		Host.prefsPath = m_prefs;
		Host.mousePosition = new Vector3(-100, -100, 0);
		GameHost.Register();
		Level.m_currentScene = "c1a1_housefront";
		Level.m_sceneLoadedCallback = null;
	}

	/// <summary>Runs frames until the condition holds, failing after _seconds.</summary>
	protected static void Until(System.Func<bool> _condition, float _seconds = 10)
	{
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
		if (_scene != null && _scene != Level.m_currentScene)
		{
			Level.Instance.TransitionToScene(_scene, Transition.TransitionType.TRANSITION_ZOOM);
			Until(() => Level.m_currentScene == _scene);
			Frames(2);
		}
		return Level.Instance;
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

	/// <summary>Clicks a UI element at its centre.</summary>
	protected static void ClickUi(Component _ui) { ClickScreen(_ui.transform.position); }

	public void Dispose()
	{
		Host.Reset();
		File.Delete(m_prefs);
	}

	protected static void Frames(int _count) { Host.Frames(_count); }
	protected static void Seconds(float _seconds) { Host.Seconds(_seconds); }
}
