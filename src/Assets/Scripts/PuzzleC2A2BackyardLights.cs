/*
 * Manages two bulb sockets that each switch between lit and empty and share one bulb inventory
 * item. Clicking a lit socket takes its bulb into the inventory, and clicking an empty one with
 * the bulb selected puts it back. Each socket keeps its state in its own save int, where 1 means
 * lit, while the renderer's enabled flag holds the live state.
 */
using System;
using UnityEngine;

public class PuzzleC2A2BackyardLights : MonoBehaviour
{
	public ColliderClick light0;

	public ColliderClick light1;

	public SpriteRenderer spriteLight0;

	public SpriteRenderer spriteLight1;

	private void Start()
	{
		light0.onClickCallback += new OnCallback(OnLight0Click);
		light1.onClickCallback += new OnCallback(OnLight1Click);
		// Any saved value other than 1 shows the socket as empty.
		spriteLight0.enabled = Model.Instance.GetSaveInt("backyard_light_on_1") == 1;
		spriteLight1.enabled = Model.Instance.GetSaveInt("backyard_light_on_2") == 1;
	}

	private void OnLight0Click()
	{
		Utils.Log("OnLight0Click");
		// Taking a bulb needs no selected item, but placing one needs the bulb selected.
		if (spriteLight0.enabled)
		{
			spriteLight0.enabled = false;
			Model.Instance.AddInventoryItem("item_c2a2_bulb");
			SoundManager.Instance.PlayOneShot("audio/sfx_itempickup");
			Model.Instance.SetSaveInt("backyard_light_on_1", 0);
		}
		else if (Model.Instance.GetInventoryItemSelected() == "item_c2a2_bulb")
		{
			spriteLight0.enabled = true;
			Model.Instance.UseSelectedInventoryItem();
			SoundManager.Instance.PlayOneShot("audio/sfx_item_placed");
			Model.Instance.SetSaveInt("backyard_light_on_1", 1);
		}
	}

	private void OnLight1Click()
	{
		Utils.Log("OnLight1Click");
		if (spriteLight1.enabled)
		{
			spriteLight1.enabled = false;
			Model.Instance.AddInventoryItem("item_c2a2_bulb");
			SoundManager.Instance.PlayOneShot("audio/sfx_itempickup");
			Model.Instance.SetSaveInt("backyard_light_on_2", 0);
		}
		else if (Model.Instance.GetInventoryItemSelected() == "item_c2a2_bulb")
		{
			spriteLight1.enabled = true;
			Model.Instance.UseSelectedInventoryItem();
			SoundManager.Instance.PlayOneShot("audio/sfx_item_placed");
			Model.Instance.SetSaveInt("backyard_light_on_2", 1);
		}
	}
}
