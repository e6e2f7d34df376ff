/*
 * Holds a promo image slot that deactivates itself in Start when Utils.isHatchRenrinor is set, and
 * lets a caller register one callback for image completion.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrossPromoImage : MonoBehaviour
{
    public string imageType = string.Empty;
    public string url = string.Empty;

    public Sprite defaultImage;

    private GameObject m_loadingAnimation;
    private Image m_image;
    private string m_imageURL = string.Empty;
    private OnCallback m_callback;
    private bool m_default;
    private bool m_imageComplete;


    void Start()
    {
        if (Utils.isHatchRenrinor)
        {
            gameObject.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// If m_imageComplete is already true, the callback runs at once; otherwise it is stored and
    /// replaces any earlier one.
    /// </summary>
    public void RegisterImageCompleteCallback(OnCallback _callback)
    {
        if (m_imageComplete)
        {
            _callback();
        }
        else
        {
            m_callback = _callback;
        }
    }

    public void OnClick()
    {
        Debug.Log("CrossPromoImage::OnClick");
    }

}
