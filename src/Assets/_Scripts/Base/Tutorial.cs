using UnityEngine;

public class Tutorial : MonoBehaviour
{
	public static bool isActive;
	public static bool IsActionAllowed(string _action) { return true; }
}
