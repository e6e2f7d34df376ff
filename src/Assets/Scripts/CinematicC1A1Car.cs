/*
 * Plays a car radio sound in a cutscene after a fixed wait and fades it out on request. It waits
 * 12.5 seconds and then plays only if sound effects are enabled. FadeOut lowers the volume
 * linearly over the given time and then stops the source; if the sound has not started yet, it
 * ends at once so the sound never plays.
 */
using UnityEngine;

public class CinematicC1A1Car : MonoBehaviour
{
    private enum State
    {
        STATE_WAITING,
        STATE_PLAYING,
        STATE_FADING,
        STATE_COMPLETE
    }

    public AudioSource sfxCarRadio;

    private State m_state;
    private Timer m_timer = new Timer(12.5f);
    private Timer m_fadeTimer = new Timer(1f);

    public void FadeOut(float _time)
    {
        m_fadeTimer.duration = _time;
        m_fadeTimer.Reset();

        // Fading from the waiting state goes straight to complete, which cancels the pending play.
        SetState(m_state == State.STATE_WAITING ? State.STATE_COMPLETE : State.STATE_FADING);
    }

    private void SetState(State _state)
    {
        m_state = _state;

        switch(m_state)
        {
            case State.STATE_PLAYING:
            {
                sfxCarRadio.Play();
                break;
            }
            case State.STATE_FADING:
            {
                break;
            }
            default:
            {
                break;
            }
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        switch(m_state)
        {
            case State.STATE_WAITING:
            {
                if (!m_timer.IsComplete())
                {
                    if (m_timer.Update(Time.deltaTime))
                    {
                        SetState(Model.Instance.IsSFXEnabled() ? State.STATE_PLAYING : State.STATE_COMPLETE);
                    }
                }
                break;
            }
            case State.STATE_FADING:
            {
                m_fadeTimer.Update(Time.deltaTime);

                // E.g. halfway through a 1-second fade, the volume is 0.5.
                sfxCarRadio.volume = 1f - m_fadeTimer.Percent();

                if(m_fadeTimer.IsComplete())
                {
                    sfxCarRadio.Stop();
                    SetState(State.STATE_COMPLETE);
                }

                break;
            }
            default:
            {
                break;
            }
        }
    }
}
