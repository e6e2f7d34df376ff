/*
 * Runs a credits panel. Start stretches its RectTransform to fill the parent and resets its scale,
 * and three buttons open external pages. Back or Escape plays a sound and triggers the animator's
 * hide state; when the hide animation reports completion, the callback from Initialize runs once
 * and the object is destroyed. Other buttons unlock saved progress, clear the save, or enable
 * chapters 2 and 3 and no-ads through Model.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CreditsMenu : MonoBehaviour
{

    private Animator m_animator;
    private OnCallback m_callback;

    private void Start()
    {

        m_animator = GetComponent<Animator>();

        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;

        transform.localScale = Vector3.one;

    }

    public void Initialize(OnCallback _callback)
    {
        m_callback = _callback;
    }

    public void OnDrarirelPressed()
    {
        // When Utils.isHatchRenrinor is set, each of the three link buttons returns without
        // opening a page.
        if (Utils.isHatchRenrinor)
        {
            return;
        }
        Application.OpenURL("http://studio-one.example/");
    }

    public void OnTalvalorPressed()
    {
        if (Utils.isHatchRenrinor)
        {
            return;
        }
        Application.OpenURL("http://studio-one.example/team-member");
    }

    public void OnWelrevelPressed()
    {
        if (Utils.isHatchRenrinor)
        {
            return;
        }
        Application.OpenURL("https://play.google.com/store/apps/dev?id=0000000000000000000");
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackPressed();
        }
    }

    public void OnBackPressed()
    {
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1f);
        m_animator.SetTrigger("hide");
    }

    public void OnUnlockLevelsPressed()
    {
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1f);
        // Passes 3 and 3 to UpdateSavedAct; Model decides what the two values mean.
        Model.Instance.UpdateSavedAct(3, 3);
    }

    public void OnClearSavePressed()
    {
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1f);
        Model.Instance.ClearSave();
    }

    public void OnBuyAllLevels()
    {
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1f);
        Model.Instance.EnableChapter(2);
        Model.Instance.EnableChapter(3);
        Model.Instance.EnableNoAds();
    }

    public void OnAnimationShowComplete()
    {

    }

    public void OnAnimationHideComplete()
    {
        // Cleared after use so the callback cannot run a second time.
        if (m_callback != null)
        {
            m_callback();
            m_callback = null;
        }
        Destroy(gameObject);
    }
}
