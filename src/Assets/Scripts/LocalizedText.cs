/*
 * Sets the sibling UI Text to a localized string on Awake and whenever UpdateText is called;
 * UpdateNumber changes only the stored number, so call UpdateText afterwards.
 */
using UnityEngine;

public class LocalizedText : MonoBehaviour
{
	public string localizationID = string.Empty;
	public int[] numbers;
	public int[] iOSNumbers;
	public bool upper;
	public bool lower;
	public bool iOSOverride;


	void Awake()
	{
		UpdateText();
	}

	public void UpdateNumber(int _index, int _number)
	{
		if (numbers != null && _index < numbers.Length)
		{
			numbers[_index] = _number;
		}
	}

	public void Clear()
	{
		GetComponent<UnityEngine.UI.Text>().text = string.Empty;
	}

	public void UpdateText()
	{
		GetComponent<UnityEngine.UI.Text>().text = LocalizationManager.Instance.GetLocalString(localizationID, numbers, upper, lower);
	}
}
