/*
 * Drives the shed lock: a 5x5 grid of buttons, indexed y * 5 + x, on which the player picks a
 * start cell and then clicks arrows to slide a lit path until every non-blocked cell is filled.
 * Several layouts, chosen with the puzzles selector buttons, each have their own saved completion
 * flag. Solving one moves on to the next incomplete layout after a one-second pause, and solving
 * all of them records the shed unlocked event and leaves for transitionOutScene. Update only
 * counts down timers, and SetState starts them on entry to each state.
 */
using UnityEngine;

public class PuzzleShedLock : MonoBehaviour
{
	public PuzzleShedLockButton[] buttons;
	public PuzzleShedLockPuzzleButton[] puzzles;
	public ColliderClick resetButton;
	public string transitionOutScene = string.Empty;
	public string zoomOutObject = string.Empty;
	private const int m_buttonsX = 5;
	private const int m_buttonsY = 5;
	private PuzzleShedLock.State m_state;
	/// <summary>
	/// A value of -1 means no layout has been chosen yet; m_currentIndex likewise uses -1 for no
	/// selected cell.
	/// </summary>
	private int m_currentPuzzle = -1;
	private int m_currentIndex = -1;
	private Timer m_transitionDelay;
	private Timer m_resetTimer = new Timer(1f);

	enum State
	{
		STATE_ACTIVE,
		STATE_RESET,
		STATE_PUZZLE_COMPLETE,
		STATE_UNLOCKED,
		STATE_EXIT
	}

	private void Start()
	{
		// initialise
		m_transitionDelay = new Timer(1F);

		// setup callbacks
		resetButton.onClickCallback += new OnCallback(OnReset);
		foreach(PuzzleShedLockButton button in buttons)
			button.GetComponent<ColliderClick>().onClickIndexCallback = new OnCallbackIndex(OnButtonCallback);

		// setup puzzle
		for(int i = 0; i < puzzles.Length; i++)
		{
			puzzles[i].GetComponent<ColliderClick>().onClickIndexCallback = new OnCallbackIndex(OnPuzzleCallback);
			// Selector visuals come from the save: complete layouts show their on sprite, the
			// others their up sprite.
			if(Model.Instance.GetSaveInt("SHED_LOCK_" + i + "_COMPLETE", 0) == 1)
				puzzles[i].SetComplete();
			else
				puzzles[i].SetUp();
		}

		// start the initial puzzle
		OnPuzzleCallback(GetNextIncompletePuzzle(m_currentPuzzle));
	}

	private void OnReset()
	{
		SoundManager.Instance.PlayOneShot("audio/sfx_keypad_key", 1);
		ResetPuzzle();
	}

	private int GetNextIncompletePuzzle(int _puzzle)
	{
		// get the next incomplete puzzle
		int count = 0;
		bool found = false;
		// Checks up to Length + 1 slots, wrapping past the end. With four layouts and _puzzle at
		// -1 it tries 0, 1, 2, 3 and 0; starting from 1 with 2 done, it returns 3. When all are
		// done it falls back to 0, which OnPuzzleCallback then ignores as complete.
		while(!found && count <= puzzles.Length)
		{
			_puzzle++;
			if(_puzzle >= puzzles.Length)
				_puzzle = 0;

			count++;
			if(Model.Instance.GetSaveInt("SHED_LOCK_" + _puzzle + "_COMPLETE", 0) == 0)
			{
				found = true;
			}
		}
	
		// if there are no incomplete puzzles, then start with the first
		return found ? _puzzle : 0;
	}

	private void Update()
	{
		switch(m_state) 
		{
			case State.STATE_RESET:
				// A dead-end selection stays on screen for a second before the grid is cleared.
				if(m_resetTimer.Update(Time.deltaTime))
				{
					ResetPuzzle();
				}
			break;
			case State.STATE_PUZZLE_COMPLETE:
				// wait a second to display the puzzle complete state and then switch to the next puzzle
				if(m_transitionDelay.Update(Time.deltaTime))
				{
					// The state must become ACTIVE first, because OnPuzzleCallback returns early
					// in any other state.
					SetState(PuzzleShedLock.State.STATE_ACTIVE);
					OnPuzzleCallback(GetNextIncompletePuzzle(m_currentPuzzle));
				}
			break;
			case State.STATE_UNLOCKED:
				// wait a second to show the whole puzzle in its complete state and then transition out
				if(m_transitionDelay.Update(Time.deltaTime))
				{
					SetState(PuzzleShedLock.State.STATE_EXIT);
				}
			break;
		}
	}

	private void SetState(PuzzleShedLock.State _state)
	{
		m_state = _state;

		// decide what to do on entry to this state
		switch(m_state) 
		{
			case State.STATE_ACTIVE:
			break;
			case State.STATE_RESET:
				m_resetTimer.Reset();
			break;
			case State.STATE_PUZZLE_COMPLETE:
				m_transitionDelay.Reset();
				break;
			case State.STATE_UNLOCKED:
				m_transitionDelay.Reset();			
			break;
			case State.STATE_EXIT:
				Level.Instance.TransitionToScene(transitionOutScene, Transition.TransitionType.TRANSITION_NOTHING, Vector2.zero, false);
			break;
		}
	}

	public void OnButtonCallback(int _index)
	{
		Utils.Log("OnButtonCallback: " + _index);
		// Clicks during the reset, completion or exit pauses are ignored.
		if(m_state != State.STATE_ACTIVE)
			return;

		// first selection (any index can be selected at the start to make it easy)
		if(m_currentIndex == -1)
		{
			SelectIndex(_index);
			SoundManager.Instance.PlayOneShot("audio/sfx_keypad_key", 1);
			return;
		}

		PuzzleShedLockButton button = buttons[_index];
		// After the first pick only arrow cells respond; clicks on any other cell do nothing.
		if(button.IsArrow())
		{
			SoundManager.Instance.PlayOneShot("audio/sfx_keypad_key", 1);

			// get current selected coordinates
			int x = m_currentIndex % m_buttonsX;
			int y = m_currentIndex / m_buttonsX;
			int dx = 0;
			int dy = 0;

			// get the movement offset
			if(button.GetState() == PuzzleShedLockButton.ButtonState.LEFT)
				dx = -1;
			if(button.GetState() == PuzzleShedLockButton.ButtonState.RIGHT)
				dx = 1;
			if(button.GetState() == PuzzleShedLockButton.ButtonState.UP)
				dy = -1;
			if(button.GetState() == PuzzleShedLockButton.ButtonState.DOWN)
				dy = 1;

			// clear any arrow neighbours as they will no longer be needed
			ClearArrow(x - 1, y);
			ClearArrow(x + 1, y);
			ClearArrow(x, y - 1);
			ClearArrow(x, y + 1);

			// walk in the direction specified to turn on buttons
			bool waypoint = false;
			// The arrows just cleared are OFF again, so the walk treats them as free cells. The
			// walk starts on the selected cell itself, which CanTurnOn allows, so that cell is lit
			// too. It then lights each free cell in the arrow's direction until it meets a lit or
			// blocked cell or the grid edge. For example, from (2,1), index 7, a RIGHT click along
			// an empty row lights 7, 8 and 9 and leaves m_currentIndex at 9.
			while(!waypoint)
			{
				PuzzleShedLockButton pathButton = buttons[(y * m_buttonsX) + x];
				if(pathButton.CanTurnOn())
				{
					pathButton.SetState(PuzzleShedLockButton.ButtonState.ON);
					m_currentIndex = (y * m_buttonsX) + x;
				}
				else
				{
					waypoint = true;
				}

				// next increment
				x += dx;
				y += dy;

				// gone too far? exit
				if(x < 0 || x >= m_buttonsX || y < 0 || y >= m_buttonsY)
					waypoint = true;
			}

			// select final button
			buttons[m_currentIndex].SetState(PuzzleShedLockButton.ButtonState.OFF);
			// The end cell was just set back from ON to OFF because SelectIndex refuses ON cells;
			// here it becomes SELECTED and gets arrows on its free neighbours.
			SelectIndex(m_currentIndex);

			// check for puzzle complete
			if(IsPuzzleComplete())
			{
				Utils.Log("Complete!");
				SoundManager.Instance.PlayOneShot("audio/sfx_keypad_success", 1);
				// A filled grid leaves the last cell with no free neighbour, so SelectIndex has
				// just entered STATE_RESET. The SetState calls below replace that state before its
				// timer can clear the solved grid.
				Model.Instance.SetSaveInt("SHED_LOCK_" + m_currentPuzzle + "_COMPLETE", 1);
				puzzles[m_currentPuzzle].GetComponent<PuzzleShedLockPuzzleButton>().SetComplete();
				if(IsComplete())
				{
					Utils.Log("Puzzle complete!");
					PuzzleComplete();
				}
				else
					SetState(PuzzleShedLock.State.STATE_PUZZLE_COMPLETE);
			}
		}
	}

	/// <summary>
	/// Records the unlock event at once; the scene change waits for the STATE_UNLOCKED delay.
	/// </summary>
	private void PuzzleComplete()
	{
		Model.Instance.EventComplete(Events.EVENT_ID_C1A3_SHED_UNLOCKED);
		SoundManager.Instance.PlayOneShot("audio/sfx_door_unlocked", 1);
		SetState(PuzzleShedLock.State.STATE_UNLOCKED);
	}

	private bool IsPuzzleComplete()
	{
		foreach(PuzzleShedLockButton button in buttons)
		{
			PuzzleShedLockButton.ButtonState state = button.GetState();
			// The grid counts as solved when no cell is OFF or still showing an arrow.
			if(state != PuzzleShedLockButton.ButtonState.ON && state != PuzzleShedLockButton.ButtonState.BLOCKED && state != PuzzleShedLockButton.ButtonState.SELECTED)
				return false;
		}

		return true;
	}

	private bool IsComplete()
	{
		// check overall puzzle states
		for(int i = 0; i < puzzles.Length; i++)
		{
			if(Model.Instance.GetSaveInt("SHED_LOCK_" + i + "_COMPLETE", 0) == 0)
				return false;
		}

		return true;
	}

	public void OnPuzzleCallback(int _index)
	{
		// Ignored outside STATE_ACTIVE and for layouts already saved as complete. Choosing the
		// current layout again re-runs its setup and wipes the path in progress.
		if(m_state != State.STATE_ACTIVE || Model.Instance.GetSaveInt("SHED_LOCK_" + _index + "_COMPLETE", 0) == 1)
			return;

		// reset the current active puzzle
		if(m_currentPuzzle >= 0)
			puzzles[m_currentPuzzle].Reset();

		// now select this puzzle
		m_currentPuzzle = _index;
		Model.Instance.SetSaveInt("SHED_LOCK_PUZZLE", m_currentPuzzle);
		puzzles[m_currentPuzzle].SetDown();
		SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1);

		// setup the puzzle
		switch(_index)
		{
			case 0:
				SetupPuzzle0();
			break;
			case 1:
				SetupPuzzle1();
			break;
			case 2:
				SetupPuzzle2();
			break;
			case 3:
				SetupPuzzle3();
			break;
		}
	}

	private void ResetPuzzle()
	{
		// ignore reset during puzzle completion
		if(m_state == State.STATE_PUZZLE_COMPLETE)
			return;

		// reset all buttons
		m_currentIndex = -1;
		// Blocked cells keep their state so the current layout survives a reset; the reset button
		// does nothing during the completion pause.
		foreach(PuzzleShedLockButton button in buttons)
		{
			if(button.GetState() != PuzzleShedLockButton.ButtonState.BLOCKED)
				button.SetState(PuzzleShedLockButton.ButtonState.OFF);
		}

		// if in reset state, move back to active
		if(m_state == State.STATE_RESET)
			SetState(PuzzleShedLock.State.STATE_ACTIVE);
	}

	/// <summary>
	/// Unlike ResetPuzzle, this also clears blocked cells, so a new layout never inherits the
	/// previous layout's blocks.
	/// </summary>
	private void Reset()
	{
		// reset all buttons
		m_currentIndex = -1;
		foreach(PuzzleShedLockButton button in buttons)
			button.SetState(PuzzleShedLockButton.ButtonState.OFF);
	}

	/// <summary>
	/// Only cells that CanTurnOn accepts can be selected; for blocked or lit cells nothing changes,
	/// and m_currentIndex keeps its old value.
	/// </summary>
	private void SelectIndex(int _index)
	{
		// make sure we can select this index
		if(buttons[_index].CanTurnOn())
		{
			// update states
			m_currentIndex = _index;
			buttons[_index].SetState(PuzzleShedLockButton.ButtonState.SELECTED);

			// set arrows
			int x = m_currentIndex % m_buttonsX;
			int y = m_currentIndex / m_buttonsX;

			// If no neighbour takes an arrow, the cell is a dead end, and the attempt is cleared
			// after the one-second reset delay.
			bool move = false;
			if(SetArrow(x - 1, y, PuzzleShedLockButton.ButtonState.LEFT))
				move = true;
			if(SetArrow(x + 1, y, PuzzleShedLockButton.ButtonState.RIGHT))
				move = true;
			if(SetArrow(x, y - 1, PuzzleShedLockButton.ButtonState.UP))
				move = true;
			if(SetArrow(x, y + 1, PuzzleShedLockButton.ButtonState.DOWN))
				move = true;

			// if there's nowhere to go, reset!
			if(!move)
				SetState(PuzzleShedLock.State.STATE_RESET);
		}
	}

	private bool SetArrow(int _x, int _y, PuzzleShedLockButton.ButtonState _state)
	{
		// don't go out of bounds
		if(_x < 0 || _x >= m_buttonsX || _y < 0 || _y >= m_buttonsY)
			return false;

		// don't override non-off buttons
		PuzzleShedLockButton button = buttons[(_y * m_buttonsX) + _x];
		// Returns true only for an in-grid neighbour that is OFF, so lit, blocked and selected
		// cells never get an arrow.
		if(button.GetState() == PuzzleShedLockButton.ButtonState.OFF)
		{
			button.SetState(_state);
			return true;
		}
		else
			return false;
	}

	private void ClearArrow(int _x, int _y)
	{
		// don't go out of bounds
		if(_x < 0 || _x >= m_buttonsX || _y < 0 || _y >= m_buttonsY)
			return;

		// only clear arrow buttons
		PuzzleShedLockButton button = buttons[(_y * m_buttonsX) + _x];
		// Lit, blocked and selected cells are left as they are.
		if(button.IsArrow())
			button.SetState(PuzzleShedLockButton.ButtonState.OFF);
	}

	private void SetupPuzzle0()
	{
		Reset();
		// When the layout is saved as complete, every non-blocked cell is lit to show the solved
		// grid.
		if(Model.Instance.GetSaveInt("SHED_LOCK_0_COMPLETE", 0) == 1)
		{
			foreach(PuzzleShedLockButton button in buttons)
			{
				if(button.CanTurnOn())
					button.SetState(PuzzleShedLockButton.ButtonState.ON);
			}
		}
	}

	private void SetupPuzzle1()
	{
		Reset();
		// Blocks the cells at x,y positions (2,0), (2,1), (1,3) and (3,3).
		buttons[2].SetState(PuzzleShedLockButton.ButtonState.BLOCKED);
		buttons[7].SetState(PuzzleShedLockButton.ButtonState.BLOCKED);
		buttons[16].SetState(PuzzleShedLockButton.ButtonState.BLOCKED);
		buttons[18].SetState(PuzzleShedLockButton.ButtonState.BLOCKED);
		if(Model.Instance.GetSaveInt("SHED_LOCK_1_COMPLETE", 0) == 1)
		{
			foreach(PuzzleShedLockButton button in buttons)
			{
				if(button.CanTurnOn())
					button.SetState(PuzzleShedLockButton.ButtonState.ON);
			}
		}
	}

	private void SetupPuzzle2()
	{
		Reset();
		// Blocks the cells at (1,1) and (3,3).
		buttons[6].SetState(PuzzleShedLockButton.ButtonState.BLOCKED);
		buttons[18].SetState(PuzzleShedLockButton.ButtonState.BLOCKED);
		if(Model.Instance.GetSaveInt("SHED_LOCK_2_COMPLETE", 0) == 1)
		{
			foreach(PuzzleShedLockButton button in buttons)
			{
				if(button.CanTurnOn())
					button.SetState(PuzzleShedLockButton.ButtonState.ON);
			}
		}
	}

	private void SetupPuzzle3()
	{
		Reset();
		// Blocks the cells at (3,0), (4,0), (1,1), (0,3), (2,3), (0,4) and (4,4).
		buttons[3].SetState(PuzzleShedLockButton.ButtonState.BLOCKED);
		buttons[4].SetState(PuzzleShedLockButton.ButtonState.BLOCKED);
		buttons[6].SetState(PuzzleShedLockButton.ButtonState.BLOCKED);
		buttons[15].SetState(PuzzleShedLockButton.ButtonState.BLOCKED);
		buttons[17].SetState(PuzzleShedLockButton.ButtonState.BLOCKED);
		buttons[20].SetState(PuzzleShedLockButton.ButtonState.BLOCKED);
		buttons[24].SetState(PuzzleShedLockButton.ButtonState.BLOCKED);
		if(Model.Instance.GetSaveInt("SHED_LOCK_3_COMPLETE", 0) == 1)
		{
			foreach(PuzzleShedLockButton button in buttons)
			{
				if(button.CanTurnOn())
					button.SetState(PuzzleShedLockButton.ButtonState.ON);
			}
		}
	}
}
