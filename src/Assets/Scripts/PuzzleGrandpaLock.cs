/*
 * Runs a keypad-lock repair as a state machine. Screws come off with the screwdriver, the wire
 * item goes in, the wires get hooked, the screws go back, then the keypad code opens the lock, and
 * the scene changes once m_timer reports. Save strings keypad_screw_i track screw presence by
 * holding the placed item id, or empty once removed. Each screw's SpriteRenderer mirrors that, and
 * the screw checks read the renderer. Start rebuilds the state from save data and events, and
 * SetState switches visuals and click handlers.
 */
using UnityEngine;

public class PuzzleGrandpaLock : MonoBehaviour
{
	private enum State
	{
		STATE_IDLE,
		STATE_MISSING_WIRES,
		STATE_FIXING,
		STATE_WIRES_COMPLETE,
		STATE_SCREWS,
		STATE_FIXED,
		STATE_OPEN,
		STATE_EXIT
	};

	private State				m_state;

	public ColliderClick[]		screws;
	public PuzzleGrandpaLockKeypad keypad;
	public GameObject			keypadSprite;
	public GameObject			keypadOpen;
	public PuzzleGrandpaLockWire[] wires;
	public GameObject			padLight;
	public GameObject			wireLight;
	public GameObject			keypadCollider;
	
	private bool				m_wiresComplete;

	private Timer				m_timer = new Timer(1.0f);

	// Use this for initialization
	void Start()
	{
		keypadCollider.GetComponent<ColliderClick>().onClickCallback += OnKeypadClick;
		keypad.RegisterComplete(OnKeypadPuzzleComplete);

		// Seeds every screw slot once per save with its own screw item, so a fresh game starts
		// with all screws fitted.
		if (Model.Instance.GetSaveInt("keypad_screws_set", 0) == 0)
		{
			for (int i = 0; i < screws.Length; ++i)
			{
				Model.Instance.SetSaveString("keypad_screw_" + i, "item_c2a3_screw_" + i);
			}
			Model.Instance.SetSaveInt("keypad_screws_set", 1);
		}

		for (int i = 0; i < screws.Length; ++i)
		{
			ColliderClick screw = screws[i];
			screw.index = i;
			screw.onClickIndexCallback += OnScrewClick;
			// A screw's sprite shows only when its slot holds an item id, and the screw checks
			// below rely on this renderer state rather than on the save.
			screw.GetComponent<SpriteRenderer>().enabled = Model.Instance.GetSaveString("keypad_screw_" + i, string.Empty).Length > 0;
			screws[i] = screw;
		}

		m_wiresComplete = Model.Instance.IsEventComplete(Events.EVENT_ID_C2A3_LOCK_WIRES_COMPLETE);
		
		// Checks run from most to least advanced. Wires done with some but not all screws back
		// lands in STATE_SCREWS, while wires not done with screws still fitted lands in
		// STATE_IDLE.
		if (Model.Instance.IsEventComplete(Events.EVENT_ID_C2A3_LOCK_OPEN))
		{
			SetState(State.STATE_OPEN);
		}
		else if (m_wiresComplete && AreScrewsOn())
		{
			SetState(State.STATE_FIXED);
		}
		else if (m_wiresComplete && IsScrewOn())
		{
			SetState(State.STATE_SCREWS);
		}
		else if (m_wiresComplete)
		{
			SetState(State.STATE_WIRES_COMPLETE);
		}
		else if (AreScrewsOff() && Model.Instance.IsItemUsed("item_c2a3_wires"))
		{
			SetState(State.STATE_FIXING);
		}
		else if (AreScrewsOff())
		{
			SetState(State.STATE_MISSING_WIRES);
		}
		else
		{
			SetState(State.STATE_IDLE);
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (m_state == State.STATE_OPEN && m_timer.Update(Time.deltaTime))
		{
			SetState(State.STATE_EXIT);
		}
	}

	private void OnKeypadClick()
	{
		// Only STATE_MISSING_WIRES with the wire item selected advances. The other listed states
		// just play a hint line, and any other state ignores the click.
		if (m_state == State.STATE_MISSING_WIRES && Model.Instance.GetInventoryItemSelected() == "item_c2a3_wires")
		{
			Model.Instance.UseSelectedInventoryItem();
			SoundManager.Instance.PlayOneShot("audio/sfx_item_place");
			SetState(State.STATE_FIXING);
		}
		else if (m_state == State.STATE_IDLE)
		{
			Level.Instance.PlayThoughtSpeech("dialogue_duncan_c2a3_no_response");
		}
		else if (m_state == State.STATE_MISSING_WIRES)
		{
			Level.Instance.PlayThoughtSpeech("dialogue_duncan_c2a3_missing_wires");
		}
		else if (m_state == State.STATE_SCREWS)
		{
			Level.Instance.PlayThoughtSpeech("dialogue_duncan_c2a3_screws");
		}
	}

	private void OnKeypadPuzzleComplete()
	{
		Model.Instance.EventComplete(Events.EVENT_ID_C2A3_LOCK_OPEN);
		SetState(State.STATE_OPEN);
	}

	/// <summary>
	/// Clicking the opened keypad after the wires are hooked closes it and moves on to refitting
	/// screws.
	/// </summary>
	private void OnKeypadComplete()
	{
		SetState(State.STATE_SCREWS);
	}

	private void OnWireHooked()
	{
		// Every hook plays a click, but the event is saved only once every wire reports hooked.
		SoundManager.Instance.PlayOneShot("audio/sfx_safe_click");
		foreach (var wire in wires)
		{
			if (!wire.IsHooked())
			{
				return;
			}
		}

		SoundManager.Instance.PlayOneShot("audio/sfx_fusebox_up");
		Model.Instance.EventComplete(Events.EVENT_ID_C2A3_LOCK_WIRES_COMPLETE);
		m_wiresComplete = true;
		SetState(State.STATE_WIRES_COMPLETE);
	}

	private void OnScrewClick(int _index)
	{
		// Screws respond only in these two states: in STATE_IDLE the wires are not done so screws
		// come out, and in STATE_SCREWS they go back in.
		if (m_state != State.STATE_SCREWS && m_state != State.STATE_IDLE)
		{
			return;
		}
		GameObject screw = screws[_index].gameObject;
		string screwItem = Model.Instance.GetSaveString("keypad_screw_" + _index, string.Empty);
		if (m_wiresComplete)
		{
			// Any of the four screw items fits any empty slot, and the slot stores whichever id
			// was used, so slot 2 may hold item_c2a3_screw_0.
			if (screwItem.Length == 0 && IsSelectedItemAScrew())
			{
				screw.GetComponent<SpriteRenderer>().enabled = true;
				Model.Instance.SetSaveString("keypad_screw_" + _index, Model.Instance.GetInventoryItemSelected());
				Model.Instance.UseSelectedInventoryItem();
				SoundManager.Instance.PlayOneShot("audio/sfx_screw");
				if (AreScrewsOn())
				{
					SetState(State.STATE_FIXED);
				}
			}
		}
		else
		{
			if (screwItem.Length > 0 && Model.Instance.GetInventoryItemSelected() == "item_c2a3_screwdriver")
			{
				screw.GetComponent<SpriteRenderer>().enabled = false;
				Model.Instance.SetSaveString("keypad_screw_" + _index, string.Empty);
				// The returned item is named by slot index, not by the id stored in the slot.
				Model.Instance.AddInventoryItem("item_c2a3_screw_" + _index);
				SoundManager.Instance.PlayOneShot("audio/sfx_itempickup");
				if (AreScrewsOff())
				{
					// Removing the last screw spends the screwdriver and opens the keypad for the
					// wires.
					Model.Instance.UseInventoryItem("item_c2a3_screwdriver");
					SetState(State.STATE_MISSING_WIRES);
				}
			}
		}
	}

	private bool AreScrewsOff()
	{
		// With no screws, both AreScrewsOff and AreScrewsOn return true.
		for (int i = 0; i < screws.Length; ++i)
		{
			if (screws[i].GetComponent<SpriteRenderer>().enabled)
			{
				return false;
			}
		}
		return true;
	}

	private bool AreScrewsOn()
	{
		for (int i = 0; i < screws.Length; ++i)
		{
			if (!screws[i].GetComponent<SpriteRenderer>().enabled)
			{
				return false;
			}
		}
		return true;
	}

	private bool IsScrewOn()
	{
		for (int i = 0; i < screws.Length; ++i)
		{
			if (screws[i].GetComponent<SpriteRenderer>().enabled)
			{
				return true;
			}
		}
		return false;
	}

	private bool IsSelectedItemAScrew()
	{
		string selectedItem = Model.Instance.GetInventoryItemSelected();
		// Only these four ids count as screws, whatever the length of screws.
		return selectedItem == "item_c2a3_screw_0" || selectedItem == "item_c2a3_screw_1" ||
			selectedItem == "item_c2a3_screw_2" || selectedItem == "item_c2a3_screw_3";
	}

	/// <summary>
	/// Stores the state and sets which keypad objects are shown and which handlers are attached for
	/// it. STATE_EXIT only starts the scene transition.
	/// </summary>
	private void SetState(State _state)
	{
		m_state = _state;
		switch (m_state)
		{
		case State.STATE_IDLE:
			keypadSprite.SetActive(true);
			keypadCollider.SetActive(true);
			keypad.gameObject.SetActive(false);
			keypadOpen.SetActive(false);
			padLight.SetActive(false);
			break;
		case State.STATE_MISSING_WIRES:
			keypadSprite.SetActive(false);
			keypadCollider.SetActive(false);
			keypad.gameObject.SetActive(false);
			wireLight.SetActive(false);
			padLight.SetActive(false);
			keypadOpen.SetActive(true);
			keypadOpen.GetComponent<ColliderClick>().onClickCallback += OnKeypadClick;
			break;
		case State.STATE_FIXING:
			keypadSprite.SetActive(false);
			keypadCollider.SetActive(false);
			keypad.gameObject.SetActive(false);
			wireLight.SetActive(false);
			padLight.SetActive(false);
			foreach (var wire in wires)
			{
				wire.onWireHooked += OnWireHooked;
				wire.WiresPlaced();
			}
			keypadOpen.SetActive(true);
			// Clearing here drops OnKeypadClick, so clicks on the open keypad do nothing while the
			// wires are being hooked.
			keypadOpen.GetComponent<ColliderClick>().onClickCallback = null;
			break;
		case State.STATE_WIRES_COMPLETE:
			keypadSprite.SetActive(false);
			keypadCollider.SetActive(false);
			keypad.gameObject.SetActive(false);
			wireLight.SetActive(true);
			padLight.SetActive(false);
			foreach (var wire in wires)
			{
				// ForceHooked also disables each wire's collider, so the wires can no longer be
				// clicked in this state.
				wire.onWireHooked = null;
				wire.ForceHooked();
			}
			keypadOpen.SetActive(true);
			keypadOpen.GetComponent<ColliderClick>().onClickCallback += OnKeypadComplete;
			break;
		case State.STATE_SCREWS:
			keypadSprite.SetActive(true);
			keypadCollider.SetActive(true);
			keypad.gameObject.SetActive(false);
			padLight.SetActive(true);
			padLight.GetComponent<Animator>().SetBool("locked", true);
			foreach (var wire in wires)
			{
				wire.onWireHooked = null;
			}
			keypadOpen.SetActive(false);
			keypadOpen.GetComponent<ColliderClick>().onClickCallback = null;
			break;
		case State.STATE_FIXED:
			keypadSprite.SetActive(true);
			keypad.gameObject.SetActive(true);
			keypadCollider.SetActive(AreScrewsOff());
			foreach (var wire in wires)
			{
				wire.onWireHooked = null;
			}
			keypadOpen.SetActive(false);
			break;
		case State.STATE_OPEN:
			keypadSprite.SetActive(true);
			keypadCollider.SetActive(true);
			keypad.gameObject.SetActive(false);
			foreach (var wire in wires)
			{
				wire.onWireHooked = null;
			}
			keypadOpen.SetActive(false);
			break;
		case State.STATE_EXIT:
			Level.Instance.TransitionToScene("c2a3_grandpas", Transition.TransitionType.TRANSITION_ZOOM_OUT, Vector2.zero);
			break;
		}
	}
}
