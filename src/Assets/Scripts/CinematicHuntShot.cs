/*
 * Forwards the end of its animation to the callback registered through Initialize, if one was set.
 */
using UnityEngine;

public class CinematicHuntShot : MonoBehaviour
{
    private OnCallback m_completeCallback;

    public void Initialize(OnCallback _callback)
    {
        m_completeCallback = _callback;
    }

    public void OnAnimationComplete()
    {
        if(m_completeCallback != null)
        {
            m_completeCallback();
        }
    }

    public void PlayGunshot()
    {
    }
}
