// The host's part: the game's scenes (what the editor's scene files hold), built in code with blank art.
using System;
using UnityEngine;

public static class Scenes
{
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
