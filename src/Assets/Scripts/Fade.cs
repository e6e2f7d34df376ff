/*
 * Drives a persistent fade overlay through its Animator. Initialize stores the callbacks and
 * starts the fade-in, and animation events report when each fade finishes. The fade-out callback
 * runs at most once, after which the object destroys itself.
 */
using UnityEngine;

public class Fade : MonoBehaviour
{
	private OnCallback m_onFadeInComplete;
	private OnCallback m_onFadeOutComplete;
	
	public void Initialize(OnCallback _onFadeInComplete, OnCallback _onFadeOutComplete = null)
	{
		m_onFadeInComplete = _onFadeInComplete;
		m_onFadeOutComplete = _onFadeOutComplete;
		// The overlay persists so that a fade can span a scene load.
		DontDestroyOnLoad(gameObject);

		GetComponent<Animator>().SetTrigger("fade_in");
	}
	
	public void FadeOut()
	{
		GetComponent<Animator>().SetTrigger("fade_out");

	}

	public void FadeOutSolid()
	{
		GetComponent<Animator>().SetTrigger("fade_out_solid");
	}

	// Called via animation component
	public void OnAnimationFadeInComplete()
	{
		// The fade-in callback is called without a null check, so Initialize must receive a
		// non-null one.
		m_onFadeInComplete();
	}

	// Called via animation component
	public void OnAnimationFadeOutComplete()
	{
		Utils.Log("OnAnimationFadeOutComplete");
		
		if (m_onFadeOutComplete != null)
		{
			m_onFadeOutComplete();
			// The callback is cleared before destruction, so a repeated animation event cannot
			// fire it twice.
			m_onFadeOutComplete = null;
		}
		Destroy(gameObject);
	}
}
