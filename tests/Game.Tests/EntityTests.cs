/*
 * Tests the data-driven entity system against the game's own data plus test entities.
 * EntityDataTest copies Resources to a temporary folder and splices entities into its
 * entities.json; each entity is built from compact strings by Entity, State and On. It then points
 * the host at the copy, so Probe objects in a scene run the test's conditions and actions.
 * UseEntities must run before PlayScene, whose StartAct calls Model.Load. The tests click entities
 * and scene components and check counts, events and inventory in the Model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Plays on the game's data with the test's own entities added: a copy of Resources whose entities.json holds them too
public abstract class EntityDataTest : GameTest, IDisposable
{
	/// <summary>
	/// Captured once, when the class is first used, so Dispose can restore the host's own Resources
	/// path after UseEntities has redirected it.
	/// </summary>
	static readonly string s_resources = Host.resourcesPath;
	/// <summary>
	/// A distinct folder per test instance, so copies from different tests never share files.
	/// </summary>
	readonly string m_copy = Path.Combine(Path.GetTempPath(), "ratchet_res_" + Guid.NewGuid().ToString("N"));

	protected void UseEntities(params string[] _entities)
	{
		// Copies every file and keeps its relative path. The overwrite flag means a second call
		// rewrites entities.json from the original, so entities from an earlier call do not pile
		// up.
		foreach (string file in Directory.GetFiles(s_resources, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(m_copy, Path.GetRelativePath(s_resources, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to, true);
		}
		string path = Path.Combine(m_copy, "entities.json");
		string json = File.ReadAllText(path);
		// Inserts the entities right after the first '[' and adds a trailing comma before the
		// game's existing entries. The single quotes used by the builders become double quotes
		// here, so no data value may contain an apostrophe.
		File.WriteAllText(path, json.Insert(json.IndexOf('[') + 1, string.Join(",", _entities).Replace('\'', '"') + ","));
		Host.resourcesPath = m_copy;
	}

	// "NAME data count, NAME data, ..." as the data's condition or action objects, NAME given its prefix
	static string Items(string _prefix, string _items)
	{
		// Each comma-separated item splits on spaces into name, data and count, with data
		// defaulting to "" and count to 0. For example, "COUNT_MET crate_ready 1" with prefix
		// CONDITION_ gives {'id':'CONDITION_COUNT_MET','data':'crate_ready','count':1}. An empty
		// string yields no items.
		return string.Join(",", _items.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(i => i.Split(' ')).Select(p =>
			"{'id':'" + _prefix + p[0] + "','data':'" + (p.Length > 1 ? p[1] : "") + "','count':" + (p.Length > 2 ? p[2] : "0") + "}"));
	}

	protected static string On(string _event, string _entity, string _conditions, string _actions)
	{
		return "{'id':'EVENT_" + _event + "','entity':'" + _entity + "','conditions':[" + Items("CONDITION_", _conditions) + "],'actions':[" + Items("ACTION_", _actions) + "]}";
	}

	protected static string State(string _id, string _start, params string[] _events)
	{
		// The _start actions form a single start group with no conditions; every state is
		// mouse-enabled.
		return "{'id':'" + _id + "','mouseEnabled':true,'start_actions':[{'conditions':[],'actions':[" + Items("ACTION_", _start) + "]}],'events':[" + string.Join(",", _events) + "]}";
	}

	protected static string Entity(string _id, params string[] _states)
	{
		return "{'id':'" + _id + "','states':[" + string.Join(",", _states) + "]}";
	}

	protected static Entity Probe(string _id, GameScene _scene, float _x, float _y)
	{
		// Setting uniqueIdentifier to the same id binds this scene object to the entity of that id
		// in the data.
		Entity entity = Build.Clickable<Entity>(_id, _scene.transform, _x, _y);
		entity.uniqueIdentifier = _id;
		return entity;
	}

	/// <summary>
	/// Explicit so a disposal through IDisposable runs this override. It restores the path, then
	/// runs the base cleanup. The copy is deleted only if it exists, because a test may never call
	/// UseEntities.
	/// </summary>
	void IDisposable.Dispose()
	{
		Host.resourcesPath = s_resources;
		Dispose();
		if (Directory.Exists(m_copy))
		{
			Directory.Delete(m_copy, true);
		}
	}
}

public class EntityTests : EntityDataTest
{
	[Fact]
	public void J15_ClicksRunTheDataActionsAndASavedStateOutlivesTheScene()
	{
		// The crate starts disabled. Ringing the bell enables it and raises crate_ready to 1,
		// which meets the click condition. The click then spawns the clue, hides the sprite,
		// triggers the animation and switches to the open state, whose click shows and removes the
		// crate.
		UseEntities(Entity("crate",
			State("closed", "DISABLE_ENTITY", On("CLICK", "crate", "COUNT_MET crate_ready 1", "PREFAB test_clue, HIDE, ANIMATION open, CHANGE_STATE open"),
				On("EVENT_COMPLETE", "event_bell_rung", "", "ENABLE_ENTITY, INCREASE_COUNT crate_ready")),
			State("open", "REMOVE_ENTITY", On("CLICK", "crate", "", "SHOW, REMOVE_ENTITY"))));
		// Lets the PREFAB test_clue action find something to spawn, here a CluePopup.
		Host.RegisterPrefab("prefabs/test_clue", () => Build.Add<CluePopup>("test_clue").gameObject);
		Entity bell = null, crate = null;
		Level level = PlayScene(1, 1, "c1a1_test", scene =>
		{
			// c1a1_doorbell is not among the test entities, so its sound and event come from the
			// game's own entities.json.
			bell = Probe("c1a1_doorbell", scene, 3, 1);
			crate = Probe("crate", scene, -3, -2);
			// Gives the ANIMATION open action an Animator to set its trigger on.
			Build.Animator(crate.gameObject);
		});
		List<AudioClip> sounds = SoundManager.Instance.GetComponent<AudioSource>().oneShots;

		// The crate is still disabled and crate_ready is 0, so this click changes nothing.
		Click(crate.gameObject);
		Assert.Equal(0, Model.Instance.GetCount("crate_ready"));
		Click(bell.gameObject);
		Assert.Equal("sfx_doorbell", sounds.Single().name);
		Assert.True(Model.Instance.IsEventComplete(Events.EVENT_ID_C1A1_BELL_RUNG));
		Assert.Equal(1, Model.Instance.GetCount("crate_ready"));
		Click(bell.gameObject);
		// A second ring plays no sound, so the bell's click runs only once.
		Assert.Single(sounds);

		Click(crate.gameObject);
		Assert.NotNull(UnityEngine.Object.FindAnyObjectByType<CluePopup>());
		Assert.False(crate.GetComponent<SpriteRenderer>().enabled);
		Assert.True(crate.GetComponent<Animator>().GetTrigger("open"));
		Click(crate.gameObject);
		Assert.True(crate.GetComponent<SpriteRenderer>().enabled);
		Assert.False(crate.gameObject.activeSelf);

		// the bell saves its state, the crate does not
		level.TransitionToScene("c1a1_test");
		Frames(2);
		Click(bell.gameObject);
		Assert.Single(sounds);
		// The crate comes back active after the transition, while the bell still does not ring.
		Assert.True(crate.gameObject.activeSelf);
	}

	[Fact]
	public void J15_Rules_EveryConditionTypeAndTheFirstHandlingBehaviourStopsTheRest()
	{
		(string condition, bool met)[] cases =
		{
			("NOT_PLAYING_THOUGHT dialogue_duncan_window_key", false), ("ITEM item_c1a2_axe", true), ("NOT_ITEM item_c1a2_axe", false),
			("HAS_ITEM item_c1a2_axe", true), ("ITEM_MISSING item_c1a2_axe", false), ("ITEM_AVAILABLE item_c1a2_wood", true),
			("ITEM_NOT_AVAILABLE item_c1a2_key", true), ("ITEM_USED item_c1a2_axe", false), ("COUNT_MET count_test 2", true),
			("EVENT_COMPLETE event_test", true), ("EVENT_INCOMPLETE event_test", false), ("NO_SPEECH", true),
		};
		// Each case gets its own entity whose click raises count met{i} only when the condition
		// holds. The entity "first" has three click handlers. Its first handler needs an event
		// that never completes, so the second handles the click and the third is never reached.
		UseEntities(cases.Select((c, i) => Entity("c" + i, State("s", "", On("CLICK", "c" + i, c.condition, "INCREASE_COUNT met" + i))))
			.Append(Entity("first", State("s", "", On("CLICK", "first", "EVENT_COMPLETE nope", "INCREASE_COUNT a"), On("CLICK", "first", "", "INCREASE_COUNT b"), On("CLICK", "first", "", "INCREASE_COUNT c")))).ToArray());
		List<Entity> probes = new List<Entity>();
		Level level = PlayScene(1, 1, "c1a1_test", scene =>
		{
			// Twelve probes sit in a row from x = -7 in steps of 1.2, the last at 6.2; "first"
			// sits alone below them.
			probes = cases.Select((c, i) => Probe("c" + i, scene, -7.0f + i * 1.2f, 2)).Append(Probe("first", scene, 0, -2)).ToList();
		});
		Model model = Model.Instance;
		model.AddInventoryItem("item_c1a2_axe");
		model.AddInventoryItem("item_c1a2_key");
		// The key is selected and used, and the axe is left selected. Together with two counts and
		// a completed event, this gives each case the expectation in its table.
		model.SetInventoryItemSelected("item_c1a2_key");
		model.UseSelectedInventoryItem();
		model.SetInventoryItemSelected("item_c1a2_axe");
		model.IncreaseCountData("count_test");
		model.IncreaseCountData("count_test");
		model.EventComplete("event_test");
		level.PlayThoughtSpeech("dialogue_duncan_window_key");

		probes.ForEach(p => Click(p.gameObject));
		Assert.Equal(cases.Select(c => c.met ? 1 : 0), cases.Select((c, i) => model.GetCount("met" + i)));
		Assert.Equal(new[] { 0, 1, 0 }, new[] { "a", "b", "c" }.Select(model.GetCount));
	}

	[Fact]
	public void J15_Rules_AnUnknownEventConditionOrActionNameFailsOnLoad()
	{
		// Tries an unknown event, an unknown condition and an unknown action in turn; each run of
		// UseEntities replaces the previous bad entity.
		foreach (string bad in new[] { On("TAP", "x", "", ""), On("CLICK", "x", "SUNNY", ""), On("CLICK", "x", "", "FLY") })
		{
			UseEntities(Entity("x", State("s", "", bad)));
			Assert.Throws<ArgumentException>(() => Model.Instance.Load());
		}
	}

	[Fact]
	public void J14_ItemsPickedShowInTheInventorySelectAndAreUsedOnAnEntity()
	{
		// The lock consumes the hammer only while the hammer is the selected item. The entity
		// "under" counts the clicks that reach it.
		UseEntities(Entity("lock", State("s", "", On("CLICK", "lock", "ITEM item_c1a2_hammer", "CONSUME_ITEM"))),
			Entity("under", State("s", "", On("CLICK", "under", "", "INCREASE_COUNT under"))));
		Item hammer = null;
		Entity suitcases = null, lockEntity = null, under = null;
		Level level = PlayScene(1, 1, "c1a1_test", scene =>
		{
			hammer = Build.Clickable<Item>("hammer", scene.transform, -5, 0);
			hammer.identifier = "item_c1a2_hammer";
			// The pickup clip ends at 0.5 s and calls OnAnimationComplete, so the 0.6 s wait lets
			// the pickup finish.
			Build.Animator(hammer.gameObject, ("pickup", 0.5f, "OnAnimationComplete", null));
			suitcases = Probe("c1a1_suitcases", scene, -2, 0);
			lockEntity = Probe("lock", scene, 1, 0);
			under = Probe("under", scene, 4, 2);
		});
		List<InventoryItemButton> buttons = level.m_inventory.m_inventoryButtons;
		Click(hammer.gameObject);
		// c1a1_suitcases comes from the game data and adds both suitcases after the hammer.
		Click(suitcases.gameObject);
		Seconds(0.6f);
		Assert.False(hammer.gameObject.activeSelf);
		Assert.Equal(new[] { "item_c1a2_hammer", "item_suitcase_luke", "item_suitcase_sam", "" }, buttons.Take(4).Select(b => b.GetItemIdentifier()));
		Assert.Equal("item_c1a2_hammer", buttons[0].m_icon.sprite.name);
		Assert.Equal("Hammer", buttons[0].m_textName.text);

		ClickUi(buttons[0]);
		Assert.Equal("item_c1a2_hammer", Model.Instance.GetInventoryItemSelected());
		Assert.True(buttons[0].GetComponent<Animator>().GetBool("highlighted"));
		// A second click on the same button deselects it, so the lock click that follows has no
		// item to consume.
		ClickUi(buttons[0]);
		Assert.Equal("", Model.Instance.GetInventoryItemSelected());
		Assert.False(buttons[0].GetComponent<Animator>().GetBool("highlighted"));
		Click(lockEntity.gameObject);
		Assert.True(Model.Instance.IsItemInInventory("item_c1a2_hammer"));
		ClickUi(buttons[0]);
		Click(lockEntity.gameObject);
		Assert.True(Model.Instance.IsItemUsed("item_c1a2_hammer"));
		// Using the hammer removes it from the bar, and the suitcases shift forward.
		Assert.Equal("item_suitcase_luke", buttons[0].GetItemIdentifier());

		Inventory inventory = level.m_inventory;
		ClickUi(inventory.m_expandImage);
		Assert.True(inventory.GetComponent<Animator>().GetBool("expand"));
		Assert.Same(inventory.m_spriteCollapse, inventory.m_expandImage.sprite);
		level.TransitionToScene("c1a1_test");
		Frames(2);
		// The transition collapses the inventory and puts back the expand sprite.
		Assert.False(inventory.GetComponent<Animator>().GetBool("expand"));
		Assert.Same(inventory.m_spriteExpand, inventory.m_expandImage.sprite);

		// a click on the world reaches the entity, one under a UI element does not
		Click(under.gameObject);
		// Moves "under" to the world point beneath button 4 and shifts it 10 units along z. The UI
		// click must then not count, leaving only the earlier world click.
		under.transform.position = Camera.main.ScreenToWorldPoint(buttons[4].transform.position) + Vector3.forward * 10;
		ClickUi(buttons[4]);
		Assert.Equal(1, Model.Instance.GetCount("under"));
	}

	[Fact]
	public void J22_DrawersDestroyOnClickRemoveIfObtainedCluePopupInputLayerAndButtons()
	{
		Drawers drawers = null;
		DestroyOnClick board = null;
		RemoveIfItemObtained axe = null;
		InputLayer layer = null;
		Level level = PlayScene(1, 1, "c1a1_test", scene =>
		{
			drawers = Build.Add<Drawers>("drawers", scene.transform);
			drawers.drawersClosed = new List<Drawer>();
			drawers.drawersOpen = new List<GameObject>();
			for (int i = 0; i < 2; i++)
			{
				drawers.drawersClosed.Add(Build.Clickable<Drawer>("closed", drawers.transform, -6 + i * 3, -2));
				drawers.drawersOpen.Add(Build.Clickable<ColliderClick>("open", drawers.transform, -6 + i * 3, 1).gameObject);
				// Each closed drawer and its open image share an index, which Drawers uses to pair
				// them.
				drawers.drawersClosed[i].GetComponent<ColliderClick>().index = drawers.drawersOpen[i].GetComponent<ColliderClick>().index = i;
				drawers.drawersOpen[i].SetActive(false);
			}
			drawers.drawersClosed[1].requiredItem = "item_c1a2_key";
			board = Build.Clickable<ColliderClick>("board", scene.transform, 2, -2).gameObject.AddComponent<DestroyOnClick>();
			board.eventIdentifier = "event_test_board";
			axe = Build.Add<RemoveIfItemObtained>("axe", scene.transform, 4, 2);
			axe.itemIdentifier = "item_c1a2_axe";
			layer = Build.Clickable<InputLayer>("layer", scene.transform, 5, -3);
		});
		GameObject open0 = drawers.drawersOpen[0], open1 = drawers.drawersOpen[1];
		Click(drawers.drawersClosed[0].gameObject);
		Assert.True(open0.activeSelf);
		Click(open0);
		Assert.False(open0.activeSelf);
		Click(drawers.drawersClosed[1].gameObject);
		Assert.False(open1.activeSelf);
		Model.Instance.AddInventoryItem("item_c1a2_key");
		Model.Instance.SetInventoryItemSelected("item_c1a2_key");
		// With the key selected, the first click consumes it but leaves the drawer closed; only
		// the next click opens it.
		Click(drawers.drawersClosed[1].gameObject);
		Assert.True(Model.Instance.IsItemUsed("item_c1a2_key"));
		Assert.False(open1.activeSelf);
		Click(drawers.drawersClosed[1].gameObject);
		Assert.True(open1.activeSelf);

		Vector3 down = Vector3.zero, up = Vector3.zero;
		layer.onMouseDownCallback = p => down = p;
		layer.onMouseUpCallback = p => up = p;
		Click(layer.gameObject);
		// The callbacks receive screen points, and press and release match because the mouse did
		// not move.
		Assert.Equal(ScreenOf(layer.transform.position), down);
		Assert.Equal(down, up);

		Click(board.gameObject);
		// Compares with Unity's overloaded null check, which a destroyed object passes.
		Assert.True(board == null);
		Assert.True(Model.Instance.IsEventComplete("event_test_board"));
		Assert.True(axe.gameObject.activeSelf);
		Model.Instance.AddInventoryItem("item_c1a2_axe");
		level.TransitionToScene("c1a1_test");
		Frames(2);
		Assert.True(board == null);
		// The axe stays until the axe item is obtained, and the check runs when the scene loads
		// again.
		Assert.False(axe.gameObject.activeSelf);

		CluePopup clue = Build.Add<CluePopup>("clue");
		Build.Animator(clue.gameObject, ("show", 0.5f, "OnAnimationShowComplete", null), ("hide", 0.5f, "OnAnimationHideComplete", null)).Play("show");
		Seconds(0.6f);
		// Once the show clip has finished, a click anywhere starts the hide clip, whose completion
		// destroys the popup.
		ClickScreen(new Vector3(640, 600, 0));
		Seconds(0.6f);
		Assert.True(clue == null);

		Button button = Build.Button("game_button", level.m_limitedCanvas, 0, 0, null);
		GameButton gameButton = button.gameObject.AddComponent<GameButton>();
		button.onClick.AddListener(gameButton.OnPressed);
		gameButton.buttonID = 3;
		int pressed = -1;
		// onPressedIndex receives the button's buttonID, here 3.
		gameButton.onPressedIndex = i => pressed = i;
		ClickUi(button);
		Assert.Equal(3, pressed);
		GameCheckbox checkbox = Build.Image("checkbox", level.m_limitedCanvas).gameObject.AddComponent<GameCheckbox>();
		checkbox.spriteOn = Build.Blank();
		// SetSprite(true) puts spriteOn on the checkbox's Image.
		checkbox.SetSprite(true);
		Assert.Same(checkbox.spriteOn, checkbox.GetComponent<Image>().sprite);
	}
}
