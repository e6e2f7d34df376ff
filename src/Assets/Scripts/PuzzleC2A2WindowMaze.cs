/*
 * Lets the player pull a physics key through a window maze with the magnet item. Pressing near the
 * key with the magnet selected makes it weightless and drags it toward the pointer, and releasing
 * restores gravity. Pressing again while the key sits inside the exit circle collects it, swaps
 * the magnet for the key and saves the event.
 */
using UnityEngine;

public class PuzzleC2A2WindowMaze : MonoBehaviour
{
	public Rigidbody2D		key;
	public CircleCollider2D	exit;

	private bool			m_down;
	private bool			m_puzzleComplete;

	private Vector3			m_lastPosition = Vector3.zero;
	private float			m_maxDistance = 1.5f;
	
	// Use this for initialization
	void Start()
	{
		m_puzzleComplete = Model.Instance.IsEventComplete(Events.EVENT_ID_C2A2_GRANDPA_KEY);
		key.gameObject.SetActive(!m_puzzleComplete);
	}
	
	// Update is called once per frame
	void Update()
	{
		if (m_puzzleComplete)
		{
			return;
		}

		if (Input.GetMouseButtonUp(0))
		{
			m_down = false;
			key.gravityScale = 1.0f;
		}

		if (Input.GetMouseButtonDown(0) && !Utils.IsPointerOverUIObject())
		{
			if (Model.Instance.GetInventoryItemSelected() == "item_c2a2_magnet")
			{
				Vector3 direction = Camera.main.ScreenToWorldPoint(Input.mousePosition) - key.transform.position;
				direction.z = 0.0f;

				// The pointer must be within 1.5 world units of the key for the press to grab or
				// collect it.
				if (direction.magnitude < m_maxDistance)
				{
					Utils.Log("within range!");
					direction = exit.transform.position - key.transform.position;
					if (direction.magnitude <= exit.radius)
					{
						key.gameObject.SetActive(false);
						Model.Instance.RemoveInventoryItem("item_c2a2_magnet");
						Model.Instance.AddInventoryItem("item_c2a2_grandpa_key");
						SoundManager.Instance.PlayOneShot("audio/sfx_itempickup", 1.0f);
						Model.Instance.EventComplete(Events.EVENT_ID_C2A2_GRANDPA_KEY);
						m_puzzleComplete = true;
						return;
					}
					else
					{
						m_down = true;
						m_lastPosition = Input.mousePosition;
						key.gravityScale = 0.0f;
					}
				}
			}
			else
			{
				Level.Instance.PlayThoughtSpeech("dialogue_duncan_window_key");
			}
		}

		if (m_down)
		{
			Vector3 direction = Camera.main.ScreenToWorldPoint(Input.mousePosition) - key.transform.position;
			direction.z = 0.0f;
			// Moving the pointer 1.5 units or more from the key drops it and restores gravity.
			if (direction.magnitude >= m_maxDistance)
			{
				m_down = false;
				key.gravityScale = 1.0f;
			}
			else
			{
				// Moves a tenth of the gap per frame, so a pointer 1.0 unit away moves the key 0.1
				// units toward it.
				Vector3 newPosition = key.transform.position + direction * 0.1f;
				key.MovePosition(newPosition);
			}
		}
	}
}
