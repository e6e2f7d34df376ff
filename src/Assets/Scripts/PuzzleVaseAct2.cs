/*
 * Holds a key in a vase that must first be filled from the full kettle and then clicked again to
 * take the key. Start restores the full and taken animator flags from the save and registers the
 * click handler only while the key is still obtainable.
 */
using UnityEngine;

[RequireComponent(typeof(ColliderClick))]
public class PuzzleVaseAct2 : MonoBehaviour {

	private Animator m_animator;
	private bool m_filled;
	private string m_keyIdentifier = "item_c1a2_key";

	/* LIFECYCLE */

	private void Start()
	{
		m_animator = GetComponent<Animator>();
		m_filled = Model.Instance.IsEventComplete(Events.EVENT_ID_C1A2_VASE_FILLED);
		m_animator.SetBool("full", m_filled);
		m_animator.SetBool("taken", !Model.Instance.IsItemObtainable(m_keyIdentifier));
		if(Model.Instance.IsItemObtainable(m_keyIdentifier))
			GetComponent<ColliderClick>().onClickCallback = new OnCallback(OnClick);
	}

	private void Update()
	{
	}

	/* CALLBACKS */

	private void OnClick()
	{
		Utils.Log("PuzzleVaseAct2 - OnClick");
		if(m_filled)
		{
			m_animator.SetBool("taken", true);
			Model.Instance.AddInventoryItem(m_keyIdentifier);
			SoundManager.Instance.PlayOneShot("audio/sfx_itempickup", 1);
			// Unregistering the handler makes later clicks do nothing once the key is taken.
			GetComponent<ColliderClick>().onClickCallback = null;
		}
		else if(Model.Instance.GetInventoryItemSelected() == "item_c1a2_full_kettle")
		{
			// swap kettle for empty kettle
			Model.Instance.UseSelectedInventoryItem();
			// The full kettle comes back as the empty kettle, which OnWaterClick in the stove
			// puzzle can fill again.
			Model.Instance.AddInventoryItem("item_c1a2_kettle");
			SoundManager.Instance.PlayOneShot("audio/sfx_water_jug", 1);
			Model.Instance.EventComplete(Events.EVENT_ID_C1A2_VASE_FILLED);
			EventManager.Instance.BroadcastEvent(new GameEvent(GameEvent.GameEventType.EVENT_EVENT_COMPLETE, Events.EVENT_ID_C1A2_VASE_FILLED));
			m_filled = true;
			m_animator.SetBool("full", true);
		}
	}
}
