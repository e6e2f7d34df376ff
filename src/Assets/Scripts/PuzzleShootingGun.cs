/*
 * Makes an object drift around its starting position. Each leg eases from the current position to
 * a random point near the start, over a random duration, and a new leg begins when the timer
 * completes.
 */
using UnityEngine;

public class PuzzleShootingGun : MonoBehaviour
{
    /// <summary>
    /// Largest offset from the initial position, before m_randomScaleX and m_randomScaleY are
    /// applied.
    /// </summary>
    public float m_maxDistance = 0.5f;

    public float m_positionDuration = 2.0f;
    public float m_randomDuration = 1.0f;

    /// <summary>
    /// An x scale of 0 pins x to the initial position, so by default the object only drifts
    /// vertically.
    /// </summary>
    public float m_randomScaleX = 0.0f;
    public float m_randomScaleY = 1.0f;

    Vector3 m_initialPosition = Vector3.zero;

    Vector3 m_startPosition = Vector3.zero;
    Vector3 m_targetPosition = Vector3.zero;

    Timer m_timer;

    void Start()
    {
        m_timer = new Timer(m_positionDuration);
        m_initialPosition = transform.localPosition;

        RandomNextPosition();
    }

    void Update()
    {
        m_timer.Update(Time.deltaTime);

        transform.localPosition = Utils.EaseInOutQuad(m_timer.timer, m_startPosition, m_targetPosition, m_timer.duration);

        if ( m_timer.IsComplete() )
        {
            RandomNextPosition();
        }

    }

    void RandomNextPosition()
    {
        m_startPosition = transform.localPosition;

        // The target is stored as an offset from the start point, so the start is subtracted.
        // Example: with an initial y of 0, a start of 0.3 and a random value of -0.2, the offset
        // is -0.5 and the leg ends at -0.2.
        m_targetPosition.x = m_initialPosition.x + UnityEngine.Random.Range(-m_maxDistance, m_maxDistance) * m_randomScaleX - m_startPosition.x;
        m_targetPosition.y = m_initialPosition.y + UnityEngine.Random.Range(-m_maxDistance, m_maxDistance) * m_randomScaleY - m_startPosition.y;
        
        // With the defaults a leg lasts between 1 and 3 seconds.
        m_timer.duration = m_positionDuration + UnityEngine.Random.Range(-m_randomDuration, m_randomDuration);
        m_timer.Reset();

    }
}
