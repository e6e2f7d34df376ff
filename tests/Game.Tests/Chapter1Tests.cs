/*
 * Chapter 1's puzzle components are tested by building each scene's objects in code inside the
 * fill callback of PlayScene or Act3, then driving them with simulated clicks, drags, held mouse
 * presses and waits measured in frames or seconds. Results are read back from the Model singleton
 * (inventory, used items, completed events, saved ints and floats), from the built objects
 * themselves and from Level's current scene name. Model state outlives scene loads within a test,
 * so many tests transition to the scene again and check that the puzzle rebuilds from the save
 * exactly as it was left. Tests that end in a transition first register the destination scene with
 * Scenes.Level so the move has a target. The static helpers at the top make clickable objects, 5x5
 * button grids, digit texts and looping sounds for the tests below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Chapter 1's puzzles, each played in a running level with its scene's objects
public class Chapter1Tests : GameTest
{
	/// <summary>
	/// Shorthand for the Model singleton; every test reads and writes inventory, events and saved
	/// values through it.
	/// </summary>
	static Model M { get { return Model.Instance; } }

	/// <summary>A clickable world object (sprite and box collider) with component T.</summary>
	static T Obj<T>(string _name, Transform _parent, float _x, float _y, float _size = 0.8f) where T : Component
	{
		// Both collider sides get _size, so Obj always makes a square clickable; the curtain test
		// calls Clickable directly for a 4 by 6 shape.
		return Build.Clickable<T>(_name, _parent, _x, _y, _size, _size);
	}

	static ColliderClick Btn(string _name, Transform _parent, float _x, float _y, int _index = -1)
	{
		// Index -1 is the default for lone buttons; grids and digit buttons pass their own
		// position as the index.
		ColliderClick click = Obj<ColliderClick>(_name, _parent, _x, _y);
		click.index = _index;
		return click;
	}

	/// <summary>A 5x5 grid of indexed buttons, row by row from the top left.</summary>
	static List<T> Grid<T>(Transform _parent) where T : Component
	{
		List<T> list = new List<T>();
		// 25 buttons, five per row, 1.2 apart, starting top left at (-2.4, 2.4).
		for (int i = 0; i < 25; i++)
		{
			// Column is i % 5 and row is i / 5; for i = 7 that is column 2, row 1, giving x = -2.4
			// + 2.4 = 0 and y = 2.4 - 1.2 = 1.2, and i = 24 lands at (2.4, -2.4).
			GameObject button = Btn("button_" + i, _parent, -2.4f + (i % 5) * 1.2f, 2.4f - (i / 5) * 1.2f, i).gameObject;
			// Reuses T when the button already carries it (ColliderClick, or the sprite renderer
			// every clickable has), otherwise adds it, so the list index matches the grid index.
			list.Add(button.GetComponent<T>() ?? button.AddComponent<T>());
		}
		return list;
	}

	/// <summary>
	/// Puts a TextMesh on each given object and keeps the input order, so text i belongs to button
	/// i.
	/// </summary>
	static List<TextMesh> Texts(IEnumerable<Component> _on) { return _on.Select(c => c.gameObject.AddComponent<TextMesh>()).ToList(); }

	static void Select(string _item)
	{
		// The item is added before it is selected, so selection always finds it in the inventory.
		M.AddInventoryItem(_item);
		M.SetInventoryItemSelected(_item);
	}

	/// <summary>
	/// Repeated clicks on one target, for dials that advance one step per click.
	/// </summary>
	static void Clicks(Component _target, int _times) { for (int i = 0; i < _times; i++) Click(_target.gameObject); }
	/// <summary>
	/// Clicks grid targets by index in the given order, so the order of the indices is the order of
	/// the presses.
	/// </summary>
	static void Clicks<T>(IList<T> _targets, params int[] _indices) where T : Component { foreach (int i in _indices) Click(_targets[i].gameObject); }

	/// <summary>Plays a scene of chapter 1 act 3, whose rate popup (J12) this player has already answered.</summary>
	static Level Act3(string _scene, Action<GameScene> _fill)
	{
		// Written before PlayScene so the value is already stored when the act 3 scene starts.
		PlayerPrefs.SetInt("rateme", 1);
		return PlayScene(1, 3, _scene, _fill);
	}

	static void Reload()
	{
		// Loads the scene that is already current, so the puzzle rebuilds itself from the save;
		// the two frames let the transition finish before anything is asserted.
		Level.Instance.TransitionToScene(Level.m_currentScene);
		Frames(2);
	}

	/// <summary>
	/// Name of the last one-shot clip the SoundManager played, or null when it has played none.
	/// </summary>
	static string LastSfx() { return SoundManager.Instance.GetComponent<AudioSource>().oneShots.LastOrDefault()?.name; }

	/// <summary>A looping sound source of the scene.</summary>
	static AudioSource Loop(string _name, Transform _parent)
	{
		AudioSource source = Build.Add<AudioSource>(_name, _parent);
		// AudioClip.Create with 44100 samples, one channel and 44100 Hz makes a one-second mono
		// clip; looping keeps isPlaying true for the later checks whatever the clip's length.
		source.clip = AudioClip.Create(_name, 44100, 1, 44100, false);
		source.loop = true;
		return source;
	}

	[Fact]
	public void J23_LukesSuitcaseOpensOn394()
	{
		// The scene the solved lock returns to, registered with no fill.
		Scenes.Level("c1a1_zoom_luke_suitcase", 17.8f, null);
		PuzzleLukeSuitcase lock3 = null;
		PlayScene(1, 1, "c1a1_zoom_suitcase_lock", s =>
		{
			lock3 = Build.Add<PuzzleLukeSuitcase>("suitcase_lock", s.transform);
			// Three digit buttons indexed 0 to 2, left to right, each carrying its own digit text.
			lock3.combinationClick = new List<ColliderClick> { Btn("d0", s.transform, -1.5f, 0, 0), Btn("d1", s.transform, 0, 0, 1), Btn("d2", s.transform, 1.5f, 0, 2) };
			lock3.combinationText = Texts(lock3.combinationClick);
		});
		// From the asserted "393", each digit starts at 1 and rises by one per click: 1 + 2 = 3, 1
		// + 8 = 9, 1 + 2 = 3.
		Clicks(lock3.combinationClick[0], 2);
		Clicks(lock3.combinationClick[1], 8);
		Clicks(lock3.combinationClick[2], 2);
		Assert.Equal("393", string.Concat(lock3.combinationText.Select(t => t.text)));
		// One digit short, nothing is unlocked and the scene stays on the lock.
		Assert.False(M.IsEventComplete("event_luke_suitcase_unlocked"));
		Assert.Equal("c1a1_zoom_suitcase_lock", Level.m_currentScene);
		// The third digit goes from 3 to 4, so the dials read 394 and the event completes on that
		// click.
		Clicks(lock3.combinationClick[2], 1);
		Assert.True(M.IsEventComplete("event_luke_suitcase_unlocked"));
		// The move back to the suitcase scene takes effect within two frames.
		Frames(2);
		Assert.Equal("c1a1_zoom_luke_suitcase", Level.m_currentScene);
	}

	// The basement keypad: 25 lit buttons, four lights, a reset button
	static PuzzleBasementLockAct2 Keypad(GameScene _scene)
	{
		// Builds the keypad inside the scene; a disabled button renderer counts as unlit
		// throughout.
		PuzzleBasementLockAct2 keypad = Build.Add<PuzzleBasementLockAct2>("keypad", _scene.transform);
		keypad.buttons = Grid<SpriteRenderer>(keypad.transform);
		// All buttons start unlit, so Lit counts only presses.
		keypad.buttons.ForEach(b => b.enabled = false);
		// Four lights at x = -1.5, -0.5, 0.5 and 1.5, above the grid at y 3.6.
		keypad.lights = Enumerable.Range(0, 4).Select(i => Build.Add<SpriteRenderer>("light_" + i, keypad.transform, -1.5f + i, 3.6f).gameObject.AddComponent<PuzzleC1A2LockLight>()).ToList();
		// The sprite is named "on" so LightsOn can count lit lights by sprite name.
		keypad.lights.ForEach(l => l.spriteOn = Build.Blank(1, 1, "on"));
		// Reset sits at the grid's bottom-right corner, outside the grid's indices.
		keypad.resetButton = Btn("reset", keypad.transform, 3.6f, -2.4f);
		return keypad;
	}

	/// <summary>
	/// Each row is a sequence of grid indices pressed in order; the unlock test enters them in the
	/// order 0, 1, 3, 2 and still lights all four lights.
	/// </summary>
	static readonly int[][] s_patterns =
	{
		new[] { 0, 5, 10, 15, 20, 21, 22, 23, 24, 19, 14, 13, 12 },
		new[] { 1, 6, 11, 16, 21, 22, 23, 3, 8, 13, 18 },
		new[] { 0, 4, 6, 7, 8, 11, 13, 16, 17, 18, 20, 24 },
		new[] { 0, 1, 2, 7, 12, 13, 14, 19, 22, 23, 24 },
	};

	/// <summary>
	/// Counts enabled button renderers, that is, lit buttons.
	/// </summary>
	static int Lit(PuzzleBasementLockAct2 _keypad) { return _keypad.buttons.Count(b => b.enabled); }
	/// <summary>
	/// A light with no sprite counts as off, because ?. yields a null name.
	/// </summary>
	static int LightsOn(PuzzleBasementLockAct2 _keypad) { return _keypad.lights.Count(l => l.GetComponent<SpriteRenderer>().sprite?.name == "on"); }

	[Fact]
	public void J26_BasementKeypadFourPatternsUnlockKeepingPressesOverAReload()
	{
		// The lounge holds basement_door at x 3; the keypad scene zooms out to it, which the
		// camera check at the end of the test reads back.
		Scenes.Level("c1a2_lounge", 30.0f, s => Build.Obj("basement_door", s.transform, 3, 0));
		PuzzleBasementLockAct2 keypad = null;
		PlayScene(1, 2, "c1a2_zoom_basement_lock", s => { keypad = Keypad(s); s.zoomOutObject = "basement_door"; });
		// One finished pattern completes its sequence event, turns one light on and clears the lit
		// buttons.
		Clicks(keypad.buttons, s_patterns[0]);
		Assert.True(M.IsEventComplete("c1a2_basement_lock_sequence_0"));
		Assert.Equal(1, LightsOn(keypad));
		Assert.Equal(0, Lit(keypad));

		// presses stay lit in the save when the scene loads again
		Clicks(keypad.buttons, 1, 6, 11);
		// Each lit button is saved as 1 under c1a2_keypad_ followed by its index.
		Assert.Equal(1, M.GetSaveInt("c1a2_keypad_6"));
		// Loading the keypad scene again must restore the presses from the save.
		Level.Instance.TransitionToScene("c1a2_zoom_basement_lock");
		Frames(2);
		// Only the three saved presses come back lit, and the light earned earlier stays on.
		Assert.Equal(new[] { 1, 6, 11 }, Enumerable.Range(0, 25).Where(i => keypad.buttons[i].enabled));
		Assert.Equal(1, LightsOn(keypad));
		// Skip(3) because 1, 6 and 11 open pattern 1 and are already lit, so the pattern is
		// finished from its fourth press.
		Clicks(keypad.buttons, s_patterns[1].Skip(3).ToArray());
		Clicks(keypad.buttons, s_patterns[3]);
		Clicks(keypad.buttons, s_patterns[2]);
		Assert.Equal(4, LightsOn(keypad));
		Assert.True(M.IsEventComplete(Events.EVENT_ID_C1A2_BASEMENT_UNLOCKED));
		// Once unlocked, a press no longer leaves a button lit.
		Click(keypad.buttons[0].gameObject);
		Assert.Equal(0, Lit(keypad));
		// The zoom out has not happened 0.8 s after the unlock; the test then waits for it.
		Seconds(0.8f);
		Assert.Equal("c1a2_zoom_basement_lock", Level.m_currentScene);
		Until(() => Level.m_currentScene == "c1a2_lounge");
		Frames(1);
		// The camera ends over the door at x 3, checked to one decimal place.
		Assert.Equal(3.0f, Level.Instance.GetCameraTransform().position.x, 1);
	}

	[Fact]
	public void J26_KeypadRulesWrongPatternResetAndTimeout()
	{
		PuzzleBasementLockAct2 keypad = null;
		PlayScene(1, 2, "c1a2_zoom_basement_lock", s => keypad = Keypad(s));
		// eleven presses that make no pattern stay lit and record nothing
		int[] wrong = { 1, 6, 11, 16, 21, 22, 23, 3, 8, 13, 19 };
		Clicks(keypad.buttons, wrong);
		Assert.Equal(11, Lit(keypad));
		Assert.Equal(0, LightsOn(keypad));
		Assert.False(M.IsEventComplete("c1a2_basement_lock_sequence_1"));
		// a second press of a lit button changes nothing; reset clears them all
		Click(keypad.buttons[1].gameObject);
		Assert.Equal(11, Lit(keypad));
		// Reset clears the lit buttons and their saved values too.
		Click(keypad.resetButton.gameObject);
		Assert.Equal(0, Lit(keypad));
		Assert.Equal(0, M.GetSaveInt("c1a2_keypad_1"));
		// all 25 lit: after two seconds they clear
		Clicks(keypad.buttons, Enumerable.Range(0, 25).ToArray());
		Assert.Equal(25, Lit(keypad));
		Seconds(1.5f);
		Assert.Equal(25, Lit(keypad));
		Seconds(0.6f);
		Assert.Equal(0, Lit(keypad));
		Assert.Equal(0, LightsOn(keypad));
	}

	[Fact]
	public void J27_LockboxOpensOn24AndLeadsToTheStuckCinematic()
	{
		// The cinematic the left button leads to once the lockbox is open.
		Scenes.Level("cinematic_stuck", 17.8f, null);
		PuzzleBasementLockbox box = null;
		Level level = PlayScene(1, 2, "c1a2_zoom_lockbox", s =>
		{
			// The scene's own left target is the basement, yet the test expects the cinematic
			// after opening the box.
			s.leftScene = "c1a2_basement";
			box = Build.Add<PuzzleBasementLockbox>("lockbox", s.transform);
			box.gameScene = s;
			box.codeColliderCallbacks = new List<ColliderClick> { Btn("code_0", box.transform, -1, 1, 0), Btn("code_1", box.transform, 1, 1, 1) };
			box.codeText = Texts(box.codeColliderCallbacks);
			box.lockboxLid = Btn("lid", box.transform, 0, -1.5f).gameObject;
			box.lockboxContents = Build.Obj("contents", box.transform, 0, -1.5f);
		});
		// Clicking the lid before the code is right leaves the box shut, as the next checks show.
		Click(box.lockboxLid);
		// Digits here start at 0 and rise by one per click, so three clicks store 3 for digit 1.
		Clicks(box.codeColliderCallbacks[0], 2);
		Clicks(box.codeColliderCallbacks[1], 3);
		Assert.Equal(3, M.GetSaveInt("puzzle_basement_lockbox_1"));
		Assert.False(M.IsEventComplete(Events.EVENT_ID_C1A2_LOCKBOX_UNLOCKED));
		// Digit 1 reaches 4 with digit 0 at 2, and the unlock event completes.
		Clicks(box.codeColliderCallbacks[1], 1);
		Assert.True(M.IsEventComplete(Events.EVENT_ID_C1A2_LOCKBOX_UNLOCKED));
		// A click after unlocking leaves digit 0 unchanged, so the dials stay on "24".
		Clicks(box.codeColliderCallbacks[0], 1);
		Assert.Equal("24", box.codeText[0].text + box.codeText[1].text);
		Assert.False(M.IsEventComplete(Events.EVENT_ID_C1A2_LOCKBOX_OPEN));
		Assert.False(box.lockboxContents.activeSelf);
		// Only a lid click after the unlock opens the box, showing the contents and hiding the
		// lid.
		Click(box.lockboxLid);
		Assert.True(M.IsEventComplete(Events.EVENT_ID_C1A2_LOCKBOX_OPEN));
		Assert.True(box.lockboxContents.activeSelf && !box.lockboxLid.activeSelf);
		// With the box open, the left button ends in cinematic_stuck, not the basement.
		ClickUi(level.m_leftButton);
		Until(() => Level.m_currentScene == "cinematic_stuck");
	}

	[Fact]
	public void J28_MapMarkersDragWithinTheMapAndTheProjectorShowsTheSlides()
	{
		PuzzleBasementMapMarker marker = null, slide = null;
		PuzzleBasementProjector projector = null;
		PlayScene(1, 2, "c1a2_zoom_map", s =>
		{
			// Map bounds: centre (-1, 0), size 4 by 3, so x runs from -3 to 1 and y from -1.5 to
			// 1.5.
			BoxCollider2D map = Build.Add<BoxCollider2D>("map", s.transform, -1, 0);
			map.size = new Vector2(4, 3);
			marker = Obj<ColliderClick>("marker", s.transform, -1, 0).gameObject.AddComponent<PuzzleBasementMapMarker>();
			marker.identifier = "c1a2_map_marker";
			slide = Obj<ColliderClick>("slide", s.transform, 0, 0).gameObject.AddComponent<PuzzleBasementMapMarker>();
			slide.identifier = "c1a2_map_slide";
			slide.isMapSlide = true;
			// Marker and slide share the map's collider as their drag bounds.
			marker.bounds = slide.bounds = map;
			projector = Obj<ColliderClick>("projector", s.transform, 4, -3).gameObject.AddComponent<PuzzleBasementProjector>();
			// Projector and slide check the same item.
			projector.requiredItem = slide.requiredItem = "item_c1a2_slides";
			projector.slides = new List<GameObject> { slide.gameObject };
		});
		// right = -1 + 2 = 1 and top = 0 + 1.5 = 1.5; these world values are compared with local
		// positions below, as the scene sits at the origin.
		float right = marker.bounds.transform.position.x + 2, top = marker.bounds.transform.position.y + 1.5f;
		// A one-unit drag right moves the marker from -1 to at least -0.5, staying short of the
		// right edge.
		Drag(marker.transform.position, marker.transform.position + new Vector3(1, 0.5f, 0));
		Assert.InRange(marker.transform.localPosition.x, -0.5f, right - 0.01f);
		// A drag far past the corner clamps the marker to (1, 1.5).
		Drag(marker.transform.position, marker.transform.position + new Vector3(6, 4, 0));
		Assert.Equal(new Vector2(right, top), (Vector2)marker.transform.localPosition);
		// The clamped position is saved as separate x and y floats under the marker's identifier.
		Assert.Equal(right, M.GetSaveFloat("c1a2_map_marker_x", 0));
		Assert.Equal(top, M.GetSaveFloat("c1a2_map_marker_y", 0));
		// The slide stays hidden until the projector takes the slides.
		Assert.False(slide.gameObject.activeSelf);

		// the wrong item does nothing; the slides light up the map
		Select("item_c1a2_key");
		Click(projector.gameObject);
		Assert.False(slide.gameObject.activeSelf);
		Select("item_c1a2_slides");
		Click(projector.gameObject);
		Assert.True(slide.gameObject.activeSelf);
		Assert.True(M.IsItemUsed("item_c1a2_slides") && !M.IsItemUsed("item_c1a2_key"));
		// The slide appears at (-0.5, -0.25) once shown.
		Assert.Equal(new Vector2(-0.5f, -0.25f), (Vector2)slide.transform.localPosition);
		Drag(slide.transform.position, slide.transform.position + Vector3.left);
		Vector2 placed = slide.transform.localPosition;
		// A one-unit drag left moves it to about -1.5.
		Assert.InRange(placed.x, -1.6f, -1.4f);

		// the marker and the slide keep their places when the scene loads again, and the slide is fixed on the map
		Level.Instance.TransitionToScene("c1a2_zoom_map");
		Frames(2);
		Assert.Equal(new Vector2(right, top), (Vector2)marker.transform.localPosition);
		Assert.Equal(placed, (Vector2)slide.transform.localPosition);
		Drag(slide.transform.position, slide.transform.position + Vector3.left);
		Assert.Equal(placed, (Vector2)slide.transform.localPosition);
	}

	[Fact]
	public void J29_BackyardLogOnTheTrunkCutWithTheAxeGivesFirewood()
	{
		PuzzleBackyardLogsAct2 logs = null;
		PuzzleBackyardTrunkAct2 trunk = null;
		GameObject logShown = null, cutShown = null;
		PlayScene(1, 2, "c1a2_backyard", s =>
		{
			// The logs pile swaps to the "missing" sprite once taken.
			logs = Obj<ColliderClick>("logs", s.transform, -4, -2).gameObject.AddComponent<PuzzleBackyardLogsAct2>();
			logs.spriteLogsMissing = Build.Blank(1, 1, "missing");
			trunk = Obj<PuzzleBackyardTrunkAct2>("trunk", s.transform, 2, -2);
			// The log on the trunk and the firewood start hidden, as the first check asserts.
			trunk.log = Build.Obj("trunk_log", trunk.transform, 0, 1);
			trunk.firewood = Btn("firewood", s.transform, 3.5f, -2).gameObject.AddComponent<Animator>();
			// Far-view log objects, shown after reloads according to the trunk's saved state.
			logShown = Build.Add<PuzzleC1A2Log>("log_far", s.transform, 0, 3).gameObject;
			cutShown = Build.Add<PuzzleC1A2LogCut>("log_cut_far", s.transform, 1, 3).gameObject;
		});
		Assert.False(trunk.log.activeSelf || trunk.firewood.gameObject.activeSelf || logShown.activeSelf || cutShown.activeSelf);
		// The first click gives the wood; the second gives no second piece.
		Click(logs.gameObject);
		Assert.True(M.IsItemInInventory("item_c1a2_wood"));
		Assert.Equal("missing", logs.GetComponent<SpriteRenderer>().sprite.name);
		Click(logs.gameObject);
		Assert.Single(M.GetInventory(), i => i == "item_c1a2_wood");

		// the axe before the log does nothing; the log goes on the trunk
		Select("item_c1a2_axe");
		Click(trunk.gameObject);
		Assert.False(M.IsItemUsed("item_c1a2_axe") || trunk.log.activeSelf);
		// The wood goes on the trunk and is used up.
		M.SetInventoryItemSelected("item_c1a2_wood");
		Click(trunk.gameObject);
		Assert.True(M.IsItemUsed("item_c1a2_wood") && trunk.log.activeSelf);
		// After a reload the uncut log shows in the far view too.
		Reload();
		Assert.True(logShown.activeSelf && !cutShown.activeSelf && trunk.log.activeSelf);

		// The axe cuts the log: the trunk log hides, the firewood appears and the cut event
		// completes.
		M.SetInventoryItemSelected("item_c1a2_axe");
		Click(trunk.gameObject);
		Assert.True(M.IsItemUsed("item_c1a2_axe"));
		Assert.True(M.IsEventComplete(PuzzleBackyardTrunkAct2.EVENT_PUZZLE_BACKYARD_LOGS_CUT));
		Assert.True(trunk.firewood.gameObject.activeSelf && !trunk.log.activeSelf);
		Reload();
		Assert.True(!logShown.activeSelf && cutShown.activeSelf && trunk.firewood.gameObject.activeSelf);

		// Taking the firewood leaves nothing of the log or firewood shown after a reload.
		Click(trunk.firewood.gameObject);
		Assert.True(M.IsItemInInventory("item_c1a2_firewood"));
		Reload();
		Assert.False(trunk.firewood.gameObject.activeSelf || cutShown.activeSelf || logShown.activeSelf);
	}

	[Fact]
	public void J30_FireplaceLitWithFirewoodThenMatchesShowsTheClue()
	{
		PuzzleFireplaceAct2 fireplace = null;
		PuzzleC1A2LoungeFireplace lounge = null;
		// The lounge's fireplace shows unburnt or burnt firewood according to the fireplace
		// puzzle's progress.
		Scenes.Level("c1a2_lounge", 30.0f, s =>
		{
			lounge = Build.Add<PuzzleC1A2LoungeFireplace>("fireplace", s.transform, 5, 0);
			lounge.firewood = Build.Obj("firewood", lounge.transform);
			lounge.firewoodBurnt = Build.Obj("firewood_burnt", lounge.transform);
		});
		PlayScene(1, 2, "c1a2_zoom_fireplace", s =>
		{
			s.leftScene = "c1a2_lounge";
			// A square clickable of size 3; items[0] is the firewood and items[1] the fire.
			fireplace = Obj<PuzzleFireplaceAct2>("fireplace", s.transform, 0, -1, 3);
			fireplace.items = new List<GameObject> { Build.Obj("firewood", fireplace.transform), Build.Obj("fire", fireplace.transform) };
			fireplace.items.ForEach(i => i.SetActive(false));
			fireplace.clue = Build.Obj("clue", s.transform, 0, 2);
			fireplace.sfxFire = Loop("sfx_fire", s.transform);
		});
		// Records the entity of every event the EventManager sends, to check the fireplace event
		// below.
		List<string> heard = new List<string>();
		EventManager.Instance.AddListener(e => heard.Add(e.entity));
		Assert.False(fireplace.clue.activeSelf);
		Select("item_c1a2_firewood");
		// Both items are held but matches are selected last, and matches on an empty fireplace do
		// nothing.
		Select("item_c1a2_matches");
		Click(fireplace.gameObject);
		Assert.False(M.IsItemUsed("item_c1a2_matches") || fireplace.items[1].activeSelf);
		// Firewood goes in first and is used up.
		M.SetInventoryItemSelected("item_c1a2_firewood");
		Click(fireplace.gameObject);
		Assert.True(M.IsItemUsed("item_c1a2_firewood") && fireplace.items[0].activeSelf);
		// Zooming out shows the lounge's firewood unburnt.
		Level.Instance.TransitionToScene("c1a2_lounge", Transition.TransitionType.TRANSITION_ZOOM_OUT);
		Frames(2);
		Assert.True(lounge.firewood.activeSelf && !lounge.firewoodBurnt.activeSelf);
		Level.Instance.TransitionToScene("c1a2_zoom_fireplace");
		Frames(2);

		// Matches on the laid firewood light the fire, show the clue and start the fire loop.
		M.SetInventoryItemSelected("item_c1a2_matches");
		Click(fireplace.gameObject);
		Assert.True(M.IsItemUsed("item_c1a2_matches"));
		Assert.True(fireplace.items[1].activeSelf && fireplace.clue.activeSelf && fireplace.sfxFire.isPlaying);
		Assert.Contains(Events.EVENT_ID_C1A2_FIREPLACE, heard);
		// Fire, firewood, clue and the fire sound all come back after a reload.
		Reload();
		Assert.True(fireplace.clue.activeSelf && fireplace.items.All(i => i.activeSelf) && fireplace.sfxFire.isPlaying);
		// Back in the lounge, the firewood now shows burnt.
		Level.Instance.TransitionToScene("c1a2_lounge", Transition.TransitionType.TRANSITION_ZOOM_OUT);
		Frames(2);
		Assert.True(!lounge.firewood.activeSelf && lounge.firewoodBurnt.activeSelf);
	}

	[Fact]
	public void J31_KitchenStoveKettleFilledAtTheTapAndBoiledShowsTheSteamClue()
	{
		PuzzleKitchenStove stove = null;
		PuzzleC1A2Kettle shown = null;
		PlayScene(1, 2, "c1a2_kitchen", s =>
		{
			stove = Build.Add<PuzzleKitchenStove>("stove_puzzle", s.transform);
			Transform t = stove.transform;
			stove.clue = Build.Add<SpriteRenderer>("clue", t, 0, 3);
			stove.steam = Build.Obj("steam", t, 2, 1);
			stove.kettle = Build.Obj("kettle", t, 2, 0);
			stove.waterObject = Build.Obj("water", t, -3, 0);
			stove.fire = Build.Obj("fire", t, 2, -1);
			stove.water = Btn("tap", t, -3, 1);
			stove.stove = Btn("hob", t, 2, -0.5f);
			stove.stoveButton = Btn("knob", t, 2, -2.5f);
			stove.sfxTapWater = Loop("sfx_tap", t);
			stove.sfxTeapotWhistle = Loop("sfx_whistle", t);
			shown = Build.Add<PuzzleC1A2Kettle>("kettle_far", s.transform, 4, 3);
			shown.kettle = Build.Obj("kettle", shown.transform);
		});
		// The kettle starts on the stove with no fire or steam, and the knob sits at 60 degrees.
		Assert.True(stove.kettle.activeSelf && shown.kettle.activeSelf && !stove.fire.activeSelf && !stove.steam.activeSelf);
		Assert.Equal(60.0f, stove.stoveButton.transform.eulerAngles.z, 1);

		// the full kettle is taken off the stove; the knob lights the fire
		Click(stove.stove.gameObject);
		Assert.True(M.IsItemInInventory("item_c1a2_full_kettle") && !stove.kettle.activeSelf);
		Assert.Equal(0, M.GetSaveInt("event_c1a2_kettle_on", 1));
		// After a reload the kettle is gone from both views.
		Reload();
		Assert.False(shown.kettle.activeSelf || stove.kettle.activeSelf);
		// The knob lights the fire, is saved as on and turns to 0 degrees, but the stove event
		// waits for the kettle.
		Click(stove.stoveButton.gameObject);
		Assert.True(stove.fire.activeSelf && !stove.steam.activeSelf);
		Assert.Equal(1, M.GetSaveInt("event_c1a2_stove_on"));
		Assert.Equal(0.0f, stove.stoveButton.transform.eulerAngles.z, 1);
		Assert.False(M.IsEventComplete(Events.EVENT_ID_C1A2_STOVE));

		// an empty kettle at the tap: the first click turns the water on, the next fills it
		M.UseInventoryItem("item_c1a2_full_kettle");
		Select("item_c1a2_kettle");
		// With the empty kettle selected, the first tap click only turns the water on.
		Click(stove.water.gameObject);
		Assert.True(stove.waterObject.activeSelf && stove.sfxTapWater.isPlaying && !M.IsItemUsed("item_c1a2_kettle"));
		Assert.Equal(1, M.GetSaveInt("event_c1a2_water_on"));
		// The second click fills it, swapping the empty kettle for a full one.
		Click(stove.water.gameObject);
		Assert.True(M.IsItemUsed("item_c1a2_kettle") && M.IsItemInInventory("item_c1a2_full_kettle"));

		// the full kettle on the lit stove: steam, whistle, and the clue fades in
		M.SetInventoryItemSelected("item_c1a2_full_kettle");
		// The full kettle on the lit stove brings steam, the whistle and the clue, and completes
		// the stove event.
		Click(stove.stove.gameObject);
		Assert.True(stove.kettle.activeSelf && stove.steam.activeSelf && stove.sfxTeapotWhistle.isPlaying && stove.clue.gameObject.activeSelf);
		Assert.True(M.IsEventComplete(Events.EVENT_ID_C1A2_STOVE));
		// The clue starts almost transparent and is fully opaque after eight seconds.
		Assert.True(stove.clue.color.a < 0.1f);
		Seconds(8);
		Assert.Equal(1.0f, stove.clue.color.a);
		// A reload restores kettle, steam, clue and running water.
		Reload();
		Assert.True(shown.kettle.activeSelf && stove.steam.activeSelf && stove.clue.gameObject.activeSelf && stove.waterObject.activeSelf);
	}

	[Fact]
	public void J32_VaseFilledFromTheKettleGivesTheKey()
	{
		PuzzleVaseAct2 vase = null;
		// A square vase of size 2 with an Animator, whose "full" and "taken" bools are read below.
		PlayScene(1, 2, "c1a2_zoom_vase", s => { vase = Obj<PuzzleVaseAct2>("vase", s.transform, 0, 0, 2); vase.gameObject.AddComponent<Animator>(); });
		Animator animator = vase.GetComponent<Animator>();
		// The empty kettle does nothing to the vase.
		Select("item_c1a2_kettle");
		Click(vase.gameObject);
		Assert.False(M.IsItemUsed("item_c1a2_kettle") || animator.GetBool("full"));
		Select("item_c1a2_full_kettle");
		Click(vase.gameObject);
		Assert.True(M.IsItemUsed("item_c1a2_full_kettle") && animator.GetBool("full"));
		// Two empty kettles: one from Select above and one the vase hands back after the pour.
		Assert.Equal(2, M.GetInventory().Count(i => i == "item_c1a2_kettle"));
		Assert.True(M.IsEventComplete(Events.EVENT_ID_C1A2_VASE_FILLED));
		Assert.False(M.IsItemInInventory("item_c1a2_key"));
		// The first click on the filled vase gives the key; later clicks give no second key.
		Click(vase.gameObject);
		Assert.True(M.IsItemInInventory("item_c1a2_key") && animator.GetBool("taken"));
		Click(vase.gameObject);
		Assert.Single(M.GetInventory(), i => i == "item_c1a2_key");
		// After a reload the animator is set to full and taken again.
		Reload();
		Assert.True(animator.GetBool("full") && animator.GetBool("taken"));
	}

	[Fact]
	public void J33_HammerOnTheHollowFloorboardShowsTheClue()
	{
		PuzzleFloorboardsAct2 floor = null;
		PuzzleFloorboardAct2 solid = null;
		PlayScene(1, 2, "c1a2_zoom_floorboards", s =>
		{
			floor = Build.Add<PuzzleFloorboardsAct2>("floorboards", s.transform);
			floor.floorboardParent = Build.Obj("boards", floor.transform);
			// Two 1.5-wide boards, a solid one and the hollow one.
			solid = Obj<PuzzleFloorboardAct2>("board_0", floor.floorboardParent.transform, -2, 0, 1.5f);
			floor.hallowFloorboard = Obj<PuzzleFloorboardAct2>("board_1", floor.floorboardParent.transform, 0, 0, 1.5f);
			floor.hallowFloorboard.isHallow = true;
			floor.nails = Build.Obj("nails", floor.transform);
			floor.clue = Build.Obj("clue", floor.transform);
		});
		// Without an item each board plays its own knock, telling them apart.
		Click(solid.gameObject);
		Assert.Equal("sfx_knock", LastSfx());
		Click(floor.hallowFloorboard.gameObject);
		Assert.Equal("sfx_knock_hallow", LastSfx());
		// The hammer on the solid board is not used and reveals nothing.
		Select("item_c1a2_hammer");
		Click(solid.gameObject);
		Assert.False(M.IsItemUsed("item_c1a2_hammer") || floor.clue.activeSelf);
		// On the hollow board it is used, completes the event, shows the clue and hides the nails
		// and boards, which a reload keeps.
		Click(floor.hallowFloorboard.gameObject);
		Assert.True(M.IsItemUsed("item_c1a2_hammer"));
		Assert.True(M.IsEventComplete(Events.EVENT_ID_C1A2_FLOORBOARDS));
		Assert.True(floor.clue.activeSelf && !floor.nails.activeSelf && !floor.floorboardParent.activeSelf);
		Reload();
		Assert.True(floor.clue.activeSelf && !floor.nails.activeSelf && !floor.floorboardParent.activeSelf);
	}

	// The shed lock: 25 path buttons with their arrows, four puzzle buttons, a reset button
	static PuzzleShedLock ShedLock(GameScene _scene)
	{
		PuzzleShedLock shed = Build.Add<PuzzleShedLock>("shed_lock", _scene.transform);
		// Path buttons in grid order; each needs its arrow as its first child, which the rules
		// test reads.
		shed.buttons = Grid<PuzzleShedLockButton>(shed.transform).ToArray();
		foreach (PuzzleShedLockButton button in shed.buttons) Build.Obj("arrow", button.transform);
		// Four puzzle buttons below the grid at x = -1.8, -0.6, 0.6 and 1.8.
		shed.puzzles = Enumerable.Range(0, 4).Select(i => Btn("puzzle_" + i, shed.transform, -1.8f + i * 1.2f, -3.8f, i).gameObject.AddComponent<PuzzleShedLockPuzzleButton>()).ToArray();
		foreach (PuzzleShedLockPuzzleButton puzzle in shed.puzzles)
		{
			// Sprite names read by SpriteOf: "on" solved, "down" current, "up" otherwise.
			puzzle.spriteOn = Build.Blank(1, 1, "on");
			puzzle.spriteOffUp = Build.Blank(1, 1, "up");
			puzzle.spriteOffDown = Build.Blank(1, 1, "down");
		}
		shed.resetButton = Btn("reset", shed.transform, 3.6f, 2.4f);
		// The scene the lock leaves for once every puzzle is solved.
		shed.transitionOutScene = "c1a3_shed";
		return shed;
	}

	// each puzzle's start button, then the arrows that walk the path over every free button
	static readonly int[][] s_paths =
	{
		new[] { 0, 1, 9, 23, 15, 6, 13, 17, 11, 12 },
		new[] { 5, 0, 1, 6, 10, 15, 21, 19, 3, 8, 12, 17 },
		new[] { 7, 8, 4, 3, 5, 21, 19, 13, 16, 17 },
		new[] { 8, 9, 14, 18, 23, 22, 16, 10, 5, 1, 7, 13 },
	};

	/// <summary>
	/// Name of the sprite on a component's renderer.
	/// </summary>
	static string SpriteOf(Component _c) { return _c.GetComponent<SpriteRenderer>().sprite.name; }
	/// <summary>
	/// How many path buttons are in the given state.
	/// </summary>
	static int Count(PuzzleShedLock _shed, PuzzleShedLockButton.ButtonState _state) { return _shed.buttons.Count(b => b.GetState() == _state); }

	[Fact]
	public void J34_ShedLockFourPathPuzzlesUnlockTheShedAndExit()
	{
		Scenes.Level("c1a3_shed", 17.8f, null);
		PuzzleShedLock shed = null;
		Act3("c1a3_zoom_shed_lock", s => shed = ShedLock(s));
		// Expected BLOCKED button count for each of the four puzzles.
		int[] blocked = { 0, 4, 2, 7 };
		for (int p = 0; p < 4; p++)
		{
			// SHED_LOCK_PUZZLE holds the current puzzle's index, moving on by one after each
			// solve.
			Assert.Equal(p, M.GetSaveInt("SHED_LOCK_PUZZLE", -1));
			Assert.Equal("down", SpriteOf(shed.puzzles[p]));
			Assert.Equal(blocked[p], Count(shed, PuzzleShedLockButton.ButtonState.BLOCKED));
			Assert.False(M.IsEventComplete(Events.EVENT_ID_C1A3_SHED_UNLOCKED));
			// Once a path is walked no button is left OFF, the puzzle is saved complete and its
			// sprite turns "on".
			Clicks(shed.buttons, s_paths[p]);
			Assert.Equal(0, Count(shed, PuzzleShedLockButton.ButtonState.OFF));
			Assert.Equal(1, M.GetSaveInt("SHED_LOCK_" + p + "_COMPLETE"));
			Assert.Equal("on", SpriteOf(shed.puzzles[p]));
			// After the second puzzle a reload checks the first stays solved; the reload also
			// stands in for the wait before the next puzzle.
			if (p == 1)
			{
				// the solved puzzles stay solved when the scene loads again
				Reload();
				Assert.Equal("on", SpriteOf(shed.puzzles[0]));
			}
			else if (p < 3)
			{
				// The next puzzle is set up 1.1 s after a solve; after the last one the test
				// checks the unlock instead.
				Seconds(1.1f);
			}
		}
		// All four solved unlocks the shed; the exit comes after 0.8 s and within the limit Until
		// is given.
		Assert.True(M.IsEventComplete(Events.EVENT_ID_C1A3_SHED_UNLOCKED));
		Seconds(0.8f);
		Assert.Equal("c1a3_zoom_shed_lock", Level.m_currentScene);
		Until(() => Level.m_currentScene == "c1a3_shed", 1);
	}

	[Fact]
	public void J34_ShedLockRulesResetDeadEndAndChoosingAPuzzle()
	{
		PuzzleShedLock shed = null;
		Act3("c1a3_zoom_shed_lock", s => shed = ShedLock(s));
		// Pressing 0 then 1 turns four buttons ON and makes button 9 DOWN with its arrow shown.
		Clicks(shed.buttons, 0, 1);
		Assert.Equal(4, Count(shed, PuzzleShedLockButton.ButtonState.ON));
		Assert.Equal(PuzzleShedLockButton.ButtonState.DOWN, shed.buttons[9].GetState());
		Assert.True(shed.buttons[9].transform.GetChild(0).gameObject.activeSelf);
		// Reset returns all 25 to OFF.
		Click(shed.resetButton.gameObject);
		Assert.Equal(25, Count(shed, PuzzleShedLockButton.ButtonState.OFF));

		// a walk that leaves no way on resets itself after a second
		Clicks(shed.buttons, 1, 6, 20, 15);
		Assert.Equal(PuzzleShedLockButton.ButtonState.SELECTED, shed.buttons[0].GetState());
		Assert.Equal(9, Count(shed, PuzzleShedLockButton.ButtonState.ON));
		Seconds(1.1f);
		Assert.Equal(25, Count(shed, PuzzleShedLockButton.ButtonState.OFF));

		// another puzzle can be chosen; a solved one cannot
		Click(shed.puzzles[2].gameObject);
		Assert.Equal(2, M.GetSaveInt("SHED_LOCK_PUZZLE"));
		Assert.Equal(PuzzleShedLockButton.ButtonState.BLOCKED, shed.buttons[6].GetState());
		Assert.Equal("up", SpriteOf(shed.puzzles[0]));
		// Solving it moves on to puzzle 3; clicking the solved puzzle 2 again leaves the choice at
		// 3.
		Clicks(shed.buttons, s_paths[2]);
		Seconds(1.1f);
		Assert.Equal(3, M.GetSaveInt("SHED_LOCK_PUZZLE"));
		Click(shed.puzzles[2].gameObject);
		Assert.Equal(3, M.GetSaveInt("SHED_LOCK_PUZZLE"));
		// Puzzle 0 stays unsolved, so the shed stays locked.
		Assert.Equal(0, M.GetSaveInt("SHED_LOCK_0_COMPLETE"));
		Assert.False(M.IsEventComplete(Events.EVENT_ID_C1A3_SHED_UNLOCKED));
	}

	[Fact]
	public void J35_ShedDoorLockedGoesToThePuzzleUnlockedOpensOnTheGun()
	{
		// The puzzle scene a locked door click leads to.
		Scenes.Level("c1a3_zoom_shed_lock", 17.8f, null);
		PuzzleShedLockDoor door = null;
		Item gun = null;
		Act3("c1a3_shed", s =>
		{
			// The gun cabinet's sprite is hidden while closed; the unlock event gates opening.
			door = Btn("gun_cabinet", s.transform, 0, 0).gameObject.AddComponent<PuzzleShedLockDoor>();
			door.requiredEvent = Events.EVENT_ID_C1A3_SHED_UNLOCKED;
			door.puzzleScene = "c1a3_zoom_shed_lock";
			gun = Obj<Item>("gun", door.transform, 1.5f, 0);
			gun.identifier = "item_c1a3_gun";
			gun.gameObject.AddComponent<Animator>();
			door.contents = new[] { gun };
		});
		// Closed at start: no door sprite and no gun.
		Assert.False(door.GetComponent<SpriteRenderer>().enabled || gun.gameObject.activeSelf);
		// While locked, a click goes to the puzzle scene within a frame.
		Click(door.gameObject);
		Frames(1);
		Assert.Equal("c1a3_zoom_shed_lock", Level.m_currentScene);

		// The event is completed directly and the shed loaded again, so the door now opens.
		M.EventComplete(Events.EVENT_ID_C1A3_SHED_UNLOCKED);
		Level.Instance.TransitionToScene("c1a3_shed");
		Frames(2);
		Click(door.gameObject);
		Assert.True(door.GetComponent<SpriteRenderer>().enabled && gun.gameObject.activeSelf);
		Assert.Equal("sfx_gun_door_open", LastSfx());
		// Taking the gun puts it in the inventory.
		Click(gun.gameObject);
		Assert.True(M.IsItemInInventory("item_c1a3_gun"));
		// Later clicks toggle the door shut and open without a transition; the taken gun stays
		// hidden.
		Click(door.gameObject);
		Assert.False(door.GetComponent<SpriteRenderer>().enabled || gun.gameObject.activeSelf);
		Click(door.gameObject);
		Assert.True(door.GetComponent<SpriteRenderer>().enabled && !gun.gameObject.activeSelf);
		Assert.Equal("c1a3_shed", Level.m_currentScene);
	}

	static SliderTicker Ticker(Transform _parent, bool _vertical, int _range, float _tick)
	{
		// Vertical tickers sit at (4, 0) and horizontal ones at (0, -4); positions run from
		// -_range to _range.
		SliderTicker ticker = Build.Add<SliderTicker>("ticker", _parent, _vertical ? 4 : 0, _vertical ? 0 : -4);
		ticker.marker = Build.Add<SpriteRenderer>("marker", ticker.transform).transform;
		ticker.vertical = _vertical;
		ticker.minPosition = -_range;
		ticker.maxPosition = _range;
		ticker.tickDuration = _tick;
		return ticker;
	}

	/// <summary>Holds the mouse on the gun and lets go once the aim holds.</summary>
	static void Shoot(Component _gun, Func<bool> _aimed)
	{
		// Presses at the gun's screen position, lets one frame register the hold, waits up to
		// Until's limit of 30 for the aim, then releases on the next frame.
		Host.mousePosition = ScreenOf(_gun.transform.position);
		Host.mouseHeld = true;
		Host.Frame();
		Until(_aimed, 30);
		Host.mouseHeld = false;
		Host.Frame();
	}

	[Fact]
	public void J36_ShootingPracticeHitsTheCanWhereTheTickersMeet()
	{
		PuzzleShooting range = null;
		Act3("c1a3_zoom_shooting", s =>
		{
			range = Build.Add<PuzzleShooting>("shooting", s.transform);
			// Horizontal positions run from -6 to 6 with tick 0.1, vertical from -4 to 4 with tick
			// 0.15.
			range.horizontalTicker = Ticker(range.transform, false, 6, 0.1f);
			range.verticalTicker = Ticker(range.transform, true, 4, 0.15f);
			range.gunClick = Btn("gun_area", range.transform, 0, -1.5f);
			range.gun = Build.Add<PuzzleShootingGunBop>("gun", range.transform, 0, -3);
			range.gun.distance = 0.1f;
			range.gunFlash = Build.Add<Animator>("flash", range.gun.transform);
			range.sfxCanHit = Loop("sfx_can", range.transform);
			range.can = Build.Add<Animator>("can", range.transform, 0, 2);
			// The scene the range leaves for; the test lands there after a hit.
			range.failedSceneId = "c1a3_backyard";
		});
		SliderTicker h = range.horizontalTicker, v = range.verticalTicker;
		HashSet<int> ticks = new HashSet<int>();
		// Over 90 frames the horizontal ticker visits all 13 positions from -6 to 6, and its
		// marker's x is always position times 0.2.
		for (int i = 0; i < 90; i++)
		{
			Frames(1);
			ticks.Add(h.GetPosition());
			Assert.Equal(h.GetPosition() * 0.2f, h.marker.localPosition.x, 3);
		}
		Assert.Equal(Enumerable.Range(-6, 13), ticks.OrderBy(t => t));

		// a shot off the mark misses; one where the tickers meet the answer hits the can
		Shoot(range.gunClick, () => h.GetPosition() != 5);
		Assert.True(range.gunFlash.GetTrigger("shoot"));
		Assert.False(range.gun.IsReadyToShoot());
		Assert.False(M.IsEventComplete(Events.EVENT_ID_C1A3_PRACTICE_COMPLETE));
		// Waits for the gun to be ready again before the next shot.
		Seconds(1.4f);
		// Released where h is 5 and v is -2, the shot completes practice.
		Shoot(range.gunClick, () => h.GetPosition() == 5 && v.GetPosition() == -2);
		Assert.True(M.IsEventComplete(Events.EVENT_ID_C1A3_PRACTICE_COMPLETE));
		// The can's hit trigger and sound follow within 0.3 s.
		Seconds(0.3f);
		Assert.True(range.can.GetTrigger("hit") && range.sfxCanHit.isPlaying);
		// The range then leaves for the backyard; on return the can is hidden.
		Until(() => Level.m_currentScene == "c1a3_backyard", 2);
		Level.Instance.TransitionToScene("c1a3_zoom_shooting");
		Frames(2);
		Assert.False(range.can.gameObject.activeSelf);
	}

	[Fact]
	public void J38_ShedSlidingTilePressReachesThePuzzle()
	{
		PuzzleShedSliding sliding = null;
		Act3("c1a3_zoom_shed_sliding", s =>
		{
			sliding = Build.Add<PuzzleShedSliding>("sliding", s.transform);
			sliding.key = Btn("key", sliding.transform, 3.6f, 0);
			// A 3x3 grid of tiles 1.2 apart, row by row from the top left.
			sliding.tiles = Enumerable.Range(0, 9).Select(i => Obj<PuzzleShedSlidingTile>("tile_" + i, sliding.transform, -1.2f + i % 3 * 1.2f, 1.2f - i / 3 * 1.2f)).ToArray();
			// Type is i % 8, so tile 8 shares type 0 with tile 0.
			for (int i = 0; i < 9; i++) { sliding.tiles[i].slidingTileIndex = i; sliding.tiles[i].slidingTileType = i % 8; }
			sliding.emptyTile = sliding.tiles[8];
			sliding.emptyTile.isEmpty = true;
		});
		List<string> log = new List<string>();
		// Log lines are captured while still passed on to the previous sink.
		Action<string> sink = Debug.sink;
		Debug.sink = m => { log.Add(m); sink(m); };
		try
		{
			Click(sliding.tiles[4].gameObject);
			Click(sliding.tiles[8].gameObject);
		}
		finally { Debug.sink = sink; }
		// A click on a tile logs OnTileDown with its index; the empty tile logs nothing.
		Assert.Contains("OnTileDown: 4", log);
		Assert.DoesNotContain("OnTileDown: 8", log);
	}

	[Fact]
	public void J21_ScreenShakeAndAmbientMoversChangeOverTime()
	{
		DustParticle dust = null;
		LightAnimation lamp = null;
		SpriteRenderer glow = null, blink = null;
		Animator[] birds = null;
		Level level = PlayScene(1, 2, "c1a2_basement", s =>
		{
			dust = Build.Add<SpriteRenderer>("dust", s.transform).gameObject.AddComponent<DustParticle>();
			dust.m_speed = 0.5f;
			lamp = Build.Add<Light>("lamp", s.transform).gameObject.AddComponent<LightAnimation>();
			lamp.minIntensity = 0.5f;
			lamp.maxIntensity = 1.5f;
			glow = Build.Add<SpriteRenderer>("fire_light", s.transform);
			glow.gameObject.AddComponent<PuzzleFireplaceLight>();
			blink = Build.Add<SpriteRenderer>("indicator", s.transform);
			blink.gameObject.AddComponent<PuzzleC3A2LightIndication>();
			// Two birds start in one idle state; RandomAnimationLoopStart must give them different
			// start times.
			birds = new[] { 0, 1 }.Select(i => Build.Animator(Build.Obj("bird_" + i, s.transform), ("idle", 2, null, null))).ToArray();
			foreach (Animator bird in birds) { bird.defaultState = "idle"; bird.gameObject.AddComponent<RandomAnimationLoopStart>(); }
		});
		Transform scene = dust.transform.parent;
		Vector3 home = scene.position, start = dust.transform.position;
		Assert.NotEqual(birds[0].GetCurrentAnimatorStateInfo(0).normalizedTime, birds[1].GetCurrentAnimatorStateInfo(0).normalizedTime);

		// While shaking, the scene moves off its home position but its y stays within ±0.3.
		level.ScreenShake(2, 0.1f, 0.3f);
		Seconds(0.5f);
		Assert.NotEqual(home, scene.position);
		Assert.InRange(scene.position.y, -0.3f, 0.3f);
		// After the stop the scene's position is noted as the still point.
		level.StopScreenShake();
		Vector3 still = scene.position;
		// a shake given 0.5 s stops by itself
		level.ScreenShake(0.5f, 0.1f, 0.3f);
		Seconds(0.2f);
		Assert.NotEqual(still, scene.position);

		List<float> lights = new List<float>(), glows = new List<float>(), blinks = new List<float>(), dusts = new List<float>();
		// 400 frames of samples; the scene back at the still point shows the 0.5 s shake stopped
		// on its own.
		for (int i = 0; i < 400; i++)
		{
			Frames(1);
			lights.Add(lamp.GetComponent<Light>().intensity);
			glows.Add(glow.color.a);
			blinks.Add(blink.color.a);
			dusts.Add(dust.GetComponent<SpriteRenderer>().color.a);
		}
		Assert.Equal(still, scene.position);
		Assert.NotEqual(start, dust.transform.position);
		// Dust fades almost out and back to full alpha.
		Assert.True(dusts.Min() < 0.05f && dusts.Max() == 1.0f);
		// The lamp varies across many values within its 0.5 to 1.5 limits.
		Assert.True(lights.Distinct().Count() > 100 && lights.Min() >= 0.5f && lights.Max() <= 1.5f);
		// The fire glow varies but never drops below 0.5 alpha.
		Assert.True(glows.Distinct().Count() > 100 && glows.Min() >= 0.5f);
		// The indicator blinks almost off and back above 0.75.
		Assert.True(blinks.Min() < 0.05f && blinks.Max() > 0.75f);
	}

	[Fact]
	public void J21_MovableObjectAndCurtainDragWithinTheirLimitsAndKeepThem()
	{
		MovableObject box = null;
		PuzzleCurtain curtain = null;
		PlayScene(1, 1, "c1a1_zoom_window", s =>
		{
			// Box bounds: x from -6 to -3, y from -3 to 0.
			box = Obj<MovableObject>("box", s.transform, -5, -2);
			box.m_boundsLeft = -6;
			box.m_boundsRight = -3;
			box.m_boundsDown = -3;
			box.m_boundsUp = 0;
			box.savesPosition = true;
			box.saveIdentifier = "c1a1_box";
			// A 4 by 6 curtain centred at x 2, its right edge at x 4.
			curtain = Build.Clickable<PuzzleCurtain>("curtain", s.transform, 2, 0, 4, 6);
		});
		// A drag past both limits clamps the box to (-3, 0); y is read with default 1 so the
		// asserted 0 must be saved.
		Drag(box.transform.position, box.transform.position + new Vector3(6, 5, 0));
		Assert.Equal(new Vector2(-3, 0), (Vector2)box.transform.localPosition);
		Assert.Equal(-3.0f, M.GetSaveFloat("c1a1_box_x", 0));
		Assert.Equal(0.0f, M.GetSaveFloat("c1a1_box_y", 1));

		// the curtain folds towards its right edge, no smaller than a fifth
		Drag(curtain.transform.position, curtain.transform.position + new Vector3(12, 0, 0));
		Assert.Equal("sfx_curtain", LastSfx());
		Assert.Equal(0.2f, curtain.transform.localScale.x, 3);
		Assert.Equal(3.6f, curtain.transform.localPosition.x, 3);
		Assert.Equal(0.2f, M.GetSaveFloat("c1a1_curtain_scale", 1), 3);
		// Box position and curtain scale both come back after a reload.
		Reload();
		Assert.Equal(new Vector2(-3, 0), (Vector2)box.transform.localPosition);
		Assert.Equal(0.2f, curtain.transform.localScale.x, 3);
		// Dragged 4 left, scale reaches 0.5: width 2, centre at 3.
		Drag(curtain.transform.position, curtain.transform.position + new Vector3(-4, 0, 0));
		Assert.Equal(0.5f, curtain.transform.localScale.x, 2);
		// Dragged far left, it opens fully to scale 1, back at x 2.
		Drag(curtain.transform.position, curtain.transform.position + new Vector3(-12, 0, 0));
		Assert.Equal(1.0f, M.GetSaveFloat("c1a1_curtain_scale", 0), 3);
		Assert.Equal(2.0f, curtain.transform.localPosition.x, 3);
	}
}
