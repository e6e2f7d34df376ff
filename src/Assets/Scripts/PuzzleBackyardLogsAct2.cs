/*
 * Lets the player pick up the backyard logs once. The wood item adds to the inventory on the first
 * click, and the missing-logs sprite shows from then on and on later scene loads.
 */
using UnityEngine;

public class PuzzleBackyardLogsAct2 : MonoBehaviour {
	public Sprite spriteLogsMissing = null;

	void Start() {
		if (!Model.Instance.IsItemObtainable("item_c1a2_wood")) {
			GetComponent<SpriteRenderer>().sprite = spriteLogsMissing;
		}
		else {
			GetComponent<ColliderClick>().onClickCallback = OnClick;
		}
	}

	void OnClick() {
		if (Model.Instance.IsItemObtainable("item_c1a2_wood")) {
			// The callback is cleared before the item is added, so a second click cannot run this
			// again.
			GetComponent<ColliderClick>().onClickCallback = null;
			GetComponent<SpriteRenderer>().sprite = spriteLogsMissing;

			SoundManager.Instance.PlayOneShot("audio/sfx_itempickup");

			Model.Instance.AddInventoryItem("item_c1a2_wood");
		}
	}
}
