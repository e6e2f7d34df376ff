/*
 * Lets the player drag an object's local position with the mouse, easing it toward a target within
 * per-axis bounds. OnMouseDown starts a drag, and Update turns mouse deltas into a target while
 * the button is held. Release calls OnMouseUp, which can store x, y and z in the Model's act save
 * for Start to restore.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MovableObject : MonoBehaviour {
	public bool xMovementEnabled = true;
	public bool yMovementEnabled = true;

	/// <summary>
	/// Enabled axes are always clamped, so these -1 defaults must be replaced for every enabled
	/// axis.
	/// </summary>
	public float m_boundsLeft = -1, 
	m_boundsRight = -1, 
	m_boundsUp = -1, 
	m_boundsDown = -1,
	m_easing = .5f;

	public string sfx = string.Empty;
	public float sfxPlayAtDistance = 1;
	private float sfxTotalDistance;

	public bool savesPosition;
	public string saveIdentifier = string.Empty;

	private float m_inputMovementScale;

	private bool m_down;

	private Vector3 m_targetPosition = Vector3.zero;
	private Vector3 m_lastPosition = Vector3.zero;

	// Use this for initialization
	void Start () {
		// World units per screen pixel: the visible height is orthographicSize * 2, e.g. size 5 on
		// a 1080 px screen gives 10 / 1080.
		m_inputMovementScale = 1f / (Screen.height / (Camera.main.orthographicSize * 2f));

		if (savesPosition)
		{
			Vector3 loaded = transform.localPosition;
			loaded.x = Model.Instance.GetSaveFloat(saveIdentifier + "_x", loaded.x);
			loaded.y = Model.Instance.GetSaveFloat(saveIdentifier + "_y", loaded.y);
			loaded.z = Model.Instance.GetSaveFloat(saveIdentifier + "_z", loaded.z);
			transform.localPosition = loaded;
		} 
	}
	
	// Update is called once per frame
	void Update () {
	
		// Update calls OnMouseUp on any left-button release, so it also runs, and saves, when no
		// drag was active.
		if (Input.GetMouseButtonUp (0)) 
		{
			OnMouseUp();	   
		}

		if (m_down)
		{
			Vector3 deltaMovement = (Input.mousePosition - m_lastPosition) * m_inputMovementScale;
			m_lastPosition = Input.mousePosition;
			m_targetPosition += deltaMovement;

			Vector3 position = transform.localPosition;
			Vector3 delta = m_targetPosition - position;
			if (xMovementEnabled)
			{
				// Each frame closes that fraction of the remaining gap; 0.5 halves it.
				position.x += delta.x * m_easing;
			}
			if (yMovementEnabled)
			{
				position.y += delta.y * m_easing;
			}

			if (sfx.Length > 0)
			{
				// Uses x travel when x is enabled, otherwise y. The signed total, reset on mouse
				// down, plays the sound each time it crosses the threshold upward.
				float distance = sfxTotalDistance + (xMovementEnabled ? delta.x : delta.y);
				if (sfxTotalDistance < sfxPlayAtDistance && distance >= sfxPlayAtDistance)
				{
					SoundManager.Instance.PlayOneShot(sfx, 1);
				}

				sfxTotalDistance += xMovementEnabled ? delta.x : delta.y;
			}

			if (xMovementEnabled)
			{
				if (position.x < m_boundsLeft)
				{
					position.x = m_boundsLeft;
					// Snapping the target to the bound keeps drag beyond the edge from building
					// up.
					m_targetPosition = position;
				}
				if (position.x > m_boundsRight)
				{
					position.x = m_boundsRight;
					m_targetPosition = position;
				}
			}

			if (yMovementEnabled)
			{
				if (position.y < m_boundsDown)
				{
					position.y = m_boundsDown;
					m_targetPosition = position;
				}
				if (position.y > m_boundsUp)
				{
					position.y = m_boundsUp;
					m_targetPosition = position;
				}
			}

			transform.localPosition = position;
		}
	}

	void OnMouseDown () 
	{
		m_down = true;
		m_lastPosition = Input.mousePosition;
		m_targetPosition = transform.localPosition;
		sfxTotalDistance = 0;
	}

	void OnMouseUp()
	{
		m_down = false;

		if (savesPosition)
		{
			Vector3 position = transform.localPosition;
			Model.Instance.SetSaveFloat(saveIdentifier + "_x", position.x);
			Model.Instance.SetSaveFloat(saveIdentifier + "_y", position.y);
			Model.Instance.SetSaveFloat(saveIdentifier + "_z", position.z);
			transform.localPosition = position;
		}
	}
}
