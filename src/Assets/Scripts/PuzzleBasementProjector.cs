/*
 * Hides the projector slides until the required item is used on the projector. A click with that
 * item selected consumes it and shows every slide, which stay shown on later loads.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleBasementProjector : MonoBehaviour {
	public string requiredItem = string.Empty;
	public List<GameObject> slides;

	private bool m_requiredItemUsed = false;

	void Start() {
		GetComponent<ColliderClick>().onClickCallback = OnClick;

		// Read once here; later uses are tracked in m_requiredItemUsed.
		m_requiredItemUsed = Model.Instance.IsItemUsed(requiredItem);

		if (!m_requiredItemUsed) {
			foreach (GameObject slide in slides) {
				slide.SetActive(false);
			}
		}
	}

	void OnClick() {
		if (!m_requiredItemUsed && Model.Instance.GetInventoryItemSelected() == requiredItem) {
			Model.Instance.UseSelectedInventoryItem();

			m_requiredItemUsed = true;

			foreach (GameObject slide in slides) {
				slide.SetActive(true);
			}
		}
	}
}
