/*
 * The object stays active only while its item is still obtainable.
 */
using System;
using UnityEngine;

public class RemoveIfItemObtained : MonoBehaviour
{
	public String itemIdentifier;

	private void Start()
	{
		gameObject.SetActive(Model.Instance.IsItemObtainable(itemIdentifier));
	}
}
