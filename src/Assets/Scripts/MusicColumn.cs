/*
 * Swaps the column sprite between pressed and released images through the ColliderClick callbacks
 * set in Awake.
 */
using UnityEngine;

public class MusicColumn : MonoBehaviour
{
	public Sprite spriteDown;
	public Sprite spriteUp;

	private SpriteRenderer m_renderer;

	void Awake()
	{
		m_renderer = GetComponent<SpriteRenderer>();

		ColliderClick touchCol = GetComponent<ColliderClick>();
		touchCol.onDownCallback = OnDown;
		touchCol.onOutCallback = OnUp;
	}

	void OnDown()
	{
		m_renderer.sprite = spriteDown;
	}

	void OnUp()
	{
		m_renderer.sprite = spriteUp;
	}
}
