/*
 * Relays a UI button press to an optional plain callback and an optional index callback that
 * receives buttonID.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameButton : MonoBehaviour
{
	public OnCallback onPressed;
	public OnCallbackIndex onPressedIndex;

	public Image icon;

	public int buttonID = -1;

	public void SetIcon(Sprite _icon)
	{
		if (icon != null)
		{
			icon.sprite = _icon;
		}
	}

	public void SetIconAlpha(float _alpha)
	{
		// Unlike SetIcon, this requires icon to be assigned.
		Color iconColor = icon.color;
		iconColor.a = _alpha;
		icon.color = iconColor;
	}
	
	public void OnPressed()
	{
		if (onPressed != null)
		{
			onPressed();
		}
		// Both callbacks fire when both are set, the plain one first.
		if (onPressedIndex != null)
		{
			onPressedIndex(buttonID);
		}
	}
}
