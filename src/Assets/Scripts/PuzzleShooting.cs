/*
 * Runs a shooting practice: two slider tickers set an aim, and a click on the gun fires if the gun
 * is ready and the pointer is not over UI. A shot at ticker position (5, -2) hits the can. A hit
 * records the practice event, waits 0.2 s, plays the can hit, then waits 1.5 s and leaves for
 * failedSceneId. If the event is already complete, the can is hidden and the same 1.5 s exit path
 * starts at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleShooting : MonoBehaviour
{
    public SliderTicker horizontalTicker, verticalTicker;

    public ColliderClick gunClick;
    public PuzzleShootingGunBop gun;
    public Animator gunFlash;
    public AudioSource sfxCanHit;
    public Animator can;

    public string failedSceneId = string.Empty;

    /// <summary>
    /// The ticker positions that count as a hit.
    /// </summary>
    int m_answerX = 5, m_answerY = -2;

    enum State
    {
        SHOOTING,
        FAILED,
        HIT_CAN,
        COMPLETE,
        EXIT
    }

    State m_state;

    Timer m_transitionTimer = new Timer(1.5f);
    Timer m_canTimer = new Timer(0.2f);

    void Start()
    {
        if (!Model.Instance.IsEventComplete(Events.EVENT_ID_C1A3_PRACTICE_COMPLETE))
        {
            // Clicks are wired only while practice is unfinished, so a finished practice cannot be
            // replayed.
            gunClick.onClickCallback = OnGunClick;
        }
        else
        {
            can.gameObject.SetActive(false);
            // Set directly without calling SetState, so Update counts down m_transitionTimer and
            // then exits.
            m_state = State.COMPLETE;
        }
    }

    void Update()
    {
        if (m_state == State.HIT_CAN)
        {
            if (m_canTimer.Update(Time.deltaTime))
            {
                if (Model.Instance.IsSFXEnabled())
                {
                    sfxCanHit.Play();
                }

                can.SetTrigger("hit");

                SetState(State.COMPLETE);
            }
        }
        else
        if (m_state == State.COMPLETE)
        {
            if (m_transitionTimer.Update(Time.deltaTime))
            {
                SetState(State.EXIT);
            }
        }
    }

    void OnGunClick()
    {
        // SHOOTING is the enum's first value, so the field starts in it and shooting is only
        // possible before a hit.
        if (m_state != State.SHOOTING)
        {
            return;
        }

        // The gun reports ready only while it is bobbing, so a click during the recoil or return
        // does nothing.
        if (gun.IsReadyToShoot())
        {
            if (!Utils.IsPointerOverUIObject())
            {
                int x = horizontalTicker.GetPosition();
                int y = verticalTicker.GetPosition();

                Utils.Log("Shot: (" + x + ", " + y + ")");

                gun.Shoot();

                gunFlash.SetTrigger("shoot");

                SoundManager.Instance.PlayOneShot("audio/sfx_gunshot", 1f);

                // A miss still fires the gun but leaves the state unchanged, so the player can
                // shoot again once the gun settles.
                if (y == m_answerY && x == m_answerX)
                {
                    SetState(State.HIT_CAN);
                }
            }
        }
    }

    void SetState(State _state)
    {
        m_state = _state;

        switch (m_state)
        {
            case State.FAILED:
                {
                    Level.Instance.TransitionToScene(failedSceneId, Transition.TransitionType.TRANSITION_ZOOM, Vector2.zero, false);
                    break;
                }
            case State.HIT_CAN:
                {
                    // The event is recorded at the moment of the hit, before the can reacts.
                    Model.Instance.EventComplete(Events.EVENT_ID_C1A3_PRACTICE_COMPLETE);

                    m_canTimer.Reset();

                    break;
                }
            case State.COMPLETE:
                {
                   m_transitionTimer.Reset();
                    break;
                }
            case State.EXIT:
                {
                    // Exit goes to failedSceneId, the same scene as FAILED.
                    Level.Instance.TransitionToScene(failedSceneId, Transition.TransitionType.TRANSITION_ZOOM, Vector2.zero, false);
                    break;
                }
        }
    }
}
