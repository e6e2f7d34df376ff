/*
 * World item that can be picked up once. Start wires the click only when the model lists it as
 * obtainable and its requiredEvent is empty or complete; otherwise it hides and deactivates the
 * item. A pickup adds it to the inventory, broadcasts EVENT_ITEM_PICKED and plays the "pickup"
 * animation, whose OnAnimationComplete deactivates it.
 */
using UnityEngine;

[RequireComponent(typeof(ColliderClick))]
public class Item : MonoBehaviour
{
    public string identifier = string.Empty;

    public string requiredEvent = string.Empty;

    private Animator m_animator;
    
    private bool m_obtainable;

    void Start()
    {
        m_animator = GetComponent<Animator>();

        m_obtainable = Model.Instance.IsItemObtainable(identifier);

        if (m_obtainable)
        {
            if (requiredEvent.Length == 0 || Model.Instance.IsEventComplete(requiredEvent))
            {
                GetComponent<ColliderClick>().onClickCallback = OnPressed;    
            }
            else
            {
                m_animator.SetBool("hidden", true);
                gameObject.SetActive(false);        
            }
        }
        else
        {
            m_animator.SetBool("hidden", true);
            gameObject.SetActive(false);
        }
    }

    private void OnPressed()
    {
        Utils.Log("Item - OnPressed");

        if (Tutorial.isActive && !Tutorial.IsActionAllowed(identifier))
	    {
		    return;
	    }
        
        // Unhooked first so a second click during the pickup animation cannot add the item twice.
        GetComponent<ColliderClick>().onClickCallback = null;
        
        SoundManager.Instance.PlayOneShot("audio/sfx_itempickup");
        
        Model.Instance.AddInventoryItem(identifier);

	    EventManager.Instance.BroadcastEvent(new GameEvent(GameEvent.GameEventType.EVENT_ITEM_PICKED, identifier));
        
        m_animator.SetTrigger("pickup");
    }

    public void ForceAnimationComplete()
    {
        // m_animator stays null until Start runs, hence the check.
        if (!Model.Instance.IsItemObtainable(identifier) && m_animator != null)
        {
            m_animator.SetBool("hidden", true);
        }
    }

    public void OnAnimationComplete()
    {
        gameObject.SetActive(false);
    }
}
