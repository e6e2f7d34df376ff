/*
 * Lights the lounge fireplace by using the firewood and then the matches on it, in that order.
 * m_currentItemIndex counts the items placed and picks the next one accepted. Placing the last
 * item plays the strike sound, starts the fire loop when sound is enabled, shows the clue and
 * broadcasts the fireplace event. Start restores the placed items, the clue and the fire sound
 * from used items. The click handler is only wired while the clue is hidden.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ColliderClick))]
public class PuzzleFireplaceAct2 : MonoBehaviour {
	public List<GameObject> items;
	public GameObject clue;
	public AudioSource sfxFire;

	private string[] m_requiredItems = new string[2] { "item_c1a2_firewood", "item_c1a2_matches" };

	private int m_currentItemIndex = 0;

	void Start() {
		for (int i = 0; i < m_requiredItems.Length; i++) {
			if (Model.Instance.IsItemUsed(m_requiredItems[i])) {
				// Counts used items as placed in list order.
				m_currentItemIndex++;
				items[i].SetActive(true);
			}
		}

		clue.SetActive(IsAllActive());

		if (Model.Instance.IsSFXEnabled() && Model.Instance.IsItemUsed("item_c1a2_matches")) {
			sfxFire.Play();
		}

		if (!clue.activeSelf) {
			GetComponent<ColliderClick>().onClickCallback = OnClick;
		}
	}

	bool IsAllActive() {
		return m_requiredItems.Length == m_currentItemIndex;
	}

	void OnClick() {
		if (m_currentItemIndex < m_requiredItems.Length) {
			// Only the next item in order is accepted; selecting the matches before the firewood
			// does nothing.
			if (m_requiredItems[m_currentItemIndex] == Model.Instance.GetInventoryItemSelected()) {
				if (Model.Instance.IsSFXEnabled() && m_requiredItems[m_currentItemIndex] == "item_c1a2_firewood") {
					SoundManager.Instance.PlayOneShot("audio/sfx_place_firewood");
				}

				Model.Instance.UseSelectedInventoryItem();

				items[m_currentItemIndex++].SetActive(true);

				if (IsAllActive()) {
					SoundManager.Instance.PlayOneShot("audio/sfx_match_strike");

					if (Model.Instance.IsSFXEnabled() && Model.Instance.IsItemUsed("item_c1a2_matches")) {
						sfxFire.Play();
					}

					clue.SetActive(true);

					EventManager.Instance.BroadcastEvent(new GameEvent(GameEvent.GameEventType.EVENT_EVENT_COMPLETE, Events.EVENT_ID_C1A2_FIREPLACE));
				}
			}
		}
	}
}
