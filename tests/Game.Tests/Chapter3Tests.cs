/*
 * Chapter 3's puzzles and the music minigame are driven here by simulated input. Each test builds
 * a scene's puzzle objects in code through PlayScene or OpenMinigame. It then moves the pointer,
 * holds or releases it and steps frames through Host, and asserts on the Model's inventory, used
 * items and completed events. The small helpers wrap the Model, and the per-puzzle helpers (Trace,
 * Turn, Scroll, PlayLukeGame, PlaySong) turn a plan of moves into frames. Items must be given
 * before Select can find their inventory buttons, and a scene's builder must have run before a
 * test reads the fields it set, such as m_box.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Tile = PuzzleC3A2FuseboxTile.TileType;

// Chapter 3's puzzles (J55 to J60) and the music minigame (J61)
public class Chapter3Tests : GameTest
{
	// ---- helpers ----

	static void Give(params string[] _items) { foreach (string item in _items) Model.Instance.AddInventoryItem(item); }

	/// <summary>Selects an item by clicking its inventory button.</summary>
	static void Select(string _item)
	{
		// First throws when no inventory button carries the identifier, so the item must already
		// have been given; the assert then checks that the click left it selected.
		ClickUi(Object.FindAnyObjectByType<Inventory>().m_inventoryButtons.First(b => b.GetItemIdentifier() == _item));
		Assert.Equal(_item, Model.Instance.GetInventoryItemSelected());
	}

	static void Use(string _item, GameObject _on)
	{
		// The target is clicked with the item still selected, so Select must come first.
		Select(_item);
		Click(_on);
	}

	static bool Event(string _id) { return Model.Instance.IsEventComplete(_id); }

	static bool Used(string _item) { return Model.Instance.IsItemUsed(_item); }

	// ---- J55 fusebox ----

	static PuzzleC3A2Fusebox BuildFusebox(Transform _scene)
	{
		// Only the top-left tile is built here; the tests later look up tiles as far as column 7
		// and row 7 through Cell, so the rest of the grid is laid out from this one by the puzzle.
		PuzzleC3A2Fusebox box = Build.Add<PuzzleC3A2Fusebox>("fusebox", _scene);
		// 1-unit tiles from (-3.5, 3): the first child's sprite gives the size
		PuzzleC3A2FuseboxTile tile = Build.Clicker("tile", box.transform, -3.5f, 3).gameObject.AddComponent<PuzzleC3A2FuseboxTile>();
		tile.m_node = Build.Part("node", tile.transform).GetComponent<SpriteRenderer>();
		tile.m_lineEnterObject = Build.Part("enter", tile.transform);
		tile.m_lineExitObject = Build.Part("exit", tile.transform);
		tile.m_lineEnter = tile.m_lineEnterObject.GetComponent<SpriteRenderer>();
		tile.m_lineExit = tile.m_lineExitObject.GetComponent<SpriteRenderer>();
		box.tileTopLeft = tile;
		// Four fuse slots sit in a column at x -6, 1.5 units apart from y 3 down: at y 3, 1.5, 0
		// and -1.5.
		box.fuses = new ColliderClick[4];
		box.fuseImages = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			box.fuses[i] = Build.Clicker("slot", box.transform, -6, 3 - i * 1.5f, 1, 1, i);
			box.fuseImages[i] = Build.Part("fuse", box.fuses[i].transform);
		}
		// The 9 by 9 door covers the grid and is moved to z -1, ahead of the tiles.
		box.door = Build.Clicker("door", box.transform, 0, 0, 9, 9);
		box.door.transform.position += Vector3.back;
		ColliderClick lockClick = Build.Clicker("lock", box.door.transform, 4, 0);
		// The lock is a child of the door and is moved a further unit back, so it stays in front
		// of the door it sits on.
		lockClick.transform.position += Vector3.back;
		box.fuseLock = lockClick.gameObject.AddComponent<PuzzleC3A2FuseLock>();
		box.fuseLock.ice = Build.Part("ice", lockClick.transform);
		return box;
	}

	/// <summary>
	/// Searches every tile under the box by grid coordinates; First throws for a cell that does not
	/// exist, which is why Trace uses 'O' rather than a letter to leave the grid.
	/// </summary>
	static PuzzleC3A2FuseboxTile Cell(PuzzleC3A2Fusebox _box, int _x, int _y)
	{
		return _box.GetComponentsInChildren<PuzzleC3A2FuseboxTile>().First(t => t.GetTileX() == _x && t.GetTileY() == _y);
	}

	static Tile TypeAt(PuzzleC3A2Fusebox _box, int _x, int _y) { return Cell(_box, _x, _y).GetTileType(); }

	/// <summary>Presses on a tile and drags through the tiles the moves name (U D L R; O: off the grid; lower case: no frame).</summary>
	static void Trace(PuzzleC3A2Fusebox _box, int _x, int _y, string _moves, bool _release = true)
	{
		// The press on the start tile gets a frame of its own, so the puzzle sees the press before
		// any move.
		Host.mousePosition = ScreenOf(Cell(_box, _x, _y).transform.position);
		Host.mouseHeld = true;
		Host.Frame();
		foreach (char move in _moves)
		{
			char step = char.ToUpper(move);
			// Rows grow downward (D adds 1, U subtracts 1), and 'O' changes neither coordinate, so
			// the next letter steps from the last tile before leaving the grid. For example, (1,
			// 1) with "DDDDDDRRRRRRU" ends at (7, 6).
			_x += step == 'R' ? 1 : step == 'L' ? -1 : 0;
			_y += step == 'D' ? 1 : step == 'U' ? -1 : 0;
			// (-7, -4) lies left of the first column at x -3.5, off the grid.
			Host.mousePosition = move == 'O' ? ScreenOf(new Vector3(-7, -4, 0)) : ScreenOf(Cell(_box, _x, _y).transform.position);
			// A lower-case letter moves the pointer without a frame, so the puzzle only sees where
			// the next upper-case step lands. For example, "OrRD" from (2, 2) goes off the grid,
			// then jumps straight to (4, 2).
			if (move == step)
			{
				Host.Frame();
			}
		}
		// With _release false the button stays down, and the next Trace continues the same drag
		// from its start tile.
		Host.mouseHeld = !_release;
		Host.Frame();
	}

	/// <summary>
	/// Each entry is a start tile and the moves traced from it; J55 checks that the puzzle is still
	/// incomplete before every entry, so it completes only on the seventh.
	/// </summary>
	static readonly (int x, int y, string moves)[] s_fuseboxSolution =
	{
		(0, 3, "DDDD"), (1, 1, "DDDDDDRRRRRRU"), (6, 3, "UULLDDDDRRD"), (5, 0, "LLDDDDDDRR"),
		(0, 2, "UURRDDDDDD"), (5, 2, "DDRRD"), (6, 0, "RDDD"),
	};

	/// <summary>
	/// This field is set by the PlayScene builder. The rules test reads it again after
	/// TransitionToScene, expecting the builder to have run for that visit.
	/// </summary>
	PuzzleC3A2Fusebox m_box;

	PuzzleC3A2Fusebox PlayFusebox()
	{
		// The basement is registered first so that the puzzle's exit to c3a2_basement has a level
		// scene to load.
		Scenes.Level("c3a2_basement", 17.8f, null);
		PlayScene(3, 2, "c3a2_fusebox", scene => m_box = BuildFusebox(scene.transform));
		return m_box;
	}

	[Fact]
	public void J55_FuseboxFusesLockDoorAndSevenPaths()
	{
		PuzzleC3A2Fusebox box = PlayFusebox();
		Give("item_c3a2_fuse_0", "item_c3a2_fuse_1", "item_c3a2_fuse_2", "item_c3a2_fuse_3", "item_c3a2_air_can");
		for (int i = 0; i < 4; i++)
		{
			// Fuse i goes into slot i; the rules test shows that a fuse in another slot is not
			// placed.
			Use("item_c3a2_fuse_" + i, box.fuses[i].gameObject);
			Assert.True(box.fuseImages[i].activeSelf);
			Assert.True(Used("item_c3a2_fuse_" + i));
		}

		// the lock is frozen, then broken; only then does the door open
		Click(box.door.gameObject);
		// While locked, a click on the door leaves it shown.
		Assert.True(box.door.gameObject.activeSelf);
		Use("item_c3a2_air_can", box.fuseLock.gameObject);
		Assert.True(box.fuseLock.ice.activeSelf);
		Give("item_c3a2_hammer");
		Use("item_c3a2_hammer", box.fuseLock.gameObject);
		Assert.True(Event(Events.EVENT_ID_C3A2_FUSEBOX_UNLOCKED));
		Assert.True(box.fuseLock.IsRemoved());
		// All five given items have been used, so the inventory is empty.
		Assert.Empty(Model.Instance.GetInventory());
		Click(box.door.gameObject);
		Assert.True(Event(Events.EVENT_ID_C3A2_FUSEBOX_OPEN));
		Assert.False(box.door.gameObject.activeSelf);

		foreach ((int x, int y, string moves) in s_fuseboxSolution)
		{
			Assert.False(Event(Events.EVENT_ID_C3A2_FUSEBOX_COMPLETE));
			Trace(box, x, y, moves);
		}
		Assert.True(Event(Events.EVENT_ID_C3A2_FUSEBOX_COMPLETE));
		// Once complete, the puzzle leaves for the basement.
		Until(() => Level.m_currentScene == "c3a2_basement");
	}

	[Fact]
	public void J55_Rules_WrongItemsDoNothingAndTheFrozenLockAsksForTheHammer()
	{
		PuzzleC3A2Fusebox box = PlayFusebox();
		Give("item_c3a2_fuse_1", "item_c3a2_hammer", "item_c3a2_air_can");
		// Fuse 1 in slot 0 is refused: no image is shown and the item stays.
		Use("item_c3a2_fuse_1", box.fuses[0].gameObject);
		Assert.False(box.fuseImages[0].activeSelf);
		// The hammer does nothing before the lock is frozen, so all three items are kept.
		Use("item_c3a2_hammer", box.fuseLock.gameObject);
		Assert.False(box.fuseLock.ice.activeSelf);
		Assert.Equal(3, Model.Instance.GetInventory().Count);
		Use("item_c3a2_air_can", box.fuseLock.gameObject);
		// A plain click on the frozen lock only plays Sam's thought and does not break it.
		Click(box.fuseLock.gameObject);
		Assert.True(Level.Instance.IsPlayingThought("dialogue_sam_c3a2_fusebox_break"));
		Assert.False(box.fuseLock.IsRemoved());
	}

	[Fact]
	public void J55_Rules_PathsBacktrackClearAndRefuseOtherColoursAndMissingFuses()
	{
		PlayFusebox();
		Give("item_c3a2_fuse_1", "item_c3a2_fuse_2", "item_c3a2_fuse_3");
		// Fuses 1 to 3 are marked used and the door open; re-entering then builds the scene in
		// that state, with fuse 0 never placed.
		Model.Instance.GetInventory().ToList().ForEach(item => Model.Instance.UseInventoryItem(item));
		Model.Instance.EventComplete(Events.EVENT_ID_C3A2_FUSEBOX_OPEN);
		Level.Instance.TransitionToScene("c3a2_fusebox");
		Frames(2);
		PuzzleC3A2Fusebox box = m_box;
		void Is(Tile _type, int _x, int _y) { Assert.Equal(_type, TypeAt(box, _x, _y)); }
		Assert.False(box.door.gameObject.activeSelf);
		Assert.False(box.fuseImages[0].activeSelf);
		Assert.True(box.fuseImages[3].activeSelf);

		// no fuse 0: its colour does not draw
		Trace(box, 0, 3, "D");
		// INVALID is the type of a tile that no path runs through.
		Is(Tile.INVALID, 0, 4);

		// stepping back removes the last tile; the path goes on to its twin
		Trace(box, 6, 0, "RDU", false);
		// From (6, 0) the moves reach (7, 0) and then (7, 1), and U steps back: (7, 1) is dropped
		// and (7, 0) keeps colour 6 with the button still held.
		Is(Tile.INVALID, 7, 1);
		Is(Tile.TILE_6, 7, 0);
		// A trace starting on the held path's end carries it on, so DDD from (7, 0) reaches (7,
		// 3).
		Trace(box, 7, 0, "DDD");
		Is(Tile.TILE_6, 7, 2);

		// another colour's tile is refused; let go, an unfinished path clears
		Trace(box, 5, 2, "RR", false);
		Is(Tile.TILE_5, 6, 2);
		// The second R onto (7, 2) is refused: (6, 2) keeps colour 5 and (7, 2) keeps colour 6.
		Is(Tile.TILE_6, 7, 2);
		Trace(box, 6, 2, "O");
		// Pressing (6, 2), leaving the grid and releasing clears the unfinished colour 5 path.
		Is(Tile.INVALID, 6, 2);

		// off the grid and back beside the last tile goes on; back further away clears the path
		Trace(box, 1, 1, "DOR", false);
		// (1, 1) goes down to (1, 2), leaves the grid, and comes back at (2, 2) beside its last
		// tile, so the path continues.
		Is(Tile.TILE_1, 2, 2);
		Trace(box, 2, 2, "OrRD");
		// Coming back at (4, 2), two tiles from (2, 2), clears the whole path, so neither (1, 2)
		// nor the later (4, 3) is drawn.
		Is(Tile.INVALID, 1, 2);
		Is(Tile.INVALID, 4, 3);

		// pressing a finished path's node clears it to be drawn again
		Trace(box, 6, 0, "");
		// (7, 1) belonged to the path traced from (6, 0) earlier.
		Is(Tile.INVALID, 7, 1);
	}

	// ---- J56 fuse slider ----

	static PuzzleC3A2Fuse SliderBlock(Transform _parent, string _name, float _x, float _y, int _blocks, bool _horizontal)
	{
		// The collider is _blocks long along the sliding axis and 1 across it, and the block is
		// pushed to z -1, ahead of the tiles.
		PuzzleC3A2Fuse block = Build.Clicker(_name, _parent, _x, _y, _horizontal ? _blocks : 1, _horizontal ? 1 : _blocks).gameObject.AddComponent<PuzzleC3A2Fuse>();
		block.transform.position += Vector3.back;
		block.blocks = _blocks;
		block.horizontal = _horizontal;
		block.vertical = !_horizontal;
		Build.Part("image", block.transform, true);
		return block;
	}

	[Fact]
	public void J56_FuseSliderFreeTheFuseAndTakeIt()
	{
		Scenes.Level("c3a2_basement", 17.8f, null);
		PuzzleC3A2FuseSlider slider = null;
		PlayScene(3, 2, "c3a2_fuse_slider_0", scene =>
		{
			// 8 x 6 tiles of 1 unit from (-4, 2.5); the fuse leaves by row 2
			slider = Build.Add<PuzzleC3A2FuseSlider>("fuse_slider", scene.transform);
			slider.tileTopLeft = Build.Part("tile", slider.transform, true, -4, 2.5f).GetComponent<SpriteRenderer>();
			slider.eventIdentifier = Events.EVENT_ID_C3A2_FUSE_RECEIVED_0;
			slider.exitScene = "c3a2_basement";
			// A 2-wide horizontal fuse in the row at y 0.5, which the vertical bar at x -1
			// crosses.
			PuzzleC3A2Fuse fuse = SliderBlock(slider.transform, "fuse", -3.55f, 0.5f, 2, true);
			fuse.fuse = true;
			fuse.itemIdentifier = "item_c3a2_fuse_0";
			slider.fuseSliders = new[] { fuse, SliderBlock(slider.transform, "bar", -1, 0.5f, 3, false), SliderBlock(slider.transform, "block", -0.55f, -2.5f, 2, true) };
		});
		PuzzleC3A2Fuse[] blocks = slider.fuseSliders;
		Vector3 corner = slider.tileTopLeft.transform.position;
		void Slide(int _block, float _dx, float _dy) { Drag(blocks[_block].transform.position, blocks[_block].transform.position + new Vector3(_dx, _dy, 0)); }

		// a block stops at the first taken tile
		Slide(0, 6, 0);
		// The fuse is asked to move 6 units but stops at corner.x + 1.5 (-2.5): its right edge at
		// -1.5 touches the bar centred at -1.
		Assert.Equal(corner.x + 1.5f, blocks[0].transform.position.x, 3);
		Slide(1, 0, -3);
		// The bar stops at y -0.5 on the block whose row is at y -2.5, so it still covers the
		// fuse's row at 0.5.
		Assert.Equal(corner.y - 3, blocks[1].transform.position.y, 3);
		Click(blocks[0].gameObject);
		// A fuse still inside the slider is not taken when clicked.
		Assert.Empty(Model.Instance.GetInventory());

		Slide(2, 5, 0);
		// The block moves 5 to x 0.5, clear of column -1.
		Assert.Equal(corner.x + 4.5f, blocks[2].transform.position.x, 3);
		Slide(1, 0, -3);
		// Now the bar can go down to y -1.5, covering 0 to -3, which frees the row at 0.5.
		Assert.Equal(corner.y - 4, blocks[1].transform.position.y, 3);
		Slide(0, 8, 0);
		// The fuse stops at corner.x + 6.5 (2.5), against the last column's edge at 3.5.
		Assert.Equal(corner.x + 6.5f, blocks[0].transform.position.x, 3);

		Click(blocks[0].gameObject);
		Assert.Equal(new[] { "item_c3a2_fuse_0" }, Model.Instance.GetInventory());
		Assert.True(Event(Events.EVENT_ID_C3A2_FUSE_RECEIVED_0));
		// Child 0 is the fuse's image, hidden once the fuse is taken.
		Assert.False(blocks[0].transform.GetChild(0).gameObject.activeSelf);
		Until(() => Level.m_currentScene == "c3a2_basement");
	}

	// ---- J57 C3A2 safe ----

	/// <summary>Drags a dial's top edge round by _degrees anticlockwise, 5 a frame.</summary>
	static void Turn(Component _dial, float _degrees)
	{
		Vector3 centre = _dial.transform.position;
		// Each frame turns about 5 degrees. For example, 47 degrees gives 9 steps of about 5.2
		// degrees each.
		int steps = (int)Mathf.Abs(_degrees / 5);
		Host.mouseHeld = true;
		// The loop is inclusive, so the first frame presses at the dial's top and the last lands
		// on the full angle.
		for (int i = 0; i <= steps; i++)
		{
			float angle = Mathf.Deg2Rad * _degrees * i / steps;
			// This is a point 0.8 from the centre; angle 0 is straight up, and 90 degrees is to
			// the left, so a positive angle turns the dial anticlockwise.
			Host.mousePosition = ScreenOf(centre + new Vector3(-Mathf.Sin(angle), Mathf.Cos(angle), 0) * 0.8f);
			Host.Frame();
		}
		Host.mouseHeld = false;
		Host.Frame();
	}

	[Fact]
	public void J57_SafeDialPlacedThenTurnedToTheCode()
	{
		PuzzleC3A2Safe safe = null;
		PlayScene(3, 2, "c3a2_safe", scene =>
		{
			safe = Build.Add<PuzzleC3A2Safe>("safe", scene.transform);
			Build.Part("door", safe.transform, true, 0, 3);
			safe.openSafe = Build.Part("open_safe", safe.transform);
			// dial 0 turns dial 1 with it; dial 1 turns dial 0 back
			safe.dials = new[] { 30, 60, 90 }.Select((angle, i) =>
			{
				PuzzleC2A2SafeDial dial = Build.Clicker("dial", safe.transform, -3 + 3 * i, 0, 2, 2).gameObject.AddComponent<PuzzleC2A2SafeDial>();
				dial.requiredRotation = angle;
				dial.dials = dial.oppositeDials = new PuzzleC2A2SafeDial[0];
				return dial;
			}).ToArray();
			safe.dials[0].dials = new[] { safe.dials[1] };
			safe.dials[1].oppositeDials = new[] { safe.dials[0] };
			// The third dial stays hidden until the dial item is used on the door.
			safe.dials[2].gameObject.SetActive(false);
		});
		PuzzleC2A2SafeDial[] dials = safe.dials;
		GameObject door = safe.transform.GetChild(0).gameObject;

		Turn(dials[0], 45);
		// Before the dial item is placed, turning dial 0 leaves it at 0.
		Assert.Equal(0, dials[0].transform.eulerAngles.z);
		Give("item_c3a2_dial");
		Use("item_c3a2_dial", door);
		Assert.True(Used("item_c3a2_dial"));
		Assert.True(dials[2].gameObject.activeSelf);

		Turn(dials[0], 47);
		// A 47-degree turn of dial 0 leaves dial 1 at 45.
		Assert.Equal(45, dials[1].transform.eulerAngles.z);
		Turn(dials[1], 14);
		// A 14-degree turn of dial 1 takes dial 0 from 45 back to 30, its required rotation.
		Assert.Equal(30, dials[0].transform.eulerAngles.z);
		// The code event waits for the third dial to reach its 90.
		Assert.False(Event(Events.EVENT_ID_C3A2_SAFE));
		Turn(dials[2], 90);
		Assert.True(Event(Events.EVENT_ID_C3A2_SAFE));
		Click(door);
		Assert.True(Event(Events.EVENT_ID_C3A2_SAFE_OPEN));
		Assert.True(safe.openSafe.activeSelf);
		// Opening the door hides the dials and shows the open safe.
		Assert.False(dials[0].gameObject.activeSelf);
	}

	// ---- J58 log cutting ----

	[Fact]
	public void J58_LogCutFourTimesGivesTheTwigs()
	{
		PuzzleC3A3LogCutting cutting = null;
		PlayScene(3, 3, "c3a3_log", scene =>
		{
			cutting = Build.Add<PuzzleC3A3LogCutting>("log_cutting", scene.transform);
			PuzzleC3A3Log log = Build.Clickable<ColliderClick>("log", cutting.transform, 0, 0, 10, 2).gameObject.AddComponent<PuzzleC3A3Log>();
			// Cut locations at x -4, -2, 0, 2 and 4 split the 10-wide log into four gaps.
			log.cutLocations = new[] { -4, -2, 0, 2, 4 }.Select(x => Build.Obj("cut", log.transform, x, 0)).ToArray();
			log.mask = Build.Obj("mask", log.transform);
			log.linePrefab = Host.BuildPrefab(() => Build.Part("line", null, true));
			cutting.log = log;
			cutting.itemTwigs = Build.Clicker("twigs", cutting.transform, 0, -3).gameObject;
		});
		PuzzleC3A3Log log = cutting.log;
		Transform lines = log.mask.transform;
		// Each cut is a vertical drag across the 2-high log, from y 0.9 to y -0.9 at the given x.
		void Cut(float _x) { Drag(log.transform.position + new Vector3(_x, 0.9f, 0), log.transform.position + new Vector3(_x, -0.9f, 0)); }

		Cut(-3);
		// With no axe selected, a drag draws no line.
		Assert.Equal(0, lines.childCount);
		Give("item_c3a3_axe");
		Select("item_c3a3_axe");

		// four cuts that leave two cut locations together fail: their lines go
		for (int i = 0; i < 3; i++)
		{
			Cut(3);
		}
		Assert.Equal(3, lines.childCount);
		Cut(3);
		// The fourth cut at x 3 falls in the same gap, 2 to 4, as the first three, so the attempt
		// fails and all the lines go.
		Assert.Equal(0, lines.childCount);
		Assert.False(Event(Events.EVENT_ID_C3A3_TWIGS_MADE));
		// the next four cut the whole log again: the erased cut does not part 2 from 4 for them
		foreach (float x in new[] { -3.0f, -1.0f, 1.0f, 1.0f })
		{
			Cut(x);
		}
		// Two cuts at x 1 fall between 0 and 2 and none falls between 2 and 4, so the attempt
		// fails again.
		Assert.Equal(0, lines.childCount);
		Assert.False(Event(Events.EVENT_ID_C3A3_TWIGS_MADE));

		// One cut in each gap (-4 to -2, -2 to 0, 0 to 2, 2 to 4) parts every cut location from
		// its neighbours.
		foreach (float x in new[] { -3.0f, -1.0f, 1.0f, 3.0f })
		{
			Cut(x);
		}
		Assert.True(Event(Events.EVENT_ID_C3A3_TWIGS_MADE));
		Assert.True(Used("item_c3a3_axe"));
		Assert.False(log.gameObject.activeSelf);
		Click(cutting.itemTwigs);
		Assert.Equal(new[] { "item_c3a3_twigs" }, Model.Instance.GetInventory());
		Assert.False(cutting.itemTwigs.activeSelf);
	}

	// ---- J59 blackness ----

	/// <summary>Drags the view: _pixels a frame for _frames frames.</summary>
	static void Scroll(float _pixels, int _frames)
	{
		Host.mousePosition = new Vector3(640, 360, 0);
		Host.mouseHeld = true;
		// The loop stops early once input is blocked, so a long scroll ends as soon as the puzzle
		// takes over the camera.
		for (int i = 0; i < _frames && !Level.Instance.m_blockInputLayer.activeSelf; i++)
		{
			Host.Frame();
			// The pointer moves after each frame, so the first frame only presses at the centre.
			Host.mousePosition += new Vector3(_pixels, 0, 0);
		}
		Host.mouseHeld = false;
		Host.Frame();
	}

	[Fact]
	public void J59_BlacknessWalkingLeftDarkensThenGoesToTheMaskCinematic()
	{
		Scenes.Level("cinematic_sam_mask", 17.8f, null);
		PuzzleC3A3Blackness blackness = null;
		Level level = PlayScene(3, 3, "c3a3_dark_woods", scene =>
		{
			blackness = Build.Add<PuzzleC3A3Blackness>("blackness", scene.transform);
			blackness.right = scene.rightBounds;
			blackness.left = scene.leftBounds;
			// The threshold is at x -5; walking left past it ends the puzzle.
			blackness.threshold = Build.Obj("threshold", scene.transform, -5).transform;
			blackness.blackScreenPrefab = Host.BuildPrefab(() => Build.Part("black_screen", null, true));
		}, 40);
		Transform camera = level.GetCamera().transform;
		var vignette = camera.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
		// Single throws unless the camera holds exactly one sprite, the black screen made from the
		// prefab.
		SpriteRenderer black = camera.GetComponentsInChildren<SpriteRenderer>().Single();

		// walking right first, then left: the further left, the darker
		Scroll(-40, 20);
		Seconds(2);
		Assert.True(camera.position.x > 0);
		float darkness = vignette.intensity;
		// The black screen's alpha follows the vignette intensity.
		Assert.Equal(darkness, black.color.a, 3);
		Scroll(30, 10);
		Seconds(1);
		// Moving left makes it darker.
		Assert.True(vignette.intensity > darkness);
		Assert.False(level.m_blockInputLayer.activeSelf);

		// past the threshold the camera is taken to the far left
		Scroll(30, 60);
		// Once past the threshold, input is blocked while the camera is moved.
		Assert.True(level.m_blockInputLayer.activeSelf);
		Until(() => !level.m_blockInputLayer.activeSelf);
		// The camera ends with its left edge on the left bound: centre x = left + half the camera
		// width.
		Assert.Equal(blackness.left.position.x + level.GetCamera().GetCameraHalfWidth(), camera.position.x, 2);
		Until(() => Level.m_currentScene == "cinematic_sam_mask");
	}

	// ---- J60 Luke's dots-and-boxes game ----

	/// <summary>Plays Sam until every line is drawn: close a three-sided square, else give none away (careless: the first line
	/// not drawn); returns whether Sam drew the last line.</summary>
	static bool PlayLukeGame(PuzzleC3A3LukeGame _game, bool _careless = false)
	{
		bool last = false;
		// Only the first 12 children of lineParent are played.
		GameObject[] lines = Enumerable.Range(0, 12).Select(i => _game.lineParent.GetChild(i).gameObject).ToArray();
		// lineIndices is read as four squares of four line indices each: square s uses entries s*4
		// to s*4+3.
		int[] squares = _game.lineIndices;
		int Sides(int _square) { return squares.Skip(_square * 4).Take(4).Count(i => lines[i].activeSelf); }
		// Risk is the most sides already drawn in any square that holds the line. Max throws for a
		// line that is in no square, so all 12 must be listed.
		int Risk(int _line) { return Enumerable.Range(0, 4).Where(s => squares.Skip(s * 4).Take(4).Contains(_line)).Max(s => Sides(s)); }
		while (lines.Any(l => !l.activeSelf))
		{
			// An active nodeParent means it is Sam's turn; the wait also ends once every line is
			// drawn.
			Until(() => _game.nodeParent.gameObject.activeSelf || lines.All(l => l.activeSelf));
			if (lines.All(l => l.activeSelf))
			{
				break;
			}
			// Keys put a closing line (risk 3) first, then lines that leave no square on three
			// sides (key 1), and last those that would. Careless play gives every line key 0, and
			// because OrderBy is stable it takes the lowest undrawn index.
			int line = Enumerable.Range(0, 12).Where(i => !lines[i].activeSelf).OrderBy(i => _careless ? 0 : Risk(i) == 3 ? 0 : Risk(i) == 2 ? 2 : 1).First();
			bool closes = Risk(line) == 3;
			Vector3 way = line < 6 ? Vector3.right : Vector3.down, from = lines[line].transform.position - way;
			Drag(from, from + way * 1.8f, 5);
			Assert.True(lines[line].activeSelf);
			last = lines.All(l => l.activeSelf);
			// a closed square is Sam's and Sam plays again; otherwise Luke answers
			Assert.Equal(closes, _game.nodeParent.gameObject.activeSelf || lines.All(l => l.activeSelf));
			if (closes)
			{
				Assert.Contains(_game.squareNameParents.GetComponentsInChildren<SpriteRenderer>(), name => name.sprite == _game.samSprite);
			}
		}
		return last;
	}

	[Fact]
	public void J60_LukeGameWonCompletesTheEventAndGoesToTheTrapCinematic()
	{
		// The seed fixes Luke's choices, so the square counts asserted below repeat.
		Random.InitState(13);
		Scenes.Level("cinematic_sam_trap", 17.8f, null);
		PuzzleC3A3LukeGame game = null;
		PlayScene(3, 3, "c3a3_luke_game", scene => game = Minigames.LukeGame(scene.transform, false));
		// GetComponentsInChildren skips inactive objects, so exactly one line is drawn before
		// anyone plays.
		Assert.Equal(1, game.lineParent.GetComponentsInChildren<SpriteRenderer>().Length);
		PlayLukeGame(game);
		SpriteRenderer[] names = game.squareNameParents.GetComponentsInChildren<SpriteRenderer>();
		// Luke (seeded) took one square, Sam three
		Assert.Equal(3, names.Count(n => n.sprite == game.samSprite));
		Assert.Equal(1, names.Count(n => n.sprite == game.lukeSprite));
		Assert.True(Event(Events.EVENT_ID_C3A3_LUKE_GAME_COMPLETE));
		Until(() => Level.m_currentScene == "cinematic_sam_trap");
	}

	[Fact]
	public void J60_Rules_LukeWinningGoesBackToTheBackyardWhoeverDrawsTheLastLine()
	{
		Random.InitState(3);
		PuzzleC3A3LukeGame game = null;
		PlayScene(3, 3, "c3a3_luke_game", scene => game = Minigames.LukeGame(scene.transform, false));
		// a drag off the board from a corner draws nothing
		Until(() => game.nodeParent.gameObject.activeSelf);
		Vector3 corner = game.nodeParent.GetChild(0).position;
		Drag(corner, corner + Vector3.up * 1.8f, 5);
		Assert.True(game.nodeParent.gameObject.activeSelf);
		// The off-board drag leaves still only one line drawn.
		Assert.Single(game.lineParent.GetComponentsInChildren<SpriteRenderer>());
		// With seed 3, Luke draws the last line and wins.
		Assert.False(PlayLukeGame(game));
		Until(() => Level.m_currentScene == "c3a3_backyard");
		Assert.False(Event(Events.EVENT_ID_C3A3_LUKE_GAME_COMPLETE));

		// Sam draws the last line and still loses, one square to three
		Random.InitState(0);
		Level.Instance.TransitionToScene("c3a3_luke_game", Transition.TransitionType.TRANSITION_ZOOM);
		Until(() => Level.m_currentScene == "c3a3_luke_game");
		Assert.True(PlayLukeGame(game, true));
		// Careless play with seed 0 leaves Sam a single square even though Sam drew the last line.
		Assert.Single(game.squareNameParents.GetComponentsInChildren<SpriteRenderer>(), name => name.sprite == game.samSprite);
		Until(() => Level.m_currentScene == "c3a3_backyard");
		Assert.False(Event(Events.EVENT_ID_C3A3_LUKE_GAME_COMPLETE));
	}

	[Fact]
	public void J60_Rules_AsAMinigameAWinShowsTheMinigameEnd()
	{
		Random.InitState(13);
		MinigameConnect4 minigame = OpenMinigame(2);
		// no act runs: no event, no level scene change
		PlayLukeGame(minigame.sticks);
		// The end panel is not shown at once after the last line; the wait below covers the delay.
		Assert.False(EndShown(minigame));
		Until(() => EndShown(minigame));
		Assert.Equal("minigame_sticksstones", SceneManager.GetActiveScene().name);
	}

	// ---- J61 music minigame ----

	/// <summary>Plays the song to its end: each note's column clicked as the note reaches the line, but for the notes _missed (in chart order).</summary>
	static void PlaySong(MinigameMusic _game, params int[] _missed)
	{
		float line = _game.lineCollider.transform.position.y;
		ColliderClick[] columns = { _game.column0, _game.column1, _game.column2 };
		// Sorting by height puts the note nearest the line first, which is the order the notes
		// fall in.
		MusicNote[] notes = columns.SelectMany(c => c.GetComponentsInChildren<MusicNote>()).OrderBy(n => n.transform.position.y).ToArray();
		Assert.Equal(61, notes.Length);
		for (int i = 0; i < notes.Length; i++)
		{
			if (!_missed.Contains(i))
			{
				// The wait ends once the note is less than 0.1 above the line; its column is then
				// clicked. A skipped index lets its note pass unhit.
				Until(() => notes[i].transform.position.y < line + 0.1f, 90);
				Click(columns[notes[i].column].gameObject);
				Assert.True(notes[i].hit);
			}
		}
	}

	[Fact]
	public void J61_MusicEveryNoteHitUntilTheSongEndsIsAPerfectScore()
	{
		MinigameConnect4 minigame = OpenMinigame(3);
		MinigameMusic game = minigame.musicGame;
		// This is the time the song started, used to time its end.
		float start = Time.time - game.m_music.time;
		Assert.True(game.m_music.isPlaying);
		Assert.Equal("SCORE: 0", game.m_txtScore.text);

		// 61 notes at 20 each: the perfect score; the minigame's end panel shows when the 80-second song ends
		PlaySong(game);
		Assert.Equal("SCORE: 1220", game.m_txtScore.text);
		Assert.False(EndShown(minigame));
		Until(() => EndShown(minigame));
		Assert.False(game.m_music.isPlaying);
		// The end must come within 0.2 seconds after 80 seconds.
		Assert.InRange(Time.time - start, 80, 80.2f);
	}

	[Fact]
	public void J61_Rules_BackPausesAStrayClickAndAMissedNoteCostThePerfectScore()
	{
		MinigameConnect4 minigame = OpenMinigame(3);
		MinigameMusic game = minigame.musicGame;
		Transform first = game.column0.transform.GetChild(0);
		// back shows the end panel and pauses the song and the notes; clicks no longer count
		Press("back");
		Assert.True(EndShown(minigame));
		float y = first.position.y;
		Seconds(3);
		Click(game.column0.gameObject);
		// After back, the first note does not move in 3 seconds, and the click scores nothing.
		Assert.Equal(y, first.position.y);
		Assert.Equal("SCORE: 0", game.m_txtScore.text);
		Assert.False(game.m_music.isPlaying);

		// played again: a click with no note on the line loses 10, a note let through gains nothing
		Press("replay");
		// Replay destroys the old minigame (Unity's equality reports a destroyed object as null),
		// and the wait for the fade to go ensures the new one is ready.
		Until(() => minigame == null);
		Until(() => Object.FindObjectOfType<Fade>() == null);
		minigame = Object.FindObjectOfType<MinigameConnect4>();
		game = minigame.musicGame;
		Click(game.column2.gameObject);
		// A click on column 2 with no note on the line costs 10.
		Assert.Equal("SCORE: -10", game.m_txtScore.text);
		PlaySong(game, 0);
		// Missing note 0 leaves 60 hits at 20: 1200 - 10 = 1190.
		Assert.Equal("SCORE: 1190", game.m_txtScore.text);
		Until(() => EndShown(minigame));
	}
}
