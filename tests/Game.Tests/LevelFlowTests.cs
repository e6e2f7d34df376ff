/*
 * Drives act starts, scene-to-scene navigation and act saves through the running game, stepping
 * frames with the GameTest helpers and reading state back from Model.Instance, Level.Instance and
 * PlayerPrefs. LevelFlowTests starts act 1-2 from the model. SceneNavigationTests walks between
 * scenes registered with Scenes.Level. SaveTests writes an act save by leaving a save scene, then
 * restores it after a simulated restart. Level.m_currentScene is read through the type, so it
 * shows whichever scene the level last entered.
 */
using UnityEngine;
using Xunit;

public class LevelFlowTests : GameTest
{
	[Fact]
	public void J3_StartActTwoReachesItsFirstScene()
	{
		Model.Instance.Load();
		// LoadAct(1, 2) asks for chapter 1, act 2. The act overlay transition appears before the
		// level does, so its name is checked first.
		Model.Instance.LoadAct(1, 2);
		Until(() => Object.FindAnyObjectByType<TransitionToLevel>() != null);
		Assert.Equal("act_overlay_dark(Clone)", Object.FindAnyObjectByType<TransitionToLevel>().name);
		// The scene name and arrow buttons are final only once the level reports loaded. The act's
		// first scene has no left neighbour, so only the right button shows.
		Until(() => Level.Instance != null && Level.Instance.IsLoaded());
		Assert.Equal("c1a2_kids_room", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.False(Level.Instance.m_leftButton.gameObject.activeSelf);
		Assert.True(Level.Instance.m_rightButton.gameObject.activeSelf);
	}
}

public class SceneNavigationTests : GameTest
{
	[Fact]
	public void J13_RightButtonLeadsToTheNextSceneCinematicsFadeAndBoundsHoldTheCamera()
	{
		Level level = StartAct(1, 2);
		// The kids room's right button leads to the lounge, whose buttons are the mirror image:
		// left shown, right hidden.
		ClickUi(level.m_rightButton);
		Assert.Equal("c1a2_lounge", Level.m_currentScene);
		Assert.True(level.m_leftButton.gameObject.activeSelf);
		Assert.False(level.m_rightButton.gameObject.activeSelf);

		// dragging the camera far to the right stops at the scene's right bound (15), plus the inventory's width
		Transform camera = level.GetCameraTransform();
		// Holds the mouse at screen centre, then moves it by _step each frame for 60 frames. With
		// a step of -40 the pointer ends 2360 pixels left of where it began. The two seconds after
		// release let the camera settle.
		void DragFar(Vector3 _step)
		{
			Host.mousePosition = new Vector3(640, 360, 0);
			Host.mouseHeld = true;
			for (int i = 0; i < 60; i++)
			{
				Host.mousePosition = new Vector3(640, 360, 0) + _step * i;
				Host.Frame();
			}
			Host.mouseHeld = false;
			Seconds(2);
		}
		DragFar(new Vector3(-40, 0, 0));
		float halfWidth = level.GetCamera().GetCameraHalfWidth();
		// The camera's right edge is its x plus the half width, and it must land between 15 and
		// 16.
		Assert.InRange(camera.position.x + halfWidth, 15.0f, 16.0f);

		// a cinematic scene is reached through the fade
		Scenes.Level("cinematic_test", 17.8f, null);
		Transition fade = level.m_defaultTransition;
		// TRANSITION_NOTHING still goes through the default fade, as the checks below show.
		level.TransitionToScene("cinematic_test", Transition.TransitionType.TRANSITION_NOTHING);
		// One frame in, the fade image is up while the old scene is still current, so the scene
		// swap waits for the fade.
		Frames(1);
		Assert.True(fade.m_fadeImage.gameObject.activeSelf);
		Assert.Equal("c1a2_lounge", Level.m_currentScene);
		Until(() => Level.m_currentScene == "cinematic_test");
		Until(() => !fade.m_fadeImage.gameObject.activeSelf);

		// a scene that scrolls up and down too: the camera stays within its height
		Scenes.Level("c1a2_stairs", 30.0f, scene => { scene.cameraScrollY = true; });
		level.TransitionToScene("c1a2_stairs", Transition.TransitionType.TRANSITION_NOTHING);
		Until(() => Level.m_currentScene == "c1a2_stairs" && !fade.m_fadeImage.gameObject.activeSelf);
		DragFar(new Vector3(0, 10, 0));
		// After the pointer has moved 590 pixels upward, the camera's y is still 0 to three
		// decimals.
		Assert.Equal(0.0f, camera.position.y, 3);
	}

	[Fact]
	public void J13_RequiredItemOrEventHidesTheWayOn()
	{
		// The kids room is rebuilt with both exits gated: the right one on holding the axe, the
		// left one on an event.
		Scenes.Level("c1a2_kids_room", 17.8f, scene => { scene.rightScene = "c1a2_lounge"; scene.requiredItemRightScene = "item_c1a2_axe"; scene.leftScene = "c1a2_lounge"; scene.requiredEventLeftScene = "event_test"; });
		Level level = StartAct(1, 2);
		Assert.False(level.m_rightButton.gameObject.activeSelf);
		Assert.False(level.m_leftButton.gameObject.activeSelf);
		Model.Instance.AddInventoryItem("item_c1a2_axe");
		Model.Instance.EventComplete("event_test");
		// Re-entering the same scene is what re-evaluates both gates. Three frames let it finish.
		level.TransitionToScene("c1a2_kids_room");
		Frames(3);
		Assert.True(level.m_rightButton.gameObject.activeSelf);
		Assert.True(level.m_leftButton.gameObject.activeSelf);
	}

	[Fact]
	public void J13_ZoomInSkipsTheFadeAndZoomOutReturnsToTheZoomedObject()
	{
		Scenes.Level("c1a2_zoom", 17.8f, scene => { scene.zoomOutObject = "desk"; });
		Scenes.Level("c1a2_lounge", 30.0f, scene => { Build.Obj("desk", scene.transform, 3, 0); });
		Level level = StartAct(1, 2, "c1a2_lounge");
		level.TransitionToScene("c1a2_zoom");
		// Entering a zoom scene shows no fade image, and the scene swap happens one frame later.
		Assert.False(level.m_defaultTransition.m_fadeImage.gameObject.activeSelf);
		Frames(1);
		Assert.Equal("c1a2_zoom", Level.m_currentScene);
		Frames(1);
		// Zooming out of c1a2_zoom, whose zoomOutObject is desk, centres the camera on the desk's
		// x of 3 to two decimals.
		level.TransitionToScene("c1a2_lounge", Transition.TransitionType.TRANSITION_ZOOM_OUT);
		Frames(2);
		Assert.Equal("c1a2_lounge", Level.m_currentScene);
		Assert.Equal(3.0f, level.GetCameraTransform().position.x, 2);
	}
}

public class SaveTests : GameTest
{
	// act 1-2 in the lounge (a saveOnExit scene) with the axe held and the matches used
	static Level PlayLoungeWithAxeAndUsedMatches()
	{
		Level level = StartAct(1, 2, "c1a2_lounge");
		Model.Instance.AddInventoryItem("item_c1a2_axe");
		Model.Instance.AddInventoryItem("item_c1a2_matches");
		// Selecting the matches and then using them moves them into the used items, so only the
		// axe stays in the inventory.
		Model.Instance.SetInventoryItemSelected("item_c1a2_matches");
		Model.Instance.UseSelectedInventoryItem();
		return level;
	}

	[Fact]
	public void J18_LeavingASaveSceneWritesTheActSaveAndProgressUnlocksActs()
	{
		Level level = PlayLoungeWithAxeAndUsedMatches();
		// Nothing is saved while the player is still in the lounge; the save is written on leaving
		// it.
		Assert.Equal("", PlayerPrefs.GetString("c1a2_save"));
		level.TransitionToScene("c1a2_kids_room", Transition.TransitionType.TRANSITION_LEFT);
		Frames(2);
		// The save is JSON that records the scene just left. The saved chapter and act are
		// zero-based, so chapter 1 act 2 reads as 0 and 1.
		SimpleJSON.JSONNode save = SimpleJSON.JSON.Parse(PlayerPrefs.GetString("c1a2_save"));
		Assert.Equal("c1a2_lounge", (string)save["scene"]);
		Assert.Equal("item_c1a2_axe", (string)save["inventory"]);
		Assert.Equal("item_c1a2_matches", (string)save["items_used"]);
		Assert.Equal(0, Model.Instance.GetSavedChapter());
		Assert.Equal(1, Model.Instance.GetSavedAct());

		// Closing to the menu rewrites the save with the scene current at that time. The level
		// then compares equal to null because Unity's == treats destroyed objects as null.
		level.CloseToMenu();
		Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "mainmenu");
		Assert.Equal("c1a2_kids_room", (string)SimpleJSON.JSON.Parse(PlayerPrefs.GetString("c1a2_save"))["scene"]);
		Assert.True(level == null);
	}

	[Fact]
	public void J4_ContinueAfterARestartRestoresSceneInventoryAndUsedItems()
	{
		Level level = PlayLoungeWithAxeAndUsedMatches();
		level.CloseToMenu();
		Until(() => level == null);

		// Host.Reset clears the running game, but the prefs path is carried over so the fresh
		// Model.Load reads the save written above.
		string prefs = Host.prefsPath;
		Host.Reset();
		Host.prefsPath = prefs;
		Model.Instance.Load();
		Assert.True(Model.Instance.HasContinue());
		Model.Instance.ContinueFromLatestSave();
		Until(() => Level.Instance != null && Level.Instance.IsLoaded(), 20);
		Assert.Equal("c1a2_lounge", Level.m_currentScene);
		Assert.Equal(new[] { "item_c1a2_axe" }, Model.Instance.GetInventory());
		Assert.True(Model.Instance.IsItemUsed("item_c1a2_matches"));
		// The restored inventory is drawn as well: the first inventory button carries the axe.
		Assert.Equal("item_c1a2_axe", Level.Instance.m_inventory.m_inventoryButtons[0].GetItemIdentifier());
	}
}
