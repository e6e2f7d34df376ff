/*
 * Moves a gun through three states. In STATE_BOP it bobs up and down by distance. In STATE_SHOT it
 * kicks up by 1 over 0.25 s. In STATE_RETURN it eases back to its initial height over 1 s, then
 * goes back to bobbing. Shoot starts the kick and IsReadyToShoot is true only while bobbing, which
 * callers use to block repeat shots. Every move eases from m_startPosition by the offset in
 * m_targetPosition.
 */
using UnityEngine;

public class PuzzleShootingGunBop : MonoBehaviour
{
    public Animator muzzleFlash;

    public float distance;
    public float duration = 2;

    /// <summary>
    /// The sign of the next bob; it flips after every leg.
    /// </summary>
    public int direction = -1;

    Vector3 m_initialPosition = Vector3.zero;

    Vector3 m_startPosition = Vector3.zero;
    Vector3 m_targetPosition = Vector3.zero;

    Timer m_timer;

    enum State
    {
        STATE_BOP,
        STATE_SHOT,
        STATE_RETURN
    };

    State m_state;

    /// <summary>
    /// Keeps the first direction so each bob cycle after a shot starts the same way.
    /// </summary>
    int m_startDirection = -1;

    void Start()
    {
        m_initialPosition = transform.localPosition;

        m_startDirection = direction;

        m_timer = new Timer(duration);

        NextPosition();
    }

    void Update()
    {
        switch(m_state)
        {
            case State.STATE_BOP: UpdateBop(); break;
            case State.STATE_SHOT: UpdateShot(); break;
            case State.STATE_RETURN: UpdateReturn(); break;
        }
    }

    void UpdateBop()
    {
        m_timer.Update(Time.deltaTime);

        transform.localPosition = Utils.EaseInOutQuad(m_timer.timer, m_startPosition, m_targetPosition, m_timer.duration);

        if ( m_timer.IsComplete() )
        {
            NextPosition();
        }
    }

    void UpdateShot()
    {
        m_timer.Update(Time.deltaTime);

        transform.localPosition = Utils.EaseInOutQuad(m_timer.timer, m_startPosition, m_targetPosition, m_timer.duration);

        if ( m_timer.IsComplete() )
        {
            Return();
        }
    }

    void UpdateReturn()
    {
        m_timer.Update(Time.deltaTime);

        transform.localPosition = Utils.EaseInOutQuad(m_timer.timer, m_startPosition, m_targetPosition, m_timer.duration);

        if ( m_timer.IsComplete() )
        {
            m_state = State.STATE_BOP;
            direction = m_startDirection;
            NextPosition();
        }
    }

    void NextPosition()
    {
        m_startPosition = transform.localPosition;
        // Only y is set, and x and z stay 0, so the gun moves vertically. Example: distance 0.1
        // and direction -1 move down 0.1, then the next leg moves up 0.1.
        m_targetPosition.y = distance * direction;

        direction = direction * -1;

        m_timer.duration = duration;

        m_timer.Reset();
       
    }

    void Return()
    {
        m_startPosition = transform.localPosition;

        // The offset that brings y back to its initial value, so drift from the kick or an
        // unfinished bob is undone.
        m_targetPosition.y = m_initialPosition.y - m_startPosition.y;

        m_timer.duration = 1;

        m_timer.Reset();

        m_state = State.STATE_RETURN;
    }

    public void Shoot()
    {
        m_startPosition = transform.localPosition;

        // A fixed upward offset of 1 for the kick, whatever point of the bob the gun was at.
        m_targetPosition.y = 1;

        m_timer.duration = 0.25f;

        m_timer.Reset();

        if ( muzzleFlash != null)
            muzzleFlash.SetTrigger("shoot");

        m_state = State.STATE_SHOT;
    }

    public bool IsReadyToShoot()
    {
        return m_state == State.STATE_BOP;
    }
}
