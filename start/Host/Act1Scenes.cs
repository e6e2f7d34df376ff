// The host's part: chapter 1 act 1's scenes as the editor's scene files hold them, built in code with blank art.
using System.Collections.Generic;
using UnityEngine;

public static class Act1Scenes
{
	public static void Register()
	{
		Scenes.Level("c1a1_housefront", 17.8f, HouseFront);
	}

	/// <summary>The house front: the doorbell, the family's suitcases, and the tutorial that teaches picking up and selecting an item.</summary>
	static void HouseFront(GameScene _scene)
	{
		Build.Clickable<Entity>("doorbell", _scene.transform, 3.0f, 0.5f, 0.6f, 0.6f).uniqueIdentifier = "c1a1_doorbell";
		Build.Clickable<Entity>("suitcases", _scene.transform, -3.5f, -3.0f, 2.5f, 1.5f).uniqueIdentifier = "c1a1_suitcases";

		Tutorial tutorial = Build.Add<Tutorial>("tutorial", _scene.transform);
		tutorial.steps = new List<Tutorial.Step>
		{
			new Tutorial.Step { action = "c1a1_suitcases", eventIdentifier = Events.EVENT_ID_TUTORIAL_ITEM_PICKUP },
			new Tutorial.Step { action = "item_0", eventIdentifier = Events.EVENT_ID_TUTORIAL_ITEM_SELECT },
		};
	}
}
