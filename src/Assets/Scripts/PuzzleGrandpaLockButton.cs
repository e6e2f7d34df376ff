/*
 * A keypad button that shows its sprite as a pressed highlight while held over it, and reports
 * keyNumber through onPressed when a click completes.
 */
using UnityEngine;

[RequireComponent(typeof(ColliderClick))]
public class PuzzleGrandpaLockButton : MonoBehaviour
{
	public int					keyNumber;
	public OnCallbackIndex		onPressed;

	private SpriteRenderer		m_spriteRenderer;

	// Use this for initialization
	void Start()
	{
		m_spriteRenderer = GetComponent<SpriteRenderer>();
		ColliderClick colliderClick = GetComponent<ColliderClick>();
		// Plain assignment replaces any handlers already on the ColliderClick.
		colliderClick.onDownCallback = OnDown;
		colliderClick.onOutCallback = OnOut;
		colliderClick.onClickCallback = OnClick;
		colliderClick.onReenterCallback = OnReenter;
	}

	private void OnDown()
	{
		m_spriteRenderer.enabled = true;
	}

	private void OnOut()
	{
		// Dragging off the button hides the highlight, and OnReenter shows it again.
		m_spriteRenderer.enabled = false;
	}

	private void OnReenter()
	{
		m_spriteRenderer.enabled = true;
	}

	private void OnClick()
	{
		m_spriteRenderer.enabled = false;
		if (onPressed != null)
		{
			onPressed(keyNumber);
		}		
	}
}
