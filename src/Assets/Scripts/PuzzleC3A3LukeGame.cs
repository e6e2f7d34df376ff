/*
 * Runs a line-drawing game in which the player and a computer opponent take turns adding lines to
 * a grid and capture each square they close. Start collects every child of lineParent as an
 * available line and groups those lines four at a time into squares using lineIndices. It then
 * gives OnLineSelected to each node and makes the computer's opening move. Every move ends in
 * OnLineSelected. That method removes the line, awards each newly closed square to whoever's turn
 * it is, and keeps the turn after a capture or passes it otherwise. When no lines remain, the
 * higher score picks the exit, which SetTurn runs once m_exitTimer has elapsed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleC3A3LukeGame : MonoBehaviour
{
	//..........................................................................

	private Timer	m_lukeTurnTimer	= new Timer(0.75F);
	private String	m_exitSceneIdentifier	= String.Empty;
	private Timer	m_exitTimer				= new Timer(3F);

	//..........................................................................

	public int[] lineIndices;
	public Transform lineParent;
	private List<GameObject> availableLines;
	public Transform nodeParent;
	private PuzzleC3A3LukeGameNode[]  nodes;

	public Transform squareNameParents;
	private SpriteRenderer[] squareNames;

	public Sprite lukeSprite;
	public Sprite samSprite;

	public bool m_minigame;
	public OnCallback onMinigameComplete;

	private List<GameObject[]> squares;
	private List<GameObject[]> completedSquares;

	private List<GameObject> usedLines;
	private PlayerTurn m_turn;
	/// <summary>
	/// AI is the first value, so m_turn starts as AI, and that is the turn in force for the opening
	/// move made in Start.
	/// </summary>
	private enum PlayerTurn
	{
		AI,
		PLAYER,
		NONE,
		EXITING
	}

	private int m_scoreAI, m_scorePlayer;
	private Transition.TransitionType	m_exitTransitionType;
	private Boolean						m_exitCinematic;

	//..........................................................................

	private void Start()
	{
		Model.Instance.MinigameUnlocked("minigame_sticks");
		availableLines = new List<GameObject>();

		for(int i = 0; i < lineParent.childCount; i++)
		{
			// Child order fixes each line's position in the list, and lineIndices refers to lines
			// by that position.
			availableLines.Add(lineParent.GetChild(i).gameObject);
		}

		nodes = nodeParent.GetComponentsInChildren<PuzzleC3A3LukeGameNode>();
		// This must run before any line is removed, because CreateSquares looks lines up by their
		// position in availableLines.
		CreateSquares();

		foreach(PuzzleC3A3LukeGameNode node in nodes)
		{
			node.Initialize(OnLineSelected);
		}

		// The result is ignored here; OnLineSelected has already passed the turn to the player
		// unless this move closed a square.
		PlayLukeTurn();
	}

	//..........................................................................

	private void Update()
	{
		switch(m_turn)
		{
			case PlayerTurn.AI:	UpdateAI();	break;
			case PlayerTurn.NONE:	UpdateNone();	break;
		}
	}

	//..........................................................................

	private void UpdateAI()
	{
		if (m_lukeTurnTimer.Update(Time.deltaTime))
		{
			m_lukeTurnTimer.Reset();

			// A false result means no square was one line short, so the turn goes to the player.
			// After a capture the turn stays AI and the next timer tick makes another move.
			if (PlayLukeTurn() == false)
			{
				SetTurn(PlayerTurn.PLAYER);
			}

			// If this move emptied the board after the turn was just set to PLAYER, the game still
			// ends here with the backyard exit. When OnLineSelected already set NONE, this check
			// is skipped and its exit settings are kept.
			if (availableLines.Count == 0 && m_turn != PlayerTurn.NONE)
			{
				m_exitSceneIdentifier	= "c3a3_backyard";
				m_exitTransitionType	= Transition.TransitionType.TRANSITION_ZOOM_OUT;

				SetTurn(PlayerTurn.NONE);
			}
		}
	}

	private void UpdateNone()
	{
		if (m_exitTimer.Update(Time.deltaTime))
		{
			// Update has no case for EXITING, so the transition or the minigame callback fires
			// only once.
			SetTurn(PlayerTurn.EXITING);
		}
	}

	//..........................................................................

	private bool PlayLukeTurn()
	{
		GameObject lineToOccupy	= null;
		int index = 0;
		bool found = false;

		// Squares are scanned in list order, and the first one that is exactly one line short
		// wins.
		for (int i = 0; i < squares.Count; i++)
		{
			GameObject[] square = squares[i];

			if (square == null)
			{
				continue;
			}

			int count = 0;
			for (int j = 0; j < square.Length; j++)
			{
				if (!square[j].activeSelf)
				{
					count++;
					// index ends at the last inactive line found. For example, lines active,
					// inactive, active, active give count 1 and index 1, so square[1] is chosen.
					index = j;
				}
			}

			if (count == 1)
			{
				found = true;
				lineToOccupy = square[index];

				break;
			}
		}

		if (lineToOccupy == null)
		{
			// The int overload of Random.Range excludes its upper bound, so any of the Count
			// remaining lines can be picked.
			lineToOccupy = availableLines[UnityEngine.Random.Range(0, availableLines.Count)];
		}

		// The line is activated first so that the completion check in OnLineSelected counts it.
		lineToOccupy.SetActive(true);
		
		OnLineSelected(lineToOccupy);

		return found;
	}

	private void CreateSquares()
	{
		squareNames = squareNameParents.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer squareName in squareNames)
		{
			squareName.gameObject.SetActive(false);
		}

		squares = new List<GameObject[]>();
		completedSquares = new List<GameObject[]>();

		// Groups of four are read from lineIndices, so its length must be a multiple of four.
		// Square i is labelled by squareNames[i], so the groups must follow the order of the label
		// children.
		for(int i = 0; i < lineIndices.Length; i += 4)
		{
			GameObject[] squareObjects = new GameObject[4];
			squareObjects[0] = availableLines[lineIndices[i]];
			squareObjects[1] = availableLines[lineIndices[i + 1]];
			squareObjects[2] = availableLines[lineIndices[i + 2]];
			squareObjects[3] = availableLines[lineIndices[i + 3]];

			squares.Add(squareObjects);
		}
	}

	private bool IsComplete()
	{
		return availableLines.Count == 0;
	}

	private void OnLineSelected(GameObject _object)
	{
		// If the line is not in the list, Remove leaves the list unchanged.
		availableLines.Remove(_object);
		SoundManager.Instance.PlayOneShot("audio/sfx_item_placed", 1F);

		bool completedSquare = false;

		for (int i = 0; i < squares.Count; i++)
		{
			GameObject[] square = squares[i];

			if (square == null)
			{
				continue;
			}

			// One line can close two squares that share it, and the loop scores each of them.
			bool found = true;

			for (int j = 0; j < square.Length; j++)
			{
				if (!square[j].activeSelf)
				{
					found = false;
				}
			}

			if (found)
			{
				completedSquare = true;

				// The square is set to null rather than removed, so index i stays aligned with
				// squareNames; both scanning loops skip nulls.
				squares[i] = null;
				completedSquares.Add(square);

				squareNames[i].sprite = m_turn == PlayerTurn.AI ? lukeSprite : samSprite;
				squareNames[i].gameObject.SetActive(true); 

				if (m_turn == PlayerTurn.AI)
				{
					m_scoreAI++;

					SoundManager.Instance.PlayOneShot("audio/sfx_lukegame_luke", 1F);
				}

				if (m_turn == PlayerTurn.PLAYER)
				{
					m_scorePlayer++;

					SoundManager.Instance.PlayOneShot("audio/sfx_lukegame_sam", 1F);
				}
			}
		}

		if (IsComplete())
		{
			foreach (PuzzleC3A3LukeGameNode node in nodes)
			{
				node.gameObject.SetActive(false);
			}
			
			// The comparison is strict, so a tie such as 4 to 4 takes the backyard exit, the same
			// as a loss.
			if(m_scorePlayer > m_scoreAI)
			{
				if (!m_minigame)
				{
					Model.Instance.EventComplete(Events.EVENT_ID_C3A3_LUKE_GAME_COMPLETE);
				}

				SoundManager.Instance.PlayOneShot("audio/sfx_connect4_win", 1F);

				m_exitSceneIdentifier	= "cinematic_sam_trap";
				m_exitTransitionType	= Transition.TransitionType.TRANSITION_NOTHING;
				m_exitCinematic			= true;
				SetTurn(PlayerTurn.NONE);
			}
			else
			{
				m_exitSceneIdentifier	= "c3a3_backyard";
				m_exitTransitionType	= Transition.TransitionType.TRANSITION_ZOOM_OUT;
				SetTurn(PlayerTurn.NONE);
			}
		}
		else
		{
			// A capture grants another move. Otherwise the turn flips, and a PLAYER turn hands
			// over to the AI timer.
			if(!completedSquare)
			{
				SetTurn(m_turn == PlayerTurn.AI ? PlayerTurn.PLAYER : PlayerTurn.AI);
			}
			
		}
	}

	//..........................................................................

	private void SetTurn(PlayerTurn	_turn)
	{
		m_turn = _turn;

		switch (m_turn)
		{
			case PlayerTurn.PLAYER:
			{
				// The player can drag lines only while the node parent is active.
				nodeParent.gameObject.SetActive(true);
				break;
			}

			case PlayerTurn.AI:
			{
				nodeParent.gameObject.SetActive(false);
				break;
			}

			case PlayerTurn.NONE:
			{
				nodeParent.gameObject.SetActive(false);
				if (!m_minigame)
				{
					// Outside minigame mode, level input stays blocked during the exit wait and is
					// released just before the transition.
					Level.Instance.BlockInput(true);
				}

				break;
			}

			case PlayerTurn.EXITING:
			{
				if (!m_minigame)
				{
					Level.Instance.BlockInput(false);

					Level.Instance.TransitionToScene(m_exitSceneIdentifier, m_exitTransitionType, Vector2.zero, m_exitCinematic);
				} else if (onMinigameComplete != null) {
					onMinigameComplete.Invoke();
				}
				break;
			}
		}
	}
}
