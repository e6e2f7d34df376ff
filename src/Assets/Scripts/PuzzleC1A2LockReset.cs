/*
 * Gives the keypad reset button a pressed look. The down sprite shows on press, and the normal
 * sprite returns when the ColliderClick out callback fires.
 */
using UnityEngine;

public class PuzzleC1A2LockReset : MonoBehaviour {
	public Sprite spriteNormal;
	public Sprite spriteDown;
	SpriteRenderer m_renderer;

	void Start () {
		m_renderer = GetComponent<SpriteRenderer>();

		ColliderClick collider = GetComponent<ColliderClick>();
		collider.onDownCallback += OnDown;
		collider.onOutCallback += OnOut;
	}

	void OnOut() {
		m_renderer.sprite = spriteNormal;
	}

	void OnDown() {
		m_renderer.sprite = spriteDown;
	}
}
