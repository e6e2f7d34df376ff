/*
 * Runs a drain puzzle in stages. A first drain click opens the strainer, and that is saved.
 * Placing the hanger item then shows four arrow buttons, whose presses must match a fixed
 * sequence. A wrong sequence briefly dims and disables the arrows. A right one completes the event
 * and glides the hanger back to its start. The hanger's remove animation then reports back through
 * a callback, which closes the strainer; after a delay the scene changes back to the bathroom. An
 * Update state machine drives the timed stages.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleC2A1Drain : MonoBehaviour {
    public ColliderClick leftArrowClick;
    public ColliderClick rightArrowClick;
    public ColliderClick upArrowClick;
    public ColliderClick downArrowClick;
    public ColliderClick drain;
    public Animator hanger;
    public Animator strainer;
    public AudioSource sfxHangerWiggle;
    public AudioSource sfxDrainClear;

    private bool m_drainOpen;

    /// <summary>
    /// Codes follow the button handlers: 0 left, 1 right, 2 up, 3 down. So the answer is up, down,
    /// down, left.
    /// </summary>
    private int[] m_sequence = new int[] { 2, 3, 3, 0, };
    private List<int> m_currentSequence;

    private string m_hangerItem = "item_c2a1_hanger";

    private Timer m_successTimer = new Timer(1);
    private Timer m_failedTimer = new Timer(1);

    /// <summary>
    /// Starts as the hanger's scene position. SetState(STATE_SUCCESS) swaps it with
    /// m_hangerDesiredPosition, so the success lerp runs from wherever the hanger is back to this
    /// start.
    /// </summary>
    private Vector3 m_hangerPosition = Vector3.zero;
    private Vector3 m_hangerDesiredPosition = Vector3.zero;
    private float m_hangerMovement = 0.5f;

    private Timer m_timer = new Timer(1);

    private enum State {
        STATE_IDLE,
        STATE_FAILED,
        STATE_SUCCESS,
        STATE_REMOVE,
        STATE_COMPLETE,
        STATE_EXIT,
    }

    private State m_state;

	// Use this for initialization
	void Start () {
	    // The strainer state comes from a save int, so a drain already opened shows as open at
	    // once through the "opened" trigger.
	    m_drainOpen = Model.Instance.GetSaveInt("bathroom_tub_siv_moved", 0) == 1;

        m_hangerPosition = hanger.transform.position;
        m_hangerDesiredPosition = m_hangerPosition;

        leftArrowClick.onClickCallback += OnLeftButtonPressed;
        rightArrowClick.onClickCallback += OnRightButtonPressed;
        upArrowClick.onClickCallback += OnUpButtonPressed;
        downArrowClick.onClickCallback += OnDownButtonPressed;
	    strainer.GetComponent<AnimatedObject>().onAnimationCallback += OnStrainerAnimationComplete;
        hanger.GetComponent<AnimatedObject>().onAnimationCallback += OnRemoveAnimationComplete;


        ShowArrowButtons(false);

        m_currentSequence = new List<int>();

	    if (m_drainOpen) {
	        strainer.SetTrigger("opened");
	    }

	    // If the hanger was placed before, it is shown directly and the arrows appear only while
	    // the event is unfinished. Otherwise the drain click handler is registered for opening the
	    // strainer and placing the hanger.
	    if (Model.Instance.IsItemUsed(m_hangerItem)) {
	        hanger.gameObject.SetActive(true);
	        if (!Model.Instance.IsEventComplete(Events.EVENT_ID_C2A1_SHOWER_UNBLOCKED)) {
	            ShowArrowButtons(true);
	        }
	    } else {
	        drain.onClickCallback += OnDrainClicked;
	    }
    }

    private void ShowArrowButtons(bool _show) {
        leftArrowClick.gameObject.SetActive(_show);
        rightArrowClick.gameObject.SetActive(_show);
        upArrowClick.gameObject.SetActive(_show);
        downArrowClick.gameObject.SetActive(_show);
    }

    private void OnDrainClicked() {
        Utils.Log("OnDrainClicked");
        // The first click only opens the strainer. The hanger can be placed on a later click, once
        // it is the selected inventory item.
        if (!m_drainOpen) {
            m_drainOpen = true;
            strainer.SetTrigger("open");
            Model.Instance.SetSaveInt("bathroom_tub_siv_moved", 1);
            SoundManager.Instance.PlayOneShot("audio/sfx_drawer_open", 1);
        } else if (Model.Instance.GetInventoryItemSelected() == m_hangerItem) {
            Model.Instance.UseSelectedInventoryItem();
            hanger.gameObject.SetActive(true);
            ShowArrowButtons(true);
            // Clearing the delegate removes every drain handler, so later clicks on the drain do
            // nothing.
            drain.onClickCallback = null;
        }
    }

    public void OnLeftButtonPressed() {
        Utils.Log("OnLeftButtonPressed");
        AddToSequence(0);
    }

    public void OnRightButtonPressed() {
        Utils.Log("OnRightButtonPressed");
        AddToSequence(1);
    }

    public void OnUpButtonPressed() {
        Utils.Log("OnUpButtonPressed");
        AddToSequence(2);
    }

    public void OnDownButtonPressed() {
        Utils.Log("OnDownButtonPressed");
        AddToSequence(3);
    }

    /// <summary>
    /// Each press except the one that fills the sequence wobbles the hanger. When the list reaches
    /// the answer's length, it is checked in full and the puzzle either succeeds or fails.
    /// </summary>
    private void AddToSequence(int _number) {
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1);

        if (Model.Instance.IsSFXEnabled()) {
            sfxHangerWiggle.Play();
        }

        m_currentSequence.Add(_number);

        if (m_currentSequence.Count >= m_sequence.Length) {
            bool isCorrect = true;
            for (int i = 0; i < m_currentSequence.Count; ++i) {
                if (m_currentSequence[i] != m_sequence[i]) {
                    isCorrect = false;
                }
            }

            if (isCorrect) {
                Model.Instance.EventComplete(Events.EVENT_ID_C2A1_SHOWER_UNBLOCKED);
                ShowArrowButtons(false);
                SetState(State.STATE_SUCCESS);
            } else {
                SetState(State.STATE_FAILED);
            }
        } else {
            hanger.SetTrigger("wobble");
        }
    }

    /// <summary>
    /// STATE_REMOVE and STATE_EXIT have no per-frame work: REMOVE waits for the hanger animation
    /// callback, and EXIT's scene change is started once, in SetState.
    /// </summary>
    void Update () {
		switch (m_state) {
		    case State.STATE_FAILED:
		        UpdateFailed();
		        break;
		    case State.STATE_IDLE:
		        UpdateIdle();
		        break;
		    case State.STATE_SUCCESS:
		        UpdateSuccess();
		        break;
            case State.STATE_COMPLETE:
                UpdateComplete();
                break;
        }
	}

	private void UpdateComplete() {
        if (m_timer.Update(Time.deltaTime)) {
            SetState(State.STATE_EXIT);
        }
	}

    private void UpdateFailed() {
        if (m_failedTimer.Update(Time.deltaTime)) {
            SetState(State.STATE_IDLE);
        }
    }

    private void UpdateIdle() {
        if (hanger.gameObject.activeSelf) {
            Vector3 diff = m_hangerDesiredPosition - hanger.transform.position;
            // Moves 2.5% of the remaining distance each frame, easing the hanger toward
            // m_hangerDesiredPosition.
            hanger.transform.position += diff * 0.025f;
        }
    }

    private void UpdateSuccess() {
	    m_successTimer.Update(Time.deltaTime);
        hanger.transform.position = Vector3.Lerp(m_hangerPosition, m_hangerDesiredPosition, m_successTimer.Percent());

        if (m_successTimer.IsComplete()) {
            SetState(State.STATE_REMOVE);
        }
    }

    /// <summary>
    /// Responds to hanger animation events. "complete" closes the strainer and starts the exit
    /// delay, while "clear" and "squish" only play sounds.
    /// </summary>
    public void OnRemoveAnimationComplete(string _animation) {
        Utils.Log("OnRemoveAnimationComplete");
        if (_animation == "complete") {
            strainer.SetTrigger("close");
            SetState(State.STATE_COMPLETE);
        } else if (_animation == "clear") {
            if (Model.Instance.IsSFXEnabled()) {
                sfxDrainClear.Play();
            }
        } else if (_animation == "squish") {
            SoundManager.Instance.PlayOneShot("audio/sfx_squish_drain", 1);
        }
    }

    public void OnStrainerAnimationComplete(string _animation) {
        Utils.Log("OnStrainerAnimationComplete: " + _animation);
    }

    /// <summary>
    /// Entering a state runs its one-time setup here. Update then polls the state's timer or
    /// movement each frame.
    /// </summary>
    private void SetState(State _state) {
        m_state = _state;

        switch (m_state) {
            case State.STATE_SUCCESS:
                // The order matters: the desired position takes the original start before
                // m_hangerPosition is replaced with the current spot, which gives the lerp its two
                // ends.
                m_hangerDesiredPosition = m_hangerPosition;
                m_hangerPosition = hanger.transform.position;
                m_successTimer.Reset();
                break;
            case State.STATE_REMOVE:
                hanger.SetTrigger("remove");
                break;
            case State.STATE_FAILED:
                // The failed attempt is discarded. The arrows are dimmed to half alpha and their
                // click components disabled until m_failedTimer sends the state back to
                // STATE_IDLE, which restores them.
                m_currentSequence.Clear();
                m_failedTimer.Reset();

                Color c = leftArrowClick.GetComponent<SpriteRenderer>().color;
                c.a = 0.5f;
                leftArrowClick.GetComponent<SpriteRenderer>().color = c;
                leftArrowClick.enabled = false;

                rightArrowClick.GetComponent<SpriteRenderer>().color = c;
                rightArrowClick.enabled = false;

                upArrowClick.GetComponent<SpriteRenderer>().color = c;
                upArrowClick.enabled = false;

                downArrowClick.GetComponent<SpriteRenderer>().color = c;
                downArrowClick.enabled = false;

                m_hangerDesiredPosition = m_hangerPosition;
                break;
            case State.STATE_IDLE:
                c = leftArrowClick.GetComponent<SpriteRenderer>().color;
                c.a = 1;
                leftArrowClick.GetComponent<SpriteRenderer>().color = c;
                leftArrowClick.enabled = true;

                rightArrowClick.GetComponent<SpriteRenderer>().color = c;
                rightArrowClick.enabled = true;

                upArrowClick.GetComponent<SpriteRenderer>().color = c;
                upArrowClick.enabled = true;

                downArrowClick.GetComponent<SpriteRenderer>().color = c;
                downArrowClick.enabled = true;

                break;
            case State.STATE_COMPLETE:
                m_timer.Reset();
                break;
            case State.STATE_EXIT:
                Level.Instance.TransitionToScene("c2a1_bathroom", Transition.TransitionType.TRANSITION_ZOOM_OUT, Vector2.zero, false);
                break;
        }
    }

}
