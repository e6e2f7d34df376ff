/*
 * Shows an act's number, name and time on an overlay, then after m_duration seconds sets the
 * level's starting scene, instantiates the level prefab and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

// On the prefabs act_overlay and act_overlay_dark: shows the act, then starts the level at its first scene
public class TransitionToLevel : MonoBehaviour
{
	public Text m_actNameText;
	public Text m_actTimeText;
	public Text m_actNumberText;
	public float m_duration = 3.0f;

	private Timer m_timer;
	private string m_startingScene;

	public void Initialize(string _actName, string _actTime, string _startingScene, int _actIndex)
	{
		m_actNameText.text = _actName;
		m_actTimeText.text = _actTime;
		// _actIndex counts from 0, so index 0 is shown as act 1.
		m_actNumberText.text = LocalizationManager.Instance.GetLocalString("ID_ACT", new int[] { _actIndex + 1 });
		m_startingScene = _startingScene;
		m_timer = new Timer(m_duration);
	}

	void Update()
	{
		if (m_timer != null && m_timer.Update(Time.deltaTime))
		{
			// Cleared first so the level is built only once.
			m_timer = null;
			Level.m_currentScene = m_startingScene;
			Instantiate(Resources.Load<GameObject>("prefabs/level"));
			Destroy(gameObject);
		}
	}
}
