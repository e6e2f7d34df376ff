/*
 * Shows either the floorboard puzzle or its uncovered clue, depending on whether the floorboards
 * event is saved as complete. While it is not, it listens to hallowFloorboard, and either of its
 * two callbacks hides the boards, reveals the clue and records the event.
 */
using UnityEngine;

public class PuzzleFloorboardsAct2 : MonoBehaviour {

	public GameObject floorboardParent;
	public GameObject clue;
	public GameObject nails;
	private PuzzleFloorboardAct2[] floorboards;
	public PuzzleFloorboardAct2 hallowFloorboard;

	/* LIFECYCLE */

	private void Start()
	{
		if(Model.Instance.IsEventComplete(Events.EVENT_ID_C1A2_FLOORBOARDS))
		{
			floorboardParent.SetActive(false);
			nails.SetActive(false);
			clue.SetActive(true);
		}
		else
		{
			floorboardParent.SetActive(true);
			clue.SetActive(false);
			hallowFloorboard.onSuccessCallback = new OnCallback(OnFloorboardSuccess);
			hallowFloorboard.onNailsRemovedCallback = new OnCallback(OnNailsRemoved);
		}
	}

	/// <summary>
	/// Removing the nails counts as solving the puzzle, so the nails are hidden and then the shared
	/// success path runs.
	/// </summary>
	private void OnNailsRemoved()
	{
		nails.SetActive(false);
		OnFloorboardSuccess();
	}

	/* CALLBACKS */

	private void OnFloorboardSuccess()
	{
		floorboardParent.SetActive(false);
		clue.SetActive(true);
		SoundManager.Instance.PlayOneShot("audio/sfx_floorboard", 1F);
		Model.Instance.EventComplete(Events.EVENT_ID_C1A2_FLOORBOARDS);
	}
}
