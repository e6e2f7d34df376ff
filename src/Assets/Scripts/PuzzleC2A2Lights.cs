/*
 * Manages three light sockets that share one bulb item, each with a clue object shown while its
 * light is on. Placing the selected bulb on a socket lights it and shows its clue. Clicking the
 * socket held in m_currentLight with no bulb selected takes the bulb back. The lit socket's index
 * is saved under one key, with -1 meaning none, and Start relights it.
 */
using System;
using UnityEngine;

public class PuzzleC2A2Lights : MonoBehaviour
{
	public ColliderClick light0;

	public ColliderClick light1;

	public ColliderClick light2;

	public GameObject[] clues;

	private SpriteRenderer[] lights;

	/// <summary>
	/// A value of -1 means no socket is tracked as lit.
	/// </summary>
	private int m_currentLight = -1;

	private void Start()
	{
		lights = new SpriteRenderer[3];
		lights[0] = light0.GetComponent<SpriteRenderer>();
		lights[1] = light1.GetComponent<SpriteRenderer>();
		lights[2] = light2.GetComponent<SpriteRenderer>();
		light0.index = 0;
		light1.index = 1;
		light2.index = 2;
		light0.onClickIndexCallback += new OnCallbackIndex(OnLightClick);
		light1.onClickIndexCallback += new OnCallbackIndex(OnLightClick);
		light2.onClickIndexCallback += new OnCallbackIndex(OnLightClick);
		TurnLightOn(Model.Instance.GetSaveInt("bathroom_light_on", m_currentLight));
	}

	public void OnLightClick(int _index)
	{
		if (Model.Instance.GetInventoryItemSelected() == "item_c2a2_bulb")
		{
			SoundManager.Instance.PlayOneShot("audio/sfx_item_placed");
			Model.Instance.UseSelectedInventoryItem();
			TurnLightOn(_index);
		}
		else if (m_currentLight == _index)
		{
			lights[m_currentLight].enabled = false;
			clues[m_currentLight].SetActive(false);
			m_currentLight = -1;
			Model.Instance.SetSaveInt("bathroom_light_on", m_currentLight);
			Model.Instance.AddInventoryItem("item_c2a2_bulb");
			SoundManager.Instance.PlayOneShot("audio/sfx_itempickup");
		}
	}

	private void TurnLightOn(int _index)
	{
		// A saved -1 skips this, so nothing is lit on load.
		if (_index != -1)
		{
			m_currentLight = _index;
			Model.Instance.SetSaveInt("bathroom_light_on", m_currentLight);
			lights[m_currentLight].enabled = true;
			clues[m_currentLight].SetActive(true);
		}
	}
}
