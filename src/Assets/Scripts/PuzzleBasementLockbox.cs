/*
 * Runs a lockbox with digit wheels that open it once they show the code in m_sequence. Each click
 * turns one wheel from 0 to 9 and back to 0, and the digit is saved, so partial progress survives
 * reloads. Matching the code saves the unlocked event, shows the solved digits, disables the
 * wheels and makes the lid clickable. Clicking the lid saves the open event, hides the lid, shows
 * the contents and points the scene's left and right exits at the stuck cinematic. Start picks the
 * state from those two saved events, open first.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleBasementLockbox : MonoBehaviour {
	public List<ColliderClick> codeColliderCallbacks;
	public List<TextMesh> codeText;
	public GameObject lockboxLid;
	public GameObject lockboxContents;
	public GameScene gameScene;

	/// <summary>
	/// Created only in the LOCKED state, the only state where wheel clicks are wired.
	/// </summary>
	private int[] m_code = null;
	private int[] m_sequence = new int[2] { 2, 4 };

	enum State {
		LOCKED,
		UNLOCKED,
		OPEN,
	};

	private State m_state = State.LOCKED;

	void Start () {
		if (Model.Instance.IsEventComplete(Events.EVENT_ID_C1A2_LOCKBOX_OPEN)) {
			SetState(State.OPEN);
		}
		else if (Model.Instance.IsEventComplete(Events.EVENT_ID_C1A2_LOCKBOX_UNLOCKED)) {
			SetState(State.UNLOCKED);
		}
		else {
			SetState(State.LOCKED);
		}
	}

	void OnCodeClick(int _index) {
		// Wraps around: a wheel at 9 becomes 10 and is set back to 0.
		m_code[_index]++;
		if (m_code[_index] >= 10) {
			m_code[_index] = 0;
		}
		codeText[_index].text = m_code[_index].ToString();

		Model.Instance.SetSaveInt("puzzle_basement_lockbox_" + _index.ToString(), m_code[_index]);

		SoundManager.Instance.PlayOneShot("audio/sfx_safe_click");

		if (IsCodeComplete()) {
			Model.Instance.EventComplete(Events.EVENT_ID_C1A2_LOCKBOX_UNLOCKED);
			SetState(State.UNLOCKED);
		}
	}

	bool IsCodeComplete() {
		// Only the first m_sequence.Length wheels are compared; any further wheels may show
		// anything.
		for (int i = 0; i < m_sequence.Length; i++) {
			if (m_sequence[i] != m_code[i]) {
				return false;
			}
		}
		return true;
	}

	void OnLockboxLidPressed() {
		if (m_state == State.UNLOCKED) {
			Model.Instance.EventComplete(Events.EVENT_ID_C1A2_LOCKBOX_OPEN);
			SetState(State.OPEN);
		}
	}

	void SetState(State _state) {
		m_state = _state;

		switch (m_state) {
			case State.LOCKED: {
				// The wheel colliders and texts are expected to line up index for index with this
				// array.
				m_code = new int[codeText.Count];
				for (int i = 0; i < codeColliderCallbacks.Count; i++) {
					m_code[i] = Model.Instance.GetSaveInt("puzzle_basement_lockbox_" + i.ToString(), 0);
					codeColliderCallbacks[i].onClickIndexCallback = OnCodeClick;
					codeText[i].text = m_code[i].ToString();
				}
				lockboxLid.SetActive(true);
				lockboxContents.SetActive(false);
				break;
			}

			case State.UNLOCKED: {
				SoundManager.Instance.PlayOneShot("audio/sfx_door_unlocked");

				// Shows the solved digits directly, which also covers loading an unlocked box
				// whose saved digits are not used.
				for (int i = 0; i < m_sequence.Length; i++) {
					codeText[i].text = m_sequence[i].ToString();
				}
				foreach (ColliderClick collider in codeColliderCallbacks) {
					collider.onClickIndexCallback = null;
				}
				lockboxLid.GetComponent<ColliderClick>().onClickCallback = OnLockboxLidPressed;
				lockboxLid.SetActive(true);
				lockboxContents.SetActive(false);
				break;
			}

			case State.OPEN: {
				// Both scene exits lead to the same cinematic once the box is open.
				gameScene.leftScene = "cinematic_stuck";
				gameScene.rightScene = "cinematic_stuck";
				lockboxLid.SetActive(false);
				lockboxContents.SetActive(true);
				break;
			}
		}
	}
}
