/*
 * Gates a closed drawer behind an optional inventory item. ColliderClick's indexed click calls
 * OnClick, which passes the index to onDrawerClosedCallback only when CanOpen allows it.
 */
using UnityEngine;

[RequireComponent (typeof (ColliderClick))]
public class Drawer : MonoBehaviour {
    
    public OnCallbackIndex onDrawerClosedCallback;
    
    public string requiredItem = string.Empty;

    void Start()
    {
        GetComponent<ColliderClick>().onClickIndexCallback = OnClick;
    }

    void Update()
    {
    
    }

    private void OnClick(int _index)
    {
        if(CanOpen() && onDrawerClosedCallback != null)
        {
            onDrawerClosedCallback(_index);
        }
        
    }
    
    private bool CanOpen()
    {
        // When the selected item matches, this click uses it up and plays the unlock sound but
        // returns false, so the drawer stays shut this time. Later clicks open it once Model
        // reports the item used, and any other case plays the locked sound.
        if(requiredItem.Length > 0)
        {
            if(Model.Instance.GetInventoryItemSelected() == requiredItem)
            {
                Model.Instance.UseSelectedInventoryItem();
                SoundManager.Instance.PlayOneShot("audio/sfx_door_unlocked", 1f);
                return false;
            }
            else if(Model.Instance.IsItemUsed(requiredItem))
            {
                return true;
            }
            
            SoundManager.Instance.PlayOneShot("audio/sfx_door_locked", 1f);
            return false;
        }

        return true;
    }
}
