/*
 * Shows the cut firewood only after the log was cut and while the firewood item can still be
 * picked up.
 */
using UnityEngine;

public class PuzzleC1A2LogCut : MonoBehaviour {
	void Start () {
		bool isLogCut = Model.Instance.IsEventComplete(PuzzleBackyardTrunkAct2.EVENT_PUZZLE_BACKYARD_LOGS_CUT);
		bool isFirewoodObtainable = Model.Instance.IsItemObtainable("item_c1a2_firewood");

		gameObject.SetActive(isLogCut && isFirewoodObtainable);
	}
}
