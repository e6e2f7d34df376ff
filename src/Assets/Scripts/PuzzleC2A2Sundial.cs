/*
 * Lets the player place the gnomon item on the sundial. Once it is in place, the first shadow
 * always shows, and each further shadow i shows only when the save int backyard_light_on_i equals
 * 1.
 */
using UnityEngine;

public class PuzzleC2A2Sundial : MonoBehaviour
{
	public GameObject[]	shadows;
	public GameObject	gnomon;

	// Use this for initialization
	void Start()
	{
		gnomon.SetActive(Model.Instance.IsItemUsed("item_c2a2_gnomon"));
		UpdateShadows();
	}
	
	// Update is called once per frame
	void Update()
	{
		if (gnomon.activeSelf)
		{
			return;
		}

		if (Input.GetMouseButtonUp(0) && !Utils.IsPointerOverUIObject())
		{
			if (Model.Instance.GetInventoryItemSelected() == "item_c2a2_gnomon")
			{
				Model.Instance.UseSelectedInventoryItem();
				SoundManager.Instance.PlayOneShot("audio/sfx_item_placed");
				gnomon.SetActive(true);
				UpdateShadows();
			}
		}
	}

	private void UpdateShadows()
	{
		if (!gnomon.activeSelf)
		{
			return;
		}

		// With a single shadow entry, nothing is shown at all.
		if (shadows.Length > 1)
		{
			shadows[0].SetActive(true);
			for (int i = 1; i < shadows.Length; ++i)
			{
				shadows[i].SetActive(Model.Instance.GetSaveInt("backyard_light_on_" + i, 0) == 1);
			}
		}
	}
}
