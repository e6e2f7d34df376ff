/*
 * Runs the pan-and-stove cooking puzzle as a five-state machine, and Start rebuilds its stage from
 * saved Model data. Cooking starts once the mix is in the pan and the stove is on, in either
 * order. A pan click with the mix selected, or a knob toggle while READY, leads to ANIMATING.
 * OnAnimationComplete moves the puzzle to AVAILABLE, where a plate click hands over the pancakes
 * and ends in COMPLETE. SetState makes every visual change, so each transition has to go through
 * it.
 */
using System;
using UnityEngine;

public class PuzzleC2A1Pan : MonoBehaviour
{
	private enum State
	{
		STATE_IDLE = 0,
		STATE_READY = 1,
		STATE_ANIMATING = 2,
		STATE_AVAILABLE = 3,
		STATE_COMPLETE = 4
	}

	public ColliderClick panClick;

	public ColliderClick plateClick;

	public ColliderClick stoveKnob;

	public GameObject pancakes;

	public GameObject element;

	public Sprite[] panSprites;

	private State m_state;

	private SpriteRenderer m_panRenderer;

	private Animator m_animator;

	/// <summary>
	/// This flag is not saved, so after a reload the stove starts off, even in READY.
	/// </summary>
	private bool m_stoveOn;

	private void Start()
	{
		m_panRenderer = panClick.GetComponent<SpriteRenderer>();
		m_animator = GetComponent<Animator>();
		panClick.onClickCallback += new OnCallback(OnPanClick);
		stoveKnob.onClickCallback += new OnCallback(OnStoveClick);
		plateClick.onClickCallback += new OnCallback(OnPlateClick);
		bool pancakesObtainable = Model.Instance.IsItemObtainable("item_c2a1_pancakes");
		bool mixUsed = Model.Instance.IsItemUsed("item_c2a1_pancakemix");
		bool mixCooked = Model.Instance.IsEventComplete(Events.EVENT_ID_C2A1_MIX_COOKED);
		// The checks run from furthest progress back: pancakes no longer obtainable win over a
		// cooked mix, and a cooked mix wins over a used mix.
		if (!pancakesObtainable)
		{
			SetState(State.STATE_COMPLETE);
		}
		else if (mixCooked)
		{
			SetState(State.STATE_AVAILABLE);
		}
		else if (pancakesObtainable && mixUsed)
		{
			SetState(State.STATE_READY);
		}
		else
		{
			SetState(State.STATE_IDLE);
		}
	}

	private void OnPanClick()
	{
		Utils.Log("OnPanClick");
		if (m_state == State.STATE_IDLE && Model.Instance.GetInventoryItemSelected() == "item_c2a1_pancakemix")
		{
			Model.Instance.UseSelectedInventoryItem();
			// If the stove is already on, cooking starts at once; otherwise the pan waits in READY
			// for the knob.
			if (m_stoveOn)
			{
				SetState(State.STATE_ANIMATING);
				return;
			}
			SetState(State.STATE_READY);
		}
	}

	private void OnStoveClick()
	{
		Utils.Log("OnStoveClick");
		// The knob only works before cooking starts, and from ANIMATING on it stays where it is.
		// READY is only entered with the stove off, so a toggle there always turns the stove on
		// and starts cooking.
		if (m_state == State.STATE_READY || m_state == State.STATE_IDLE)
		{
			SoundManager.Instance.PlayOneShot("audio/sfx_oven_switch");
			m_stoveOn = !m_stoveOn;
			// The knob is turned -30 degrees about z when on and set upright when off.
			stoveKnob.gameObject.transform.eulerAngles = ((!m_stoveOn) ? new Vector3(0f, 0f, 0f) : new Vector3(0f, 0f, -30f));
			element.SetActive(m_stoveOn);
			if (m_state == State.STATE_READY)
			{
				SetState(State.STATE_ANIMATING);
			}
		}
	}

	private void OnAnimationComplete()
	{
		SetState(State.STATE_AVAILABLE);
	}

	private void OnPlateClick()
	{
		Utils.Log("OnPlateClick");
		if (m_state == State.STATE_AVAILABLE)
		{
			Model.Instance.AddInventoryItem("item_c2a1_pancakes");
			SoundManager.Instance.PlayOneShot("audio/sfx_itempickup");
			SetState(State.STATE_COMPLETE);
		}
	}

	private void SetState(State _state)
	{
		m_state = _state;
		switch (m_state)
		{
		case State.STATE_IDLE:
			m_animator.enabled = false;
			// panSprites needs at least two entries: index 1 shows while the mix is in the pan or
			// cooking, and index 0 shows otherwise.
			m_panRenderer.sprite = panSprites[0];
			plateClick.gameObject.SetActive(true);
			pancakes.SetActive(false);
			break;
		case State.STATE_READY:
			m_animator.enabled = false;
			m_panRenderer.sprite = panSprites[1];
			break;
		case State.STATE_ANIMATING:
			// The cooked event is saved when cooking starts rather than when it ends, so a reload
			// during the animation restores straight to AVAILABLE.
			Model.Instance.EventComplete(Events.EVENT_ID_C2A1_MIX_COOKED);
			m_panRenderer.sprite = panSprites[1];
			m_animator.enabled = true;
			m_animator.SetTrigger("cook");
			break;
		case State.STATE_AVAILABLE:
			m_animator.enabled = false;
			m_panRenderer.sprite = panSprites[0];
			plateClick.gameObject.SetActive(true);
			pancakes.SetActive(true);
			break;
		case State.STATE_COMPLETE:
			m_animator.enabled = false;
			m_panRenderer.sprite = panSprites[0];
			plateClick.gameObject.SetActive(false);
			break;
		}
	}
}
