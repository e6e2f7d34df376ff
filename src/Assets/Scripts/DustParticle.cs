/*
 * Drifts a sprite in a wandering direction and fades it out and back in from time to time. Each
 * frame, Update moves the object along m_currentDirection and turns that vector toward a target
 * m_direction. When the direction timer fires it picks a new random target, then it advances the
 * alpha state machine. The alpha cycle is NORMAL for a random 6 to 10 seconds, FADE_OUT over 1
 * second, INVISIBLE for another random 6 to 10 seconds, and FADE_IN over 1 second. Alpha is scaled
 * against the sprite's starting alpha.
 */
using UnityEngine;

public class DustParticle : MonoBehaviour {

    /// <summary>
    /// Distance per second along the unit-length direction.
    /// </summary>
    public float m_speed;
    public float m_changeDirectionMin = 2.0f;
    public float m_changeDirectionMax = 10.0f;

    /// <summary>
    /// m_direction is the normalized target direction; m_currentDirection is the actual travel
    /// direction, turned toward the target every frame.
    /// </summary>
    private Vector3 m_direction = Vector2.zero;
    private Vector3 m_currentDirection = Vector2.zero;
    private float m_maxAlpha;
    private SpriteRenderer m_spriteRenderer;

    enum AlphaState
    {
        NORMAL,
        FADE_OUT,
        INVISIBLE,
        FADE_IN,
    }
    private float m_changeAlphaMin = 6.0f;
    private float m_changeAlphaMax = 10.0f;

    private Timer m_changeDirectionTimer;
    private Timer m_changeAlphaTimer;
    /// <summary>
    /// Starts at NORMAL, the default first enum value, so the particle begins visible.
    /// </summary>
    private AlphaState m_alphaState;

	void Start()
    {
        m_changeDirectionTimer = new Timer(GetNewDirectionTimer());
        m_changeAlphaTimer = new Timer(GetNewAlphaTimer());

        m_spriteRenderer = GetComponent<SpriteRenderer>();
        // The sprite's authored alpha is the peak that both fades scale against.
        m_maxAlpha = m_spriteRenderer.color.a;
        ChangeDirection();
        // Copying the target avoids a turn on the first frames.
        m_currentDirection = m_direction;
	}
	
	void Update()
    {
        Vector3 position = transform.position;
        position += m_currentDirection * m_speed * Time.deltaTime;
        transform.position = position;

        // Turns by at most Time.deltaTime radians per frame, about 57 degrees per second. Both
        // vectors have unit length, so the speed stays constant.
        m_currentDirection = Vector3.RotateTowards(m_currentDirection, m_direction, Time.deltaTime, Time.deltaTime);

        if (m_changeDirectionTimer.Update(Time.deltaTime) == true)
        {
            m_changeDirectionTimer.Reset();
            m_changeDirectionTimer.duration = GetNewDirectionTimer();
            ChangeDirection();
        }

        UpdateAlpha();
	}

    private void UpdateAlpha()
    {
        // Advanced once before the switch, so the state that reads it sees this frame's time.
        m_changeAlphaTimer.Update(Time.deltaTime);

        switch (m_alphaState)
        {
            case AlphaState.NORMAL:
                {
                    if(m_changeAlphaTimer.IsComplete() == true)
                    {
                        m_changeAlphaTimer.Reset();
                        m_changeAlphaTimer.duration = 1.0f;
                        m_alphaState = AlphaState.FADE_OUT;
                    }
                }
                break;
            case AlphaState.FADE_IN:
                {
                    Color color = m_spriteRenderer.color;
                    // Example: with a peak alpha of 0.8 and Percent at 0.25 the sprite shows 0.2;
                    // FADE_OUT below gives 0.6 at the same point.
                    color.a = m_changeAlphaTimer.Percent() * m_maxAlpha;
                    m_spriteRenderer.color = color;

                    if(m_changeAlphaTimer.IsComplete() == true)
                    {
                        m_changeAlphaTimer.Reset();
                        m_changeAlphaTimer.duration = GetNewAlphaTimer();
                        m_alphaState = AlphaState.NORMAL;
                    }
                }
                break;
            case AlphaState.FADE_OUT:
                {
                    Color color = m_spriteRenderer.color;
                    color.a = m_maxAlpha - (m_changeAlphaTimer.Percent() * m_maxAlpha);
                    m_spriteRenderer.color = color;

                    if(m_changeAlphaTimer.IsComplete() == true)
                    {
                        m_changeAlphaTimer.Reset();
                        m_changeAlphaTimer.duration = GetNewAlphaTimer();
                        // INVISIBLE gets a fresh random duration, so hidden time varies as much as
                        // visible time.
                        m_alphaState = AlphaState.INVISIBLE;
                    }
                }
                break;
            case AlphaState.INVISIBLE:
                {
                    if(m_changeAlphaTimer.IsComplete() == true)
                    {
                        m_changeAlphaTimer.Reset();
                        m_changeAlphaTimer.duration = 1.0f;
                        m_alphaState = AlphaState.FADE_IN;
                    }
                }
                break;
        }
    }

    private void ChangeDirection()
    {
        // Each axis is drawn from -1 to 1 and then normalized, so only the heading matters;
        // m_speed sets the pace.
        m_direction.x = Random.Range(-1.0f, 1.0f);
        m_direction.y = Random.Range(-1.0f, 1.0f);
        m_direction.Normalize();
    }

    private float GetNewDirectionTimer()
    {
        return Random.Range(m_changeDirectionMin, m_changeDirectionMax);
    }

    private float GetNewAlphaTimer()
    {
        return Random.Range(m_changeAlphaMin, m_changeAlphaMax);
    }
}
