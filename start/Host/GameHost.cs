// The host's part: registers the prefabs and scenes that the editor's assets hold.
using UnityEngine;

public static class GameHost
{
	public static void Register()
	{
		LevelPrefabs.Register();
		ShopPrefabs.Register();
		Scenes.RegisterActs();
		Menu.Register();
		Cinematics.Register();
		Act1Scenes.Register();
	}
}
