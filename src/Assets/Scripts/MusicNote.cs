/*
 * Hit state for a falling note. Hit also disables its collider.
 */
using UnityEngine;

public class MusicNote : MonoBehaviour
{
	public bool hit = false;
	public int column = -1;

	public void Hit()
	{
		hit = true;
		GetComponent<Animator>().SetTrigger("success");
		GetComponent<BoxCollider2D>().enabled = false;
	}
}
