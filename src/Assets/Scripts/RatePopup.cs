/*
 * Shows a rating popup with localized ask text. Yes opens the rating prompt and closes the popup,
 * while No only closes it. Closing fires the animator's hide trigger, and the hide animation's
 * completion event invokes the callback from Initialize and destroys the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RatePopup : MonoBehaviour
{
	public Text txtDescription;

	private OnCallback m_callback;

	enum State
	{
		STATE_ENJOY, STATE_ASKED
	}

	private State m_state = State.STATE_ASKED;

	//////////////////////////////////////////////////////////////////////////

	private void Start()
	{
		txtDescription.text = LocalizationManager.Instance.GetLocalString("ID_RATE_ASK");
	}

	//////////////////////////////////////////////////////////////////////////

	public void Initialize(OnCallback _callback)
	{
		m_callback = _callback;

		//ensure that the popup is stretched to screen
		RectTransform rect = GetComponent<RectTransform>();
		// Zero offsets make the rect fill its parent's anchors, and the scale is reset after
		// parenting.
		rect.offsetMax = Vector2.zero;
		rect.offsetMin = Vector2.zero;
		transform.localScale = Vector3.one;
	}

	//////////////////////////////////////////////////////////////////////////

	public void OnAnimationShowComplete()
	{

	}

	//////////////////////////////////////////////////////////////////////////

	public void OnAnimationHideComplete()
	{
		// Initialize must have been called first, because the callback is invoked without a null
		// check before the object is destroyed.
		m_callback();
		m_callback = null;

		UnityEngine.Object.Destroy(gameObject);
	}

	//////////////////////////////////////////////////////////////////////////

	public void OnYesPressed()
	{
		if(m_state == State.STATE_ASKED)
		{
			Utils.ShowRateMe();

			Close();
		}
		else
		{
			txtDescription.text = LocalizationManager.Instance.GetLocalString("ID_RATE_ASK");
			m_state = State.STATE_ASKED;
		}
	}

	//////////////////////////////////////////////////////////////////////////

	public void OnNoPressed()
	{
		Close();
	}

	//////////////////////////////////////////////////////////////////////////

	private void Close()
	{
		GetComponent<Animator>().SetTrigger("hide");
	}
}
