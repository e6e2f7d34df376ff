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

	public bool IsCorrect(int _index, PuzzleC2A2Book a, PuzzleC2A2Book b)
	{
		switch (bookType)
		{
		case PuzzleBookType.GREEN:
			return (_index + 1) % 3 == 0;
		case PuzzleBookType.RED:
		{
			bool result = true;
			if (a != null && a.bookType == PuzzleBookType.YELLOW)
			{
				result = false;
			}
			if (b != null && b.bookType == PuzzleBookType.YELLOW)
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
