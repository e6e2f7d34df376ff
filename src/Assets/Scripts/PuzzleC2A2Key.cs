/*
 * Plays a sound when the key hits something with a relative speed above 1.
 */
using UnityEngine;

public class PuzzleC2A2Key : MonoBehaviour
{
	private void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.relativeVelocity.magnitude > 1f)
		{
			SoundManager.Instance.PlayOneShot("audio/sfx_key_window");
		}
	}
}
