/*
 * Runs a keypad lock made of lit buttons and a row of indicator lights. Each press lights a button
 * and saves it, building a set of pressed buttons. When that set equals one of the unsolved codes,
 * in any order, the code is saved as solved, the keypad clears and the next light turns on. When
 * every light is lit, the basement unlock event completes and the scene transitions to the lounge
 * one second later. If every button is pressed without a match, a two-second timer clears the
 * keypad. The reset button clears it at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleBasementLockAct2 : MonoBehaviour {
	public List<PuzzleC1A2LockLight> lights;
	public List<SpriteRenderer> buttons;
	public ColliderClick resetButton;

	enum State {
		STATE_INCOMPLETE,
		STATE_COMPLETE,
		STATE_EXIT,
	};

	/// <summary>
	/// A value type, so IsSequenceCorrect must write a changed copy back into m_sequences for the
	/// solved flag to stick.
	/// </summary>
	public struct CodeSequence {
		public string identifier;
		public int[] sequence;
		public bool complete;

		public CodeSequence(string _identifier, int[] _sequence) {
			identifier = _identifier;
			sequence = _sequence;
			complete = Model.Instance.IsEventComplete(identifier);
		}
	};

	private List<CodeSequence> m_sequences;
	private List<int> m_currentSequence;
	/// <summary>
	/// Counts down the automatic clear after all buttons are pressed. The clear in Update only runs
	/// while this timer is unfinished.
	/// </summary>
	private Timer m_waitingTimer;
	private State m_state;
	private Timer m_timer = new Timer(1.0f);

	void Start() {
		resetButton.onClickCallback += OnReset;

		m_waitingTimer = new Timer(2.0f);
		// The timer starts at its full duration, so the keypad is not cleared until OnButtonClick
		// resets it.
		m_waitingTimer.timer = m_waitingTimer.duration;

		m_currentSequence = new List<int>();

		m_sequences = new List<CodeSequence>();
		m_sequences.Add(new CodeSequence("c1a2_basement_lock_sequence_0", new int [] { 0, 5, 10, 15, 20, 21, 22, 23, 24, 19, 14, 13, 12 }));
		m_sequences.Add(new CodeSequence("c1a2_basement_lock_sequence_1", new int [] { 1, 6, 11, 16, 21, 22, 23, 3, 8, 13, 18 }));
		m_sequences.Add(new CodeSequence("c1a2_basement_lock_sequence_2", new int [] { 0, 4, 6, 7, 8, 11, 13, 16, 17, 18, 20, 24 }));
		m_sequences.Add(new CodeSequence("c1a2_basement_lock_sequence_3", new int [] { 0, 1, 2, 7, 12, 13, 14, 19, 22, 23, 24 }));

		// With every code already solved, the buttons are never wired, so the keypad stays inert.
		// Otherwise the pressed buttons are restored from the save.
		if (!UpdateLights()) {
			for (int i = 0; i < buttons.Count; i++) {
				buttons[i].GetComponent<ColliderClick>().onClickIndexCallback = OnButtonClick;

				if (Model.Instance.GetSaveInt("c1a2_keypad_" + i.ToString(), 0) == 1) {
					buttons[i].enabled = true;
					m_currentSequence.Add(i);
				}
			}
		}
	}

	void OnReset() {
		SoundManager.Instance.PlayOneShot("audio/sfx_keypad_key");
		ClearCurrentSequence();
	}

	void Update() {
		// The count check keeps an empty keypad from being cleared again.
		if (m_currentSequence.Count > 0 && !m_waitingTimer.IsComplete() && m_waitingTimer.Update(Time.deltaTime)) {
			ClearCurrentSequence();
		}

		// Waits the one-second m_timer after the last code before leaving the scene.
		if (m_state == State.STATE_COMPLETE && m_timer.Update(Time.deltaTime)) {
			SetState(State.STATE_EXIT);
		}
	}

	void SetState(State _state) {
		m_state = _state;

		switch (m_state) {
			case State.STATE_COMPLETE: {
				m_timer.Reset();
				break;
			}

			case State.STATE_EXIT: {
				Level.Instance.TransitionToScene("c1a2_lounge", Transition.TransitionType.TRANSITION_ZOOM_OUT);
				break;
			}
		}
	}

	void OnButtonClick(int _index) {
		if (m_state != State.STATE_INCOMPLETE) {
			return;
		}

		// Pressing an already lit button is ignored, so the pressed set never holds duplicates.
		if (!IsButtonInSequence(_index)) {
			SoundManager.Instance.PlayOneShot("audio/sfx_keypad_key");

			m_currentSequence.Add(_index);
			buttons[_index].enabled = true;
			Model.Instance.SetSaveInt("c1a2_keypad_" + _index.ToString(), 1);

			// When every button is lit, no code is checked and the keypad clears after the waiting
			// timer.
			if (!IsAvailableButton()) {
				m_waitingTimer.Reset();
			}
			else {
				if (IsSequenceCorrect()) {
					// The keypad is emptied after each solved code so the next code starts from no
					// pressed buttons.
					ClearCurrentSequence();

					if (UpdateLights()) {
						SoundManager.Instance.PlayOneShot("audio/sfx_door_unlocked");

						Model.Instance.EventComplete(Events.EVENT_ID_C1A2_BASEMENT_UNLOCKED);

						foreach (SpriteRenderer button in buttons) {
							button.GetComponent<ColliderClick>().onClickIndexCallback = null;
						}

						SetState(State.STATE_COMPLETE);
					}
					else {
						SoundManager.Instance.PlayOneShot("audio/sfx_keypad_success");
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true while at least one button is still unlit.
	/// </summary>
	bool IsAvailableButton() {
		foreach (SpriteRenderer button in buttons) {
			if (!button.enabled) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Lights the first N lights for N solved codes, whichever codes they are. It returns true once
	/// all lights are lit; with four codes and four lights, that means all four are solved.
	/// </summary>
	bool UpdateLights() {
		int count = 0;

		foreach (CodeSequence sequence in m_sequences) {
			if (sequence.complete) {
				lights[count++].Complete();
			}
		}

		return count == lights.Count;
	}

	void ClearCurrentSequence() {
		m_currentSequence.Clear();

		for (int i = 0; i < buttons.Count; i++) {
			Model.Instance.SetSaveInt("c1a2_keypad_" + i.ToString(), 0);
			buttons[i].enabled = false;
		}
	}

	bool IsButtonInSequence(int _index) {
		for (int i = 0; i < m_currentSequence.Count; i++) {
			if (m_currentSequence[i] == _index) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Because pressed buttons are distinct, a count equal to the code length means the two sets
	/// are the same. For example, pressing exactly the eleven numbers of the second code in any
	/// order matches it. Only the first matching unsolved code is marked per call.
	/// </summary>
	bool IsSequenceCorrect() {
		for (int j = 0; j < m_sequences.Count; j++) {
			CodeSequence sequence = m_sequences[j];

			if (!sequence.complete) {
				int validCount = 0;

				if (sequence.sequence.Length == m_currentSequence.Count) {
					for (int i = 0; i < sequence.sequence.Length; i++) {
						for (int k = 0; k < m_currentSequence.Count; k++) {
							if (sequence.sequence[i] == m_currentSequence[k]) {
								validCount++;
								break;
							}
						}
					}
				}

				if (validCount == sequence.sequence.Length) {
					sequence.complete = true;
				}

				if (sequence.complete) {
					m_sequences[j] = sequence;

					Model.Instance.EventComplete(sequence.identifier);
					return true;
				}
			}
		}

		return false;
	}
}
