/*
 * Start always shows the closed door, and clicking the closed door only plays a thought line.
 */
using UnityEngine;

public class PuzzleC2A3LoungeDoor : MonoBehaviour
{
	public GameObject	doorOpen;
	public GameObject	doorClosed;

	// Use this for initialization
	void Start()
	{
		doorClosed.GetComponent<ColliderClick>().onClickCallback += OnClick;
		bool open = false;
		doorOpen.SetActive(open);
		doorClosed.SetActive(!open);
	}
	
	private void OnClick()
	{
		Level.Instance.PlayThoughtSpeech("dialogue_no_need");
	}
}
