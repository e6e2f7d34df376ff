/*
 * Shows a window of the model's inventory on a fixed set of item buttons. Start loads the
 * chapter's icon sprites, fills the buttons and subscribes to the model. After that, any inventory
 * change refills the buttons and any selection change unselects every button. The expand toggle
 * drives the animator and swaps the arrow sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Inventory : MonoBehaviour
{
    public List<InventoryItemButton> m_inventoryButtons;
    public Image m_expandImage;
    public Sprite m_spriteExpand;
    public Sprite m_spriteCollapse;
    
    private Dictionary<string, Sprite> m_inventoryIcons;
    private List<string> m_items;
    
    private Animator m_animator;
    
    private int m_index;
    private bool m_expanded;

    public void Start()
    {
        m_animator = GetComponent<Animator>();

        m_inventoryIcons = new Dictionary<string, Sprite>();
        Sprite[] spritesheet = Resources.LoadAll<Sprite>("images/c" + Model.Instance.GetCurrentChapter() + "_inventory_items");
        foreach (Sprite sprite in spritesheet)
        {
            m_inventoryIcons[sprite.name] = sprite;
        }

        ReloadItems();

        Model.Instance.onInventoryChanged.AddListener(OnInventoryChanged);
        Model.Instance.onSelectedInventoryItemChanged.AddListener(OnSelectedInventoryItemChanged);
    }
    
    /// <summary>
    /// Slots take items from m_index onward and fall back to empty once the list runs out: three
    /// buttons, items [a, b] and m_index 0 give a, b, empty. Only slots whose identifier changed
    /// are reinitialized, so an unchanged slot keeps its highlight; an icon name with no loaded
    /// sprite throws KeyNotFoundException.
    /// </summary>
    private void ReloadItems()
    {
        m_items = Model.Instance.GetInventory();

        int itemIndex = m_index;
        for (int i = 0; i < m_inventoryButtons.Count; ++i)
        {
            string item = itemIndex < m_items.Count ? m_items[itemIndex++] : string.Empty;
            if (m_inventoryButtons[i].GetItemIdentifier() != item)
            {
                if (item.Length == 0)
                {
                    m_inventoryButtons[i].Initialize();
                }
                else
                {
                    ItemData itemData = Model.Instance.GetItemData(item);
                    m_inventoryButtons[i].InitializeWithData(itemData, m_inventoryIcons[itemData.icon]);
                }
            }
        }
    }
    
    public void OnInventoryChanged()
    {
        Utils.Log("Inventory - OnInventoryChanged");
        ReloadItems();
    }

    public void OnSelectedInventoryItemChanged()
    {
	    Utils.Log("Inventory - OnSelectedInventoryItemChanged");
	    
        for (int i = 0; i < m_inventoryButtons.Count; ++i)
        {
            m_inventoryButtons[i].Unselect();
        }
    }
    
    public void OnExpandPressed()
    {
        Utils.Log("OnExpandPressed");

        if (!Tutorial.IsActionAllowed("inventory_expand"))
        {
	        return;
        }
        
        m_expanded = !m_expanded;
        
        m_animator.SetBool("expand", m_expanded);
        
        m_expandImage.sprite = m_expanded ? m_spriteCollapse : m_spriteExpand;
    }
    
    /// <summary>
    /// Goes through OnExpandPressed, so it also does nothing while the tutorial disallows
    /// inventory_expand.
    /// </summary>
    public void ForceCollapse()
    {
        if (m_expanded)
        {
            OnExpandPressed();
        }
    }
}
