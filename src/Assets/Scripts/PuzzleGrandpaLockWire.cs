/*
 * A clickable wire that flips between loose and hooked visuals. Clicking it also flips every wire
 * in its wires array, and it calls onWireHooked only when this wire ends up hooked, which the lock
 * uses to check all wires.
 */
using UnityEngine;

public class PuzzleGrandpaLockWire : MonoBehaviour
{
	public GameObject				wire;
	public GameObject				wireHooked;
	public PuzzleGrandpaLockWire[]	wires;
	public OnCallback				onWireHooked;

	private BoxCollider2D			m_collider;

	// Use this for initialization
	void Awake()
	{
		// Set in Awake because the lock's Start may call WiresPlaced or ForceHooked, which use
		// m_collider.
		m_collider = GetComponent<BoxCollider2D>();
		m_collider.enabled = Model.Instance.IsItemUsed("item_c2a3_wires");
		wire.SetActive(m_collider.enabled);
		wireHooked.SetActive(false);

		this.GetComponent<ColliderClick>().onClickCallback = OnClick;
	}

	public void WiresPlaced()
	{
		wire.SetActive(true);
		m_collider.enabled = true;
	}

	public void ForceHooked()
	{
		wire.SetActive(false);
		wireHooked.SetActive(true);
		m_collider.enabled = false;
	}

	private void OnClick()
	{
		Toggle();
		foreach (var wire in wires)
		{
			wire.Toggle();
		}

		if (IsHooked() && onWireHooked != null)
		{
			onWireHooked();
		}
	}

	public void Toggle()
	{
		wire.SetActive(!wire.activeSelf);
		wireHooked.SetActive(!wireHooked.activeSelf);
	}

	public bool IsHooked()
	{
		return wireHooked.activeSelf;
	}
}
