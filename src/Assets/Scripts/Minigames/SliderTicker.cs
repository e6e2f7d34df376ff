using UnityEngine;

public class SliderTicker : MonoBehaviour
{
	public int GetPosition() { return 0; }
}
