/*
 * Holds the game's content tables and the player's per-act progress in one lazily created
 * singleton that is kept across scene loads. Load must run first: it builds the act and
 * walkthrough tables and parses the entity, item and dialogue JSON resources into lists whose slot
 * 0 is an "INVALID" fallback. LoadAct resets the inventory, restores it and the scene from that
 * act's saved JSON in PlayerPrefs, then may show a rating prompt or ad before the act transition.
 * The Get/SetSave accessors work on the in-memory m_save, and Save writes it back under the act's
 * key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using SimpleJSON;

public class Model : MonoBehaviour 
{
	/// <summary>
	/// Both events are replaced with new instances in Load, so listeners must be added after Load
	/// has run.
	/// </summary>
	public UnityEngine.Events.UnityEvent onInventoryChanged;
	public UnityEngine.Events.UnityEvent onSelectedInventoryItemChanged;
	
	// Entity
	private List<EntityData> m_entityData;

	// Item
	private List<ItemData> m_itemData;

	// Dialogue
	private List<DialogueData> m_dialogueData;

	// Inventory
	private List<string> m_inventory;
	/// <summary>
	/// Identifiers consumed through UseInventoryItem; persisted as one comma-joined string under
	/// "items_used".
	/// </summary>
	private List<string> m_itemsUsed;

	/// <summary>
	/// Empty means nothing is selected.
	/// </summary>
	private string m_inventoryItemSelected = string.Empty;
	
	// Save algorithm
	private SimpleJSON.JSONClass m_save;

	// Misc
	private int m_currentChapter = 1;

	/// <summary>
	/// Seconds that IsPointsOfIntersetActive stays true after PointsOfInterestActivated.
	/// </summary>
	private const float m_totalPointsOfInterestTime = 60;  

	private const int m_chapters = 3;
	private const int m_acts = 3;
	/// <summary>
	/// Indexed by (chapter - 1) * 3 + (act - 1), e.g. chapter 2, act 3 gives 5.
	/// </summary>
	private ActData[] m_actData;
	private string[] m_walkthroughURLs;

	private int m_currentAct;

	private DateTime m_pointsOfInterestTime;

	/// <summary>
	/// Fills the nine act slots, three per chapter. Each slot gets a localized day label built with
	/// one number argument, a starting scene, and an intro cinematic that is set only on the first
	/// act of each chapter; empty means none to InstantiateAct.
	/// </summary>
	private void CreateActData()
	{
		int count = m_chapters * m_acts;
		m_actData = new ActData[count];
		m_actData[0] = new ActData ("LUKE", LocalizationManager.Instance.GetLocalString("ID_ACT_THURSDAY", new int[] { 12 }, false, false), "c1a1_housefront", "cinematic_intro");
		m_actData[1] = new ActData ("LUKE", LocalizationManager.Instance.GetLocalString("ID_ACT_FRIDAY", new int[] { 13 }, false, false), "c1a2_kids_room", string.Empty); 
		m_actData[2] = new ActData ("LUKE", LocalizationManager.Instance.GetLocalString("ID_ACT_SUNDAY", new int[] { 15 }, false, false), "c1a3_backyard", string.Empty);

		m_actData[3] = new ActData ("DUNCAN", LocalizationManager.Instance.GetLocalString("ID_ACT_WEDNESDAY", new int[] { 18 }, false, false), "c2a1_parents_room", "cinematic_funeral");
		m_actData[4] = new ActData ("DUNCAN", LocalizationManager.Instance.GetLocalString("ID_ACT_THURSDAY", new int[] { 19 }, false, false), "c2a2_parents_room", string.Empty);
		m_actData[5] = new ActData ("DUNCAN", LocalizationManager.Instance.GetLocalString("ID_ACT_FRIDAY", new int[] { 20 }, false, false), "c2a3_parents_room", string.Empty);

		m_actData[6] = new ActData ("SAM", LocalizationManager.Instance.GetLocalString("ID_ACT_SATURDAY", new int[] { 14 }, false, false), "c3a1_kitchen", "cinematic_chores");
		m_actData[7] = new ActData ("SAM", LocalizationManager.Instance.GetLocalString("ID_ACT_THURSDAY", new int[] { 19 }, false, false), "c3a2_lounge", string.Empty);
		m_actData[8] = new ActData ("SAM", LocalizationManager.Instance.GetLocalString("ID_ACT_FRIDAY", new int[] { 20 }, false, false), "c3a3_backyard", string.Empty);;
	}

	/// <summary>
	/// One entry per level, using the same index as m_actData; GetWalkthroughVideoURL picks one by
	/// GetCurrentLevel.
	/// </summary>
	private void CreateWalkthroughURLs()
	{
		m_walkthroughURLs = new string[m_chapters * m_acts];
		m_walkthroughURLs[0] = "https://www.youtube.com/embed/OG_Q-QLgeIQ";
		m_walkthroughURLs[1] = "https://www.youtube.com/embed/20fpqyMZkg8";
		m_walkthroughURLs[2] = "https://www.youtube.com/embed/eYmFBjV-WSg";
		m_walkthroughURLs[3] = "https://www.youtube.com/embed/TTXn4WGBs8U";
		m_walkthroughURLs[4] = "https://www.youtube.com/embed/cN0GClWCrwo";
		m_walkthroughURLs[5] = "https://www.youtube.com/embed/HNo_C6Xgbek";
		m_walkthroughURLs[6] = "https://www.youtube.com/embed/QV4cMKrMpd8";
		m_walkthroughURLs[7] = "https://www.youtube.com/embed/nNABKdyNLys";
		m_walkthroughURLs[8] = "https://www.youtube.com/embed/pJYeOrjzpVQ";
	}

	/// <summary>
	/// Parses the JSON text asset loaded from Resources at _path into entities, their states, each
	/// state's start_actions and its events. Each start action and event becomes a GameBehavior of
	/// conditions (id, data, count) and actions (id, data). The list is rebuilt from scratch with
	/// the placeholder at index 0.
	/// </summary>
	private void LoadEntityData(string _path)
	{
		m_entityData = new List<EntityData>();
		EntityData invalid = new EntityData("INVALID", false); 
		m_entityData.Add(invalid);

		// Parse the data
		JSONNode root = JSON.Parse(Resources.Load<TextAsset>(_path).text);

		// Entities
		JSONArray entities = root["entities"].AsArray;
		for (int i = 0; i < entities.Count; i ++)
		{
			JSONNode entity = entities[i];

			EntityData data = new EntityData((string)entity["id"], entity["savestate"].AsBool);

			// States
			JSONArray states = entity["states"].AsArray;
			for (int j = 0; j < states.Count; j ++)
			{
				JSONNode state = states[j];

				EntityState entityState = new EntityState((string)state["id"], state["mouseEnabled"].AsBool);

				// Start actions
				JSONArray startActions = state["start_actions"].AsArray;
				for (int k = 0; k < startActions.Count; k ++)
				{
					JSONNode action = startActions[k];

					JSONArray conditionData = action["conditions"].AsArray;
					JSONArray actionData = action["actions"].AsArray;
					
					GameBehavior behavior = new GameBehavior();
					for (int l = 0; l < conditionData.Count; l ++)
					{
						JSONNode condition = conditionData[l];
						behavior.conditions.Add(new GameCondition((string)condition["id"], (string)condition["data"], condition["count"].AsInt));
					} 

					for (int l = 0; l < actionData.Count; l ++)
					{
						JSONNode actionNode = actionData[l];
						behavior.actions.Add(new GameAction((string)actionNode["id"], (string)actionNode["data"]));
					} 

					entityState.startActions.Add(behavior);
				}

				// Events
				JSONArray events = state["events"].AsArray;
				for (int k = 0; k < events.Count; k ++)
				{
					JSONNode gameEvent = events[k];

					JSONArray conditionData = gameEvent["conditions"].AsArray;
					JSONArray actionData = gameEvent["actions"].AsArray;

					GameBehavior behavior = new GameBehavior();
					GameEvent entityEvent = new GameEvent((string)gameEvent["id"], (string)gameEvent["entity"]);
					for (int l = 0; l < conditionData.Count; l ++)
					{
						JSONNode condition = conditionData[l];
						behavior.conditions.Add(new GameCondition((string)condition["id"], (string)condition["data"], condition["count"].AsInt));
					} 

					for (int l = 0; l < actionData.Count; l ++)
					{
						JSONNode actionNode = actionData[l];
						behavior.actions.Add(new GameAction((string)actionNode["id"], (string)actionNode["data"]));
					} 

					// An event with neither conditions nor actions gets no behavior but is still
					// added to the state.
					if (behavior.actions.Count > 0 || behavior.conditions.Count > 0)
					{
						entityEvent.behaviors.Add(behavior);
					}

					entityState.events.Add(entityEvent);
				}

				data.states.Add(entityState);
			}

			m_entityData.Add(data);
		}
	}

	/// <summary>
	/// Stored in the current act's save under identifier + "_state" with a default of 0, so a fresh
	/// act load without a save starts every entity at state 0.
	/// </summary>
	public int GetEntityState(string _uniqueIdentifier)
	{
		return GetSaveInt(_uniqueIdentifier + "_state", 0);
	}

	public void SetEntityState(string _uniqueIdentifier, int _state)
	{
		SetSaveInt(_uniqueIdentifier + "_state", _state);
	}

	/// <summary>
	/// Linear search that skips slot 0; an unknown identifier returns the INVALID placeholder
	/// rather than null.
	/// </summary>
	public EntityData GetEntityData(string _identifier)
	{
		for (int i = 1; i < m_entityData.Count; i ++)
		{
			if (m_entityData[i].identifier == _identifier)
			{
				return m_entityData[i];
			}
		}
		return m_entityData[0];
	}

	/// <summary>
	/// Counter kept in the act save, e.g. a stored 2 becomes 3. It shares one key space with events
	/// and entity states.
	/// </summary>
	public void IncreaseCountData(string _identifier)
	{
		int count = GetCount(_identifier);
		SetSaveInt(_identifier, ++count);
	}

	public int GetCount(string _identifier)
	{
		return GetSaveInt(_identifier, 0);
	}

	/// <summary>
	/// Writes 1 under the identifier in the act save and sends a tracking event.
	/// </summary>
	public void EventComplete (string _identifier)
	{
		SetSaveInt(_identifier, 1);

		Utils.TrackEvent(_identifier);
	}

	/// <summary>
	/// Only an exact 1 counts; a key that IncreaseCountData has raised to 2 reads as not complete.
	/// </summary>
	public bool IsEventComplete(string _identifier)
	{
		return GetSaveInt(_identifier, 0) == 1;
	}

	private void LoadItemData(string _path)
	{
		m_itemData = new List<ItemData>();
		ItemData invalid = new ItemData("INVALID", "INVALID", "INVALID", "INVALID");
		m_itemData.Add(invalid);

		// Parse the data
		JSONNode root = JSON.Parse(Resources.Load<TextAsset>(_path).text);

		// Items
		JSONArray items = root["items"].AsArray;
		for (int i = 0; i < items.Count; i ++)
		{
			JSONNode item = items[i];

			ItemData data = new ItemData((string)item["id"], (string)item["name"], (string)item["iconsheet"], (string)item["icon"]);

			m_itemData.Add(data);
		}
	}

	public ItemData GetItemData(string _identifier)
	{
		for (int i = 1; i < m_itemData.Count; i ++)
		{
			if (m_itemData[i].identifier == _identifier)
			{
				return m_itemData[i];
			}
		}

		return m_itemData[0];
	}

	/// <summary>
	/// Appends to m_itemsUsed without clearing it, so the caller must clear first, as LoadAct does.
	/// A missing or empty value adds nothing.
	/// </summary>
	private void LoadItemUsed(JSONClass _save)
	{
		string itemUsed = (string)_save["items_used"];

		if (itemUsed != null && itemUsed.Length > 0)
		{
			string[] itemStrings = itemUsed.Split(new char[]{ ',' });
			for (int i = 0; i < itemStrings.Length; i ++)
			{
				m_itemsUsed.Add(itemStrings[i]);	
			}
		}
	}

	public bool IsItemUsed(string _identifier)
	{
		for (int i = 0; i < m_itemsUsed.Count; i ++)
		{
			if (m_itemsUsed[i] == _identifier)
			{
				return true;
			}
		}

		return false;
	}

	private void AddItemUsed(string _identifier)
	{
		m_itemsUsed.Add(_identifier);
	}

	public void RemoveItemUsed(string _identifier)
	{
		m_itemsUsed.Remove(_identifier);
	}

	/// <summary>
	/// Joins with commas and no trailing separator, e.g. ["a", "b"] gives "a,b"; an empty list
	/// writes "".
	/// </summary>
	private void SaveItemsUsed(JSONClass _save)
	{
		string itemsUsed = string.Empty;
		for (int i = 0; i < m_itemsUsed.Count; i ++)
		{
			itemsUsed += m_itemsUsed[i];
			if (i + 1 < m_itemsUsed.Count)
			{
				itemsUsed += ",";
			}
		}

		_save["items_used"] = itemsUsed;
	}

	/// <summary>
	/// An item can be picked up only while it is neither held nor already consumed.
	/// </summary>
	public bool IsItemObtainable(string _identifier)
	{
		return !IsItemUsed(_identifier) && !IsItemInInventory(_identifier);
	}

	/// <summary>
	/// Each dialogue entry carries id, object, name, a color parsed by Utils.ParseColor, an
	/// optional item and its speech lines in order.
	/// </summary>
	private void LoadDialogue(string _path)
	{
		m_dialogueData = new List<DialogueData>();
		DialogueData invalid = new DialogueData("INVALID", "INVALID", "INVALID", Color.white);
		m_dialogueData.Add(invalid);
		
		// Parse the data
		TextAsset textAsset = Resources.Load<TextAsset>(_path);
		JSONNode root = JSON.Parse(textAsset.text);
		
		// Items
		JSONArray dialogues = root["dialogue"].AsArray;
		for (int i = 0; i < dialogues.Count; i ++)
		{
			JSONNode dialogueNode = dialogues[i];

			JSONNode strings = dialogueNode["speech"].AsArray;

			DialogueData data = new DialogueData(dialogueNode["id"], dialogueNode["object"], dialogueNode["name"], Utils.ParseColor(dialogueNode["color"]));
			data.item = dialogueNode["item"];
			for (int s = 0; s < strings.Count; s ++)
			{
				data.speech.Add(strings[s]);
			}
			
			m_dialogueData.Add(data);
		}
	}

	public DialogueData GetDialogueData(string _identifier)
	{
		for (int i = 1; i < m_dialogueData.Count; i ++)
		{
			if (m_dialogueData[i].identifier == _identifier)
			{
				return m_dialogueData[i];
			}
		}
		
		return m_dialogueData[0];
	}

	/// <summary>
	/// Splits the saved comma string back into m_inventory, appending without clearing. It raises
	/// no onInventoryChanged.
	/// </summary>
	private void LoadInventory(JSONClass _save)
	{
		string inventory = (string)_save["inventory"];
		
		if (inventory != null && inventory.Length > 0)
		{
			string[] items = inventory.Split(new char[]{ ',' });
			for (int i = 0; i < items.Length; i ++)
			{
				m_inventory.Add(items[i]);	
			}
		}
	}

	public void ClearInventory()
	{
		m_inventory.Clear();
		onInventoryChanged.Invoke();
	}

	public void AddInventoryItem(string _identifier)
	{
		m_inventory.Add(_identifier);
		onInventoryChanged.Invoke();
	}

	/// <summary>
	/// List.Remove takes only the first matching entry; when nothing matches it returns false and
	/// raises no event.
	/// </summary>
	public bool RemoveInventoryItem(string _inventoryItem)
	{
		if (m_inventory.Remove(_inventoryItem))
		{
			onInventoryChanged.Invoke();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the live list, so a caller's edits change the inventory without raising
	/// onInventoryChanged.
	/// </summary>
	public List<string> GetInventory()
	{
		return m_inventory;
	}

	public bool IsItemInInventory(string _identifier)
	{
		for (int j = 0; j < m_inventory.Count; j ++)
		{
			if (m_inventory[j] == _identifier)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Selecting the already selected identifier clears the selection. The event is raised in both
	/// cases.
	/// </summary>
	public void SetInventoryItemSelected(string _identifier)
	{
		m_inventoryItemSelected = m_inventoryItemSelected == _identifier ? string.Empty : _identifier;
		onSelectedInventoryItemChanged.Invoke();
	}

	public string GetInventoryItemSelected()
	{
		return m_inventoryItemSelected;
	}

	/// <summary>
	/// Moves an item from the inventory to the used list; nothing is recorded when the item isn't
	/// held.
	/// </summary>
	public bool UseInventoryItem(string _inventoryItem)
	{
		if (RemoveInventoryItem(_inventoryItem))
		{
			AddItemUsed(_inventoryItem);
			return true;
		}

		return false;
	}

	/// <summary>
	/// The selection is cleared only when the use succeeds, and onSelectedInventoryItemChanged is
	/// not raised here.
	/// </summary>
	public void UseSelectedInventoryItem()
	{
		if (UseInventoryItem(m_inventoryItemSelected))
		{
			m_inventoryItemSelected = string.Empty;
		}
	}

	private void SaveInventory(JSONClass _save)
	{
		string inventory = string.Empty;
		for (int i = 0; i < m_inventory.Count; i ++)
		{
			inventory += m_inventory[i];
			if (i + 1 < m_inventory.Count)
			{
				inventory += ",";
			}
		}

		_save["inventory"] = inventory;
	}

	public bool IsMusicEnabled()
	{
		// Audio settings live in PlayerPrefs, outside the act save, and default to 1, which means
		// enabled.
		return PlayerPrefs.GetInt("music_enabled", 1) == 1;
	}

	public bool IsSFXEnabled()
	{
		return PlayerPrefs.GetInt("sfx_enabled", 1) == 1;
	}

	public void ToggleMusic()
	{
		PlayerPrefs.SetInt("music_enabled", PlayerPrefs.GetInt("music_enabled", 1) == 1 ? 0 : 1);
	}

	public void ToggleSFX()
	{
		PlayerPrefs.SetInt("sfx_enabled", PlayerPrefs.GetInt("sfx_enabled", 1) == 1 ? 0 : 1);
	}

	public void SetCurrentChapter(int _chapter)
	{
		m_currentChapter = _chapter;
	}

	public int GetCurrentChapter()
	{
		return m_currentChapter;
	}

	public void PointsOfInterestActivated()
	{
		m_pointsOfInterestTime = DateTime.Now;
	}

	public bool IsPointsOfIntersetActive()
	{
		// Stays true until 60 seconds after the last activation.
		TimeSpan diff = DateTime.Now - m_pointsOfInterestTime;
		return diff.TotalSeconds <= m_totalPointsOfInterestTime;
	}

	public float GetPointsOfInterestTimeLeft()
	{
		TimeSpan diff = DateTime.Now - m_pointsOfInterestTime;
		// Goes negative once the window has passed, e.g. 75 s after activation gives -15.
		return (float)(m_totalPointsOfInterestTime - diff.TotalSeconds);
	}

	public void EnableNoAds()
	{
		PlayerPrefs.SetInt("no_ads", 1);
		PlayerPrefs.Save();
	}

	public bool IsAdsEnabled()
	{
		// Ads stay on until the "no_ads" purchase flag is set, or when Utils.isHatchRenrinor is
		// true.
		return PlayerPrefs.GetInt("no_ads", 0) == 0 && !Utils.isHatchRenrinor;
	}

	public bool IsChapterEnabled(int _chapter)
	{
		// Chapter 1 is always open. Every chapter is open when the shop is unsupported; otherwise
		// a chapter needs its purchase flag.
		if (_chapter == 1 || !Utils.IsShopSupported())
		{
			return true;
		}

		return PlayerPrefs.GetInt("chapter_" + _chapter + "_enabled", 0) == 1;
	}

	public void EnableChapter(int _chapter)
	{
		PlayerPrefs.SetInt("chapter_" + _chapter + "_enabled", 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Deletes every PlayerPrefs key, including settings, purchases and progress. LoadAct must run
	/// again before any save accessor is used, since m_save is null.
	/// </summary>
	public void ClearSave()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();

		m_save = null;
	}

	public void Load()
	{
		// Repeat calls return at once, so the tables are built only once per instance.
		if (m_loaded)
		{
			return;
		}
		
		onInventoryChanged = new UnityEngine.Events.UnityEvent();
		onSelectedInventoryItemChanged = new UnityEngine.Events.UnityEvent();
		
		m_googlePlayIgnoreSignIn = PlayerPrefs.GetInt("GPIgnoreSignin", 0) == 1;
		
		m_itemsUsed = new List<string>();
		m_inventory = new List<string>();

		CreateActData();

		CreateWalkthroughURLs();

		LocalizationManager.Instance.Initialize();

		// Starts the timer 61 seconds in the past, so points of interest begin inactive.
		m_pointsOfInterestTime = System.DateTime.Now.Subtract(TimeSpan.FromSeconds(m_totalPointsOfInterestTime + 1));

		LoadEntityData("entities");
		LoadItemData("items");
		LoadDialogue("dialogue");

		m_loaded = true;
	}

	/// <summary>
	/// Records the first act of the next chapter, then picks the achievement from the stored
	/// zero-based chapter. Finishing chapter 2 calls UpdateSavedAct(3, 1), giving progress 6 and
	/// chapter 2. Finishing chapter 3 gives progress 9, chapter 3, achievement 3 and the music
	/// minigame unlock.
	/// </summary>
	public void ChapterComplete()
	{
		UpdateSavedAct(m_currentChapter + 1, 1);
		int chapter = GetSavedChapter();

		if (!Utils.isHatchRenrinor && Social.localUser.authenticated)
		{
			string achievementIdentifier = Utils.achievementChapter1;
			if (chapter == 2)
			{
				achievementIdentifier = Utils.achievementChapter2;
			}
			else if (chapter == 3)
			{
				achievementIdentifier = Utils.achievementChapter3;

				Model.Instance.MinigameUnlocked("minigame_music");
			}

			Social.ReportProgress(achievementIdentifier, 100, success => {
				// handle success or failure
			});
		}
	}

	/// <summary>
	/// Progress is (chapter - 1) * 3 + (act - 1), e.g. (2, 3) gives 5. It is written only when
	/// larger than the stored value, so replaying an earlier act never lowers it.
	/// </summary>
	public void UpdateSavedAct(int _chapter, int _act)
	{
		--_chapter;
		--_act;
		int progress = ((_chapter) * 3) + (_act);
		if (progress > GetProgress())
		{
			PlayerPrefs.SetInt("saved_progress", progress);
			PlayerPrefs.Save();
		}
	}

	public int GetProgress()
	{
		return PlayerPrefs.GetInt("saved_progress", 0);
	}

	public int GetSavedChapter()
	{
		// Both values are zero-based: progress 5 gives chapter 1 and act 2.
		int progress = GetProgress();
		return progress / 3;
	}

	public int GetSavedAct()
	{
		int progress = GetProgress();
		return progress % 3;
	}

	private string GetSaveString(int _chapter, int _act)
	{
		// E.g. chapter 2, act 1 gives "c2a1_save".
		return "c" + _chapter + "a" + _act + "_save";
	}

	public void SetCurrentScene(string _scene)
	{
		m_save["scene"] = _scene;
	}

	private int MaxLevel()
	{
		return (m_chapters * m_acts);
	}

	/// <summary>
	/// The chapter implied by progress must be enabled. At progress 0 a continue exists only if a
	/// chapter 1, act 1 save string is stored; 1 to 8 always allows it. 9, reached after the last
	/// chapter completes, does not.
	/// </summary>
	public bool HasContinue()
	{
		int progress = GetProgress();
		int maxLevel = MaxLevel();
		int currentChapter = GetSavedChapter() + 1; // 1 based not 0
		if (!IsChapterEnabled(currentChapter))
		{
			return false;
		}
		if (progress == 0)
		{
			string saveData = PlayerPrefs.GetString(GetSaveString(1, 1));
			return saveData != null && saveData.Length > 0;
		}
		else if (progress > 0 && progress < maxLevel)
		{
			return true;
		}

		return false;
	}

	public void ContinueFromLatestSave()
	{
		LoadAct(GetSavedChapter() + 1, GetSavedAct() + 1, false);
	}

	/// <summary>
	/// Same zero-based index that m_actData and m_walkthroughURLs use.
	/// </summary>
	public int GetCurrentLevel()
	{
		return ((m_currentChapter - 1) * m_acts) + (m_currentAct - 1);
	}
	
	/// <summary>
	/// Check-and-set: the first call for a level records it and returns false, and every later call
	/// returns true.
	/// </summary>
	public bool HasStartedLevel(int _level)
	{
		if (PlayerPrefs.GetInt("tracking_level_started_" + _level, 0) == 1)
		{
			return true;
		}
		
		PlayerPrefs.SetInt("tracking_level_started_" + _level, 1);
		PlayerPrefs.Save();
		return false;
	}
	
	public bool HasEndedLevel(int _level)
	{
		if (PlayerPrefs.GetInt("tracking_level_ended_" + _level, 0) == 1)
		{
			return true;
		}
		
		PlayerPrefs.SetInt("tracking_level_ended_" + _level, 1);
		PlayerPrefs.Save();
		return false;
	}

	/// <summary>
	/// Sets the current chapter and act, raises the saved progress and clears the selection, used
	/// items and inventory before restoring them from the act's save. _ignoreSave skips reading the
	/// save, which yields a fresh JSONClass.
	/// </summary>
	public void LoadAct(int _chapter, int _act, bool _ignoreSave = true, bool _isIntro = false)
	{
		m_currentChapter = _chapter;
		m_currentAct = _act;

		if (!HasStartedLevel(GetCurrentLevel()))
		{
			Utils.TrackEvent("LevelStart_" + GetCurrentLevel());
		}

		UpdateSavedAct(m_currentChapter, m_currentAct);

		m_inventoryItemSelected = string.Empty;
		m_itemsUsed.Clear();
		m_inventory.Clear();

		ActData data = m_actData[((m_currentChapter - 1) * m_acts)  + (m_currentAct - 1)];

		string startingScene = data.startingScene;

		string loadData = _ignoreSave ? string.Empty : PlayerPrefs.GetString(GetSaveString(_chapter, _act));

		if (loadData.Length > 0)
		{
			// A stored "scene" replaces the act's default starting scene.
			m_save = JSON.Parse(loadData).AsObject;
	
			// Load elements
			LoadItemUsed(m_save);
			LoadInventory(m_save);
			
			if (m_save["scene"] != null)
			{
				startingScene = (string)m_save["scene"];
			}
		}
		else
		{
			m_save = new JSONClass();
		}

		// The rating prompt appears once, only on chapter 1, act 3 where supported; the act is
		// built from the popup's callback behind the dark fade.
		if (Utils.IsRatemeSupported() && !IsRatemeAsked() && _act == 3 && _chapter == 1)
		{
			GameObject fadeObject = Instantiate(Resources.Load<GameObject>("prefabs/fade_black"));
			Fade fade = fadeObject.GetComponent<Fade>();

			fade.Initialize(
				delegate {
					RatemeAsked();
					// Rateme
					GameObject ratemeObject = Instantiate(Resources.Load<GameObject>("prefabs/rate_menu"));
					RatePopup rateme = ratemeObject.GetComponent<RatePopup>();
					rateme.transform.SetParent(fade.transform);
					rateme.Initialize (
					delegate {
						InstantiateAct(data, startingScene, _isIntro, true);
						fade.FadeOutSolid();
					}			
				);
				},
				null
			);
		}
		else
		{
			// Instantiate our Chapter object
			if (IsAdsEnabled() && (_act != 1 || _ignoreSave == false))
			{
				// Reached when ads are on and the act is not a fresh first act. The act is built
				// in the ad callback whatever _success is.
				GameObject fadeObject = Instantiate(Resources.Load<GameObject>("prefabs/fade_black"));
				Fade fade = fadeObject.GetComponent<Fade>();
				
				fade.Initialize(
					delegate {
						Advertising.Instance.ShowAd(GetCurrentLevel(), fade.transform, delegate(bool _success) {
							InstantiateAct(data, startingScene, _isIntro, true);
							fade.FadeOutSolid();
						});
					},
					null
				);
			}
			else
			{
				InstantiateAct(data, startingScene, _isIntro);
			}
		}
	}

	/// <summary>
	/// Shows the intro cinematic when asked and the act has one; otherwise an act overlay, the dark
	/// one after a fade, is given the zero-based act index.
	/// </summary>
	private void InstantiateAct(ActData _data, string _startingScene, bool _isIntro, bool _useDark = false)
	{
		if (_isIntro && _data.introCinematic.Length > 0)
		{
			GameObject introTransition = Instantiate(Resources.Load<GameObject>("prefabs/fade_black_transition"));
			TransitionStandard t = introTransition.GetComponent<TransitionStandard>();
			t.Initialize(_data.introCinematic);
		}
		else
		{
			GameObject actObject = Instantiate(_useDark ? Resources.Load<GameObject>("prefabs/act_overlay_dark") : Resources.Load<GameObject>("prefabs/act_overlay"));
			TransitionToLevel act = actObject.GetComponent<TransitionToLevel>();
			act.Initialize(_data.name, _data.time, _startingScene, m_currentAct - 1);
		}
	}

	/// <summary>
	/// Values are stored as strings; a missing key returns _default.
	/// </summary>
	public string GetSaveString(string _item, string _default = "")
	{
		if (m_save [_item] == null) 
		{
			return _default;
		}
		return (string)m_save [_item];
	}

	public int GetSaveInt(string _item, int _default = 0)
	{
		if (m_save [_item] == null) 
		{
			return _default;
		}
		// Throws if the stored string isn't an integer. Floats are written and parsed with the
		// current culture.
		return int.Parse((string)m_save[_item]);
	}

	public float GetSaveFloat(string _item, float _default)
	{
		if (m_save [_item] == null) 
		{
			return _default;
		}
		return float.Parse((string)m_save[_item]);
	}

	public void SetSaveString(string _item, string _value)
	{
		m_save [_item] = _value;
	}

	public void SetSaveInt(string _item, int _value)
	{
		m_save [_item] = _value.ToString();
	}

	public void SetSaveFloat(string _item, float _value)
	{
		m_save [_item] = _value.ToString();
	}

	public void Reload()
	{ Utils.Log ("RELOAD");
	}

	public void Unload()
	{
	}

	/// <summary>
	/// Flattens the inventory and used items into m_save, then writes it under the current chapter
	/// and act key.
	/// </summary>
	public void Save()
	{
		Utils.Log ("Save");
		SaveInventory(m_save);
		SaveItemsUsed(m_save);

		PlayerPrefs.SetString(
			GetSaveString(m_currentChapter, m_currentAct),
			m_save.ToString()
		);

		PlayerPrefs.Save();
	}

	public bool IsRatemeAsked()
	{
		return PlayerPrefs.GetInt("rateme", 0) == 1;
	}

	public void RatemeAsked()
	{
		PlayerPrefs.SetInt("rateme", 1);
		PlayerPrefs.Save();
	}

	public string GetWalkthroughVideoURL()
	{
		return m_walkthroughURLs[GetCurrentLevel()];
	}

	public bool HasShownEndCrossPromo()
	{
		return PlayerPrefs.GetInt("crosspromo_end", 0) == 1;
	}

	public void ShownEndCrossPromo()
	{
		PlayerPrefs.SetInt("crosspromo_end", 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Kept in memory only, so it resets on every launch.
	/// </summary>
	private bool m_startPromoShown;
	public bool HasShownStartCrossPromo()
	{
		if (!IsAdsEnabled())
		{
			return true;
		}
	
		return m_startPromoShown;
	}

	public void ShownStartCrossPromo()
	{
		m_startPromoShown = true;
	}

	public bool IsVIP()
	{
		return PlayerPrefs.GetInt("vip", 0) == 1 || Utils.isHatchRenrinor;
	}

	public void VIPBought()
	{
		PlayerPrefs.SetInt("vip", 1);
		PlayerPrefs.Save();
	}

	private static Model instance = null;

	public static Model Instance
	{
		get 
		{
			if (instance == null)
			{
				// Creates a GameObject named "Model" on first access and keeps it across scene
				// loads; Load is not called here.
				instance = new GameObject().AddComponent<Model>();
				instance.gameObject.name = "Model";
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	private Model()
	{}



	// Awards
	private bool m_googlePlayServicesActivated;
	/// <summary>
	/// Mirrors the "GPIgnoreSignin" PlayerPrefs key; Update keeps it equal to the inverse of the
	/// social sign-in state.
	/// </summary>
	private bool m_googlePlayIgnoreSignIn;

	public void GooglePlayServicesActivated()
	{
		m_googlePlayServicesActivated = true;
		m_googlePlayIgnoreSignIn = false;
		PlayerPrefs.SetInt("GPIgnoreSignin", m_googlePlayIgnoreSignIn ? 1 : 0);
		PlayerPrefs.Save();
	}

	public void OnMusicMinigamePerfectScore()
	{
		if (!Utils.isHatchRenrinor && Social.localUser.authenticated)
		{
			Social.ReportProgress(Utils.achievementPerfectGame, 100, success => {
				// handle success or failure
			});
		}
	}

	/// <summary>
	/// "minigame_sticks" maps to achievement 2 and "minigame_music" to 3; any other name maps to 1.
	/// The unlock flag is stored under the minigame name even when not signed in.
	/// </summary>
	public void MinigameUnlocked(string _minigame)
	{
		if (!Utils.isHatchRenrinor && Social.localUser.authenticated)
		{
			string achievementIdentifier = Utils.achievementMinigame1;
			if (_minigame == "minigame_sticks")
			{
				achievementIdentifier = Utils.achievementMinigame2;
			}
			else if (_minigame == "minigame_music")
			{
				achievementIdentifier = Utils.achievementMinigame3;
			}

			Social.ReportProgress(achievementIdentifier, 100, success => {
				// handle success or failure
			});
		}
		
		PlayerPrefs.SetInt(_minigame, 1);
		PlayerPrefs.Save();
	}

	public bool IsMinigameUnlocked(string _minigame)
	{
		// A missing key reads as 0, so the minigame counts as locked.
		return PlayerPrefs.GetInt(_minigame) == 1;
	}

	private bool m_loaded;

	public bool IsGooglePlayServicesActivated ()
	{
		return m_googlePlayServicesActivated;
	}

	public bool IgnoreGooglePlayServicesLogin()
	{
		return m_googlePlayIgnoreSignIn;
	}

	void Update()
	{
		// Runs only when the flag equals the sign-in state, e.g. signed in with the flag true. It
		// then flips the flag and persists it.
		if (m_googlePlayIgnoreSignIn == Social.localUser.authenticated)
		{
			m_googlePlayIgnoreSignIn = !Social.localUser.authenticated;
			PlayerPrefs.SetInt("GPIgnoreSignin", m_googlePlayIgnoreSignIn ? 1 : 0);
			PlayerPrefs.Save();
			Debug.Log("m_googlePlayIgnoreSignIn: " + m_googlePlayIgnoreSignIn);
		}
	}
}
