/*
 * Controls a safe whose dials only work after the dial item has been placed. Once every dial
 * reports complete, the puzzle event is saved, and a later click opens the safe and saves a second
 * event. Start replays these saved events so the scene reopens as open, as solved with the dials
 * forced complete, or with the dials active.
 */
using UnityEngine;

public class PuzzleC3A2Safe : MonoBehaviour 
{
	public PuzzleC2A2SafeDial[] dials;
	public GameObject openSafe;

	private enum State
	{
		STATE_CLOSED,
		STATE_OPEN
	}

	private bool m_puzzleComplete = false;
	private State m_state = State.STATE_CLOSED;
	private bool m_wasMoving = false;
	private bool m_itemUsed = true;

	private void Start()
	{
		m_itemUsed = Model.Instance.IsItemUsed("item_c3a2_dial");
		m_puzzleComplete = Model.Instance.IsEventComplete(Events.EVENT_ID_C3A2_SAFE);

		if(Model.Instance.IsEventComplete(Events.EVENT_ID_C3A2_SAFE_OPEN))
		{
			this.OpenSafe();
		}
		else if(m_puzzleComplete)
		{
			this.DeactivateDials();
			foreach(PuzzleC2A2SafeDial dial in dials)
			{
				dial.ForceComplete();
			}
		}
		else if(m_itemUsed)
		{
			this.ActivateDials();
		}
	}

	private void Update()
	{
		// Clicks over UI are ignored, and placing the selected dial item takes priority over a
		// handle click.
		if(Input.GetMouseButtonUp(0) && Utils.IsPointerOverUIObject() == false)
		{
			if(m_itemUsed == false && 
			   Model.Instance.GetInventoryItemSelected() == "item_c3a2_dial")
			{
				Model.Instance.UseSelectedInventoryItem();
				SoundManager.Instance.PlayOneShot("audio/sfx_safe_place", 1.0f);
				this.ActivateDials();
			}
			else if(m_wasMoving == false && m_state == State.STATE_CLOSED)
			{
				this.OnHandleClick();
			}
		}

		// The flag is cleared at the end of every Update, so the value set by OnSafeDialComplete
		// only blocks a handle click in the next Update pass.
		m_wasMoving = false;
	}

	private void ActivateDials()
	{
		Utils.Log("ActivateDials");

		// The last dial's object is switched on explicitly before the per-dial SetActive calls.
		dials[dials.Length - 1].gameObject.SetActive(true);

		foreach(PuzzleC2A2SafeDial dial in dials)
		{
			dial.onSafeDialCompleteCallback += this.OnSafeDialComplete;
			dial.SetActive(true);
		}
	}

	private void DeactivateDials()
	{
		Utils.Log("DeactivateDials");

		dials[dials.Length - 1].gameObject.SetActive(true);

		foreach(PuzzleC2A2SafeDial dial in dials)
		{
			dial.onSafeDialCompleteCallback = null;
			dial.SetActive(false);
		}
	}

	/// <summary>
	/// Runs on every dial completion but goes on only when all dials are complete, then saves the
	/// solved event and locks the dials.
	/// </summary>
	private void OnSafeDialComplete()
	{
		for(int i=0;i<dials.Length;++i)
		{
			if(dials[i].IsComplete() == false)
			{
				return;
			}
		}

		SoundManager.Instance.PlayOneShot("audio/sfx_safe_unlocked", 1.0f);
		Model.Instance.EventComplete(Events.EVENT_ID_C3A2_SAFE);
		this.DeactivateDials();
		m_wasMoving = true;
		return;
	}

	private void OnHandleClick()
	{
		if(Model.Instance.IsEventComplete(Events.EVENT_ID_C3A2_SAFE))
		{
			Model.Instance.EventComplete(Events.EVENT_ID_C3A2_SAFE_OPEN);
			SoundManager.Instance.PlayOneShot("audio/sfx_safe_open", 1.0f);
			this.OpenSafe();
		}
	}

	private void OpenSafe()
	{
		Utils.Log("OpenSafe");

		foreach(PuzzleC2A2SafeDial dial in dials)
		{
			dial.gameObject.SetActive(false);
		}
		openSafe.SetActive(true);
		m_state = State.STATE_OPEN;
	}
}
