/*
 * Runs the settings panel. It stretches itself over its parent and shows the SFX and music
 * checkbox states from Model, toggling each setting when pressed. Shop opens a shop menu and
 * ignores the Escape key until that menu reports completion. Back, Escape, and main menu when no
 * Level exists all fire the hide trigger. The end of the hide animation calls the closed callback
 * once and destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
	private Animator		m_animator;
	private OnCallback		m_closedCallback;

	private bool m_popupVisible = false;

	//........................................................................

	public GameCheckbox chkSFX;
	public GameCheckbox chkMusic;
	public GameObject btnShop;
	public GameObject btnRate;
	public GameObject btnMainmenu;

	//........................................................................

	private void Start()
	{
		// When Utils.isHatchXendex is set, the shop and rate buttons are hidden and the main menu
		// button takes the rate button's position.
		if (Utils.isHatchXendex)
		{
			btnShop.SetActive(false);
			btnRate.SetActive(false);

			btnMainmenu.GetComponent<RectTransform>().anchoredPosition = btnRate.GetComponent<RectTransform>().anchoredPosition;
		}

		m_animator = GetComponent<Animator>();
		RectTransform rect = GetComponent<RectTransform>();
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;
		transform.localScale = Vector3.one;

		chkSFX.SetSprite(Model.Instance.IsSFXEnabled());
		chkMusic.SetSprite(Model.Instance.IsMusicEnabled());
	}

	//........................................................................

	public void Initialize(OnCallback _closedCallback)
	{
		m_closedCallback = _closedCallback;
	}

	//........................................................................

	public void OnShopPressed()
	{
		Debug.Log("SettingsMenu::OnShopPressed");
		SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1F);

		m_popupVisible = true;

		GameObject prefab = Resources.Load<GameObject>("prefabs/shop_menu");
		GameObject shopMenu = Instantiate(prefab);
		// The shop is parented to this panel's parent, so it is a sibling and is not destroyed
		// with the panel.
		shopMenu.transform.SetParent(this.transform.parent);
		shopMenu.GetComponent<ShopMenu>().RegisterCompleteCallback(() => {
			// This clears the flag that blocks Escape, so the back key closes settings again.
			this.m_popupVisible = false;
		});
	}

	//........................................................................

	public void OnRatePressed()
	{
		Debug.Log("SettingsMenu::OnRatePressed");
		SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1F);

		Utils.ShowRateMe();
	}

	//........................................................................

	public void OnMainmenuPressed()
	{ 
		Debug.Log("SettingsMenu::OnMainmenuPressed");
		SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1F);

		// With no Level present, main menu just closes the panel; otherwise Level handles
		// returning to the menu.
		if(Level.Instance == null)
		{
			m_animator.SetTrigger("hide");
		}
		else
		{
			Level.Instance.CloseToMenu();
		}
	}

	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !this.m_popupVisible)
		{
			this.OnBackPressed();
		}
	}

	//........................................................................

	public void OnBackPressed()
	{
		Debug.Log("SettingsMenu::OnBackPressed");
		SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1F);

		m_animator.SetTrigger("hide");
	}

	//........................................................................

	public void OnMusicPressed()
	{
		SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1F);

		Model.Instance.ToggleMusic();
		chkMusic.SetSprite(Model.Instance.IsMusicEnabled());
		// SoundManager is notified after Model toggles, so it reads the new setting.
		SoundManager.Instance.OnMusicSettingChanged();
	}

	//........................................................................

	public void OnSFXPressed()
	{
		SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1F);

		Model.Instance.ToggleSFX();
		chkSFX.SetSprite(Model.Instance.IsSFXEnabled());
	}

	public void OnAnimationShowComplete()
	{

	}

	public void OnAnimationHideComplete()
	{
		// Clearing the callback after calling it means it fires at most once per Initialize.
		if(m_closedCallback != null)
		{
			m_closedCallback();
			m_closedCallback = null;
		}

		Destroy(gameObject);
	}
}
