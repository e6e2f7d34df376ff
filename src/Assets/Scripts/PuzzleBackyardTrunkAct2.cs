/*
 * Runs the chopping-block puzzle. The player places the wood item on the trunk, then uses the axe
 * on it, which swaps the log for firewood that can be clicked to pick up. Start rebuilds the
 * visible objects and the state from saved item and event flags, so the scene resumes where it was
 * left. Trunk clicks advance the state only when the matching inventory item is selected. Firewood
 * clicks add the firewood item and end the puzzle.
 */
using UnityEngine;

[RequireComponent(typeof(ColliderClick))]
public class PuzzleBackyardTrunkAct2 : MonoBehaviour {
	/// <summary>
	/// Public so PuzzleC1A2Log and PuzzleC1A2LogCut read the same saved flag to decide what they
	/// show.
	/// </summary>
	public static string EVENT_PUZZLE_BACKYARD_LOGS_CUT = "event_puzzle_backyard_logs_cut";

	public GameObject log = null;
	public Animator firewood = null;

	enum State {
		STATE_WAITING_FOR_LOG,
		STATE_CUTTING_LOG,
		STATE_FIREWOOD_OBTAINABLE,
		STATE_COMPLETE,
	};

	private State m_state = State.STATE_WAITING_FOR_LOG;

	void Start() {
		GetComponent<ColliderClick>().onClickCallback = OnClick;
		firewood.GetComponent<ColliderClick>().onClickCallback = OnFirewoodClicked;

		bool isLogPlaced = Model.Instance.IsItemUsed("item_c1a2_wood");
		bool isLogCut = Model.Instance.IsEventComplete(EVENT_PUZZLE_BACKYARD_LOGS_CUT);
		bool isFirewoodObtainable = Model.Instance.IsItemObtainable("item_c1a2_firewood");

		log.SetActive(isLogPlaced && !isLogCut);
		// The firewood is only visible between cutting the log and picking the firewood up.
		firewood.gameObject.SetActive(isLogCut && isFirewoodObtainable);

		if (!isLogPlaced) {
			m_state = State.STATE_WAITING_FOR_LOG;
		}
		else if (isLogPlaced && !isLogCut) {
			m_state = State.STATE_CUTTING_LOG;
		}
		else if (isFirewoodObtainable) {
			m_state = State.STATE_FIREWOOD_OBTAINABLE;
		}
		else {
			m_state = State.STATE_COMPLETE;
		}
	}

	void Update() {
	}

	void OnClick() {
		switch (m_state) {
			case State.STATE_WAITING_FOR_LOG: {
				// A click with no item or any other item selected does nothing and keeps the
				// state.
				if (Model.Instance.GetInventoryItemSelected() == "item_c1a2_wood") {
					Model.Instance.UseSelectedInventoryItem();

					log.SetActive(true);

					SoundManager.Instance.PlayOneShot("audio/sfx_item_placed");
					m_state = State.STATE_CUTTING_LOG;
				}
				break;
			}

			case State.STATE_CUTTING_LOG: {
				// The cut is saved as an event at once, so reloading the scene goes straight to
				// the firewood state.
				if (Model.Instance.GetInventoryItemSelected() == "item_c1a2_axe") {
					Model.Instance.UseSelectedInventoryItem();

					Model.Instance.EventComplete(EVENT_PUZZLE_BACKYARD_LOGS_CUT);

					log.SetActive(false);
					firewood.gameObject.SetActive(true);

					SoundManager.Instance.PlayOneShot("audio/sfx_chopwood");
					m_state = State.STATE_FIREWOOD_OBTAINABLE;
				}
				break;
			}

			case State.STATE_FIREWOOD_OBTAINABLE: {
				break;
			}

			case State.STATE_COMPLETE: {
				break;
			}
		}
	}

	/// <summary>
	/// Guarded by obtainability rather than by m_state, so a repeat click after pickup adds
	/// nothing.
	/// </summary>
	void OnFirewoodClicked() {
		if (Model.Instance.IsItemObtainable("item_c1a2_firewood")) {
			Model.Instance.AddInventoryItem("item_c1a2_firewood");

			firewood.SetTrigger("pickup");
			SoundManager.Instance.PlayOneShot("audio/sfx_itempickup");

			m_state = State.STATE_COMPLETE;
		}
	}
}
