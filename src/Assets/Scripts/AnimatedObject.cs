using UnityEngine;

public class AnimatedObject : MonoBehaviour
{
	public OnAnimationCallback onAnimationCallback;

	// Called via animation event, with the clip's name
	public void OnAnimationComplete(string _animation)
	{
		// With no listener assigned, the completion event is silently dropped.
		if (onAnimationCallback != null)
		{
			onAnimationCallback(_animation);
		}
	}
}
