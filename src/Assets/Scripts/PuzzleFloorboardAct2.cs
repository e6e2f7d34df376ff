/*
 * A floorboard that knocks when clicked without the hammer, with a hollow sound if isHallow is
 * set. Using the hammer on a hollow board consumes it, opens the board and calls
 * onNailsRemovedCallback. Later clicks call onSuccessCallback. The hammer does nothing on a solid
 * board. The open state is not saved.
 */
using UnityEngine;

[RequireComponent(typeof(ColliderClick))]
public class PuzzleFloorboardAct2 : MonoBehaviour {
	public OnCallback onSuccessCallback;
	public OnCallback onNailsRemovedCallback;
	public bool isHallow;

	private bool isOpen;

	void Start () {
		GetComponent<ColliderClick>().onClickCallback = OnClick;
	}

	void OnClick () {
		// Ignores clicks that land on UI elements over the board.
		if (Utils.IsPointerOverUIObject()) {
			return;
		}

		if (isOpen) {
			if (onSuccessCallback != null) {
				onSuccessCallback();
			}
		}
		else {
			if (Model.Instance.GetInventoryItemSelected() == "item_c1a2_hammer") {
				if (isHallow) {
					isOpen = true;

					Model.Instance.UseSelectedInventoryItem();

					if (onNailsRemovedCallback != null) {
						onNailsRemovedCallback();
					}
				}
			}
			else {
				SoundManager.Instance.PlayOneShot(isHallow ? "audio/sfx_knock_hallow" : "audio/sfx_knock");
			}
		}
	}
}
