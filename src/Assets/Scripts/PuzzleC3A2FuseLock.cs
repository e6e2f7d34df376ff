/*
 * Drives the fusebox lock through three states: idle, frozen with an air can, and destroyed with a
 * hammer. Start rebuilds the state from which items the model reports as used. OnClick advances
 * the state with the selected inventory item and uses that item up, and breaking the lock also
 * completes the fusebox-unlocked event. SetState applies each state's visuals.
 */
using UnityEngine;

public class PuzzleC3A2FuseLock : MonoBehaviour
{
    public GameObject ice;

    private enum State
    {
        STATE_IDLE,
        STATE_FROZEN,
        STATE_DESTROYED
    }

    private State m_state = State.STATE_IDLE;

    private void Start()
    {
        GetComponent<ColliderClick>().onClickCallback += OnClick;

        // The hammer is tested first, so if both items are marked used, the lock is restored as
        // destroyed rather than frozen.
        if (Model.Instance.IsItemUsed("item_c3a2_hammer"))
        {
            SetState(State.STATE_DESTROYED);
        }
        else if (Model.Instance.IsItemUsed("item_c3a2_air_can"))
        {
            SetState(State.STATE_FROZEN);
        }
        else
        {
            SetState(State.STATE_IDLE);
        }
    }

    private void OnClick()
    {
        string item = Model.Instance.GetInventoryItemSelected();

        if (m_state == State.STATE_FROZEN && item == "item_c3a2_hammer")
        {
            Model.Instance.UseSelectedInventoryItem();
            SoundManager.Instance.PlayOneShot("audio/sfx_break_lock", 1.0f);
            Model.Instance.EventComplete(Events.EVENT_ID_C3A2_FUSEBOX_UNLOCKED);
            SetState(State.STATE_DESTROYED);
        }
        else if (m_state == State.STATE_FROZEN)
        {
            Level.Instance.PlayThoughtSpeech("dialogue_sam_c3a2_fusebox_break");
        }
        else if (item == "item_c3a2_air_can")
        {
            Model.Instance.UseSelectedInventoryItem();
            SoundManager.Instance.PlayOneShot("audio/sfx_lock_spray", 1.0f);
            SetState(State.STATE_FROZEN);
        }
    }

    public bool IsRemoved()
    {
        return m_state == State.STATE_DESTROYED;
    }

    private void SetState(State _state)
    {
        m_state = _state;

        switch (m_state)
        {
            case State.STATE_IDLE:
                {
                    ice.SetActive(false);
                    // Entering idle, including when Start restores it, plays the fusebox thought
                    // line.
                    Level.Instance.PlayThoughtSpeech("dialogue_sam_c3a2_fusebox");
                }
                break;

            case State.STATE_FROZEN:
                {
                    ice.SetActive(true);
                }
                break;

            case State.STATE_DESTROYED:
                {
                    ice.SetActive(false);
                    // Hiding the sprite and turning off the box collider removes the lock from
                    // view and from hit tests.
                    GetComponent<SpriteRenderer>().enabled = false;
                    GetComponent<BoxCollider2D>().enabled = false;
                }
                break;
        }
    }
}
