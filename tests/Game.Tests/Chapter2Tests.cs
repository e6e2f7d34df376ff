/*
 * Plays each chapter 2 puzzle end to end inside a running act. It checks the results through the
 * model's save values, inventory, events, shown objects and one-shot sounds. Each test registers
 * its scenes with builder methods that make the puzzle component and its parts. Enter then starts
 * the act, applies any earlier state and zooms into the scene. Input goes through Tap, Select,
 * Empty and the mouse drags in Turn, Pull and Slide, which step frames so the puzzle scripts react
 * before the next assert. Get finds objects by name only among the scene's direct children, so
 * builders parent their parts to the scene.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Chapter 2's puzzles, each played in a running act: its scene holds the objects that its builder makes
public class Chapter2Tests : GameTest
{
	// ---- builders: the objects a puzzle's scene holds, direct children of the scene ----

	static GameObject Off(string _name, Transform _parent, float _x = 0, float _y = 0)
	{
		// Makes a sprite object and deactivates it, so the puzzle script decides when it shows;
		// Part reuses this and reactivates the result for parts that start visible.
		GameObject go = Build.Obj(_name, _parent, _x, _y);
		go.AddComponent<SpriteRenderer>().sprite = Build.Blank();
		go.SetActive(false);
		return go;
	}

	static ColliderClick Button(string _name, Transform _parent, float _x, float _y, float _w = 1, float _h = 1)
	{
		// Puzzle fields take the returned ColliderClick for click targets, or its gameObject where
		// a plain object is wanted.
		return Build.Clickable<ColliderClick>(_name, _parent, _x, _y, _w, _h);
	}

	/// <summary>
	/// Each sprite is named s0, s1 and so on, so a test can tell which one a renderer holds, as J42
	/// does with the pan.
	/// </summary>
	static Sprite[] Sprites(int _count) { return Enumerable.Range(0, _count).Select(i => Build.Blank(1, 1, "s" + i)).ToArray(); }

	static AudioSource Sound(string _name, Transform _parent)
	{
		AudioSource source = Build.Add<AudioSource>(_name, _parent);
		// playOnAwake is off so nothing plays when the scene loads; the clip is a one-sample,
		// one-channel clip at 1 Hz, enough for the source to have something to play.
		source.playOnAwake = false;
		source.clip = AudioClip.Create(_name, 1, 1, 1, false);
		return source;
	}

	// ---- playing ----

	/// <summary>Starts act 2._act, sets up what earlier play left (_before), then zooms into _scene, built by _build.</summary>
	static Level Enter(int _act, string _scene, Action<Transform> _build, Action _before = null)
	{
		// Registers the scene with its builder before the act starts, so the scene exists when
		// Visit asks for it.
		Scenes.Level(_scene, 17.8f, scene => _build(scene.transform));
		StartAct(2, _act);
		// _before runs after StartAct and before the zoom, so state it writes to the model is
		// already there when the puzzle first sets itself up; J45, J50 and J52 use this.
		_before?.Invoke();
		return Visit(_scene);
	}

	static Level Visit(string _scene)
	{
		Level.Instance.TransitionToScene(_scene, Transition.TransitionType.TRANSITION_ZOOM);
		// Waits on the level's current scene name rather than a fixed time, then two more frames
		// so the new scene's objects have started before the test reads them.
		Until(() => Level.m_currentScene == _scene);
		Frames(2);
		return Level.Instance;
	}

	static Transform Scene() { return Object.FindAnyObjectByType<GameScene>().transform; }
	/// <summary>
	/// Transform.Find with a plain name searches direct children only, so this finds nothing nested
	/// under a row or another part.
	/// </summary>
	static GameObject Get(string _name) { return Scene().Find(_name).gameObject; }

	/// <summary>Clicks the named objects of the scene in turn, letting each settle.</summary>
	static void Tap(params string[] _names)
	{
		foreach (string name in _names)
		{
			Click(Get(name));
			// Fifteen frames after each click let animations and state changes settle, so a list
			// of names plays as separate clicks in order.
			Frames(15);
		}
	}

	/// <summary>Clicks a bare spot of the scene.</summary>
	static void Empty() { ClickScreen(ScreenOf(new Vector3(0, 3.5f))); }

	/// <summary>
	/// Puts items straight into the inventory through the model, without the pickups that would
	/// give them in play.
	/// </summary>
	static void Give(params string[] _items) { foreach (string item in _items) Model.Instance.AddInventoryItem(item); }

	/// <summary>Selects an item by clicking its inventory button.</summary>
	static void Select(string _item)
	{
		// Clicks the first inventory button whose identifier matches, then checks the model
		// reports it selected; First throws if the item was never given.
		ClickUi(Level.Instance.m_inventory.m_inventoryButtons.First(b => b.GetItemIdentifier() == _item));
		Assert.Equal(_item, Model.Instance.GetInventoryItemSelected());
	}

	static int Save(string _key) { return Model.Instance.GetSaveInt(_key); }
	/// <summary>
	/// Lit reads the renderer's enabled flag, not activeSelf, so it suits lamps and glows that stay
	/// active and only switch their sprite on.
	/// </summary>
	static bool Lit(string _name) { return Get(_name).GetComponent<SpriteRenderer>().enabled; }
	static bool Used(string _item) { return Model.Instance.IsItemUsed(_item); }
	static bool Has(string _item) { return Model.Instance.IsItemInInventory(_item); }
	static bool Done(string _event) { return Model.Instance.IsEventComplete(_event); }
	/// <summary>
	/// Counts recorded one-shots on the sound manager's AudioSource by clip name, so an assert of 1
	/// means exactly one play of that clip so far.
	/// </summary>
	static int Shots(string _clip) { return SoundManager.Instance.GetComponent<AudioSource>().oneShots.Count(c => c.name == _clip); }

	// ---- J40 cooking ----

	static void Cooking(Transform _s)
	{
		// Builds the kitchen table: a recipe spot and hidden recipe, sink, bowl, flour, two cups
		// that are both clickable and movable, and five hints that start hidden.
		PuzzleC2A1Cooking cooking = Build.Add<PuzzleC2A1Cooking>("cooking", _s);
		cooking.recipeColliderClick = Button("recipe_spot", _s, 3, 3, 2, 1.5f);
		cooking.recipe = Off("recipe", _s, 3, 3);
		cooking.sink = Button("sink", _s, -4, 2, 2, 1);
		cooking.bowl = Button("bowl", _s, 3.5f, -2);
		cooking.spriteBowlFull = Build.Blank(1, 1, "bowl_full");
		cooking.flour = Button("flour", _s, -4, -2).gameObject;
		cooking.movableFlour = cooking.flour.AddComponent<PuzzleC2A1Movable>();
		cooking.cupSmall = Button("small", _s, -1.5f, -2).gameObject.AddComponent<PuzzleC2A1Cup>();
		// Four level sprites for the small cup and six for the medium, one per amount from empty
		// up to the 3 and 5 parts the pours below use.
		cooking.cupSmall.levels = Sprites(4);
		cooking.movableCupSmall = cooking.cupSmall.gameObject.AddComponent<PuzzleC2A1Movable>();
		cooking.cupMedium = Button("medium", _s, 1, -2).gameObject.AddComponent<PuzzleC2A1Cup>();
		cooking.cupMedium.levels = Sprites(6);
		cooking.movableCupMedium = cooking.cupMedium.gameObject.AddComponent<PuzzleC2A1Movable>();
		cooking.hintSink = Off("hint_sink", _s);
		cooking.hintBowl = Off("hint_bowl", _s);
		cooking.hintFlour = Off("hint_flour", _s);
		cooking.hintSmall = Off("hint_small", _s);
		cooking.hintMedium = Off("hint_medium", _s);
	}

	[Fact]
	public void J40_CookingMeasuresFourPartsOfFlourIntoTheBowl()
	{
		Level level = Enter(1, "c2a1_kitchen_table", Cooking);
		// Each item is given, selected and placed: the recipe by tapping its spot, each cup by
		// clicking a bare spot; the recipe and both cups then show and all three count as used.
		Give("item_c2a1_recipe", "item_c2a1_measuringcup_s", "item_c2a1_measuringcup_m");
		Select("item_c2a1_recipe");
		Tap("recipe_spot");
		Select("item_c2a1_measuringcup_s");
		Empty();
		Select("item_c2a1_measuringcup_m");
		Empty();
		Assert.True(Get("recipe").activeSelf && Get("small").activeSelf && Get("medium").activeSelf);
		Assert.True(Used("item_c2a1_recipe") && Used("item_c2a1_measuringcup_s") && Used("item_c2a1_measuringcup_m"));

		// 5 into the medium cup, 3 of it into the small one, small emptied, 2 across, 5 more, topping up the small leaves 4
		Tap("flour", "medium", "medium", "small", "small", "sink", "medium", "small");
		Tap("flour", "medium", "medium", "small");
		// Worked through: the medium cup holds 5 and the small one 2, so topping the small cup up
		// to 3 takes 1 and leaves 5 - 1 = 4.
		Assert.Equal(4, Get("medium").GetComponent<PuzzleC2A1Cup>().GetAmount());
		// Pouring the 4 parts into the bowl completes the flour event, swaps in the full bowl
		// sprite and starts the thought; a further bowl tap takes the mix and hides the bowl.
		Tap("medium", "bowl");
		Assert.True(Done("event_puzzle_cooking_flour"));
		Assert.Equal("bowl_full", Get("bowl").GetComponent<SpriteRenderer>().sprite.name);
		Assert.True(level.IsPlayingThought("dialogue_got_it"));
		Tap("bowl");
		Assert.True(Has("item_c2a1_pancakemix"));
		Assert.False(Get("bowl").activeSelf);
	}

	// ---- J41 drain, J42 pancake pan ----

	static Animator Animated(string _name, Transform _parent, float _x, float _y, params (string, float, string, string)[] _clips)
	{
		GameObject go = Build.Obj(_name, _parent, _x, _y);
		go.AddComponent<SpriteRenderer>().sprite = Build.Blank();
		go.AddComponent<AnimatedObject>();
		return Build.Animator(go, _clips);
	}

	static void Drain(Transform _s)
	{
		PuzzleC2A1Drain drain = Build.Add<PuzzleC2A1Drain>("drain_puzzle", _s);
		drain.leftArrowClick = Button("left", _s, -2, 0);
		drain.rightArrowClick = Button("right", _s, 2, 0);
		drain.upArrowClick = Button("up", _s, 0, 2);
		drain.downArrowClick = Button("down", _s, 0, -2);
		drain.drain = Button("drain", _s, -4, -3, 2, 1);
		drain.strainer = Animated("strainer", _s, -4, -3);
		// The hanger's remove clip is built with three timed OnAnimationComplete entries, at 0.3,
		// 0.6 and 1, passing squish, clear and complete in that order.
		drain.hanger = Animated("hanger", _s, -4, 0, ("remove", 0.3f, "OnAnimationComplete", "squish"), ("remove", 0.6f, "OnAnimationComplete", "clear"), ("remove", 1, "OnAnimationComplete", "complete"));
		// The hanger starts hidden; placing the hanger item is what shows it, as J41 checks.
		drain.hanger.gameObject.SetActive(false);
		drain.sfxHangerWiggle = Sound("sfx_wiggle", _s);
		drain.sfxDrainClear = Sound("sfx_clear", _s);
	}

	[Fact]
	public void J41_DrainHangerWiggledUpDownDownLeftClearsTheShower()
	{
		// The bathroom is registered because the drain puzzle ends in that scene, which the last
		// wait looks for.
		Scenes.Level("c2a1_bathroom", 17.8f, null);
		Enter(1, "c2a1_bathtub", Drain);
		// The first drain tap moves the strainer aside, saved as 1, with its animator in the open
		// state; only then can the hanger go in.
		Tap("drain");
		Assert.Equal(1, Save("bathroom_tub_siv_moved"));
		Assert.True(Get("strainer").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("open"));
		Give("item_c2a1_hanger");
		Select("item_c2a1_hanger");
		Tap("drain");
		Assert.True(Used("item_c2a1_hanger") && Get("hanger").activeSelf && Get("up").activeSelf);
		// Up, down, down, left clears the drain, after which the left arrow is hidden.
		Tap("up", "down", "down", "left");
		Assert.True(Done("event_puzzle_shower_unblocked"));
		Assert.False(Get("left").activeSelf);
		Until(() => Level.m_currentScene == "c2a1_bathroom", 4);
		Assert.Equal(1, Shots("sfx_squish_drain"));
	}

	static void Pan(Transform _s)
	{
		PuzzleC2A1Pan pan = Build.Add<PuzzleC2A1Pan>("pan_puzzle", _s);
		// The puzzle's own animator has a cook clip of length 2 calling OnAnimationComplete, which
		// is why the pancakes are waited for within 2 after the plate tap.
		Build.Animator(pan.gameObject, ("cook", 2, "OnAnimationComplete", null));
		pan.panClick = Button("pan", _s, -2, 0);
		pan.plateClick = Button("plate", _s, 2, 0);
		pan.stoveKnob = Button("knob", _s, -2, -3);
		pan.pancakes = Off("pancakes", _s, 2, 0);
		pan.element = Off("element", _s, -2, -1);
		pan.panSprites = Sprites(2);
	}

	[Fact]
	public void J42_PancakePanCooksTheMixOnTheStove()
	{
		Enter(1, "c2a1_stove", Pan);
		Give("item_c2a1_pancakemix");
		Select("item_c2a1_pancakemix");
		Tap("pan");
		Assert.True(Used("item_c2a1_pancakemix"));
		Assert.Equal("s1", Get("pan").GetComponent<SpriteRenderer>().sprite.name);
		Tap("knob");
		// The knob, once turned, reads 330 degrees about z, compared to two decimal places.
		Assert.Equal(330, Get("knob").transform.eulerAngles.z, 2);
		Assert.True(Get("element").activeSelf && Done("event_puzzle_c2a1_mixcooked"));
		// The first plate tap gives nothing yet; once the cook clip has run, the pancakes show and
		// the pan is back to s0.
		Tap("plate");
		Assert.False(Has("item_c2a1_pancakes"));
		Until(() => Get("pancakes").activeSelf, 2);
		Assert.Equal("s0", Get("pan").GetComponent<SpriteRenderer>().sprite.name);
		// Only this second plate tap takes the pancakes, and the plate then hides.
		Tap("plate");
		Assert.True(Has("item_c2a1_pancakes"));
		Assert.False(Get("plate").activeSelf);
	}

	// ---- J43 lounge window, hooded-man focus, kitchen items ----

	static void Window(Transform _s)
	{
		PuzzleC2A1LoungeWindow window = Build.Add<PuzzleC2A1LoungeWindow>("window", _s);
		window.hoodedMen = new[] { Off("man0", _s), Off("man1", _s), Off("man2", _s) };
		// The three men and three events pair up by index; each visit to the window completes the
		// next event and shows that man.
		window.events = new[] { "event_puzzle_hooded0", "event_puzzle_hooded1", "event_puzzle_hooded2" };
	}

	static void Kitchen(GameScene _s)
	{
		// Takes a GameScene rather than a Transform because it is passed straight to Scenes.Level,
		// not through Enter; all six parts start hidden and are shown from model state.
		PuzzleC2A1KitchenItems items = Build.Add<PuzzleC2A1KitchenItems>("kitchen_items", _s.transform);
		string[] names = { "bowl", "cup_m", "cup_s", "recipe", "plate", "pancakes" };
		GameObject[] objects = names.Select(n => Off(n, _s.transform)).ToArray();
		(items.bowl, items.measuringCupM, items.measuringCupS, items.recipe, items.plate, items.pancakes) = (objects[0], objects[1], objects[2], objects[3], objects[4], objects[5]);
	}

	[Fact]
	public void J43_LoungeWindowHoodedMenFocusAndKitchenItemsByState()
	{
		Scenes.Level("c2a1_hallway", 30, s => Build.Add<PuzzleHoodedManFocus>("focus", s.transform).hoodedMan = Build.Obj("hooded_man", s.transform, 9));
		Scenes.Level("cinematic_hoodedman", 17.8f, null);
		Scenes.Level("c2a1_kitchen", 17.8f, Kitchen);

		// each visit to the window shows the next hooded man, who fades away
		Enter(1, "c2a1_lounge_window", Window);
		Assert.True(Done("event_puzzle_hooded0") && Get("man0").activeSelf);
		// Three seconds in, the fade sound has played once; after 1.1 more the first man's alpha
		// is 0.
		Seconds(3);
		Assert.Equal(1, Shots("sfx_hooded_man_fade"));
		Seconds(1.1f);
		Assert.Equal(0, Get("man0").GetComponent<SpriteRenderer>().color.a);
		// A second visit completes event 1, shows man1 and keeps man0 hidden; event 2 is still
		// open.
		Visit("c2a1_lounge_window");
		Assert.True(Done("event_puzzle_hooded1") && Get("man1").activeSelf && !Get("man0").activeSelf);
		Assert.False(Done("event_puzzle_hooded2"));

		// scrolling the hallway brings the hooded man in view: the camera is taken to him, then his cinematic plays
		Level level = Visit("c2a1_hallway");
		Frames(10);
		Assert.True(level.GetCameraTransform().position.x < 1);
		Host.mouseHeld = true;
		for (int i = 0; i < 30; i++)
		{
			// Thirty held frames move the pointer 20 pixels a frame, from 900 to 320 across at a
			// height of 360.
			Host.mousePosition = new Vector3(900 - i * 20, 360, 0);
			Host.Frame();
		}
		Host.mouseHeld = false;
		// The camera ends past x 8.9, next to the hooded man at 9, before the switch to the
		// cinematic scene.
		Until(() => level.GetCameraTransform().position.x > 8.9f);
		Until(() => Level.m_currentScene == "cinematic_hoodedman");

		// the kitchen shows what the player placed, and the pancakes once the mix is cooked
		Give("item_c2a1_measuringcup_m", "item_c2a1_recipe", "item_c2a1_pancakemix");
		Model.Instance.UseInventoryItem("item_c2a1_measuringcup_m");
		Model.Instance.UseInventoryItem("item_c2a1_recipe");
		Model.Instance.EventComplete("event_puzzle_c2a1_mixcooked");
		Visit("c2a1_kitchen");
		// Expected flags are in the same order as the names: only cup_m, recipe and pancakes show.
		Assert.Equal(new[] { false, true, false, true, false, true }, new[] { "bowl", "cup_m", "cup_s", "recipe", "plate", "pancakes" }.Select(n => Get(n).activeSelf));
	}

	// ---- J44 safe dials ----

	static void Safe(Transform _s)
	{
		PuzzleC2A2Safe safe = Build.Add<PuzzleC2A2Safe>("safe", _s);
		// Three dials at x -3, 0 and 3, each a 2 by 2 clickable with a dial component.
		safe.dials = new[] { -3, 0, 3 }.Select((x, i) => Button("dial" + i, _s, x, 0, 2, 2).gameObject.AddComponent<PuzzleC2A2SafeDial>()).ToArray();
		foreach (PuzzleC2A2SafeDial dial in safe.dials)
		{
			(dial.dials, dial.oppositeDials) = (new PuzzleC2A2SafeDial[0], new PuzzleC2A2SafeDial[0]);
		}
		// Dial 0 carries dial 1 with it and dial 1 turns dial 2 the other way; every other link
		// list is an empty array, not null.
		safe.dials[0].dials = new[] { safe.dials[1] };
		safe.dials[1].oppositeDials = new[] { safe.dials[2] };
		(safe.dials[0].requiredRotation, safe.dials[1].requiredRotation, safe.dials[2].requiredRotation) = (45, 90, 330);
		// The third dial starts hidden until the dial item is placed.
		safe.dials[2].gameObject.SetActive(false);
		safe.openSafe = Off("safe_open", _s);
	}

	/// <summary>Drags the mouse counter-clockwise around a dial by _degrees, from its top, and releases.</summary>
	static void Turn(string _dial, float _degrees)
	{
		Vector3 centre = Get(_dial).transform.position;
		Host.mouseHeld = true;
		for (int i = 0; i <= 10; i++)
		{
			// The pointer starts at the dial's top, 0.8 units out, and moves through 11 angles to
			// 90 + _degrees: for 50 that is 90, 95 and so on up to 140.
			float angle = (90 + _degrees * i / 10) * Mathf.Deg2Rad;
			Host.mousePosition = ScreenOf(centre + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * 0.8f);
			Host.Frame();
		}
		Host.mouseHeld = false;
		// One frame after release lets the dial register the drag's end.
		Host.Frame();
	}

	static float[] Angles() { return new[] { "dial0", "dial1", "dial2" }.Select(d => Get(d).transform.eulerAngles.z).ToArray(); }

	[Fact]
	public void J44_SafeDialsTurnLinkedAndOppositeDialsThenTheSafeOpens()
	{
		Enter(2, "c2a2_safe", Safe);
		Give("item_c2a2_dial");
		Select("item_c2a2_dial");
		Empty();
		Assert.True(Used("item_c2a2_dial") && Get("dial2").activeSelf);
		// A 50 drag leaves dial 0 at 45 and turns dial 1 to 45 with it.
		Turn("dial0", 50);
		Assert.Equal(new[] { 45f, 45f, 0f }, Angles());
		// A 40 drag on dial 1 brings it to 90 and turns dial 2 the other way to 315.
		Turn("dial1", 40);
		Assert.Equal(new[] { 45f, 90f, 315f }, Angles());
		Assert.False(Done("event_puzzle_c2a2_safe"));
		// A 20 turn of dial 2 completes the safe event, but the open safe shows only after a
		// further click, which also hides the dials.
		Turn("dial2", 20);
		Assert.True(Done("event_puzzle_c2a2_safe"));
		Assert.False(Get("safe_open").activeSelf);
		Empty();
		Assert.True(Done("event_puzzle_c2a2_safe_open") && Get("safe_open").activeSelf && !Get("dial0").activeSelf);
	}

	// ---- J45 sundial, J46 window maze, J47 backyard bulbs ----

	static void Sundial(Transform _s)
	{
		PuzzleC2A2Sundial sundial = Build.Add<PuzzleC2A2Sundial>("sundial", _s);
		sundial.shadows = new[] { Off("shadow0", _s), Off("shadow1", _s), Off("shadow2", _s) };
		sundial.gnomon = Off("gnomon", _s);
	}

	[Fact]
	public void J45_SundialGnomonCastsTheShadowsOfTheLitBulbs()
	{
		// backyard_light_on_2 is saved as 1 before the sundial loads, the state that decides which
		// shadows appear.
		Enter(2, "c2a2_sundial", Sundial, () => Model.Instance.SetSaveInt("backyard_light_on_2", 1));
		Give("item_c2a2_gnomon");
		// A gnomon that is held but not selected does nothing on a click.
		Empty();
		Assert.False(Get("gnomon").activeSelf);
		Select("item_c2a2_gnomon");
		Empty();
		Assert.True(Used("item_c2a2_gnomon") && Get("gnomon").activeSelf);
		// With backyard_light_on_2 set and no other light saved, shadows 0 and 2 show and shadow 1
		// does not.
		Assert.Equal(new[] { true, false, true }, new[] { "shadow0", "shadow1", "shadow2" }.Select(n => Get(n).activeSelf));
	}

	static void Maze(Transform _s)
	{
		PuzzleC2A2WindowMaze maze = Build.Add<PuzzleC2A2WindowMaze>("maze", _s);
		// The key is a 2D rigid body with a 0.3 circle at x -4, the exit a trigger at x 3, and the
		// sill and post are solid boxes at 0, -0.5 and -4, 1.
		maze.key = Build.Add<Rigidbody2D>("key", _s, -4, 0);
		maze.key.gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
		maze.key.gameObject.AddComponent<PuzzleC2A2Key>();
		maze.exit = Build.Add<CircleCollider2D>("exit", _s, 3, 0);
		maze.exit.isTrigger = true;
		Build.Add<BoxCollider2D>("sill", _s, 0, -0.5f).size = new Vector2(2, 0.5f);
		Build.Add<BoxCollider2D>("post", _s, -4, 1).size = new Vector2(1, 0.5f);
	}

	/// <summary>Holds the mouse _lead ahead of the key (the magnet pulls it) for _frames, then releases.</summary>
	static void Pull(Vector3 _lead, int _frames)
	{
		Transform key = Get("key").transform;
		Host.mouseHeld = true;
		for (int i = 0; i < _frames; i++)
		{
			// The pointer is placed from the key's current position each frame, so it keeps the
			// same lead as the key moves.
			Host.mousePosition = ScreenOf(key.position + _lead);
			Host.Frame();
		}
		Host.mouseHeld = false;
		Host.Frame();
	}

	[Fact]
	public void J46_WindowMazeMagnetPullsTheKeyOutAndItClinks()
	{
		Level level = Enter(2, "c2a2_window", Maze);
		Give("item_c2a2_magnet");
		// With no magnet selected, clicking the key only plays the window key thought.
		Click(Get("key"));
		Assert.True(level.IsPlayingThought("dialogue_duncan_window_key"));
		Select("item_c2a2_magnet");
		// Sixty frames with the pointer 1.2 ahead along x take the key from -4 toward the exit at
		// 3; it clinks once and the magnet stays held.
		Pull(new Vector3(1.2f, 0), 60);
		Assert.Equal(1, Shots("sfx_key_window"));
		Assert.True(Has("item_c2a2_magnet"));
		// A click on the freed key swaps the magnet for the grandpa key item and hides the key.
		Click(Get("key"));
		Assert.True(Done("event_puzzle_grandpa_key") && Has("item_c2a2_grandpa_key") && !Has("item_c2a2_magnet"));
		Assert.False(Get("key").activeSelf);
	}

	static void Bulbs(Transform _s)
	{
		PuzzleC2A2BackyardLights lights = Build.Add<PuzzleC2A2BackyardLights>("lights", _s);
		(lights.light0, lights.light1) = (Button("light0", _s, -2, 2), Button("light1", _s, 2, 2));
		(lights.spriteLight0, lights.spriteLight1) = (Build.Add<SpriteRenderer>("glow0", _s), Build.Add<SpriteRenderer>("glow1", _s));
	}

	[Fact]
	public void J47_BackyardBulbMovesBetweenTheLamps()
	{
		Enter(2, "c2a2_backyard", Bulbs);
		Give("item_c2a2_bulb");
		// Tapping a lamp with nothing selected leaves its glow off.
		Tap("light1");
		Assert.False(Lit("glow1"));
		Select("item_c2a2_bulb");
		// The bulb in light1 lights glow1 and saves backyard_light_on_2 as 1.
		Tap("light1");
		Assert.True(Lit("glow1") && Used("item_c2a2_bulb") && !Has("item_c2a2_bulb"));
		Assert.Equal(1, Save("backyard_light_on_2"));
		// Tapping the lit lamp takes the bulb back and sets that save to 0.
		Tap("light1");
		Assert.True(Has("item_c2a2_bulb") && !Lit("glow1"));
		Assert.Equal(0, Save("backyard_light_on_2"));
		Select("item_c2a2_bulb");
		// The same bulb in light0 saves under backyard_light_on_1 instead.
		Tap("light0");
		Assert.Equal(1, Save("backyard_light_on_1"));
		Assert.True(Lit("glow0"));
	}

	// ---- J48 bookshelves ----

	static void Books(Transform _s, string _name, float _y, string _event, params string[] _books)
	{
		PuzzleC2A2Books row = Build.Add<PuzzleC2A2Books>(_name, _s, 0, _y);
		row.eventCompleteId = _event;
		// Only the row named bottom is marked as using the pattern.
		row.usesPattern = _name == "bottom";
		// Books sit one unit apart centred on 0: four books give -1.5 to 1.5, seven give -3 to 3;
		// min and max mark the two ends.
		float left = -(_books.Length - 1) * 0.5f;
		row.minPosition = Build.Obj(_name + "_min", _s, left, _y).transform;
		row.maxPosition = Build.Obj(_name + "_max", _s, -left, _y).transform;
		for (int i = 0; i < _books.Length; i++)
		{
			PuzzleC2A2Book book = Build.Clickable<PuzzleC2A2Book>(_books[i], row.transform, left + i, 0, 0.8f, 1.5f);
			book.gameObject.AddComponent<ColliderClick>();
			// Only names starting with t get an index, from the second character, so t2 gives 2;
			// every other book gets -1.
			book.bookIndex = _books[i][0] == 't' ? _books[i][1] - '0' : -1;
			// y gives yellow, r gives red and anything else, t books included, gives green.
			book.bookType = _books[i][0] == 'y' ? PuzzleC2A2Book.PuzzleBookType.YELLOW : _books[i][0] == 'r' ? PuzzleC2A2Book.PuzzleBookType.RED : PuzzleC2A2Book.PuzzleBookType.GREEN;
		}
	}

	static void Bookshelves(Transform _s)
	{
		// The top row starts t1, t0, t2, t3; the bottom row starts y0, g0, y1, r0, r1, g1, y2.
		Books(_s, "top", 2, "event_puzzle_books_top", "t1", "t0", "t2", "t3");
		Books(_s, "bottom", -2, "event_puzzle_books_bottom", "y0", "g0", "y1", "r0", "r1", "g1", "y2");
	}

	/// <summary>
	/// Books are children of their row, not of the scene, so Get cannot reach them.
	/// </summary>
	static Transform Book(string _row, string _book) { return Scene().Find(_row).Find(_book); }

	static void Slide(string _row, string _book, float _dx)
	{
		Vector3 from = Book(_row, _book).position;
		// Drags from the book's position by _dx along x over 10 steps.
		Drag(from, from + new Vector3(_dx, 0), 10);
	}

	[Fact]
	public void J48_BookshelvesTopByIndexBottomByColourKeptInTheSave()
	{
		Enter(2, "c2a2_bookshelves", Bookshelves);
		// Moving t0 one place left swaps it with t1, putting the top row in index order and saving
		// t0 at slot 0 and t1 at slot 1.
		Slide("top", "t0", -1);
		Assert.True(Done("event_puzzle_books_top"));
		Assert.Equal(new[] { 0, 1 }, new[] { "t0", "t1" }.Select(b => Save("bookcase_top_" + b)));
		// r0 one place left gives y0, g0, r0, y1, r1, g1, y2, which is not yet solved.
		Slide("bottom", "r0", -1);
		Assert.False(Done("event_puzzle_books_bottom"));
		// y1 two places left then gives y0, y1, g0, r0, r1, g1, y2, with y1, g0 and r0 saved at
		// slots 1, 2 and 3.
		Slide("bottom", "y1", -2);
		Assert.Equal(new[] { 1, 2, 3 }, new[] { "y1", "g0", "r0" }.Select(b => Save("bookcase_" + b)));
		Assert.True(Done("event_puzzle_books_bottom"));

		// a later visit lays the books out as saved
		Visit("c2a2_bookshelves");
		// Local x is the row's left end plus the saved slot: -1.5 + 0 and 1 on top, -3 + 1, 2 and
		// 3 below.
		Assert.Equal(new[] { -1.5f, -0.5f }, new[] { "t0", "t1" }.Select(b => Book("top", b).localPosition.x));
		Assert.Equal(new[] { -2f, -1f, 0f }, new[] { "y1", "g0", "r0" }.Select(b => Book("bottom", b).localPosition.x));
	}

	// ---- J49 cupboard, J50 grandpa's room, J51 bathroom lights ----

	static void Cupboard(Transform _s)
	{
		PuzzleC2A2Cupboard cupboard = Build.Add<PuzzleC2A2Cupboard>("cupboard", _s);
		cupboard.symbols = new[] { 1, 3, 2 }.Select((correct, i) =>
		{
			// Three symbols whose correct values are 1, 3 and 2, each with four sprites and its
			// own index.
			PuzzleC2A2CupboardSymbol symbol = Button("symbol" + i, _s, -2 + i * 2, 1).gameObject.AddComponent<PuzzleC2A2CupboardSymbol>();
			(symbol.symbols, symbol.correctSymbol, symbol.cupboardSymbolIndex) = (Sprites(4), correct, i);
			return symbol;
		}).ToArray();
		cupboard.door = Button("door", _s, 0, -2.5f, 4, 1.5f);
		cupboard.safeOpen = Off("safe_open", _s);
	}

	[Fact]
	public void J49_CupboardSymbolsUnlockTheDoor()
	{
		Enter(2, "c2a2_cupboard", Cupboard);
		// One step per tap from 0 gives symbols 1, 3 and 1, so the door tap leaves the safe
		// closed.
		Tap("symbol0", "symbol1", "symbol1", "symbol1", "symbol2", "door");
		Assert.False(Get("safe_open").activeSelf);
		Assert.Equal(new[] { 1, 3, 1 }, Enumerable.Range(0, 3).Select(i => Save("puzzle_cupboard_symbol_" + i)));
		// One more tap takes symbol 2 to 2, completing the cupboard with the unlock sound.
		Tap("symbol2");
		Assert.True(Done("event_puzzle_c2a2_cupboard_complete"));
		Assert.Equal(1, Shots("sfx_door_unlocked"));
		// Once complete, a tap on symbol 0 leaves its saved 1 unchanged, and the door tap opens
		// the cupboard.
		Tap("symbol0", "door");
		Assert.Equal(1, Save("puzzle_cupboard_symbol_0"));
		Assert.True(Done("event_puzzle_c2a2_cupboard_complete_open") && Get("safe_open").activeSelf && !Get("door").activeSelf);
	}

	/// <summary>
	/// Part names in the order GrandpasRoom assigns them and the asserts read them.
	/// </summary>
	static readonly string[] s_roomParts = { "top_mixed", "top_solved", "bottom_mixed", "bottom_solved", "bookcase_top" };

	static void GrandpasRoom(Transform _s)
	{
		PuzzleC2A2GrandpasRoom room = Build.Add<PuzzleC2A2GrandpasRoom>("room", _s);
		GameObject[] parts = s_roomParts.Select(n => Off(n, _s)).ToArray();
		(room.booksTopMixed, room.booksTopSolved, room.booksBottomMixed, room.booksBottomSolved, room.bookcaseTop) = (parts[0], parts[1], parts[2], parts[3], parts[4]);
	}

	[Fact]
	public void J50_GrandpasRoomShowsBooksAndBookcaseByState()
	{
		Enter(2, "c2a2_grandpas_room", GrandpasRoom, () => Model.Instance.EventComplete("event_puzzle_books_top"));
		// With only the top row done, the top shows solved and the bottom mixed.
		Assert.Equal(new[] { false, true, true, false, false }, s_roomParts.Select(n => Get(n).activeSelf));
		Model.Instance.EventComplete("event_puzzle_books_bottom");
		Visit("c2a2_grandpas_room");
		Assert.Equal(new[] { false, true, false, true, false }, s_roomParts.Select(n => Get(n).activeSelf));
		Model.Instance.EventComplete("event_puzzle_pegboard_complete");
		Visit("c2a2_grandpas_room");
		Assert.True(Get("bookcase_top").activeSelf);
	}

	static void Lights(Transform _s)
	{
		PuzzleC2A2Lights lights = Build.Add<PuzzleC2A2Lights>("lights", _s);
		// Three lamps at x -3, 0 and 3 start with their renderers off, so Lit tells whether a bulb
		// is in.
		ColliderClick[] bulbs = Enumerable.Range(0, 3).Select(i => Button("light" + i, _s, -3 + i * 3, 3)).ToArray();
		foreach (ColliderClick bulb in bulbs)
		{
			bulb.GetComponent<SpriteRenderer>().enabled = false;
		}
		(lights.light0, lights.light1, lights.light2) = (bulbs[0], bulbs[1], bulbs[2]);
		lights.clues = new[] { Off("clue0", _s), Off("clue1", _s), Off("clue2", _s) };
	}

	[Fact]
	public void J51_BathroomLightShowsTheClueOfItsLamp()
	{
		Enter(2, "c2a2_bathroom", Lights);
		Give("item_c2a2_bulb");
		Select("item_c2a2_bulb");
		// The bulb in lamp 2 lights it, shows clue 2 and saves 2 as bathroom_light_on; taking it
		// out saves -1 and hides the clue.
		Tap("light2");
		Assert.True(Lit("light2") && Get("clue2").activeSelf && Used("item_c2a2_bulb"));
		Assert.Equal(2, Save("bathroom_light_on"));
		Tap("light2");
		Assert.True(Has("item_c2a2_bulb") && !Get("clue2").activeSelf);
		Assert.Equal(-1, Save("bathroom_light_on"));
		Select("item_c2a2_bulb");
		Tap("light0");
		Assert.True(Get("clue0").activeSelf && !Get("clue1").activeSelf);
		// A new visit shows lamp 0 lit with its clue again, from the saved value.
		Visit("c2a2_bathroom");
		Assert.True(Get("clue0").activeSelf && Lit("light0"));
	}

	// ---- J52 pegboard ----

	static void Pegboard(Transform _s)
	{
		PuzzleC2A2Pegboard board = Build.Add<PuzzleC2A2Pegboard>("pegboard", _s);
		// The board's open clip lasts 1 and calls OnPegboardOpened, covered by the one-second wait
		// before the click.
		Build.Animator(board.gameObject, ("open", 1, "OnPegboardOpened", null));
		board.pegBoard = Enumerable.Range(0, 4).Select(i =>
		{
			// Four holes, each with a hidden peg child; holes 0, 2 and 3 are the required ones.
			PuzzleC2A2Peg hole = Button("hole" + i, _s, -3 + i * 2, 0).gameObject.AddComponent<PuzzleC2A2Peg>();
			hole.pegIndex = i;
			Off("peg", hole.transform);
			return hole;
		}).ToArray();
		board.requiredPegIndexes = new[] { 0, 2, 3 };
	}

	[Fact]
	public void J52_PegboardOpensTheBookcaseToTheUrnCinematic()
	{
		Scenes.Level("cinematic_urn", 17.8f, null);
		Enter(2, "c2a2_pegboard", Pegboard, () => { Model.Instance.EventComplete("event_puzzle_books_top"); Model.Instance.EventComplete("event_puzzle_books_bottom"); });
		Give("item_c2a2_peg_0", "item_c2a2_peg_1", "item_c2a2_peg_2");
		Select("item_c2a2_peg_0");
		Tap("hole1");
		// A peg placed in hole 1 is saved by item id under c2a2_grandpa_peg_1.
		Assert.Equal("item_c2a2_peg_0", Model.Instance.GetSaveString("c2a2_grandpa_peg_1"));
		Tap("hole1");
		// Tapping the filled hole returns the peg, clears the save to an empty string and hides
		// the hole's peg child.
		Assert.Equal("", Model.Instance.GetSaveString("c2a2_grandpa_peg_1"));
		Assert.True(Has("item_c2a2_peg_0") && !Get("hole1").transform.GetChild(0).gameObject.activeSelf);
		// Pegs 0, 1 and 2 go into holes 0, 2 and 3, the required set, which completes the board
		// and sets the animator's open flag.
		foreach ((string peg, string hole) in new[] { ("0", "hole0"), ("1", "hole2"), ("2", "hole3") })
		{
			Select("item_c2a2_peg_" + peg);
			Tap(hole);
		}
		Assert.True(Done("event_puzzle_pegboard_complete"));
		Assert.True(Get("pegboard").GetComponent<Animator>().GetBool("open"));
		Seconds(1);
		// After the open clip, a click completes the bookcase event and leads to the urn
		// cinematic.
		Empty();
		Assert.True(Done("event_puzzle_c2a2_bookcase"));
		Until(() => Level.m_currentScene == "cinematic_urn");
	}

	// ---- J53 grandpa's lock, J54 lounge door ----

	static GameObject Part(string _name, Transform _parent, float _x, float _y, bool _collider = false)
	{
		// With _collider the part is a clickable button, otherwise a plain sprite; either way it
		// ends active, unlike Off.
		GameObject go = _collider ? Button(_name, _parent, _x, _y).gameObject : Off(_name, _parent, _x, _y);
		go.SetActive(true);
		return go;
	}

	static void GrandpaLock(Transform _s)
	{
		PuzzleGrandpaLock lockPuzzle = Build.Add<PuzzleGrandpaLock>("lock", _s);
		// Four 0.6 square screws at the corners, at x ±3 and y ±2, named screw0 to screw3 in that
		// order.
		lockPuzzle.screws = new[] { (-3, 2), (3, 2), (-3, -2), (3, -2) }.Select((p, i) => Button("screw" + i, _s, p.Item1, p.Item2, 0.6f, 0.6f)).ToArray();
		lockPuzzle.keypadSprite = Part("keypad_sprite", _s, 0, 0);
		lockPuzzle.keypadCollider = Button("keypad_cover", _s, 0, 0, 3, 3).gameObject;
		lockPuzzle.keypadOpen = Button("keypad_open", _s, 0, -3.5f, 4, 1).gameObject;
		lockPuzzle.padLight = Build.Animator(Part("pad_light", _s, 0, 2.5f)).gameObject;
		lockPuzzle.wireLight = Part("wire_light", _s, 1, 2.5f);
		lockPuzzle.wires = Enumerable.Range(0, 3).Select(i =>
		{
			PuzzleGrandpaLockWire wire = Button("wire" + i, _s, -1.5f + i * 1.5f, 0).gameObject.AddComponent<PuzzleGrandpaLockWire>();
			(wire.wire, wire.wireHooked, wire.wires) = (Part("loose", wire.transform, 0, 0), Part("hooked", wire.transform, 0, 0), new PuzzleGrandpaLockWire[0]);
			return wire;
		}).ToArray();
		// Wire 0 links to wire 1, so hooking wire 0 hooks wire 1 as well.
		lockPuzzle.wires[0].wires = new[] { lockPuzzle.wires[1] };

		PuzzleGrandpaLockKeypad keypad = Build.Add<PuzzleGrandpaLockKeypad>("keypad", _s);
		keypad.lockLight = Build.Animator(Part("lock_light", keypad.transform, 0, 2));
		// Ten keys in a grid three wide: x = -1 + k % 3 and y = 1.2 - (k / 3) * 0.8 with integer
		// division, so key7 sits at 0, -0.4 and key9 at -1, -1.2.
		keypad.buttons = Enumerable.Range(0, 10).Select(k => Button("key" + k, _s, -1 + k % 3, 1.2f - k / 3 * 0.8f, 0.8f, 0.6f).gameObject.AddComponent<PuzzleGrandpaLockButton>()).ToList();
		// The number is read from the name after its three-letter prefix, so key7 gives 7; the
		// return key gets none.
		keypad.buttons.ForEach(b => b.keyNumber = int.Parse(b.name.Substring(3)));
		keypad.returnButton = Button("key_return", _s, 1, -1.2f, 0.8f, 0.6f).gameObject.AddComponent<PuzzleGrandpaLockButton>();
		lockPuzzle.keypad = keypad;
	}

	[Fact]
	public void J53_GrandpasLockScrewsWiresScrewsThenCode713()
	{
		Scenes.Level("c2a3_grandpas", 17.8f, null);
		Level level = Enter(3, "c2a3_grandpa_lock", GrandpaLock);
		Give("item_c2a3_screwdriver", "item_c2a3_wires");
		Tap("keypad_cover");
		Assert.True(level.IsPlayingThought("dialogue_duncan_c2a3_no_response"));
		// the wires wait until the screws are out
		Select("item_c2a3_wires");
		Tap("keypad_cover");
		Assert.False(Used("item_c2a3_wires") || Get("keypad_open").activeSelf);

		// the screwdriver takes the four screws out, which opens the keypad
		Select("item_c2a3_screwdriver");
		Tap("screw0", "screw1", "screw2", "screw3");
		// Each removed screw joins the inventory as its own item after the wires.
		Assert.Equal(new[] { "item_c2a3_wires", "item_c2a3_screw_0", "item_c2a3_screw_1", "item_c2a3_screw_2", "item_c2a3_screw_3" }, Model.Instance.GetInventory());
		Assert.True(Used("item_c2a3_screwdriver") && Get("keypad_open").activeSelf && !Get("keypad_cover").activeSelf);
		// The save for a removed screw holds an empty string.
		Assert.Equal("", Model.Instance.GetSaveString("keypad_screw_2"));

		// the wires go in and are hooked: the first one hooks its neighbour too
		Select("item_c2a3_wires");
		// Hooking wire0 also hooks wire1; wire2 alone then completes the wires and shows the wire
		// light.
		Tap("keypad_open", "wire0");
		Assert.True(Used("item_c2a3_wires") && Get("wire1").transform.Find("hooked").gameObject.activeSelf);
		Assert.False(Done("event_puzzle_c2a3_wires"));
		Tap("wire2");
		Assert.True(Done("event_puzzle_c2a3_wires") && Get("wire_light").activeSelf);

		// closed again, the screws go back in, then the keypad takes its code
		Tap("keypad_open");
		for (int i = 0; i < 4; i++)
		{
			Select("item_c2a3_screw_" + i);
			Tap("screw" + i);
		}
		Assert.Empty(Model.Instance.GetInventory());
		Assert.Equal("item_c2a3_screw_3", Model.Instance.GetSaveString("keypad_screw_3"));
		Assert.True(Get("keypad").activeSelf);
		// 2 then return plays the fail sound once.
		Tap("key2", "key_return");
		Assert.Equal(1, Shots("sfx_keypad_fail"));
		// 7, 1, 3 then return opens the lock and clears the lock light's locked flag.
		Tap("key7", "key1", "key3", "key_return");
		Assert.True(Done("event_puzzle_c2a3_lock_open"));
		Assert.False(Get("keypad").transform.Find("lock_light").GetComponent<Animator>().GetBool("locked"));
		Until(() => Level.m_currentScene == "c2a3_grandpas", 2);
	}

	[Fact]
	public void J54_LoungeDoorNeedNotBeOpened()
	{
		Level level = Enter(3, "c2a3_lounge", s =>
		{
			PuzzleC2A3LoungeDoor door = Build.Add<PuzzleC2A3LoungeDoor>("door", s);
			(door.doorOpen, door.doorClosed) = (Part("door_open", s, 0, 0), Button("door_closed", s, 0, 0, 2, 4).gameObject);
		});
		// The open door starts hidden though Part made it active; tapping the closed door only
		// plays the no-need thought.
		Assert.False(Get("door_open").activeSelf);
		Tap("door_closed");
		Assert.True(level.IsPlayingThought("dialogue_no_need"));
	}

	[Fact]
	public void Chapter2_WrongWiggleResetsSlowKeyIsSilentStoveFirstCooksAtOnce()
	{
		// The stove and window scenes are registered with the J42 and J46 builders, so this one
		// act can visit all three scenes.
		Scenes.Level("c2a1_stove", 17.8f, s => Pan(s.transform));
		Scenes.Level("c2a1_window", 17.8f, s => Maze(s.transform));
		Enter(1, "c2a1_bathtub", Drain);
		Give("item_c2a1_hanger", "item_c2a2_magnet", "item_c2a1_pancakemix");

		// a wrong wiggle greys the arrows for a second, then the sequence starts again
		Tap("drain");
		Select("item_c2a1_hanger");
		// Up, up, down, left differs from the right sequence at the second tap, so the left
		// arrow's click turns off and the drain stays blocked.
		Tap("drain", "up", "up", "down", "left");
		Assert.False(Get("left").GetComponent<ColliderClick>().enabled || Done("event_puzzle_shower_unblocked"));
		// After 0.6 the arrows take clicks again, and the right sequence from its start clears the
		// drain.
		Seconds(0.6f);
		Assert.True(Get("left").GetComponent<ColliderClick>().enabled);
		Tap("up", "down", "down", "left");
		Assert.True(Done("event_puzzle_shower_unblocked"));

		// the key pulled slowly against the frame makes no sound
		Visit("c2a1_window");
		Select("item_c2a2_magnet");
		// Thirty frames with the pointer 0.3 above the key lift it above y 0.5 with no clink
		// sound.
		Pull(new Vector3(0, 0.3f), 30);
		Assert.True(Get("key").transform.position.y > 0.5f);
		Assert.Equal(0, Shots("sfx_key_window"));

		// with the stove already on, the mix cooks as soon as it is in the pan
		Visit("c2a1_stove");
		// With the knob turned first, the cooked event completes on the same pan tap that puts the
		// mix in.
		Tap("knob");
		Select("item_c2a1_pancakemix");
		Tap("pan");
		Assert.True(Done("event_puzzle_c2a1_mixcooked"));
	}
}
