/*
 * Lets the player drag a curtain narrower or wider while its right edge stays fixed. Horizontal
 * mouse movement changes the x scale, clamped between 0.2 and 1. The curtain is then shifted so
 * its right edge stays at the point measured at start. The scale is saved on release and restored
 * on load. A curtain sound plays once per drag after one scaled unit of movement.
 */
using UnityEngine;

public class PuzzleCurtain : MonoBehaviour {
	SpriteRenderer m_renderer = null;
	float m_maxWidth;

	Vector3 m_lastMousePosition = Vector3.zero;
	bool m_down = false;
	float m_currentScale = 1.0f;
	float m_right;
	float m_distanceTotal = 0.0f;
	float m_playSFXAtDistance = 1.0f;

	void Start () {
		m_renderer = GetComponent<SpriteRenderer>();
		m_maxWidth = m_renderer.bounds.size.x;

		// The right edge is fixed from the starting width. Every rescale recentres the sprite
		// against it.
		m_right = transform.localPosition.x + (m_maxWidth * 0.5f);

		Vector3 position = transform.localPosition;
		position.x = m_right - (m_maxWidth * 0.5f);
		transform.localPosition = position;

		m_currentScale = Model.Instance.GetSaveFloat("c1a1_curtain_scale", 1.0f);
		UpdateCurtainScale();
	}

	void Update () {
		if (m_down && Input.GetMouseButtonUp(0)) {
			m_down = false;

			Model.Instance.SetSaveFloat("c1a1_curtain_scale", m_currentScale);
		}

		if (m_down) {
			// The delta is reversed, so dragging left widens the curtain and dragging right
			// narrows it. Dragging right by 2 scaled units lowers the scale by 0.15.
			Vector3 delta = (m_lastMousePosition - Input.mousePosition) * Utils.InputScale();
			m_lastMousePosition = Input.mousePosition;

			m_currentScale += delta.x * 0.075f;

			// Fires only on the frame the drag total crosses the threshold, so it plays once per
			// press.
			if (m_distanceTotal < m_playSFXAtDistance && m_distanceTotal + Mathf.Abs(delta.x) >= m_playSFXAtDistance) {
				SoundManager.Instance.PlayOneShot("audio/sfx_curtain", 1.0f);
			}
			m_distanceTotal += Mathf.Abs(delta.x);

			UpdateCurtainScale();

		}
	}

	void UpdateCurtainScale() {
		if (m_currentScale >= 1.0f) {
			m_currentScale = 1.0f;
		}
		if (m_currentScale < 0.2f) {
			m_currentScale = 0.2f;
		}

		Vector3 scale = gameObject.transform.localScale;
		scale.x = m_currentScale;
		gameObject.transform.localScale = scale;

		// Uses the rendered width after scaling. With a full width of 4 at scale 0.5, the width is
		// 2 and the centre sits 1 left of the right edge.
		float width = m_renderer.bounds.size.x;
		Vector3 position = transform.localPosition;
		position.x = m_right - (width * 0.5f);
		transform.localPosition = position;
	}

	void OnMouseDown() {
		m_down = true;
		m_lastMousePosition = Input.mousePosition;
		// Resetting the total lets the sound play again on each new drag.
		m_distanceTotal = 0.0f;
	}
}
