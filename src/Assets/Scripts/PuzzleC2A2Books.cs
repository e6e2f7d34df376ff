/*
 * Lets the player reorder a shelf of child books by dragging one sideways, swapping it with
 * neighbours as it passes them. Start records each child's x as a fixed slot position, restores
 * each book's saved slot and re-sorts m_books so that its index equals the slot. A press on a book
 * selects it through OnBookClick. Update then follows the mouse, swaps and saves slots during the
 * drag, and on release snaps the book into its slot and checks IsComplete. Once solved, the event
 * is saved, clicks are disabled and Update does nothing.
 */
using System;
using UnityEngine;

public class PuzzleC2A2Books : MonoBehaviour
{
	public Transform minPosition;

	public Transform maxPosition;

	public bool usesPattern;

	private PuzzleC2A2Book[] m_books;

	/// <summary>
	/// Holds slot x positions in the row's local space, taken in hierarchy order at Start; slot i
	/// keeps child i's starting x.
	/// </summary>
	private float[] m_positions;

	private Vector3 m_minPosition;

	private Vector3 m_maxPosition;

	private PuzzleC2A2Book m_selectedBook;

	/// <summary>
	/// Holds the selected book's slot in m_books, and it follows the book through every swap during
	/// a drag.
	/// </summary>
	private int m_currentIndex;

	private float m_selectedZ;

	private float m_originalZ;

	private bool m_isComplete;

	/// <summary>
	/// Read at Start to skip a solved row, and saved when the row is solved.
	/// </summary>
	public string eventCompleteId = string.Empty;

	private void Start()
	{
		m_isComplete = Model.Instance.IsEventComplete(eventCompleteId);
		m_books = new PuzzleC2A2Book[transform.childCount];
		m_positions = new float[transform.childCount];
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject bookObject = transform.GetChild(i).gameObject;
			m_positions[i] = bookObject.transform.localPosition.x;
			ColliderClick click = bookObject.GetComponent<ColliderClick>();
			click.index = i;
			click.onDownIndexCallback += new OnCallbackIndex(OnBookClick);
			m_books[i] = bookObject.GetComponent<PuzzleC2A2Book>();
		}
		m_minPosition = minPosition.localPosition;
		m_maxPosition = maxPosition.localPosition;
		m_originalZ = minPosition.position.z;
		// The held book sits one unit lower in z than the resting books and goes back to
		// m_originalZ on release.
		m_selectedZ = m_originalZ - 1f;
		PuzzleC2A2Book[] sortedBooks = new PuzzleC2A2Book[m_books.Length];
		for (int j = 0; j < m_books.Length; j++)
		{
			PuzzleC2A2Book book = m_books[j];
			ColliderClick bookClick = book.GetComponent<ColliderClick>();
			// A value of -1 means no saved slot, so the book keeps its hierarchy position.
			int savedIndex = Model.Instance.GetSaveInt(GetSaveName(book.name), -1);
			if (savedIndex >= 0)
			{
				Vector3 localPosition = book.transform.localPosition;
				localPosition.x = m_positions[savedIndex];
				book.transform.localPosition = localPosition;
			}
			else
			{
				savedIndex = j;
			}
			// ColliderClick.index is kept equal to the slot so that OnBookClick can find the book
			// in the sorted m_books.
			bookClick.index = savedIndex;
			sortedBooks[savedIndex] = book;
		}
		m_books = sortedBooks;
	}

	private string GetSaveName(string _name)
	{
		// The prefix depends on the mode, so two rows with same-named books keep separate save
		// keys.
		return (!usesPattern) ? ("bookcase_top_" + _name) : ("bookcase_" + _name);
	}

	private void Update()
	{
		if (m_isComplete)
		{
			return;
		}
		if (Input.GetMouseButtonUp(0) && m_selectedBook != null)
		{
			Vector3 localPosition = m_selectedBook.transform.localPosition;
			// During the drag the held book can sit anywhere; it is snapped to its slot's x only
			// here.
			localPosition.x = m_positions[m_currentIndex];
			// Turns the marker's world z into the row's local z by subtracting the row's world z.
			localPosition.z = m_originalZ - transform.position.z;
			m_selectedBook.transform.localPosition = localPosition;
			m_selectedBook = null;
			if (IsComplete())
			{
				Utils.Log("Bookrow complete!");
				m_isComplete = true;
				Model.Instance.EventComplete(eventCompleteId);
				SoundManager.Instance.PlayOneShot("audio/sfx_door_unlocked");
				DisableBooks();
				return;
			}
		}
		if (m_selectedBook == null)
		{
			return;
		}
		Vector3 position = m_selectedBook.transform.position;
		// The mouse x is applied in world space, then the position is read back in local space so
		// that the clamp uses the markers' local x.
		position.x = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
		position.z = m_selectedZ;
		m_selectedBook.transform.position = position;
		position = m_selectedBook.transform.localPosition;
		if (position.x < m_minPosition.x)
		{
			position.x = m_minPosition.x;
		}
		if (position.x > m_maxPosition.x)
		{
			position.x = m_maxPosition.x;
		}
		m_selectedBook.transform.localPosition = position;
		if (m_currentIndex > 0)
		{
			bool stop = false;
			// Swaps repeat while the condition holds, so a fast drag can pass several books in one
			// frame. A left neighbour is passed when its x is within 0.5 of the held book or to
			// its right. For example, a book held at x 1.3 with its neighbour at 1.0 gives an
			// offset of -0.3, so the two swap and m_currentIndex drops by one. The neighbour snaps
			// into the freed slot, and both new slots are saved.
			while (!stop && m_currentIndex > 0)
			{
				PuzzleC2A2Book leftBook = m_books[m_currentIndex - 1];
				Vector3 leftOffset = leftBook.transform.localPosition - m_selectedBook.transform.localPosition;
				if (Mathf.Abs(leftOffset.x) < 0.5f || leftOffset.x > 0f)
				{
					Vector3 leftPosition = leftBook.transform.localPosition;
					leftPosition.x = m_positions[m_currentIndex];
					leftBook.transform.localPosition = leftPosition;
					m_books[m_currentIndex] = leftBook;
					m_books[m_currentIndex - 1] = m_selectedBook;
					m_books[m_currentIndex].GetComponent<ColliderClick>().index = m_currentIndex;
					m_books[m_currentIndex - 1].GetComponent<ColliderClick>().index = m_currentIndex - 1;
					Model.Instance.SetSaveInt(GetSaveName(leftBook.name), m_currentIndex);
					Model.Instance.SetSaveInt(GetSaveName(m_selectedBook.name), m_currentIndex - 1);
					m_currentIndex--;
				}
				else
				{
					stop = true;
				}
			}
		}
		if (m_currentIndex >= m_books.Length - 1)
		{
			return;
		}
		bool stopRight = false;
		while (!stopRight && m_currentIndex < m_books.Length - 1)
		{
			PuzzleC2A2Book rightBook = m_books[m_currentIndex + 1];
			Vector3 rightOffset = rightBook.transform.localPosition - m_selectedBook.transform.localPosition;
			// Mirrors the left pass: a right neighbour within 0.5, or already to the held book's
			// left, moves into its slot.
			if (Mathf.Abs(rightOffset.x) < 0.5f || rightOffset.x < 0f)
			{
				Vector3 rightPosition = rightBook.transform.localPosition;
				rightPosition.x = m_positions[m_currentIndex];
				rightBook.transform.localPosition = rightPosition;
				m_books[m_currentIndex] = rightBook;
				m_books[m_currentIndex + 1] = m_selectedBook;
				m_books[m_currentIndex].GetComponent<ColliderClick>().index = m_currentIndex;
				m_books[m_currentIndex + 1].GetComponent<ColliderClick>().index = m_currentIndex + 1;
				Model.Instance.SetSaveInt(GetSaveName(rightBook.name), m_currentIndex);
				Model.Instance.SetSaveInt(GetSaveName(m_selectedBook.name), m_currentIndex + 1);
				m_currentIndex++;
			}
			else
			{
				stopRight = true;
			}
		}
	}

	private bool IsComplete()
	{
		// Pattern mode accepts any order in which every book passes its IsCorrect rule and both
		// end books are yellow.
		if (usesPattern)
		{
			for (int i = 0; i < m_books.Length; i++)
			{
				PuzzleC2A2Book previous = ((i > 0) ? m_books[i - 1] : null);
				PuzzleC2A2Book next = ((i >= m_books.Length - 1) ? null : m_books[i + 1]);
				if (!m_books[i].IsCorrect(i, previous, next))
				{
					return false;
				}
			}
			if (m_books[0].bookType == PuzzleC2A2Book.PuzzleBookType.YELLOW && m_books[m_books.Length - 1].bookType == PuzzleC2A2Book.PuzzleBookType.YELLOW)
			{
				return true;
			}
			return false;
		}
		// Order mode needs each book's bookIndex to match its slot exactly.
		for (int j = 0; j < m_books.Length; j++)
		{
			if (m_books[j].bookIndex != j)
			{
				return false;
			}
		}
		return true;
	}

	private void DisableBooks()
	{
		foreach (PuzzleC2A2Book book in m_books)
		{
			// Only the click components are disabled, so the books stay visible.
			book.GetComponent<ColliderClick>().enabled = false;
		}
	}

	private void OnBookClick(int _index)
	{
		Utils.Log("OnBookClick: " + _index);
		m_currentIndex = _index;
		m_selectedBook = m_books[m_currentIndex];
	}
}
