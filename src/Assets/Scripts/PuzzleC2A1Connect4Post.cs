/*
 * Gives the reward after the Connect Four game has been won. Start only enters START when the
 * recipe item is still obtainable and the Connect Four event is complete. Otherwise the script
 * stays IDLE and does nothing. START locks camera scrolling and input, then after a 0.5-second
 * timer moves to TALKING. TALKING plays a dialogue whose completion callback unlocks everything,
 * adds two items and plays the pickup sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleC2A1Connect4Post : MonoBehaviour
{
    enum State
    {
        IDLE,
        START,
        TALKING,
    };

    State m_state = State.IDLE;

	// Use this for initialization
	void Start ()
    {
        if ( Model.Instance.IsItemObtainable("item_c2a1_recipe") && Model.Instance.IsEventComplete(Events.EVENT_ID_C2A1_CONNECT4))
        {
            SetState(State.START);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        switch(m_state)
        {
            case State.START: UpdateStart(); break;
            case State.TALKING: UpdateTalking(); break;
        }
	}

    void UpdateStart()
    {
        // Update only reaches this while in START, so the timer runs only during the pre-dialogue
        // pause.
        if (m_timer.Update(Time.deltaTime))
        {
            SetState(State.TALKING);
        }
    }

    void UpdateTalking()
    {
    }

    void SetState(State _state)
    {
        m_state = _state;

        switch(_state)
        {
            case State.START: 
                {
                    ScrollingCamera.scrollingEnabled = false;

                    Level.Instance.BlockInput(true);
                    break;
                }

            case State.TALKING: 
                {
                    // Input and scrolling stay blocked until the dialogue finishes and runs this
                    // callback.
                    Level.Instance.PlayDialogSpeech("dialogue_sam_play_win", () => 
                    {
                        ScrollingCamera.scrollingEnabled = true;
                        Level.Instance.BlockInput(false);

                        Model.Instance.AddInventoryItem("item_c2a1_recipe");
                        Model.Instance.AddInventoryItem("item_c2a1_measuringcup_s");

                        SoundManager.Instance.PlayOneShot("audio/sfx_itempickup", 1f);
                    }
                    );
                    break;
                }
        }
    }

    /// <summary>
    /// A field initializer, so it exists before Start and Update run even though it is declared
    /// last.
    /// </summary>
    Timer m_timer = new Timer(0.5f);
}
