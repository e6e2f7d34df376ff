/*
 * Makes a sprite flicker by fading its alpha from 0.8 to 0 and back, each fade lasting a random
 * 0.1 to 0.5 seconds. RandomAlpha sets up the next fade and flips the direction, so the first fade
 * runs from 0.8 down to 0.
 */
using UnityEngine;

public class PuzzleC3A2LightIndication : MonoBehaviour 
{
	private SpriteRenderer m_renderer;
	private Timer m_timer = new Timer(1f);
	private float m_targetAlpha;
	private float m_startAlpha;
	private bool m_flipAlpha = false;

	private void Start()
	{
		m_renderer = GetComponent<SpriteRenderer>();

		this.RandomAlpha();
	}

	private void Update()
	{
		// The timer's percent drives the lerp; when the timer finishes, the next fade starts from
		// the alpha this one ended on.
		m_timer.Update(Time.deltaTime);

		Color color = m_renderer.color;
		color.a = Mathf.Lerp(m_startAlpha, m_targetAlpha, m_timer.Percent());
		m_renderer.color = color;

		if(m_timer.IsComplete())
		{
			this.RandomAlpha();
		}
	}

	private void RandomAlpha()
	{
		m_startAlpha = m_flipAlpha ? 0f : 0.8f;
		m_targetAlpha = m_flipAlpha ? 0.8f : 0f;
		m_timer.duration = 0.1f + Random.Range(0f, 0.4f);
		m_timer.Reset();

		m_flipAlpha = !m_flipAlpha;
	}
}
