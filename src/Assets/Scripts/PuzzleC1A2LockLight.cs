/*
 * A lock indicator light that switches to its lit sprite when Complete is called by
 * PuzzleBasementLockAct2.
 */
using UnityEngine;

public class PuzzleC1A2LockLight : MonoBehaviour {
	public Sprite spriteOn;
	SpriteRenderer m_renderer;

	void Awake () {
		m_renderer = GetComponent<SpriteRenderer>();
	}

	public void Complete() {
		m_renderer.sprite = spriteOn;
	}
}
