/*
 * Shows the kettle while its saved flag is 1, the default.
 */
using UnityEngine;

public class PuzzleC1A2Kettle : MonoBehaviour {
	public GameObject kettle;

	void Start () {
		kettle.SetActive(Model.Instance.GetSaveInt("event_c1a2_kettle_on", 1) == 1 ? true : false);
	}
}
