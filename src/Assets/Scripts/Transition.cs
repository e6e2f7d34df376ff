/*
 * Runs a fade-to-black scene change as a state machine. FADING_OUT raises the fade image's alpha
 * with the timer and then loads m_toScene. LOADING waits until OnSceneLoaded is called from
 * outside. FADING_IN lowers the alpha, hides the image and calls the callback once. Initialize
 * must come first, since it creates the timer and activates the image.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Fades the screen out, loads the next scene, and fades back in once it is loaded
public class Transition : MonoBehaviour
{
	public enum TransitionType
	{
		TRANSITION_RIGHT,
		TRANSITION_LEFT,
		TRANSITION_ZOOM,
		TRANSITION_ZOOM_OUT,
		TRANSITION_NOTHING
	}

	enum State
	{
		IDLE,
		FADING_OUT,
		LOADING,
		FADING_IN
	}

	public Image m_fadeImage;
	public float m_duration = 0.5f;

	private Timer m_timer;
	private State m_state = State.IDLE;
	private string m_toScene;
	private OnCallback m_callback;

	public void Initialize(string _fromScene, string _toScene, OnCallback _callback)
	{
		Utils.Log("Transition - " + _fromScene + " -> " + _toScene);
		m_toScene = _toScene;
		m_callback = _callback;
		m_timer = new Timer(m_duration);
		m_fadeImage.gameObject.SetActive(true);
		m_state = State.FADING_OUT;
	}

	public void OnSceneLoaded()
	{
		m_timer = new Timer(m_duration);
		m_state = State.FADING_IN;
	}

	void Update()
	{
		if (m_state == State.FADING_OUT)
		{
			bool complete = m_timer.Update(Time.deltaTime);
			SetAlpha(m_timer.Percent());
			if (complete)
			{
				m_state = State.LOADING;
				SceneManager.LoadScene(m_toScene);
			}
		}
		else if (m_state == State.FADING_IN)
		{
			bool complete = m_timer.Update(Time.deltaTime);
			SetAlpha(1.0f - m_timer.Percent());
			if (complete)
			{
				m_state = State.IDLE;
				m_fadeImage.gameObject.SetActive(false);
				if (m_callback != null)
				{
					// The field is cleared before the call, so a callback that starts a new
					// transition keeps its own callback.
					OnCallback callback = m_callback;
					m_callback = null;
					callback();
				}
			}
		}
	}

	void SetAlpha(float _alpha)
	{
		Color color = m_fadeImage.color;
		color.a = _alpha;
		m_fadeImage.color = color;
	}
}
