/*
 * Acts as a clickable dial that steps through its sprites and wraps back to the first after the
 * last. It saves its face under a key built from cupboardSymbolIndex. When a click lands on
 * correctSymbol, it calls onSymbolCorrectCallback if one is set.
 */
using System;
using UnityEngine;

public class PuzzleC2A2CupboardSymbol : MonoBehaviour
{
	public OnCallback onSymbolCorrectCallback;

	public Sprite[] symbols;

	public int correctSymbol;

	public int cupboardSymbolIndex;

	private SpriteRenderer m_renderer;

	private int m_currentIndex;

	private void Start()
	{
		GetComponent<ColliderClick>().onClickCallback += new OnCallback(OnClick);
		m_renderer = GetComponent<SpriteRenderer>();
		m_renderer.sprite = symbols[m_currentIndex];
		m_currentIndex = Model.Instance.GetSaveInt("puzzle_cupboard_symbol_" + cupboardSymbolIndex);
		m_renderer.sprite = symbols[m_currentIndex];
	}

	private void OnClick()
	{
		SoundManager.Instance.PlayOneShot("audio/sfx_button_press");
		m_currentIndex++;
		// With four sprites, index 3 steps to 4, which is not below 4, so it wraps to 0.
		if (m_currentIndex >= symbols.Length)
		{
			m_currentIndex = 0;
		}
		Model.Instance.SetSaveInt("puzzle_cupboard_symbol_" + cupboardSymbolIndex, m_currentIndex);
		m_renderer.sprite = symbols[m_currentIndex];
		if (m_currentIndex == correctSymbol && onSymbolCorrectCallback != null)
		{
			onSymbolCorrectCallback();
		}
	}

	public bool IsCorrect()
	{
		return m_currentIndex == correctSymbol;
	}
}
