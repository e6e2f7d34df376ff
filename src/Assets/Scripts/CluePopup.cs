/*
 * Shows a clue until it is dismissed: after the show animation ends, the next mouse press plays
 * the hide animation, and the end of that animation destroys the popup.
 */
using UnityEngine;

public class CluePopup : MonoBehaviour {

    private bool visible = false;

    void Update()
    {
        if(visible && Input.GetMouseButtonDown(0))
        {
            //close
            visible = false;
            GetComponent<Animator>().SetTrigger("hide");
        }
    }

    public void OnAnimationShowComplete()
    {
        visible = true;
    }

    public void OnAnimationHideComplete()
    {
        Destroy(this.gameObject);
    }
}
