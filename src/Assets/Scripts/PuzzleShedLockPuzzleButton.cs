/*
 * Shows a layout selector as raised, pressed or solved. Once SetComplete is called the solved
 * sprite sticks, and Reset returns to it instead of the raised sprite.
 */
using UnityEngine;

public class PuzzleShedLockPuzzleButton : MonoBehaviour 
{
	public Sprite spriteOn;
	public Sprite spriteOffDown;
	public Sprite spriteOffUp;
	private SpriteRenderer m_spriteRenderer;
	private bool m_complete;

	private void Awake()
	{
		m_spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public void SetUp()
	{
		m_spriteRenderer.sprite = spriteOffUp;
	}

	public void SetDown()
	{
		m_spriteRenderer.sprite = spriteOffDown;
	}

	public void SetComplete()
	{
		m_complete = true;
		m_spriteRenderer.sprite = spriteOn;
	}

	public void Reset()
	{
		m_spriteRenderer.sprite = m_complete ? spriteOn : spriteOffUp;
	}
}
