/*
 * Runs the title scene's three screens (main menu, chapter select, minigames) by chaining animator
 * triggers, and opens popups built from prefabs. Start loads the model, unlocks minigames from
 * saved progress, hooks the animation callbacks and the chapter scroll, then picks an entry route
 * from the static TO_LEVEL_SELECT and TO_CREDITS flags. Leaving the main menu takes two steps: a
 * button sets m_currentScreen and hides the main menu, then the "hide" animation callback shows
 * the target screen, and the back handlers reverse this. m_popupVisible is set whenever a popup
 * opens and cleared by that popup's close callback, and Update ignores Escape while it is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mainmenu : MonoBehaviour
{
    /// <summary>
    /// Read in Awake and Start and cleared in one of them. When true and the current chapter is
    /// below 3, Awake advances the chapter and Start opens chapter select directly instead of the
    /// main menu.
    /// </summary>
    public static bool TO_LEVEL_SELECT = false;
    /// <summary>
    /// When true, Start opens the credits without the button sound and then clears the flag.
    /// </summary>
    public static bool TO_CREDITS = false;

    public Animator m_mainmenuAnimator;
    public Animator m_chapterAnimator;
    public Animator m_minigamesAnimator;

    /// <summary>
    /// Which screen the main menu's "hide" animation leads to, and which back handler Escape runs.
    /// It starts as SCREEN_MAIN.
    /// </summary>
    private SCREEN m_currentScreen;
    public Canvas m_canvas;
    public RectTransform m_limitedCanvas;
    public ChapterScroll m_chapterScroll;

    public Text m_txtChapter;

    public Button m_btnAct1;
    public Button m_btnAct2;
    public Button m_btnAct3;
    public Button m_btnChapterShop;
    public Text m_txtChapterLocked;
    /// <summary>
    /// 1-based chapter shown in chapter select. OnChapterSelected sets it from the scroll's 0-based
    /// index, and the act buttons pass it to LoadAct.
    /// </summary>
    private int m_currentChapter = 1;

    public GameObject m_btnContinue;
    public GameObject m_btnShop;
    public GameObject m_btnVIP;

    public GameObject m_btnAchievements;
    public GameObject m_btnMinigames;
    public Button btnMinigame1;
    public Button btnMinigame2;
    public Button btnMinigame3;
    public CanvasGroup btnMinigame1Text;
    public CanvasGroup btnMinigame2Text;
    public CanvasGroup btnMinigame3Text;
    public Text txtMinigame1Unlock;
    public Text txtMinigame2Unlock;
    public Text txtMinigame3Unlock;

    public LocalizedText m_txtVIPSaving;
    public Image achievements;
    public Sprite achievementsIOS;

    /// <summary>
    /// Localized chapter titles, indexed by chapter number minus one.
    /// </summary>
    private string[] m_chapterStrings;

    /// <summary>
    /// True while a popup is open. Update ignores Escape while it is set, so back cannot act behind
    /// a popup.
    /// </summary>
    private bool m_popupVisible;
    /// <summary>
    /// True while chapter select or minigames is the active screen, so Escape goes back instead of
    /// leaving the app. OnMainMenuAnimation and the TO_LEVEL_SELECT route set it, and both back
    /// handlers clear it.
    /// </summary>
    private bool m_canBack = false;

    enum SCREEN
    {
        SCREEN_MAIN,
        SCREEN_PLAY,
        SCREEN_MINIGAMES
    }

    //MonoBehaviour methods
    void Awake()
    {
        // Arriving for level select moves on to the next chapter, so chapter 2 becomes 3. At
        // chapter 3 there is no next one, so the flag is cleared and Start shows the normal main
        // menu instead.
        if (TO_LEVEL_SELECT)
        {
            int chapter = Model.Instance.GetCurrentChapter();
            if (chapter < 3)
            {
                Model.Instance.SetCurrentChapter(chapter + 1);
            }
            else
            {
                TO_LEVEL_SELECT = false;
            }
        }

        // The same flag also skips ads, cross promos, the minigame popup and Play Games sign-in in
        // Start.
        if(Utils.isHatchXendex)
        {
            m_btnAchievements.SetActive(false);
        }
    }

    void Start()
    {
        // The model must be loaded before the progress, unlock, VIP and continue checks below read
        // it.
        Model.Instance.Load();

        int progress = Model.Instance.GetProgress();

        // Progress thresholds unlock minigames persistently: 4 unlocks connect4, and 8 unlocks
        // sticks and music. For example, progress 5 unlocks only connect4. The IsMinigameUnlocked
        // guard keeps the unlock from being recorded again.
        if (progress >= 4 && !Model.Instance.IsMinigameUnlocked("minigame_connect4"))
        {
            Model.Instance.MinigameUnlocked("minigame_connect4");
        }
        if (progress >= 8 && !Model.Instance.IsMinigameUnlocked("minigame_sticks"))
        {
            Model.Instance.MinigameUnlocked("minigame_sticks");
        }
        if (progress >= 8 && !Model.Instance.IsMinigameUnlocked("minigame_music"))
        {
            Model.Instance.MinigameUnlocked("minigame_music");
        }

        // Button state follows the stored unlock rather than progress, so a minigame stays open
        // once it has been unlocked.
        btnMinigame1.interactable = Model.Instance.IsMinigameUnlocked("minigame_connect4");
        btnMinigame2.interactable = Model.Instance.IsMinigameUnlocked("minigame_sticks");
        btnMinigame3.interactable = Model.Instance.IsMinigameUnlocked("minigame_music");

        // Labels of locked minigames are dimmed to 30% opacity.
        btnMinigame1Text.alpha = btnMinigame1.interactable ? 1.0f : 0.3f;
        btnMinigame2Text.alpha = btnMinigame2.interactable ? 1.0f : 0.3f;
        btnMinigame3Text.alpha = btnMinigame3.interactable ? 1.0f : 0.3f;

        // Each hint reads as chapter and act on two lines, and the lines below show it only while
        // that button is locked.
        txtMinigame1Unlock.text = LocalizationManager.Instance.GetLocalString("ID_CHAPTER", new int[] { 2 }) + "\n" + LocalizationManager.Instance.GetLocalString("ID_ACT", new int[] { 1 });
        txtMinigame2Unlock.text = LocalizationManager.Instance.GetLocalString("ID_CHAPTER", new int[] { 3 }) + "\n" + LocalizationManager.Instance.GetLocalString("ID_ACT", new int[] { 3 });
        txtMinigame3Unlock.text = LocalizationManager.Instance.GetLocalString("ID_CHAPTER", new int[] { 3 }) + "\n" + LocalizationManager.Instance.GetLocalString("ID_ACT", new int[] { 3 });

        txtMinigame1Unlock.gameObject.SetActive(!btnMinigame1.interactable);
        txtMinigame2Unlock.gameObject.SetActive(!btnMinigame2.interactable);
        txtMinigame3Unlock.gameObject.SetActive(!btnMinigame3.interactable);

        // The VIP button is hidden once the model reports VIP.
        m_btnVIP.SetActive(!Model.Instance.IsVIP());

        if (!Utils.isHatchXendex)
        {
            Advertising.Instance.Initialize();
        }

        ScrollingCamera.scrollingEnabled = true;

        SoundManager.Instance.PlayMusic("music/music_outside");
        SoundManager.Instance.FadeOutExtraTracks();

        m_btnContinue.SetActive(Model.Instance.HasContinue());
        m_btnShop.SetActive(Utils.IsShopSupported());

        // These callbacks drive the screen chain. Each animator's AnimatedObject reports finished
        // animations by name, and the handlers act only on "hide".
        m_mainmenuAnimator.GetComponent<AnimatedObject>().onAnimationCallback += OnMainMenuAnimation;
        m_chapterAnimator.GetComponent<AnimatedObject>().onAnimationCallback += OnChapterAnimation;
        m_minigamesAnimator.GetComponent<AnimatedObject>().onAnimationCallback += OnMinigameAnimation;

        // The scroll reports the 0-based index of the chapter in view through OnChapterSelected.
        m_chapterScroll.Initialize(OnChapterSelected);

        m_chapterStrings = new string[3];
        m_chapterStrings[0] = LocalizationManager.Instance.GetLocalString("ID_CHAPTER", new int[] { 1 });
        m_chapterStrings[1] = LocalizationManager.Instance.GetLocalString("ID_CHAPTER", new int[] { 2 });
        m_chapterStrings[2] = LocalizationManager.Instance.GetLocalString("ID_CHAPTER", new int[] { 3 });

        IAP.Instance.SetSavingPercent(m_txtVIPSaving);

        // Only one entry route runs: level select, credits, or the normal menu with its
        // first-visit popups.
        if (TO_LEVEL_SELECT)
        {
            // Jumps the main menu straight to its hidden state and shows chapter select. m_canBack
            // is set here because the usual path through OnMainMenuAnimation is bypassed.
            m_mainmenuAnimator.SetTrigger("hidden");
            m_chapterAnimator.SetTrigger("show");
            m_currentScreen = SCREEN.SCREEN_PLAY;
            m_canBack = true;
            TO_LEVEL_SELECT = false;
        }

        else if (TO_CREDITS)
        {
            // Passes false because no button was pressed, so no click sound plays.
            OnCreditsPressed(false);
            TO_CREDITS = false;
            // If the end of game cross promo has not been shown yet, show it after the credits
            if (!Utils.isHatchXendex && !Model.Instance.HasShownEndCrossPromo())
                ShowMoreGames(new OnCallback(() => { Model.Instance.ShownEndCrossPromo(); }));
        }
        else
        {
            // On the first normal visit, a minigame explanation popup is shown once and remembered
            // through the knows_minigame pref. On later visits, the start cross promo appears
            // until the model records it as shown. At most one of the two appears per visit.
            if (!Utils.isHatchXendex)
            {
                // If first time show the minigame popup
                if (PlayerPrefs.GetInt("knows_minigame", 0) == 0)
                {
                    ShowGenericPopup(LocalizationManager.Instance.GetLocalString("ID_MINIGAME_DESCRIPTION", null, false, false));

                    PlayerPrefs.SetInt("knows_minigame", 1);
                    PlayerPrefs.Save();
                }
                else if (!Model.Instance.HasShownStartCrossPromo())
                {
                    // Set before the promo is created so that Escape is blocked while it is open.
                    // Its callback records the promo as shown and clears the flag.
                    m_popupVisible = true;

                    GameObject promoGO = Object.Instantiate(Resources.Load<GameObject>("prefabs/cross_promo_start"));
                    promoGO.transform.SetParent(m_limitedCanvas);
                    promoGO.GetComponent<CrossPromoScreen>().Initialize(() => {
                        Model.Instance.ShownStartCrossPromo();
                        m_popupVisible = false;
                    });
                }
            }
        }

        // Start the Google Play Games login process
        if (!Utils.isHatchXendex && !Model.Instance.IsGooglePlayServicesActivated() && !Model.Instance.IgnoreGooglePlayServicesLogin())
        {
            // Activation is recorded right after Activate, so later visits skip this block while
            // the model reports it as activated. OnAchievementsPressed can still sign in later.
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
            
            GooglePlayGames.PlayGamesPlatform.Activate();
            Model.Instance.GooglePlayServicesActivated();

            Debug.Log("GPlay - Check Authenticated.");
            if (!Social.localUser.authenticated)
            {
                Debug.Log("GPlay - Authenticating.");
                // Authentication finishes asynchronously. On success, Play Games popups are
                // anchored to the bottom of the screen.
                Social.localUser.Authenticate((bool success) =>
                {
                    Debug.Log("GPlay - Authentication - " + success);
                    if(success)
                    {
                        GooglePlayGames.PlayGamesPlatform gplay = ((GooglePlayGames.PlayGamesPlatform)Social.Active);
                        gplay.SetGravityForPopups(GooglePlayGames.BasicApi.Gravity.BOTTOM);
                    }
                });
            }
        }
    }

    // Shows a generic popup with custom text and an OKAY button.
    void ShowGenericPopup(string _description, OnCallback _callback = null)
    {
        // Unlike the other popups, which go under m_limitedCanvas, this one is parented to the
        // full canvas.
        GameObject popupGO = Object.Instantiate(Resources.Load<GameObject>("prefabs/generic_popup"));
        popupGO.transform.SetParent(m_canvas.transform);

        // Set the popup visible flag to true so that we don't allow other buttons to work
        m_popupVisible = true;

        // The popup receives the caller's callback as given, even when null, plus a second
        // callback that clears m_popupVisible.
        popupGO.GetComponent<GenericPopup>().Initialize(_callback, () => { m_popupVisible = false; }, _description, "OKAY");
    }

    void Update()
    {
        //Android back button
        if(Input.GetKeyDown(KeyCode.Escape) && !m_popupVisible)
        {
            if (m_canBack)
            {
                // Any screen other than minigames is treated as chapter select here.
                if (m_currentScreen == SCREEN.SCREEN_MINIGAMES)
                {
                    OnMinigamesBackPressed();
                }
                else
                {
                    OnChapterBackPressed();
                }
            }
            else
            {
                if(Application.platform == RuntimePlatform.Android)
                {
                    AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    var obj = jc.GetStatic<AndroidJavaObject>("currentActivity");
                    obj.Call<bool>("moveTaskToBack", true);
                }
                else
                {
                    Application.Quit();
                }
            }
        }
    }

    //Button callbacks
    public void OnCreditsPressed(bool _playSFX = true)
    {
        // Start passes false when it opens the credits through TO_CREDITS.
        if (_playSFX)
        {
            SoundManager.Instance.PlayOneShot("audio/sfx_button_press");
        }

        m_popupVisible = true;

        // Credits open under the limited canvas, and their close callback clears the popup flag.
        GameObject menuGO = Object.Instantiate(Resources.Load<GameObject>("prefabs/credits_menu"));
        menuGO.transform.SetParent(m_limitedCanvas);
        menuGO.GetComponent<CreditsMenu>().Initialize(() =>{

            m_popupVisible = false;
        });
    }

    public void OnAchievementsPressed()
    {
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

        // If the user is already signed in, achievements open at once. Otherwise the code
        // activates Play Games if the model says it is not yet active, authenticates, and shows
        // achievements only if sign-in succeeds.
        if(Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            if (!Model.Instance.IsGooglePlayServicesActivated())
            {
                GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
                GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
                GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;

                GooglePlayGames.PlayGamesPlatform.Activate();
                Model.Instance.GooglePlayServicesActivated();
            }

            Social.localUser.Authenticate((bool success) =>
            {
                Debug.Log("GPlay - Authentication - " + success);
                if (success)
                {
                    GooglePlayGames.PlayGamesPlatform gplay = ((GooglePlayGames.PlayGamesPlatform)Social.Active);
                    gplay.SetGravityForPopups(GooglePlayGames.BasicApi.Gravity.BOTTOM);

                    Social.ShowAchievementsUI();
                }
            });
        }
    }

    /// <summary>
    /// Turns the 0-based scroll index into a chapter and sets up the act area. An enabled, unlocked
    /// chapter shows its act buttons. An enabled but locked chapter shows the "finish chapter"
    /// text. A chapter that is not enabled shows the shop button.
    /// </summary>
    void OnChapterSelected(int _index)
    {
        m_currentChapter = _index + 1;

        m_txtChapter.text = m_chapterStrings[m_currentChapter - 1];
        // The locked message names the previous chapter, so chapter 3 asks the player to finish
        // chapter 2.
        m_txtChapterLocked.text = LocalizationManager.Instance.GetLocalString("ID_FINISH_CHAPTER", new int[] { m_currentChapter - 1 });

        // For example, saved chapter 1 gives progress 2: chapters 1 and 2 are unlocked and chapter
        // 3 is locked.
        int progress = Model.Instance.GetSavedChapter() + 1;
        bool unlocked = m_currentChapter <= progress;
        bool enabled = Model.Instance.IsChapterEnabled(m_currentChapter);

        m_btnAct1.gameObject.SetActive(unlocked && enabled);
        m_btnAct2.gameObject.SetActive(unlocked && enabled);
        m_btnAct3.gameObject.SetActive(unlocked && enabled);
        m_btnChapterShop.gameObject.SetActive(!enabled);

        m_txtChapterLocked.gameObject.SetActive(enabled && !unlocked);

        // Interactable state is set only for unlocked chapters, because locked chapters hide the
        // act buttons anyway.
        if (unlocked)
        {
            m_btnAct1.interactable = true;
            // Chapters before the furthest one open all acts. In the furthest chapter, act 2 needs
            // saved act 1 or higher and act 3 needs 2 or higher. For example, with progress 2,
            // chapter 2 and saved act 1, act 2 is on and act 3 is off.
            m_btnAct2.interactable = progress > m_currentChapter || Model.Instance.GetSavedAct() >= 1;
            m_btnAct3.interactable = progress > m_currentChapter || Model.Instance.GetSavedAct() >= 2;
        }
    }

    public void OnChapterShopPressed()
    {
        OnShopPressed();
    }

    /// <summary>
    /// Second step of leaving the main menu. Once "hide" finishes, back is allowed and the screen
    /// chosen earlier through m_currentScreen is shown.
    /// </summary>
    void OnMainMenuAnimation(string _animation)
    {
        if (_animation == "hide")
        {
            m_canBack = true;
            if (m_currentScreen == SCREEN.SCREEN_PLAY)
            {
                m_chapterAnimator.SetTrigger("show");
            }
            else
            {
                m_minigamesAnimator.SetTrigger("show");
            }
        }
    }

    /// <summary>
    /// Return step: once chapter select has hidden, the main menu is shown again.
    /// </summary>
    void OnChapterAnimation(string _animation)
    {
        if (_animation == "hide")
        {
            m_mainmenuAnimator.SetTrigger("show");
        }
    }

    /// <summary>
    /// Same return step as for chapter select, but for the minigame screen.
    /// </summary>
    void OnMinigameAnimation(string _animation)
    {
        if (_animation == "hide")
        {
            m_mainmenuAnimator.SetTrigger("show");
        }
    }

    public void OnContinuePressed()
    {
        Debug.Log("Mainmenu::OnContinuePressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");
        Model.Instance.ContinueFromLatestSave();
    }

    public void OnPlayPressed()
    {
        Debug.Log("Mainmenu::OnPlayPressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

        // Must be set before the trigger, because OnMainMenuAnimation reads it when the hide
        // animation ends.
        m_currentScreen = SCREEN.SCREEN_PLAY;

        m_mainmenuAnimator.SetTrigger("hide");
    }

    public void OnSettingsPressed()
    {
        Debug.Log("Mainmenu::OnSettingsPressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

        m_popupVisible = true;

        GameObject menuGO = Object.Instantiate(Resources.Load<GameObject>("prefabs/settings_menu"));
        menuGO.transform.SetParent(m_limitedCanvas);
        menuGO.GetComponent<SettingsMenu>().Initialize(() => {
            m_popupVisible = false;
        });
    }

    public void OnShopPressed()
    {
        Debug.Log("Mainmenu::OnShopPressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

        // Other buttons and Escape stay blocked until the shop's complete callback clears this
        // flag.
        m_popupVisible = true;

        GameObject shopMenu = Object.Instantiate(Resources.Load<GameObject>("prefabs/shop_menu"));
        shopMenu.transform.SetParent(m_limitedCanvas);

        // A purchase may enable chapters, so thumbnails are refreshed and the current chapter's
        // buttons are rebuilt through OnChapterSelected.
        shopMenu.GetComponent<ShopMenu>().RegisterCompleteCallback(() => {
            m_chapterScroll.UpdateThumbnailSprites();
            OnChapterSelected(m_currentChapter - 1);

            m_popupVisible = false;
        });
    }

    public void OnCrossPromoSliderPressed()
    {
        Debug.Log("Mainmenu::OnCrossPromoSliderPressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

        ShowMoreGames();
    }

    // This function will display the more games popup.
    void ShowMoreGames(OnCallback _callback = null)
    {
        m_popupVisible = true;

        GameObject moreGamesGO = Object.Instantiate(Resources.Load<GameObject>("prefabs/more_games"));
        moreGamesGO.transform.SetParent(m_limitedCanvas);
        moreGamesGO.GetComponent<CrossPromoMoreGames>().completeCallback = new OnCallback(() => {
            m_popupVisible = false;
            if (_callback != null)
                _callback();
        });
    }

    public void OnMinigamesPressed()
    {
        Debug.Log("Mainmenu::OnMinigamesPressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

        // Set before hiding so that OnMainMenuAnimation shows the minigame screen rather than
        // chapter select.
        m_currentScreen = SCREEN.SCREEN_MINIGAMES;

        m_mainmenuAnimator.SetTrigger("hide");
    }

    public void OnMinigamesBackPressed()
    {
        Debug.Log("Mainmenu::OnMinigamesBackPressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

        // Back is disabled right away, so Escape during the hide animation does nothing. The next
        // main menu hide enables it again.
        m_canBack = false;

        m_currentScreen = SCREEN.SCREEN_MAIN;

        m_minigamesAnimator.SetTrigger("hide");
    }

    public void OnMinigame1Pressed()
    {
        Debug.Log("Mainmenu::OnMinigame1Pressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

        // Fades to black first. Once the screen is covered, it shows an ad if ads are enabled,
        // then loads the connect4 scene and fades the solid overlay out.
        GameObject fadeGO = Object.Instantiate(Resources.Load<GameObject>("prefabs/fade_black"));
        Fade fade = fadeGO.GetComponent<Fade>();
        fade.Initialize(() =>
        {
            if (Model.Instance.IsAdsEnabled())
            {
                Advertising.Instance.ShowAd(0, fade.transform, (_success) =>
                {
                    // The scene loads whatever the ad result is, because _success is ignored.
                    UnityEngine.SceneManagement.SceneManager.LoadScene("scenes/Minigames/minigame_connect4");
                    fade.FadeOutSolid();
                });
            }
            else
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("scenes/Minigames/minigame_connect4");
                fade.FadeOutSolid();
            }
        });
     }

    /// <summary>
    /// Same flow as OnMinigame1Pressed, loading the sticks and stones scene.
    /// </summary>
    public void OnMinigame2Pressed()
    {
        Debug.Log("Mainmenu::OnMinigame2Pressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

        GameObject fadeGO = Object.Instantiate(Resources.Load<GameObject>("prefabs/fade_black"));
        Fade fade = fadeGO.GetComponent<Fade>();
        fade.Initialize(() =>
        {
            if (Model.Instance.IsAdsEnabled())
            {
                Advertising.Instance.ShowAd(0, fade.transform, (_success) =>
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("scenes/Minigames/minigame_sticksstones");
                    fade.FadeOutSolid();
                });
            }
            else
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("scenes/Minigames/minigame_sticksstones");
                fade.FadeOutSolid();
            }
        });
    }

    /// <summary>
    /// Same flow as OnMinigame1Pressed, loading the music scene.
    /// </summary>
    public void OnMinigame3Pressed()
    {
        Debug.Log("Mainmenu::OnMinigame3Pressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

        GameObject fadeGO = Object.Instantiate(Resources.Load<GameObject>("prefabs/fade_black"));
        Fade fade = fadeGO.GetComponent<Fade>();
        fade.Initialize(() =>
        {
            if (Model.Instance.IsAdsEnabled())
            {
                Advertising.Instance.ShowAd(0, fade.transform, (_success) =>
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("scenes/Minigames/minigame_music");
                    fade.FadeOutSolid();
                });
            }
            else
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("scenes/Minigames/minigame_music");
                fade.FadeOutSolid();
            }
        });
    }

    public void OnChapterBackPressed()
    {
        Debug.Log("Mainmenu::OnChapterBackPressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");

        // Back is disabled before the hide so that repeated Escape presses cannot retrigger it.
        m_canBack = false;

        m_currentScreen = SCREEN.SCREEN_MAIN;

        m_chapterAnimator.SetTrigger("hide");
    }

    public void OnAct1Pressed()
    {
        Debug.Log("Mainmenu::OnAct1Pressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");
        // Unlike acts 2 and 3, act 1 passes two extra true arguments to LoadAct.
        Model.Instance.LoadAct(m_currentChapter, 1, true, true);
    }

    public void OnAct2Pressed()
    {
        Debug.Log("Mainmenu::OnAct2Pressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");
        Model.Instance.LoadAct(m_currentChapter, 2);
    }

    public void OnAct3Pressed()
    {
        Debug.Log("Mainmenu::OnAct3Pressed");
        SoundManager.Instance.PlayOneShot("audio/sfx_button_press");
        Model.Instance.LoadAct(m_currentChapter, 3);
    }
}
