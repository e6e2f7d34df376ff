/*
 * Runs Fred's one-time introduction the first time the scene is entered. Input is blocked, a
 * one-second pause precedes Fred's intro dialogue and another one-second pause follows it. Then
 * the event is recorded, input is restored and the scene transitions right to the kids' room. If
 * the event is already recorded, Fred and the kitchen doors are hidden instead and nothing else
 * happens.
 */
using UnityEngine;

public class CinematicC1A1FredIntroduction : MonoBehaviour
{
    private enum State
    {
        STATE_WAITING,
        STATE_FRED_TALKING,
        STATE_POST_FRED_TALK,
        STATE_TRANSITION,
        STATE_COMPLETE
    }

    private State m_state;
    /// <summary>
    /// Shared by both pauses; each state that uses it resets it on entry.
    /// </summary>
    private Timer m_timer = new Timer(1f);

    public GameObject fred;
    public GameObject kitchenDoors;

    void Start()
    {
        SetState(Model.Instance.IsEventComplete(Events.EVENT_ID_C1A1_MET_FRED) ? State.STATE_COMPLETE : State.STATE_WAITING);
    }

    // Update is called once per frame
    void Update ()
    {
        switch(m_state)
        {
            case State.STATE_WAITING:
            {
                UpdateWaiting();
                break;
            }
            case State.STATE_POST_FRED_TALK:
            {
                UpdatePostTalk();
                break;
            }
            default:
            {
                break;
            }
        }
	}

    void UpdateWaiting()
    {
        if(m_timer.Update(Time.deltaTime))
        {
            SetState(State.STATE_FRED_TALKING);
        }
    }

    void UpdatePostTalk()
    {
        if (m_timer.Update(Time.deltaTime))
        {
            SetState(State.STATE_TRANSITION);
        }
    }

    void SetState(State _state)
    {
        m_state = _state;

        switch(m_state)
        {
            case State.STATE_WAITING:
            {
                Level.Instance.BlockInput(true);
                m_timer.Reset();
                break;
            }
            case State.STATE_FRED_TALKING:
            {
                // The next state is entered from the dialogue's completion callback rather than
                // from Update.
                Level.Instance.PlayDialogSpeech("dialogue_fred_c1a1_intro", () => {
                    SetState(State.STATE_POST_FRED_TALK);
                });
                break;
            }
            case State.STATE_POST_FRED_TALK:
            {
                m_timer.Reset();
                break;
            }
            case State.STATE_TRANSITION:
            {
                // Recording the event here makes any later visit take the STATE_COMPLETE path.
                Model.Instance.EventComplete(Events.EVENT_ID_C1A1_MET_FRED);
                Level.Instance.BlockInput(false);
                Level.Instance.TransitionToScene("c1a1_kids_room", Transition.TransitionType.TRANSITION_RIGHT, Vector2.zero);
                break;
            }
            case State.STATE_COMPLETE:
            {
                fred.SetActive(false);
                kitchenDoors.SetActive(false);
                break;
            }
            default:
            {
                break;
            }
        }
    }

}
