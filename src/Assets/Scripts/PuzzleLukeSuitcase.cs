/*
 * Runs a suitcase combination lock whose wheels all start at 1 each time the scene loads. Each
 * click plays a click sound and turns one wheel up, wrapping from 9 to 0. When the first wheels
 * equal the numbers in sequence, the wheels are disabled and the unlocked event is saved and
 * broadcast. The scene then transitions to the zoomed suitcase.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleLukeSuitcase : MonoBehaviour {
	public List<ColliderClick> combinationClick;
	public List<TextMesh> combinationText;

	private List<int> combinationNumbers;
	private int[] sequence = new int[3] { 3, 9, 4 };

	private void Start() {
		combinationNumbers = new List<int>();

		for (int i = 0; i < combinationClick.Count; i++) {
			combinationClick[i].onClickIndexCallback = OnCombinationClick;
			// Only the stored number starts at 1; the wheel text is left as set in the scene until
			// its first click.
			combinationNumbers.Add(1);
		}
	}

	private void OnCombinationClick(int _index) {
		SoundManager.Instance.PlayOneShot("audio/sfx_generic_click");

		int number = combinationNumbers[_index] + 1;

		// Wraps around: a wheel at 9 becomes 0.
		if (number > 9) {
			number = 0;
		}

		combinationNumbers[_index] = number;
		combinationText[_index].text = number.ToString();

		if (IsComplete()) {
			for (int i = 0; i < combinationClick.Count; i++) {
				combinationClick[i].onClickIndexCallback = null;
			}

			SoundManager.Instance.PlayOneShot("audio/sfx_door_unlocked");

			Model.Instance.EventComplete("event_luke_suitcase_unlocked");
			EventManager.Instance.BroadcastEvent(new GameEvent(GameEvent.GameEventType.EVENT_EVENT_COMPLETE, "event_luke_suitcase_unlocked"));

			Level.Instance.TransitionToScene("c1a1_zoom_luke_suitcase");
		}
	}

	private bool IsComplete() {
		// Compares only as many wheels as sequence has numbers, so there must be at least three
		// wheels.
		for (int i = 0; i < sequence.Length; i++) {
			if (combinationNumbers[i] != sequence[i]) {
				return false;
			}
		}

		return true;
	}
}
