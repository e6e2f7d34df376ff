/*
 * Collects button presses into m_inputCombination and, when return is pressed, compares them with
 * m_combination. A mismatch plays the failed light trigger and sound. A match saves the lock-open
 * event, detaches all button handlers and calls the callback set by RegisterComplete. Input is
 * cleared on every return, so each attempt starts fresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleGrandpaLockKeypad : MonoBehaviour
{
	public List<PuzzleGrandpaLockButton>	buttons;
	public PuzzleGrandpaLockButton			returnButton;
	public Animator								lockLight;

	private OnCallback			m_callback;
	private List<int>			m_inputCombination;
	
	private int[]				m_combination = { 7, 1, 3 };

	// Use this for initialization
	void Start()
	{
		m_inputCombination = new List<int>();

		bool unlocked = Model.Instance.IsEventComplete(Events.EVENT_ID_C2A3_LOCK_OPEN);
		lockLight.SetBool("locked", !unlocked);
		// When the lock is already open, no handlers are attached, so presses do nothing.
		if (!unlocked)
		{
			foreach (var button in buttons)
			{
				button.onPressed = OnKeyPressed;
			}
			returnButton.onPressed = OnReturnPressed;
		}
	}

	public void RegisterComplete(OnCallback _callback)
	{
		m_callback = _callback;
	}

	private void OnKeyPressed(int _key)
	{
		Utils.Log("OnKeyPressed: " + _key);
		m_inputCombination.Add(_key);
		SoundManager.Instance.PlayOneShot("audio/sfx_keypad_key");
	}

	private void OnReturnPressed(int _key)
	{
		Utils.Log("OnReturnPressed: " + GetInputCombinationString());

		bool success = IsSuccessful();
		m_inputCombination.Clear();

		if (!success)
		{
			lockLight.SetTrigger("failed");
			SoundManager.Instance.PlayOneShot("audio/sfx_keypad_fail");
		}
		else
		{
			lockLight.SetBool("locked", !success);
		}

		if (success)
		{
			Utils.Log("Success!");
			SoundManager.Instance.PlayOneShot("audio/sfx_keypad_success");
			Model.Instance.EventComplete(Events.EVENT_ID_C2A3_LOCK_OPEN);
			foreach (var button in buttons)
			{
				button.onPressed = null;
			}
			returnButton.onPressed = null;
			if (m_callback != null)
			{
				m_callback();
			}
		}
	}

	private string GetInputCombinationString()
	{
		string str = string.Empty;
		for (int i = 0; i < m_inputCombination.Count; ++i)
		{
			str += m_inputCombination[i].ToString() + ", ";
		}
		return str;
	}

	private bool IsSuccessful()
	{
		// Length must match exactly, so four presses against a three-entry combination fail even
		// if the first three match. Order matters too.
		if (m_inputCombination.Count != m_combination.Length)
		{
			return false;
		}

		for (int i = 0; i < m_inputCombination.Count; ++i)
		{
			if (m_inputCombination[i] != m_combination[i])
			{
				return false;
			}
		}

		return true;
	}
}
