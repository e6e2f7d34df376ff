/*
 * Shows the burnt firewood once the matches are used. Otherwise it shows the unburnt firewood if
 * the firewood item was used.
 */
using UnityEngine;

public class PuzzleC1A2LoungeFireplace : MonoBehaviour {
	public GameObject firewood;
	public GameObject firewoodBurnt;

	void Start() {
		firewoodBurnt.SetActive(Model.Instance.IsItemUsed("item_c1a2_matches"));
		firewood.SetActive(!firewoodBurnt.activeSelf && Model.Instance.IsItemUsed("item_c1a2_firewood"));
	}
}
