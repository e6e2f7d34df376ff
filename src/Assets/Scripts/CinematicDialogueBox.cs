/*
 * Animated dialogue box that types out a list of localized lines one character at a time. If the
 * box is hidden, Show plays the show animation and typing starts when OnAnimationShowComplete
 * fires; if it is already visible, the first line starts immediately. Clicks passed to HandleClick
 * first finish the current line and then move to the next; after the last line the box dims into
 * the background and calls the completion callback. Close plays the hide animation, and
 * OnAnimationHideComplete marks the box hidden so a later Show animates in again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class CinematicDialogueBox : MonoBehaviour
{
    /// <summary>
    /// BACKGROUND is a dimmed box that keeps typing; SHOW and HIDE last while their animations
    /// play.
    /// </summary>
    private enum State
    {
        HIDDEN,
        SHOW,
        TALKING,
        WAITING_ON_INPUT,
        BACKGROUND,
        HIDE
    }

    public Text txtName;
    public Text txtDialogue;

    private State m_state;
    private Animator m_animator;

    /// <summary>
    /// Localization keys, each resolved when its line starts.
    /// </summary>
    private List<string> m_dialogue;
    private int m_currentDialogueIndex;
    private string m_currentDialogue = string.Empty;
    private int m_currentDialogueTextIndex = 0;

    /// <summary>
    /// Interval between revealed characters.
    /// </summary>
    private Timer m_dialogueTimer = new Timer(0.005f);

    private OnCallback m_completeCallback;

    void Awake()
    {
        txtName.text = string.Empty;
        txtDialogue.text = string.Empty;

        m_animator = GetComponent<Animator>();
    }

    public void Initiailize(OnCallback _completeCallback)
    {
        m_completeCallback = _completeCallback;
    }

    public void Show(List<string> _dialogue, string _name, Color _nameColour)
    {
        m_dialogue = _dialogue;

        txtName.text = _name;
        txtName.color = _nameColour;
        txtDialogue.text = string.Empty;

        m_currentDialogueIndex = 0;
        m_currentDialogueTextIndex = 0;

        m_dialogueTimer.Reset();

        SetAlpha(txtName, 1f);
        SetAlpha(txtDialogue, 1f);

        // A box that is hidden or still hiding animates in first; a visible one starts the new
        // dialogue at once.
        if(m_state == State.HIDDEN || m_state == State.HIDE)
        {
            SetState(State.SHOW);
        }
        else
        {
            NextLine();
        }
    }

    public void Close()
    {
        SetState(State.HIDE);
    }

    public void ForceBackground()
    {
        // Only a box that is still speaking gets dimmed; hidden or animating boxes are left alone.
        if(m_state == State.TALKING || m_state == State.WAITING_ON_INPUT)
        {
            SetState(State.BACKGROUND);
        }
    }

    public void HandleClick()
    {
        //pickup clicking and reading clicking
        if (m_state == State.TALKING)
        {
            // Ends the typewriter by showing the whole line; the next click advances to the
            // following line.
            m_currentDialogueTextIndex = m_currentDialogue.Length;

            txtDialogue.text = m_currentDialogue;

            SetState(State.WAITING_ON_INPUT);
        }
        else if (m_state == State.WAITING_ON_INPUT)
        {
            NextLine();
        }
    }

    void Update()
    {
        switch (m_state)
        {
            case State.TALKING:
            {
                UpdateTalking();
                break;
            }
            case State.WAITING_ON_INPUT:
            {
                UpdateWaitingOnInput();
                break;
            }
            case State.BACKGROUND:
            {
                UpdateBackground();
                break;
            }
            default:
            {
                break;
            }
        }
    }

    void UpdateTalking()
    {
        //update dialogue
        if(m_dialogueTimer.Update(Time.deltaTime))
        {
            m_dialogueTimer.Reset();

            // The post-increment reveals 0, 1, 2 … characters; e.g. "Hi" shows "", "H", "Hi", then
            // the index reaches 3 and the box waits for input.
            txtDialogue.text = m_currentDialogue.Substring(0, m_currentDialogueTextIndex++);
            
            if(m_currentDialogueTextIndex > m_currentDialogue.Length)
            {
                SetState(State.WAITING_ON_INPUT);
            }
        }
    }

    void UpdateWaitingOnInput()
    {
    }

    void UpdateBackground()
    {
        //slight update to apply any text changes while in the background
        if (m_currentDialogueTextIndex <= m_currentDialogue.Length)
        {
            if (m_dialogueTimer.Update(Time.deltaTime))
            {
                m_dialogueTimer.Reset();
                txtDialogue.text = m_currentDialogue.Substring(0, m_currentDialogueTextIndex++);
            }
        }
    }

    void NextLine()
    {
        // After the last line the box stays on screen, dimmed, and its owner is notified.
        if(m_currentDialogueIndex >= m_dialogue.Count)
        {
            SetState(State.BACKGROUND);
            
            if (m_completeCallback != null)
            {
                m_completeCallback();
            }

            return;
        }

        // The key is resolved through LocalizationManager only when its line starts.
        m_currentDialogue = LocalizationManager.Instance.GetLocalString(m_dialogue[m_currentDialogueIndex++]);
        m_currentDialogueTextIndex = 0;

        m_dialogueTimer.Reset();

        txtDialogue.text = string.Empty;

        SetState(State.TALKING);
    }

    public void OnAnimationShowComplete()
    {
        SetAlpha(txtName, 1f);
        SetAlpha(txtDialogue, 1f);
        NextLine();
    }

    public void OnAnimationHideComplete()
    {
        SetState(State.HIDDEN);
    }

    void SetState(State _state)
    {
        m_state = _state;

        switch(m_state)
        {
            case State.HIDDEN:
            {
                break;
            }
            case State.SHOW:
            {
                m_animator.SetBool("show", true);
                break;
            }
            case State.TALKING:
            {
                break;
            }
            case State.BACKGROUND:
            {
                SetAlpha(txtName, 0.25f);
                SetAlpha(txtDialogue, 0.25f);
                break;
            }
            case State.WAITING_ON_INPUT:
            {
                break;
            }
            case State.HIDE:
            {
                m_animator.SetBool("show", false);
                break;
            }
            default:
            {
                break;
            }
        }
    }

    void SetAlpha(Text _text, float _alpha)
    {
        Color colour = _text.color;
        colour.a = _alpha;
        _text.color = colour;
    }
}
