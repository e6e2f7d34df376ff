/*
 * Shows the placed log only between placing the wood and cutting it, using the trunk puzzle's
 * saved flags.
 */
using UnityEngine;

public class PuzzleC1A2Log : MonoBehaviour {
	void Start () {
		bool isLogPlaced = Model.Instance.IsItemUsed("item_c1a2_wood");
		bool isLogCut = Model.Instance.IsEventComplete(PuzzleBackyardTrunkAct2.EVENT_PUZZLE_BACKYARD_LOGS_CUT);

		gameObject.SetActive(isLogPlaced && !isLogCut);
	}
}
