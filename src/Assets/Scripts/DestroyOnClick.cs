/*
 * Removes a one-time scene object. If Model already records its event as complete, the object is
 * destroyed at Start. Otherwise a click through ColliderClick plays the optional sound, records
 * the event and destroys the object.
 */
using UnityEngine;

public class DestroyOnClick : MonoBehaviour {

    public string eventIdentifier = string.Empty;
    public string sfxId = string.Empty;

    private void Start()
    {
        if (Model.Instance.IsEventComplete(eventIdentifier))
        {
            Complete();
        }
        else
        {
            ColliderClick cc = GetComponent<ColliderClick>();
            if(cc != null)
            {
                cc.onClickCallback = OnClick;
            }
        }
    }

    private void OnClick()
    {
        if(sfxId != null && sfxId.Length > 0)
        {
            SoundManager.Instance.PlayOneShot(sfxId, 1f);
        }

        Complete();
    }

    private void Complete()
    {
        // Skips recording when the identifier is empty or the event is already complete, but the
        // object is destroyed either way.
        if(eventIdentifier != null && eventIdentifier.Length > 0 && !Model.Instance.IsEventComplete(eventIdentifier))
        {
            Model.Instance.EventComplete(eventIdentifier);
        }

        Destroy(gameObject);
    }
}
