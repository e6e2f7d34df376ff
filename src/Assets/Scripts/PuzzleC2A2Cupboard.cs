/*
 * Runs a combination cupboard: each symbol reports when it reaches its correct face, and the
 * cupboard then checks all symbols together. When all of them match, the solved event is saved and
 * Complete freezes the symbols. A later door press saves the open event and swaps the door for the
 * opened view. Start replays the same steps from the two saved events and subscribes to the
 * symbols only while the cupboard is unsolved.
 */
using System;
using UnityEngine;

public class PuzzleC2A2Cupboard : MonoBehaviour
{
	public PuzzleC2A2CupboardSymbol[] symbols;

	public GameObject safeOpen;

	public ColliderClick door;

	private bool m_open;

	private bool m_complete;

	private void Start()
	{
		m_open = Model.Instance.IsEventComplete(Events.EVENT_ID_C2A2_CUPBOARD_OPEN);
		m_complete = Model.Instance.IsEventComplete(Events.EVENT_ID_C2A2_CUPBOARD);
		door.onClickCallback += new OnCallback(OnDoorPressed);
		if (m_open)
		{
			Complete();
			Open();
			return;
		}
		if (m_complete)
		{
			Complete();
			return;
		}
		foreach (PuzzleC2A2CupboardSymbol symbol in symbols)
		{
			symbol.onSymbolCorrectCallback += new OnCallback(OnSymbolCorrectCallback);
		}
	}

	private void OnSymbolCorrectCallback()
	{
		foreach (PuzzleC2A2CupboardSymbol symbol in symbols)
		{
			// A symbol notifies only when it lands on its correct face, so this check runs only at
			// those moments.
			if (!symbol.IsCorrect())
			{
				return;
			}
		}
		Model.Instance.EventComplete(Events.EVENT_ID_C2A2_CUPBOARD);
		m_complete = true;
		SoundManager.Instance.PlayOneShot("audio/sfx_door_unlocked");
		Complete();
	}

	private void OnDoorPressed()
	{
		if (m_complete)
		{
			Model.Instance.EventComplete(Events.EVENT_ID_C2A2_CUPBOARD_OPEN);
			m_open = true;
			SoundManager.Instance.PlayOneShot("audio/sfx_cupboard_open");
			Open();
		}
	}

	private void Complete()
	{
		foreach (PuzzleC2A2CupboardSymbol symbol in symbols)
		{
			symbol.onSymbolCorrectCallback = null;
			// Clearing the callbacks and disabling the click component stops the symbols from
			// changing once solved.
			symbol.GetComponent<ColliderClick>().onClickCallback = null;
			symbol.GetComponent<ColliderClick>().enabled = false;
		}
	}

	private void Open()
	{
		door.gameObject.SetActive(false);
		safeOpen.SetActive(true);
	}
}
