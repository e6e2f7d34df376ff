/*
 * Shows spriteOn or spriteOff on the sibling Image according to the flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameCheckbox : MonoBehaviour
{
	public Sprite spriteOn;
	public Sprite spriteOff;

	public void SetSprite(bool _on)
	{
		GetComponent<Image>().sprite = _on ? spriteOn : spriteOff;
	}
}
