/*
 * Runs a Connect Four match between the player and a computer opponent on a grid whose size comes
 * from the columns and rows arrays. m_board holds the game state as [column, row], with row 0
 * filled first. Turns chain through SpawnPiece: a player drop calls CalculateAIMove, whose drop
 * calls PlayerTurn, which re-enables the lane buttons. A win or a full board moves to
 * STATE_COMPLETE, and Update then waits on a 3-second timer before STATE_EXIT. On exit the code
 * either changes scene or, in minigame mode, fires onMinigameComplete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleC2A1Connect4 : MonoBehaviour
{
    /// <summary>
    /// Local x positions, one per column; the length also sets the board width, and laneButtons
    /// must have at least this many entries.
    /// </summary>
    public float[] columns;
    /// <summary>
    /// Local y positions, one per row; index 0 is the row a dropped piece reaches first.
    /// </summary>
    public float[] rows;

    public ColliderClick[] laneButtons;

    public GameObject connect4PlayerPrefab;
    public GameObject connect4SamPrefab;

    public AudioSource sfxConnect4Win;

    /// <summary>
    /// When true, the game sets no story event, does not block level input and does not change
    /// scene on exit; it only fires onMinigameComplete.
    /// </summary>
    public bool m_minigame = false;
    public OnCallback onMinigameComplete;

    enum Player
    {
        INVALID,
        AI,
        PLAYER
    };

    /// <summary>
    /// INVALID (the default value) marks an empty cell, so a freshly allocated board is empty.
    /// </summary>
    Player[,] m_board;

    enum State
    {
        STATE_PLAYING,
        STATE_WAITING_ON_PIECE,
        STATE_COMPLETE,
        STATE_EXIT
    }

    State m_state;

    Timer m_timer = new Timer(3);

    void Start()
    {
        Model.Instance.MinigameUnlocked("minigame_connect4");

        // The board must exist before any move is made, so it is allocated before the opening AI
        // move.
        m_board = new Player[columns.Length, rows.Length];

        foreach (ColliderClick clicker in laneButtons)
        {
            clicker.onClickIndexCallback += OnLaneButtonPressed;
        }

        // Lanes stay hidden until the AI has made its first move.
        ClearLaneButtons();

        // The computer always opens the game.
        CalculateAIMove();
    }

    public void PlayMinigame()
    {
        CalculateAIMove();
    }

    void Update()
    {
        if (m_state == State.STATE_COMPLETE)
        {
            if (m_timer.Update(Time.deltaTime))
            {
                SetState(State.STATE_EXIT);
            }
        }
    }

    void OnLaneButtonPressed(int _index)
    {
        // The index the button reports is used directly as the board column.
        Utils.Log("Column selected: " + _index);

        SpawnPiece(connect4PlayerPrefab, Player.PLAYER, _index);
    }

    void SpawnPiece(GameObject _pieceType, Player _playerType, int _column)
    {
        // Searches upward from row 0 for the lowest empty cell; a full column leaves -1 and the
        // drop is ignored.
        int row = -1;

        for (int i = 0; i < rows.Length; i++)
        {
            if (m_board[_column, i] == Player.INVALID)
            {
                row = i;
                break;
            }
        }

        if (row == -1)
        {
            return;
        }

        SoundManager.Instance.PlayOneShot("audio/sfx_connect4_piece", 1f);

        GameObject go = Instantiate(_pieceType);
        go.transform.SetParent(transform);

        // The piece keeps the lane button's z and takes x and y from the column and row tables.
        Vector3 pos = laneButtons[_column].transform.localPosition;
        pos.x = columns[_column];
        pos.y = rows[row];

        go.transform.localPosition = pos;

        // The cell must be written before HasPlayerWon, because the line counts read the board.
        m_board[_column, row] = _playerType;

        if (HasPlayerWon(_playerType, _column, row))
        {
            // Only a player win records the story event, and only outside minigame mode; a
            // computer win or a draw still ends the game.
            if (_playerType == Player.PLAYER && !m_minigame)
            {
                Model.Instance.EventComplete(Events.EVENT_ID_C2A1_CONNECT4);
            }

            if (Model.Instance.IsSFXEnabled())
            {
                sfxConnect4Win.Play();
            }

            SetState(State.STATE_COMPLETE);
        }
        else if (IsBoardFull())
        {
            SetState(State.STATE_COMPLETE);
        }
        else
        {
            // The side that did not just move plays next; CalculateAIMove places its piece right
            // away, so a player drop and the reply happen in one call chain.
            if (_playerType == Player.AI)
            {
                PlayerTurn();
            }
            else
            {
                CalculateAIMove();
            }
        }
    }

    void PlayerTurn()
    {
        for (int i = 0; i < columns.Length; i++)
        {
            // A column can take a piece only while its top cell is empty, so full columns get no
            // active button.
            laneButtons[i].gameObject.SetActive(m_board[i, rows.Length - 1] == Player.INVALID);
        }
    }

    /// <summary>
    /// Picks the computer's column in three tiers: take a winning column, else block a column where
    /// the player would win, else pick a random open column. Lane buttons are hidden first so the
    /// player cannot click during the AI move.
    /// </summary>
    void CalculateAIMove()
    {
        ClearLaneButtons();

        // Each candidate is taken with probability chance out of maxChance. A rejected candidate
        // raises chance by 10, capped at 100, and the raised value carries into the blocking loop.
        // Example: a winning move rejected at 90 makes chance 100, so the next candidate in either
        // list is always taken.
        float chance        = 90;
        float maxChance     = 100.0f;
        float chanceScalar  = 10;

        List<int> moves = GetWinningMoves(Player.AI);

        for (int i = 0; i < moves.Count; i++)
        {
            if (UnityEngine.Random.Range(0.0f, maxChance) <= chance)
            {
                SpawnPiece(connect4SamPrefab, Player.AI, moves[i]);
                return;
            }
            else
            {
                chance += chanceScalar;
                chance = chance > maxChance ? maxChance : chance;
            }
        }

        moves = GetWinningMoves(Player.PLAYER);

        for (int i = 0; i < moves.Count; i++)
        {
            if (UnityEngine.Random.Range(0.0f, maxChance) <= chance)
            {
                SpawnPiece(connect4SamPrefab, Player.AI, moves[i]);
                return;
            }
            else
            {
                chance += chanceScalar;
                chance = chance > maxChance ? maxChance : chance;
            }

        }

        // Counts open columns, then walks them again to find the one at random position rand; with
        // 3 open columns and rand = 1, the second open column from the left is chosen.
        int validColumns = 0;

        for (int i = 0; i < columns.Length; i++)
        {
            if (m_board[i, rows.Length - 1] == Player.INVALID)
            {
                validColumns++;
            }
        }

        int rand = UnityEngine.Random.Range(0, validColumns);

        int index = 0;

        for (int i = 0; i < columns.Length; i++)
        {
            if (m_board[i, rows.Length - 1] == Player.INVALID)
            {
                if (rand == index)
                {
                    SpawnPiece(connect4SamPrefab, Player.AI, i);
                    return;
                }

                index++;
            }
        }

    }

    /// <summary>
    /// Lists every open column where dropping a piece for _playerType would complete four in a row.
    /// Each column's landing row is found, and HasPlayerWon is asked about that still-empty cell.
    /// This works because GetPieceCount counts the starting cell as 1 without reading it.
    /// </summary>
    List<int> GetWinningMoves(Player _playerType)
    {
        List<int> moves = new List<int>();

        for (int i = 0; i < columns.Length; i++)
        {
            if (m_board[i, rows.Length - 1] == Player.INVALID)
            {
                int row = 0;

                for (int j = 0; j < rows.Length; j++)
                {
                    if (m_board[i, j] == Player.INVALID)
                    {
                        row = j;
                        break;
                    }
                }

                if (HasPlayerWon(_playerType, i, row))
                {
                    moves.Add(i);
                }
            }
        }

        return moves;
    }

    /// <summary>
    /// Checks the four lines through the given cell: horizontal (1,0), vertical (0,1) and both
    /// diagonals (-1,1) and (1,1). GetPieceCount also walks the opposite way, so these four pairs
    /// cover all eight directions.
    /// </summary>
    bool HasPlayerWon(Player _playerType, int _lastMoveColumn, int _lastMoveRow)
    {
        if (GetPieceCount(_lastMoveColumn, _lastMoveRow, 1, 0, _playerType) >= 4)
        {
            return true;
        }


        if (GetPieceCount(_lastMoveColumn, _lastMoveRow, 0, 1, _playerType) >= 4)
        {
            return true;
        }


        if (GetPieceCount(_lastMoveColumn, _lastMoveRow, -1, 1, _playerType) >= 4)
        {
            return true;
        }


        if (GetPieceCount(_lastMoveColumn, _lastMoveRow, 1, 1, _playerType) >= 4)
        {
            return true;
        }


        return false;
    }

    int GetPieceCount(int _column, int _row, int _columnDifference, int _rowDifference, Player _playerType)
    {
        // The starting cell counts as one piece whatever the board holds there.
        int count = 1;

        // Walks one way from the cell until it hits the board edge or a cell not owned by
        // _playerType. Example: pieces at columns 2,3,4 with the start at 3 add 1 here and 1 on
        // the way back, for a count of 3.
        int column = _column + _columnDifference;
        int row = _row + _rowDifference;

        while (true)
        {
            if (column < 0 || column >= columns.Length)
            {
                break;
            }

            if (row < 0 || row >= rows.Length)
            {
                break;
            }

            if (m_board[column, row] != _playerType)
            {
                break;
            }

            count++;

            column = column + _columnDifference;
            row = row + _rowDifference;
        }

        // Flips the step so the second walk covers the other side of the line.
        _columnDifference = _columnDifference * -1;
        _rowDifference = _rowDifference * -1;


        column = _column + _columnDifference;
        row = _row + _rowDifference;

        while (true)
        {
            if (column < 0 || column >= columns.Length)
            {
                break;
            }

            if (row < 0 || row >= rows.Length)
            {
                break;
            }


            if (m_board[column, row] != _playerType)
            {
                break;
            }

            count++;

            column = column + _columnDifference;
            row = row + _rowDifference;
        }

        return count;
    }

    /// <summary>
    /// The board is full only when every column's top cell is taken.
    /// </summary>
    bool IsBoardFull()
    {
        for (int i = 0; i < columns.Length; i++)
        {
            if (m_board[i, rows.Length - 1] == Player.INVALID)
            {
                return false;
            }
        }

        return true;
    }

    void ClearLaneButtons()
    {
        foreach (ColliderClick clicker in laneButtons)
        {
            clicker.gameObject.SetActive(false);
        }
    }

    void UpdateBoard(Player _type, int _column, int _row)
    {
        m_board[_column, _row] = _type;
    }

    void SetState(State _state)
    {
        m_state = _state;

        switch (m_state)
        {
            // Hides all lanes and starts the 3-second wait that Update counts down before exit.
            case State.STATE_COMPLETE:
                {
                    if (!m_minigame)
                    {
                        Level.Instance.BlockInput(true);
                    }

                    ClearLaneButtons();

                    m_timer.Reset();

                    break;
                }

            case State.STATE_EXIT:
                {
                    if (!m_minigame)
                    {
                        Level.Instance.BlockInput(false);
                        // Story mode gives input back and leaves for the lounge scene.
                        Level.Instance.TransitionToScene("c2a1_lounge", Transition.TransitionType.TRANSITION_ZOOM_OUT, UnityEngine.Vector2.zero, false);
                    }
                    else if (onMinigameComplete != null)
                    {
                        onMinigameComplete();
                    }

                    break;
                }
        }
    }
}
