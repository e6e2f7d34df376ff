using UnityEngine;

public class ShopMenu : MonoBehaviour
{
	public void RegisterCompleteCallback(OnCallback _callback) {}
}
