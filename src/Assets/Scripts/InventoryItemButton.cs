/*
 * One inventory slot that shows an item icon, highlights on hover and selection, and shows the
 * item's name plate after the pointer rests on or presses it. Inventory fills it through
 * Initialize or InitializeWithData. A click pushes the selection to Model and broadcasts
 * EVENT_ITEM_SELECTED, while deselecting is left to Unselect calls from outside.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryItemButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    public Image m_icon;
    public GameObject m_namePlate;
    public Text m_textName;

    private string m_identifier = string.Empty;
    private bool m_interactable = false;
    private bool m_selected = false;
    
    private Animator m_animator;

    private bool m_showNamePlate = false;
    private Timer m_namePlateTimer = new Timer(0.5f);

    /// <summary>
    /// Fetched in Awake because Inventory's Start may call Initialize, and so Unselect, before this
    /// button's own Start would run.
    /// </summary>
    private void Awake()
    {
        m_animator = GetComponent<Animator>();
    }

    public string GetItemIdentifier()
    {
        return m_identifier;
    }
    
    public void Initialize()
    {
	    m_identifier = string.Empty;
        m_interactable = false;
        m_icon.gameObject.SetActive(false);

        // Forced so the animator's highlight is cleared even when m_selected is already false.
        Unselect(true);
    }
    
    public void InitializeWithData(ItemData _itemData, Sprite _icon)
    {
        m_identifier = _itemData.identifier;
        m_interactable = true;
        m_icon.gameObject.SetActive(true);
        
        Unselect();
        
        m_textName.text = LocalizationManager.Instance.GetLocalString(_itemData.name);
        m_icon.sprite = _icon;
    }

    private void Update()
    {
	    // The plate appears only if the 0.5 timer, restarted on each enter or press, reports
	    // expiry while the flag is still set; exiting clears the flag and hides the plate.
	    if (m_showNamePlate && m_namePlateTimer.Update(Time.deltaTime))
	    {
		    m_namePlate.SetActive(true);
		    m_showNamePlate = false;
	    }
    }

    public void Unselect(bool _forceUnselect = false)
    {
        Utils.Log("InventoryItemButton - Unselect");

        if (m_selected || _forceUnselect)
        {
            m_selected = false;
            m_animator.SetBool("highlighted", false);
        }
    }
    
    public void OnPointerClick (PointerEventData eventData)
    {
        Utils.Log("InventoryItemButton - OnPointerClick");

        if (!Tutorial.IsActionAllowed(gameObject.name))
        {
	        return;
        }
        
        if (m_interactable)
        {
            // Clicking a selected item only clears the model's selection; the button stays
            // highlighted until something calls Unselect, such as Inventory's selection-changed
            // handler. The model is set before m_selected, so that handler cannot undo the new
            // highlight if it runs during the call.
            bool newSelectedValue = !m_selected;

            //Change Global reference
            Model.Instance.SetInventoryItemSelected(newSelectedValue ? m_identifier : string.Empty);

            if (newSelectedValue)
            {
				SoundManager.Instance.PlayOneShot("audio/sfx_generic_click");

				m_selected = newSelectedValue; 
				m_animator.SetBool("highlighted", m_selected);
				
                if (m_selected)
                {
	                EventManager.Instance.BroadcastEvent(new GameEvent(GameEvent.GameEventType.EVENT_ITEM_SELECTED, m_identifier));
                }
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (m_interactable)
        {
	        m_showNamePlate = true;
	        m_namePlateTimer.Reset();
        
            if (!m_selected)
            {
                m_animator.SetBool("highlighted", true);
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (m_interactable)
        {
	        m_namePlate.SetActive(false);
	        m_showNamePlate = false;
	        
            if (!m_selected)
            {
                m_animator.SetBool("highlighted", false);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
	    if (m_interactable)
	    {
		    m_showNamePlate = true;
		    m_namePlateTimer.Reset();
	    }
    }
}
