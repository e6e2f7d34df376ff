/*
 * Shows the log to cut, the twigs it yields, or neither, choosing from saved progress at start:
 * twigs not yet made means cutting, twigs still obtainable means showing the twigs, and otherwise
 * nothing is shown. The log's completion callback and a click on the twigs move it forward, and
 * the click adds the twigs to the inventory.
 */
using UnityEngine;

public class PuzzleC3A3LogCutting : MonoBehaviour 
{
	private enum State
	{
		STATE_CUTTING,
		STATE_CUT,
		STATE_COMPLETE
	}

	public PuzzleC3A3Log log;
	public GameObject itemTwigs;

	private State m_state = State.STATE_CUTTING;

	private void Start()
	{
		// Registered before any state is chosen, so a finished cut reaches OnLogComplete.
		log.RegisterCompleteCallback(this.OnLogComplete);

		if(!Model.Instance.IsEventComplete(Events.EVENT_ID_C3A3_TWIGS_MADE))
		{
			this.SetState(State.STATE_CUTTING);
		}
		else if(Model.Instance.IsItemObtainable("item_c3a3_twigs"))
		{
			this.SetState(State.STATE_CUT);
		}
		else
		{
			this.SetState(State.STATE_COMPLETE);
		}
	}

	private void OnLogComplete()
	{
		Utils.Log("OnLogComplete");
		SoundManager.Instance.PlayOneShot("audio/sfx_chopwood", 1.0f);
		this.SetState(State.STATE_CUT);
	}

	private void OnTwigsClick()
	{
		Model.Instance.AddInventoryItem("item_c3a3_twigs");
		SoundManager.Instance.PlayOneShot("audio/sfx_itempickup", 1.0f);

		this.SetState(State.STATE_COMPLETE);
	}

	private void SetState(State _state)
	{
		m_state = _state;

		switch(m_state)
		{
		case State.STATE_CUTTING:
			log.gameObject.SetActive(true);
			itemTwigs.gameObject.SetActive(false);
			break;

		case State.STATE_CUT:
			log.gameObject.SetActive(false);
			itemTwigs.gameObject.SetActive(true);
			itemTwigs.GetComponent<ColliderClick>().onClickCallback += this.OnTwigsClick;
			break;

		case State.STATE_COMPLETE:
			log.gameObject.SetActive(false);
			itemTwigs.gameObject.SetActive(false);
			break;
		}
	}
}
