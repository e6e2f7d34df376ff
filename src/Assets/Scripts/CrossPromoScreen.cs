/*
 * Shows one full-screen promoted game. Start waits in a coroutine until Advertising finishes
 * loading, then fetches the fullscreen promo and shows its sprite. Back stays disabled until the
 * promo loads or a 10 second countdown in Update runs out. Whichever comes first enables Back and
 * fires the animator's back trigger, and the interactable check keeps the other from firing it
 * again. Back or Escape triggers hide, and the hide-complete event runs the Initialize callback
 * and destroys the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CrossPromoScreen : MonoBehaviour
{
    public Image thumbnail;
    public Button btnBack;
    public GameObject loadingAnimation;
    
    private CrossPromoGame m_crossPromoGame = null;
    private OnCallback m_callback;
    /// <summary>
    /// Seconds before Back is enabled even if the promos have not loaded; it counts down only while
    /// Back is disabled.
    /// </summary>
    private float m_timeout = 10.0f;
    private Animator m_animator;

	void Awake()
    {
        m_animator = GetComponent<Animator>();
    }

	void Start()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;

        transform.localScale = Vector3.one;

        btnBack.interactable = false;
        StartCoroutine(IsCrossPromoReady(() =>
        {
            m_crossPromoGame = Advertising.Instance.GetFullscreenPromo();
            loadingAnimation.SetActive(false);

            // The timeout in Update may already have enabled Back and fired the trigger, so this
            // avoids firing it twice.
            if (!btnBack.interactable)
            {
                btnBack.interactable = true;
                m_animator.SetTrigger("back");
            }

            thumbnail.sprite = m_crossPromoGame.sprite;
        }));
    }

    public static IEnumerator IsCrossPromoReady(OnCallback _completeCallback)
    {
        while (!Advertising.Instance.IsCrossPromoLoaded())
        {
            yield return null;
        }
        _completeCallback();
    }

    public void Initialize(OnCallback _callback)
    {
        m_callback = _callback;
    }

    public void OnImageClick()
    {
        Debug.Log("CrossPromoScreen::OnImageClick");

        // Null until the promo loads, so clicks before then do nothing.
        if (m_crossPromoGame != null)
        {
            SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1f);
            Application.OpenURL(m_crossPromoGame.url);
        }
    }

    public void OnBackPressed()
    {
        Debug.Log("CrossPromoScreen::OnBackPressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1f);
        m_animator.SetTrigger("hide");
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && btnBack.interactable)
        {
            OnBackPressed();
        }

        if (btnBack.interactable == false)
        {
            m_timeout -= Time.deltaTime;
            if (m_timeout <= 0.0f)
            {
                btnBack.interactable = true;
                m_animator.SetTrigger("back");
            }
        }
    }
    
    public void OnAnimationHideComplete()
    {
        // The callback is invoked without a null check, so Initialize must be called before the
        // hide animation completes.
        m_callback();
        m_callback = null;
        Destroy(gameObject);        
    }
}
