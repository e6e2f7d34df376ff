/*
 * Turns mouse or touch input on this object's collider into press, release, leave, re-enter and
 * enter callbacks that other scripts assign. In mouse mode, Unity's OnMouse messages set m_click
 * and m_down, and Update clears both on any left-button release. A click fires only on a release
 * over the object while the camera is not scrolling and the pointer is not over UI. In touch mode,
 * UpdateTouch checks every touch each frame and fires press and click together on the first frame
 * a touch lands on the collider. The index is passed to the index callbacks, so one handler can
 * serve several objects.
 */
using UnityEngine;

public class ColliderClick : MonoBehaviour {
    
    public OnCallback onClickCallback;
    public OnCallback onDownCallback;
    public OnCallbackIndex onDownIndexCallback;
    public OnCallback onOutCallback;
    public OnCallback onReenterCallback;
    public OnCallback onEnterCallback;
    public OnCallbackIndex onClickIndexCallback;
    
    /// <summary>
    /// Passed to onDownIndexCallback and onClickIndexCallback; it stays -1 unless it is set.
    /// </summary>
    public int index = -1;
    /// <summary>
    /// Awake reads this only once, to cache the collider, so set the mode before Awake runs.
    /// </summary>
    public bool usesTouch = false;

    private BoxCollider2D m_collider;
    /// <summary>
    /// m_click means the press began on this object and has not been released. m_down means the
    /// pointer is pressed and is over the object. OnMouseEnter uses m_click to tell a drag
    /// returning to the object from one that began elsewhere.
    /// </summary>
    private bool m_click;
    private bool m_down;

    private int m_touchIndex = -1;

    private void Awake()
    {
        if (usesTouch)
        {
            m_collider = GetComponent<BoxCollider2D>();
        }
    }

    private void Start()
    {
    
    }
    
    private void Update()
    {
        if (usesTouch)
        {
            UpdateTouch();
        }
        else
        {
            // This clears m_down on any left-button release, so OnMouseUp fires click callbacks
            // only if it sees the flags before this reset in the same frame.
            if (Input.GetMouseButtonUp(0))
            {
                m_click = false;
                m_down = false;
            
                if (onOutCallback != null)
                {
                    onOutCallback();
                }
            }
        }
    }
    
    private void UpdateTouch()
    {
        if (Input.touchCount > 0)
        {
            bool touchFound = false;
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                // Only x and y of the world point are kept, because the overlap test is 2D.
                Vector2 position = new Vector2(Camera.main.ScreenToWorldPoint(touch.position).x, Camera.main.ScreenToWorldPoint(touch.position).y);

                // OverlapPoint returns a single collider, so a touch counts only when that
                // collider is this one; several touches on the object still count once.
                if (Physics2D.OverlapPoint(position) == m_collider)
                {
                    touchFound = true;
                }
            }

            if (touchFound)
            {
                // m_down makes press and click fire once per contact instead of every frame. It is
                // cleared only after no touch remains on the collider.
                if (m_down == false)
                {
                    m_down = true;
                    if (onDownCallback != null)
                    {
                        onDownCallback();
                    }
                    if (onDownIndexCallback != null)
                    {
                        onDownIndexCallback(index);
                    }

                    if (onClickCallback != null)
                    {
                        onClickCallback();
                    }
                    if (onClickIndexCallback != null)
                    {
                        onClickIndexCallback(index);
                    }
                }
            }
            else if (m_down == true)
            {
                m_down = false;
                if (onOutCallback != null)
                {
                    onOutCallback();
                }
            }
        }
        else if (m_down == true)
        {
            m_down = false;
            if (onOutCallback != null)
            {
                onOutCallback();
            }
        }
    }
    
    private void OnMouseDown()
    {
        if (usesTouch)
        {
            return;
        }

        m_click = true;
        m_down = true;
        
        if (onDownCallback != null)
        {
            onDownCallback();
        }
        if (onDownIndexCallback != null)
        {
            onDownIndexCallback(index);
        }
    }
    
    private void OnMouseExit()
    {
        if (usesTouch)
        {
            return;
        }

        m_down = false;
        if (onOutCallback != null)
        {
            onOutCallback();
        }
    }
    
    private void OnMouseEnter()
    {
        if (usesTouch)
        {
            return;
        }

        // The pointer is back on an object whose press started here, so it counts as pressed again
        // for the release in OnMouseUp.
        if (m_click)
        {
            m_down = true;
            if (onReenterCallback != null)
            {
                onReenterCallback();
            }
        }
        else if (Input.GetMouseButton(0))
        {
            if (onEnterCallback != null)
            {
                onEnterCallback();
            }
        }
    }

    private void OnMouseUp()
    {
        if (usesTouch)
        {
            return;
        }

        Utils.Log("ColliderClick - OnMouseUp");
        if (m_down)
        {
            // Even when scrolling or UI blocks the click, the flags below are still cleared.
            if (ScrollingCamera.isScrolling == false && !Utils.IsPointerOverUIObject())
            {
                if (onOutCallback != null)
                {
                    onOutCallback();
                }
                
                if (onClickCallback != null)
                {
                    onClickCallback();
                }
                if (onClickIndexCallback != null)
                {
                    onClickIndexCallback(index);
                }
            }
        }

        m_down = false;
        m_click = false;
    }
}
