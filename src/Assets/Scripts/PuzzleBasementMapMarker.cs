/*
 * Lets a map marker be dragged with the mouse inside the rectangle of a BoxCollider2D. Its
 * position is saved under its identifier on every dragged frame and restored at start. The marker
 * eases halfway toward the dragged target each frame and is clamped to the rectangle. A marker
 * with a required item stays hidden until that item is used, and then it shows at its saved
 * position but cannot be dragged.
 */
using UnityEngine;

public class PuzzleBasementMapMarker : MonoBehaviour {
	public string identifier = string.Empty;
	public BoxCollider2D bounds;
	public string requiredItem = string.Empty;
	public bool isMapSlide = false;

	bool m_down = false;

	float m_leftBounds;
	float m_rightBounds;
	float m_upBounds;
	float m_downBounds;

	Vector3 m_lastPosition = Vector3.zero;
	Vector3 m_targetPosition = Vector3.zero;

	void Start() {
		GetComponent<ColliderClick>().onDownCallback = OnDown;

		// The edges come from the collider's world position and size, and are compared with the
		// marker's local position.
		m_leftBounds = bounds.transform.position.x - (bounds.size.x * 0.5f);
		m_rightBounds = bounds.transform.position.x + (bounds.size.x * 0.5f);
		m_upBounds = bounds.transform.position.y + (bounds.size.y * 0.5f);
		m_downBounds = bounds.transform.position.y - (bounds.size.y * 0.5f);

		Vector3 position = transform.localPosition;
		if (isMapSlide) {
			// Map slides get a default offset first; a saved position, when present, replaces it.
			position.x -= 0.5f;
			position.y -= 0.25f;
		}
		position.x = Model.Instance.GetSaveFloat(identifier + "_x", position.x);
		position.y = Model.Instance.GetSaveFloat(identifier + "_y", position.y);
		transform.localPosition = position;

		if (requiredItem.Length > 0) {
			if (!Model.Instance.IsItemUsed(requiredItem)) {
				gameObject.SetActive(false);
			}
			else {
				// Once shown through its required item, the marker is fixed in place.
				GetComponent<ColliderClick>().onDownCallback = null;
			}
		}
	}

	void Update() {
		if (m_down && Input.GetMouseButtonUp(0)) {
			m_down = false;
		}

		if (m_down) {
			// Mouse movement since the last frame, scaled by Utils.InputScale, moves the target
			// rather than the marker itself.
			Vector3 delta = (Input.mousePosition - m_lastPosition) * Utils.InputScale();
			m_lastPosition = Input.mousePosition;

			m_targetPosition += delta;

			Vector3 position = transform.localPosition;

			Vector3 target = m_targetPosition - position;

			// Moves half the remaining distance each frame. A target 2 units away moves the marker
			// 1, then 0.5, then 0.25.
			position.x += target.x * 0.5f;
			position.y += target.y * 0.5f;

			// Clamping the target too keeps dragging past an edge from building up distance the
			// marker would have to travel back.
			if (position.x < m_leftBounds) {
				position.x = m_leftBounds;
				m_targetPosition.x = m_leftBounds;
			}

			if (position.x > m_rightBounds) {
				position.x = m_rightBounds;
				m_targetPosition.x = m_rightBounds;
			}

			if (position.y < m_downBounds) {
				position.y = m_downBounds;
				m_targetPosition.y = m_downBounds;
			}

			if (position.y > m_upBounds) {
				position.y = m_upBounds;
				m_targetPosition.y = m_upBounds;
			}

			Model.Instance.SetSaveFloat(identifier + "_x", position.x);
			Model.Instance.SetSaveFloat(identifier + "_y", position.y);

			transform.localPosition = position;
		}
	}

	void OnDown() {
		m_down = true;
		m_lastPosition = Input.mousePosition;
		m_targetPosition = transform.localPosition;
	}
}
