/*
 * A draggable safe dial that follows the pointer's angle around its centre while held. It turns
 * linked dials the same way and opposite dials the reverse way, and snaps all of them to 15-degree
 * steps on release. After release it calls onSafeDialCompleteCallback only if its own angle
 * matches requiredRotation.
 */
using UnityEngine;

public class PuzzleC2A2SafeDial : MonoBehaviour
{
	public OnCallback			onSafeDialCompleteCallback;
	public PuzzleC2A2SafeDial[]	dials;
	public PuzzleC2A2SafeDial[]	oppositeDials;
	public float				requiredRotation;

	private float	m_lastRotation;
	private float	m_roundedRotation = 15.0f;
	private bool	m_active;
	private bool	m_down;

	private Vector3 m_lastDirection = Vector3.zero;

	// Use this for initialization
	void Start()
	{
		this.GetComponent<ColliderClick> ().onDownCallback += OnDown;
	}

	// Update is called once per frame
	void Update()
	{
		if (!m_active)
		{
			return;
		}

		if (m_down && Input.GetMouseButtonUp(0))
		{
			m_down = false;
			Clamp();
			SoundManager.Instance.PlayOneShot("audio/sfx_safe_click");
			foreach (var dial in dials)
			{
				dial.Clamp();
			}
			foreach (var dial in oppositeDials)
			{
				dial.Clamp();
			}

			if (IsComplete() && onSafeDialCompleteCallback != null)
			{
				onSafeDialCompleteCallback();
			}
		}

		if (m_down)
		{
			// Step index before and after the move: z 29 gives 1 and z 31 gives 2, so crossing a
			// 15-degree boundary plays a click.
			int preRound = (int) ((transform.eulerAngles.z) / m_roundedRotation);

			float rotation = CalculateRotation();
			float difference = rotation - m_lastRotation;
			transform.eulerAngles = new Vector3(0, 0, transform.eulerAngles.z + difference);
			m_lastRotation = rotation;

			int postRound = (int) ((transform.eulerAngles.z) / m_roundedRotation);
			if (postRound != preRound)
			{
				SoundManager.Instance.PlayOneShot("audio/sfx_safe_click");
			}

			foreach (var dial in dials)
			{
				dial.Rotate(difference);
			}
			foreach (var dial in oppositeDials)
			{
				dial.Rotate(-difference);
			}
		}
	}

	private float CalculateRotation()
	{
		Vector3 direction = transform.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);
		direction.z = 0.0f;
		direction.Normalize();
		// With the pointer straight above the dial, direction is (0,-1), Atan2 gives 180 and
		// rotation is 0. With the pointer to the right, direction is (-1,0), Atan2 gives -90 and
		// rotation is 270.
		float rotation = 180.0f - Mathf.Atan2(direction.x, direction.y) * Mathf.Rad2Deg;
		return rotation;
	}

	private void OnDown()
	{
		if (m_active)
		{
			m_down = true;
			// Seeds the last angle at the grab point, so the first drag frame applies only the
			// change since the press and not the pointer's absolute angle.
			m_lastRotation = CalculateRotation();
		}
	}

	public void Clamp()
	{
		transform.eulerAngles = new Vector3(0, 0, Utils.RoundToNearest(m_roundedRotation, transform.eulerAngles.z));
	}

	public void Rotate(float _difference)
	{
		transform.eulerAngles = new Vector3(0, 0, transform.eulerAngles.z + _difference);
	}

	public void SetActive(bool _active)
	{
		m_active = _active;
	}
	
	public void ForceComplete()
	{
		transform.eulerAngles = new Vector3(0, 0, requiredRotation);
	}

	public bool IsComplete()
	{
		Utils.Log("IsComplete: " + transform.eulerAngles.z + " - " + requiredRotation);
		// Compares whole degrees modulo 360, so z 359.6 rounds to 360 and matches a
		// requiredRotation of 0.
		return Mathf.RoundToInt(transform.eulerAngles.z) % 360 == Mathf.RoundToInt(requiredRotation) % 360;
	}
}
