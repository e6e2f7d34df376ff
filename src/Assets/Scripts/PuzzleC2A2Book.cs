/*
 * Holds the per-book data for a shelf row: bookIndex is the target slot in order mode, and
 * bookType drives IsCorrect in pattern mode.
 */
using UnityEngine;

public class PuzzleC2A2Book : MonoBehaviour
{
	public enum PuzzleBookType
	{
		RED = 0,
		GREEN = 1,
		YELLOW = 2
	}

	public int bookIndex = -1;

	public PuzzleBookType bookType = PuzzleBookType.GREEN;

	public bool IsCorrect(int _index, PuzzleC2A2Book _previous, PuzzleC2A2Book _next)
	{
		switch (bookType)
		{
		case PuzzleBookType.GREEN:
			// Green fits only slots 2, 5, 8 and so on: slot 2 gives 3 % 3 == 0, while slot 3 gives
			// 4 % 3 == 1.
			return (_index + 1) % 3 == 0;
		case PuzzleBookType.RED:
		{
			bool result = true;
			if (_previous != null && _previous.bookType == PuzzleBookType.YELLOW)
			{
				result = false;
			}
			if (_next != null && _next.bookType == PuzzleBookType.YELLOW)
			{
				result = false;
			}
			return result;
		}
		case PuzzleBookType.YELLOW:
			return true;
		default:
			return false;
		}
	}
}
