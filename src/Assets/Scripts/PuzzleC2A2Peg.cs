/*
 * Represents one pegboard slot whose child object shows whether a peg is in it. Any of the three
 * peg items fits any slot, and the slot remembers which item it took so it can return that same
 * item when clicked again. The item name is saved per pegIndex, where an empty string means empty.
 * Placing a peg fires onPegPlacedCallback so the board can check itself.
 */
using System;
using UnityEngine;

public class PuzzleC2A2Peg : MonoBehaviour
{
	public OnCallback onPegPlacedCallback;

	private GameObject m_peg;

	public int pegIndex = -1;

	private string m_pegItem = string.Empty;

	/// <summary>
	/// This runs in Awake, before any Start, so the board's checks in Start already see the
	/// restored peg.
	/// </summary>
	private void Awake()
	{
		m_pegItem = Model.Instance.GetSaveString("c2a2_grandpa_peg_" + pegIndex);
		m_peg = transform.GetChild(0).gameObject;
		m_peg.SetActive(m_pegItem.Length > 0);
		GetComponent<ColliderClick>().onClickCallback += new OnCallback(OnClick);
	}

	public void PuzzleComplete()
	{
		// Clearing the click callback freezes the slot once the board is solved.
		GetComponent<ColliderClick>().onClickCallback = null;
	}

	private void OnClick()
	{
		if (m_peg.activeSelf)
		{
			Model.Instance.AddInventoryItem(m_pegItem);
			SoundManager.Instance.PlayOneShot("audio/sfx_itempickup");
			m_pegItem = string.Empty;
			m_peg.SetActive(false);
			Model.Instance.SetSaveString("c2a2_grandpa_peg_" + pegIndex, m_pegItem);
		}
		else if (IsPegSelected())
		{
			m_pegItem = Model.Instance.GetInventoryItemSelected();
			m_peg.SetActive(true);
			Model.Instance.UseSelectedInventoryItem();
			SoundManager.Instance.PlayOneShot("audio/sfx_item_placed");
			Model.Instance.SetSaveString("c2a2_grandpa_peg_" + pegIndex, m_pegItem);
			if (onPegPlacedCallback != null)
			{
				onPegPlacedCallback();
			}
		}
	}

	private bool IsPegSelected()
	{
		string inventoryItemSelected = Model.Instance.GetInventoryItemSelected();
		return inventoryItemSelected == "item_c2a2_peg_0" || inventoryItemSelected == "item_c2a2_peg_1" || inventoryItemSelected == "item_c2a2_peg_2";
	}

	public bool IsPegActive()
	{
		return m_peg.activeSelf;
	}
}
