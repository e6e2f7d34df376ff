/*
 * Swaps to the pressed sprite on ColliderClick's down callback and back to the normal sprite on
 * its out callback.
 */
using UnityEngine;

public class PuzzleShedlockResetButton : MonoBehaviour 
{
	public Sprite spriteNormal;
	public Sprite spriteDown;
	private SpriteRenderer m_renderer;

	private void Start()
	{
		m_renderer = GetComponent<SpriteRenderer>();
		ColliderClick collider = GetComponent<ColliderClick>();
		collider.onDownCallback += new OnCallback(OnDown);
		collider.onOutCallback += new OnCallback(OnOut);
	}

	private void OnOut()
	{
		m_renderer.sprite = spriteNormal;
	}

	private void OnDown()
	{
		m_renderer.sprite = spriteDown;
	}
}
