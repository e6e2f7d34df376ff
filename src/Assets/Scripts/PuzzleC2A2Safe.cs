/*
 * Drives a safe whose dials come alive once the dial item is placed, and which a later click opens
 * after every dial sits at its required angle. Start restores one of three saved stages from Model
 * events and item use. Update either places the item or forwards clicks. Each dial reports back
 * through onSafeDialCompleteCallback, and OnSafeDialComplete checks all dials before saving the
 * solved event. Opening is a separate click, saved as its own event.
 */
using UnityEngine;

public class PuzzleC2A2Safe : MonoBehaviour
{
	private enum State
	{
		STATE_CLOSED,
		STATE_OPEN
	}

	public PuzzleC2A2SafeDial[]	dials;
	public GameObject			openSafe;

	private bool		m_puzzleComplete;
	private bool		m_itemUsed = true;
	private State		m_state;
	private bool		m_wasMoving;

	// Use this for initialization
	void Start()
	{
		m_itemUsed = Model.Instance.IsItemUsed("item_c2a2_dial");
		m_puzzleComplete = Model.Instance.IsEventComplete(Events.EVENT_ID_C2A2_SAFE);
		if (Model.Instance.IsEventComplete(Events.EVENT_ID_C2A2_SAFE_OPEN))
		{
			OpenSafe();
		}
		else if (m_puzzleComplete)
		{
			DeactivateDials();
			foreach (var dial in dials)
			{
				dial.ForceComplete();
			}
		}
		else if (m_itemUsed)
		{
			ActivateDials();
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if (Input.GetMouseButtonUp(0) && !Utils.IsPointerOverUIObject())
		{
			if (!m_itemUsed && Model.Instance.GetInventoryItemSelected() == "item_c2a2_dial")
			{
				Model.Instance.UseSelectedInventoryItem();
				SoundManager.Instance.PlayOneShot("audio/sfx_safe_place");
				ActivateDials();
			}
			else if (!m_wasMoving && m_state == State.STATE_CLOSED)
			{
				OnHandleClick();
			}
		}
		// Cleared every frame, so the flag set by OnSafeDialComplete only blocks a handle click
		// when that callback ran earlier in this same frame.
		m_wasMoving = false;
	}

	private void ActivateDials()
	{
		Utils.Log("ActivateDials");
		dials[dials.Length - 1].gameObject.SetActive(true);
		foreach (var dial in dials)
		{
			dial.onSafeDialCompleteCallback += OnSafeDialComplete;
			dial.SetActive(true);
		}
	}

	private void DeactivateDials()
	{
		Utils.Log("DeactivateDials");
		dials[dials.Length - 1].gameObject.SetActive(true);
		foreach (var dial in dials)
		{
			dial.onSafeDialCompleteCallback = null;
			dial.SetActive(false);
		}
	}

	private void OnSafeDialComplete()
	{
		foreach (var dial in dials)
		{
			if (!dial.IsComplete())
			{
				return;
			}
		}

		SoundManager.Instance.PlayOneShot("audio/sfx_safe_unlocked");
		Model.Instance.EventComplete(Events.EVENT_ID_C2A2_SAFE);
		DeactivateDials();
		// If the safe's Update runs after the dial's in this frame, this stops the release that
		// finished the puzzle from also counting as a handle click.
		m_wasMoving = true;
	}

	private void OnHandleClick()
	{
		if (Model.Instance.IsEventComplete(Events.EVENT_ID_C2A2_SAFE))
		{
			Model.Instance.EventComplete(Events.EVENT_ID_C2A2_SAFE_OPEN);
			SoundManager.Instance.PlayOneShot("audio/sfx_safe_open");
			OpenSafe();
		}
	}

	private void OpenSafe()
	{
		Utils.Log("OpenSafe");
		foreach (var dial in dials)
		{
			dial.gameObject.SetActive(false);
		}
		openSafe.SetActive(true);
		m_state = State.STATE_OPEN;
	}
}
