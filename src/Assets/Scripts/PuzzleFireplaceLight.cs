/*
 * Flickers a fire light by fading its alpha from the current value to a random target between 0.5
 * and 1. Each fade lasts a random 0.5 to 1 second, and a new target is picked when the fade ends.
 */
using UnityEngine;

public class PuzzleFireplaceLight : MonoBehaviour {
	private SpriteRenderer m_renderer;
	private float m_targetAlpha;
	private float m_startAlpha = 0.0f;
	private Timer m_timer = new Timer(1.0f);

	void Start() {
		m_renderer = GetComponent<SpriteRenderer>();
		RandomAlpha();
	}

	void Update() {
		m_timer.Update(Time.deltaTime);

		Color color = m_renderer.color;
		color.a = Mathf.Lerp(m_startAlpha, m_targetAlpha, m_timer.Percent());
		m_renderer.color = color;

		if (m_timer.IsComplete()) {
			RandomAlpha();
		}
	}

	void RandomAlpha() {
		// Starting from the current alpha keeps each new fade from jumping.
		m_startAlpha = m_renderer.color.a;
		m_targetAlpha = 0.5f + Random.Range(0.0f, 0.5f);
		m_timer.duration = 0.5f + Random.Range(0.0f, 0.5f);
		m_timer.Reset();
	}
}
