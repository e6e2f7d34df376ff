// The host's part: the game's scenes (what the editor's scene files hold), built in code with blank art.
using System;
using UnityEngine;

public static class Scenes
{
	/// <summary>The first scene of each act, and the scenes beside them.</summary>
	public static void RegisterActs()
	{
		Level("c1a1_housefront", 17.8f, null);
		Level("c1a1_kids_room", 17.8f, null);
		Level("c1a2_kids_room", 17.8f, scene => { scene.rightScene = "c1a2_lounge"; });
		Level("c1a2_lounge", 30.0f, scene => { scene.leftScene = "c1a2_kids_room"; scene.saveOnExit = true; });
		Level("c1a3_backyard", 17.8f, null);
		Level("c2a1_parents_room", 17.8f, null);
		Level("c2a2_parents_room", 17.8f, null);
		Level("c2a3_parents_room", 17.8f, null);
		Level("c3a1_kitchen", 17.8f, null);
		Level("c3a2_lounge", 17.8f, null);
		Level("c3a3_backyard", 17.8f, null);
	}

	/// <summary>Registers a level scene: a GameScene root with its bounds, filled by _fill.</summary>
	public static void Level(string _name, float _width, Action<GameScene> _fill)
	{
		Host.RegisterScene(_name, () =>
		{
			GameScene scene = Build.Add<GameScene>(_name);
			scene.leftBounds = Build.Obj("left_bounds", scene.transform, -_width * 0.5f).transform;
			scene.rightBounds = Build.Obj("right_bounds", scene.transform, _width * 0.5f).transform;
			scene.cameraScrollX = _width > 18.0f;
			_fill?.Invoke(scene);
		});
	}
}
