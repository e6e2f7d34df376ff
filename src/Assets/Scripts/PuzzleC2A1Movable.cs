/*
 * Raises an object one unit above where it started (PickUp) or returns it to that height
 * (PlaceDown), with an ease-out over 0.5 seconds. Only y changes; x and z of the change stay zero.
 */
using UnityEngine;

public class PuzzleC2A1Movable : MonoBehaviour {
    private Vector3 m_initialPosition = Vector3.zero;
    private Vector3 m_targetPosition = Vector3.zero;
    private Vector3 m_startPosition = Vector3.zero;
    private Vector3 m_changePosition = Vector3.zero;

    private Timer m_movementTimer = new Timer(0.5f);

    // Use this for initialization
    void Start () {
		m_initialPosition = transform.position;
        m_targetPosition = m_initialPosition;
        m_targetPosition.y += 1;

        // Starting the timer as already finished keeps Update from moving the object until PickUp
        // or PlaceDown resets it.
        m_movementTimer.timer = m_movementTimer.duration;
    }
	
	// Update is called once per frame
	void Update () {
	    if (!m_movementTimer.IsComplete()) {
	        m_movementTimer.Update(Time.deltaTime);

	        Vector3 newPosition = Utils.EaseOutQuad(m_movementTimer.timer, m_startPosition, m_changePosition, m_movementTimer.duration);
	        transform.position = newPosition;
	    }
	}

    public void PlaceDown() {
        // Starts from the current position, so an interrupted move continues smoothly. For
        // example, with a start y of 2, lowering from 2.6 gives a change of -0.6.
        m_startPosition = transform.position;
        m_changePosition.y = m_initialPosition.y - m_startPosition.y;
        m_movementTimer.Reset();
    }

    public void PickUp() {
        m_startPosition = transform.position;
        m_changePosition.y = m_targetPosition.y - m_startPosition.y;
        m_movementTimer.Reset();
    }
}
