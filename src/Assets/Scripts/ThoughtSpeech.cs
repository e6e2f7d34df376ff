using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Plays the lines of a dialogue, one after the other, in its text box
public class ThoughtSpeech : MonoBehaviour
{
	public GameObject m_speechBox;
	public Text m_text;
	public float m_lineDuration = 3.0f;

	private string m_dialogue = string.Empty;
	private List<string> m_lines;
	private int m_lineIndex;
	private Timer m_lineTimer;
	private int m_startFrame;

	private Actor m_actor;
	private GameObject m_speechObject;
	private OnCallback m_callback;

	public bool IsPlayingDialogue(string _dialogue)
	{
		return m_lines != null && m_dialogue == _dialogue;
	}

	public void Speak(string _dialogue)
	{
		Speak(_dialogue, null, null, null);
	}

	public void Speak(string _dialogue, Actor _actor, GameObject _speechObject, OnCallback _callback)
	{
		// A dialogue ended this way fires neither its callback nor its event.
		Close();

		m_dialogue = _dialogue;
		m_lines = Model.Instance.GetDialogueData(_dialogue).speech;
		m_actor = _actor;
		m_speechObject = _speechObject;
		m_callback = _callback;
		m_startFrame = Time.frameCount;
		m_lineTimer = new Timer(m_lineDuration);

		SetTalking(true);
		m_speechBox.SetActive(true);
		ShowLine(0);
	}

	public void Close()
	{
		if (m_lines == null)
		{
			return;
		}
		m_lines = null;
		m_speechBox.SetActive(false);
		SetTalking(false);
		if (m_speechObject != null)
		{
			Destroy(m_speechObject);
			m_speechObject = null;
		}
	}

	void ShowLine(int _index)
	{
		m_lineIndex = _index;
		// An empty speech list arrives here with index 0 and completes at once, still inside
		// Speak.
		if (m_lineIndex >= m_lines.Count)
		{
			Complete();
			return;
		}
		m_lineTimer.Reset();
		m_text.text = LocalizationManager.Instance.GetLocalString(m_lines[m_lineIndex]);
	}

	void Complete()
	{
		// Dialogue and callback are copied before Close, so a callback that calls Speak again does
		// not change what the event reports.
		string dialogue = m_dialogue;
		OnCallback callback = m_callback;
		m_callback = null;
		Close();

		if (callback != null)
		{
			callback();
		}
		EventManager.Instance.BroadcastEvent(new GameEvent(GameEvent.GameEventType.EVENT_SPEECH_COMPLETE, dialogue));
	}

	void SetTalking(bool _talking)
	{
		if (m_actor != null && m_actor.GetComponent<Animator>() != null)
		{
			m_actor.GetComponent<Animator>().SetBool("talking", _talking);
		}
	}

	void Update()
	{
		if (m_lines == null)
		{
			return;
		}
		// The frame Speak ran on is excluded, so the click that started the dialogue does not skip
		// its first line.
		bool clicked = Input.GetMouseButtonDown(0) && Time.frameCount != m_startFrame;
		if (m_lineTimer.Update(Time.deltaTime) || clicked)
		{
			ShowLine(m_lineIndex + 1);
		}
	}
}
