/*
 * Hint popup offering two rewarded options: points of interest and a walkthrough video. Start
 * adapts the layout when Utils.isHatchXendex is set. Update keeps the points-of-interest button's
 * label and interactability in step with Model. Every exit ends in OnBackPressed, which triggers
 * the "hide" animation. Its OnAnimationHideComplete event then runs the callback given to
 * Initialize and destroys the menu, so Initialize should be called before the menu can close.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintMenu : MonoBehaviour
{
    public Button btnPointsOfInterest;
    public Text txtPointsOfInterest;
    public GameObject txtPointsOfInterestDescription;
    public GameObject btnWalkthrough;
    public GameObject txtWalkthrough;
    
    private Animator m_animator;
    private bool m_pointsOfInterestActive;

    private string m_pointsOfInterestText = "POINTS OF INTEREST";
    private OnCallback m_callback;

    // Use this for initialization
    void Start ()
	{
		// With Utils.isHatchXendex the walkthrough is hidden and the button moves to the origin,
		// keeping the same vertical gap to its description: button y -50 and description y -120
		// give yPos -70, ending at (0,0) and (0,-70), both with x 0.
		if (Utils.isHatchXendex)
        {
            btnWalkthrough.SetActive(false);
            txtWalkthrough.SetActive(false);            
            
            RectTransform pointsOfInterestRect = btnPointsOfInterest.GetComponent<RectTransform>();
            RectTransform descriptionRect = txtPointsOfInterestDescription.GetComponent<RectTransform>();
                                  
            float yPos = descriptionRect.anchoredPosition.y - pointsOfInterestRect.anchoredPosition.y;
            
            pointsOfInterestRect.anchoredPosition = Vector2.zero;            
            descriptionRect.anchoredPosition = new Vector2(0.0f, yPos);
        }
    
        m_animator = GetComponent<Animator>();

        // Read once here; Update polls the model only while this is true, so once it turns false
        // the button stays enabled for the rest of the menu's life.
        m_pointsOfInterestActive = Model.Instance.IsPointsOfIntersetActive();

        RectTransform rt = GetComponent<RectTransform>();
        rt.offsetMax = Vector2.zero;
        rt.offsetMin = Vector2.zero;

        transform.localScale = Vector3.one;
    }

    public void Initialize(OnCallback _callback)
    {
        m_callback = _callback;
    }

    // Update is called once per frame
    void Update ()
	{
	    if (m_pointsOfInterestActive)
	    {
	        m_pointsOfInterestActive = Model.Instance.IsPointsOfIntersetActive();
	        if (m_pointsOfInterestActive)
	        {
	            btnPointsOfInterest.interactable = false;
	            // N0 rounds to a whole number with group separators, so 12.7 left shows as "POINTS
	            // OF INTEREST (13)".
	            txtPointsOfInterest.text = m_pointsOfInterestText + " (" +
	                                       Model.Instance.GetPointsOfInterestTimeLeft().ToString("N0") + ")";
	        }
	        else
	        {
	            btnPointsOfInterest.interactable = true;
	            txtPointsOfInterest.text = m_pointsOfInterestText;
	        }
	    }

	    if (Input.GetKeyDown(KeyCode.Escape))
	    {
		    OnBackPressed();
	    }
    }

    public void OnPointsOfInterestPressed()
    {
	    SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

	    // Under Utils.isHatchXendex the feature is granted directly; otherwise only a successful
	    // rewarded ad grants it and closes the menu, and a failed ad leaves the menu open.
	    if (Utils.isHatchXendex)
	    {
		    Model.Instance.PointsOfInterestActivated();
		    OnBackPressed();
		    return;
	    }

	    Advertising.Instance.ShowRewardedAd((bool _success) =>
	    {
		    if (_success)
		    {
			    Model.Instance.PointsOfInterestActivated();
			    OnBackPressed();
		    }
		    return;
	    });    
    }    
    
    public void OnWalkthroughPressed()
    {
	    SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

	    // Music and SFX states are captured, then those that are on are toggled off for the video.
	    // Each outcome toggles them back: web view closed, external browser opened, or ad failed.
	    bool musicEnabled = Model.Instance.IsMusicEnabled();
	    bool sfxEnabled = Model.Instance.IsSFXEnabled();
	    if (musicEnabled)
	    {
		    Model.Instance.ToggleMusic();
		    SoundManager.Instance.OnMusicSettingChanged();
	    }

	    if (sfxEnabled)
	    {
		    Model.Instance.ToggleSFX();
	    }	    

	    Advertising.Instance.ShowRewardedAd((bool _success) =>
	    {
		    if (_success)
		    {
			    if (Utils.IsUniWebViewSupported())
			    {
				    GameObject uiWebViewObject = new GameObject("UniWebView");
				    var webView = uiWebViewObject.AddComponent<UniWebView>();
				    // Returning true lets the web view close, and the menu is closed from here, so
				    // with an embedded view the hint menu stays up until the video is dismissed.
				    webView.OnShouldClose += (view) =>
				    {
					    webView = null;

					    if (musicEnabled)
					    {
						    Model.Instance.ToggleMusic();
						    SoundManager.Instance.OnMusicSettingChanged();
					    }

					    if (sfxEnabled)
					    {
						    Model.Instance.ToggleSFX();
					    }

					    OnBackPressed();
					    return true;
				    };
				    webView.Frame = new Rect(0, 0, Screen.width, Screen.height);
				    webView.Load(Model.Instance.GetWalkthroughVideoURL(), false);
				    webView.SetShowToolbar(true, false, true, false);
				    webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
			    }
			    else
			    {
				    // No close notification comes back from the external browser, so sound is
				    // restored right away and the menu stays open.
				    Application.OpenURL(Model.Instance.GetWalkthroughVideoURL());

				    // Re-enable music and sfx
				    if (musicEnabled)
				    {
					    Model.Instance.ToggleMusic();
					    SoundManager.Instance.OnMusicSettingChanged();
				    }

				    if (sfxEnabled)
				    {
					    Model.Instance.ToggleSFX();
				    }
			    }
		    }
		    else
		    {
			    // Re-enable music and sfx
			    if (musicEnabled)
			    {
				    Model.Instance.ToggleMusic();
				    SoundManager.Instance.OnMusicSettingChanged();
			    }

			    if (sfxEnabled)
			    {
				    Model.Instance.ToggleSFX();
			    }
		    }
		    return;
	    });
    }

    public void OnBackPressed()
    {
	    SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

	    m_animator.SetTrigger("hide");
    }
    
    public void OnAnimationShowComplete()
    {

    }

    /// <summary>
    /// Cleared after use so the callback runs at most once.
    /// </summary>
    public void OnAnimationHideComplete()
    {
	    if (m_callback != null)
	    {
		    m_callback.Invoke();
		    m_callback = null;
	    }
	    
	    Destroy(gameObject);
    }
}
