/*
 * Controls a pegboard that opens once pegs fill the required slots and then leads to a cinematic
 * after a click. Start picks the state from the saved pegboard and book events, and only
 * INCOMPLETE subscribes CheckPuzzleComplete to each peg. Solving saves the event and freezes the
 * pegs, and it starts the open animation if both shelves were already solved at Start.
 * OnPegboardOpened moves the board to OPEN, and the next mouse release not over UI enters
 * CINEMATIC, which saves the bookcase event and changes scene.
 */
using System;
using UnityEngine;

public class PuzzleC2A2Pegboard : MonoBehaviour
{
	private enum State
	{
		STATE_INCOMPLETE = 0,
		STATE_COMPLETE = 1,
		STATE_OPEN = 2,
		STATE_CINEMATIC = 3
	}

	public PuzzleC2A2Peg[] pegBoard;

	public int[] requiredPegIndexes;

	private State m_state;

	private Animator m_animator;

	/// <summary>
	/// This value is read only at Start.
	/// </summary>
	private bool m_booksComplete;

	private void Start()
	{
		m_animator = GetComponent<Animator>();
		bool pegboardComplete = Model.Instance.IsEventComplete(Events.EVENT_ID_C2A2_PEGBOARD);
		m_booksComplete = Model.Instance.IsEventComplete(Events.EVENT_ID_C2A2_BOOKS_BOTTOM) && Model.Instance.IsEventComplete(Events.EVENT_ID_C2A2_BOOKS_TOP);
		if (pegboardComplete && m_booksComplete)
		{
			PuzzleComplete();
			m_animator.SetTrigger("opened");
			SetState(State.STATE_OPEN);
		}
		else if (pegboardComplete)
		{
			PuzzleComplete();
			SetState(State.STATE_COMPLETE);
		}
		else
		{
			SetState(State.STATE_INCOMPLETE);
		}
	}

	private void CheckPuzzleComplete()
	{
		Utils.Log("CheckPuzzleComplete");
		foreach (PuzzleC2A2Peg peg in pegBoard)
		{
			for (int j = 0; j < requiredPegIndexes.Length; j++)
			{
				// Only pegs whose pegIndex appears in requiredPegIndexes must be filled; other
				// slots, and which peg item sits in a slot, are ignored.
				if (peg.pegIndex == requiredPegIndexes[j] && !peg.IsPegActive())
				{
					return;
				}
			}
		}
		Model.Instance.EventComplete(Events.EVENT_ID_C2A2_PEGBOARD);
		PuzzleComplete();
		SoundManager.Instance.PlayOneShot("audio/sfx_door_unlocked");
		if (m_booksComplete)
		{
			m_animator.SetBool("open", true);
		}
		SetState(State.STATE_COMPLETE);
	}

	private void PuzzleComplete()
	{
		foreach (PuzzleC2A2Peg peg in pegBoard)
		{
			peg.PuzzleComplete();
		}
	}

	public void OnPegboardOpened()
	{
		Utils.Log("OnPegboardOpened");
		SetState(State.STATE_OPEN);
	}

	private void Update()
	{
		if (m_state == State.STATE_OPEN && Input.GetMouseButtonUp(0) && !Utils.IsPointerOverUIObject())
		{
			SetState(State.STATE_CINEMATIC);
		}
	}

	private void SetState(State _state)
	{
		m_state = _state;
		switch (m_state)
		{
		case State.STATE_INCOMPLETE:
		{
			foreach (PuzzleC2A2Peg peg in pegBoard)
			{
				peg.onPegPlacedCallback += new OnCallback(CheckPuzzleComplete);
			}
			break;
		}
		case State.STATE_CINEMATIC:
			Model.Instance.EventComplete(Events.EVENT_ID_C2A2_BOOKCASE);
			Level.Instance.TransitionToScene("cinematic_urn", Transition.TransitionType.TRANSITION_NOTHING, Vector2.zero, true);
			break;
		}
	}
}
