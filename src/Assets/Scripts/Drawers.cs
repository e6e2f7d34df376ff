/*
 * Pairs closed drawers with open-drawer objects by index. Start wires each closed Drawer's
 * callback and each open object's ColliderClick to the handlers here. Opening a drawer activates
 * the matching drawersOpen entry and finishes its items' animations; clicking an open drawer
 * deactivates it again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Drawers : MonoBehaviour
{

    public List<Drawer> drawersClosed;
    public List<GameObject> drawersOpen;

    void Start()
    {
        for(int i = 0; i < drawersClosed.Count; i++)
        {
            drawersClosed[i].onDrawerClosedCallback = OnDrawerClosedPressed;
        }

        for(int i = 0; i < drawersOpen.Count; i++)
        {
            drawersOpen[i].GetComponent<ColliderClick>().onClickIndexCallback = OnDrawerOpenPressed;
        }
    }

    private void OnDrawerClosedPressed(int _index)
    {
        Utils.Log("OnDrawerClosedPressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_drawer_open", 1f);
        // The index comes from the clicked object's ColliderClick.index, so it must match that
        // drawer's position in drawersOpen.
        drawersOpen[_index].SetActive(true);
        // Runs after SetActive(true) because GetComponentsInChildren skips inactive objects by
        // default.
        Item[] items = drawersOpen[_index].GetComponentsInChildren<Item>();

        foreach(Item item in items)
        {
            item.ForceAnimationComplete();
        }
    }

    private void OnDrawerOpenPressed(int _index)
    {
        Utils.Log("OnDrawerOpenPressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_drawer_open", 1f);
        drawersOpen[_index].SetActive(false);
    }

}
