using UnityEngine;

/// <summary>
/// OnMouseDown and OnMouseUp only fire on objects with a collider.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class InputLayer : MonoBehaviour
{
    public OnInputLayerCallback onMouseDownCallback;
    public OnInputLayerCallback onMouseUpCallback;
    
    #region Raycast Implementation for UI and World space

    private void OnMouseDown()
    {
	    // Presses over UI are ignored so that world input does not fire beneath a UI element.
	    if (Utils.IsPointerOverUIObject())
	    {
		    // Touch was on top of a UI element
		    return;
	    }
	    
        if (onMouseDownCallback != null)
        {
            onMouseDownCallback(Input.mousePosition);
        }
    }

    private void OnMouseUp()
    {
		if (Utils.IsPointerOverUIObject())
		{
			// Touch was on top of a UI element
			return;
		}

        if (onMouseUpCallback != null)
        {
            onMouseUpCallback(Input.mousePosition);
        }        
    }

    #endregion
}
