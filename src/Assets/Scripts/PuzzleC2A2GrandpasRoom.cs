/*
 * Sets up the room from saved events: each shelf shows either its mixed or its solved books, and
 * the top bookcase appears only when both shelves and the pegboard are solved.
 */
using UnityEngine;

public class PuzzleC2A2GrandpasRoom : MonoBehaviour
{
	public GameObject booksTopMixed;

	public GameObject booksTopSolved;

	public GameObject booksBottomMixed;

	public GameObject booksBottomSolved;

	public GameObject bookcaseTop;

	private void Start()
	{
		booksTopMixed.SetActive(!Model.Instance.IsEventComplete(Events.EVENT_ID_C2A2_BOOKS_TOP));
		// Reads the activeSelf value set just above, so the solved copy is always the opposite of
		// the mixed one.
		booksTopSolved.SetActive(!booksTopMixed.activeSelf);
		booksBottomMixed.SetActive(!Model.Instance.IsEventComplete(Events.EVENT_ID_C2A2_BOOKS_BOTTOM));
		booksBottomSolved.SetActive(!booksBottomMixed.activeSelf);
		bookcaseTop.SetActive(booksTopSolved.activeSelf && booksBottomSolved.activeSelf && Model.Instance.IsEventComplete(Events.EVENT_ID_C2A2_PEGBOARD));
	}
}
