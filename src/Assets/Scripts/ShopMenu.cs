/*
 * Runs the shop screen. Start fits the panel, clears the message, hides the VIP button for VIP
 * players and starts IAP initialization; prices are filled in only when that callback arrives.
 * Each product button goes through BuyProduct to IAP, and the result can show an error and recheck
 * the VIP button. Back, by button or Escape, only triggers the hide animation;
 * OnAnimationHideComplete then runs the registered callback once and destroys the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopMenu : MonoBehaviour
{
	private Animator		m_animator;
	private OnCallback		m_completeCallback;

	//........................................................................

	public Text txtChapter2Price;
	public Text txtChapter3Price;
	public Text txtNoAdsPrice;
	public Text txtVIPPrice;
	public Text txtMessage;
	public GameObject btnVIP;

	//........................................................................

	private void Start()
	{
		m_animator = GetComponent<Animator>();
		RectTransform rect = GetComponent<RectTransform>();
		// Zero offsets put the panel's edges exactly on its anchors, and unit scale resets
		// whatever scale it had.
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;
		transform.localScale = Vector3.one;

		txtMessage.text = string.Empty;
		btnVIP.SetActive(!Model.Instance.IsVIP());

		IAP.Instance.InitializePurchasing(OnIAPInitialized);
	}

	//........................................................................

	public void RegisterCompleteCallback(OnCallback _callback)
	{
		m_completeCallback = _callback;
	}

	//........................................................................

	private void OnIAPInitialized(bool _success)
	{
		Utils.Log("ShopMenu - IAP initialized: " + _success);

		// Prices are read whether initialization succeeded or not, and whatever GetProductPrice
		// returns is shown unchanged.
		txtChapter2Price.text = IAP.Instance.GetProductPrice(IAP.kProductIDChapter2);
		txtChapter3Price.text = IAP.Instance.GetProductPrice(IAP.kProductIDChapter3);
		txtNoAdsPrice.text = IAP.Instance.GetProductPrice(IAP.kProductIDNoAds);
		txtVIPPrice.text = IAP.Instance.GetProductPrice(IAP.kProductIDVIP);
	}

	//........................................................................

	public void OnChapter2Pressed()
	{
		BuyProduct(IAP.kProductIDChapter2);
	}

	public void OnChapter3Pressed()
	{
		BuyProduct(IAP.kProductIDChapter3);
	}

	public void OnNoAdsPressed()
	{
		BuyProduct(IAP.kProductIDNoAds);
	}

	public void OnVIPPressed()
	{
		BuyProduct(IAP.kProductIDVIP);
	}

	private void BuyProduct(string _productId)
	{
		Debug.Log("ShopMenu::BuyProduct " + _productId);
		SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1F);

		// The old message is cleared first, so only the latest purchase's error can stay on
		// screen.
		txtMessage.text = string.Empty;
		IAP.Instance.BuyProduct(_productId, OnPurchaseResult);
	}

	private void OnPurchaseResult(bool _success, string _message)
	{
		// Only failures set a message, so a successful purchase leaves the cleared text empty.
		if (!_success)
		{
			txtMessage.text = _message;
		}

		// Rechecked after every result, so the VIP button disappears once the model reports VIP.
		btnVIP.SetActive(!Model.Instance.IsVIP());
	}

	//........................................................................

	public void OnRestorePressed()
	{
		Debug.Log("ShopMenu::OnRestorePressed");
		SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1F);

		IAP.Instance.RestorePurchases((bool _success) => {
			Utils.Log("ShopMenu - restore: " + _success);
			btnVIP.SetActive(!Model.Instance.IsVIP());
		});
	}

	//........................................................................

	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackPressed();
		}
	}

	public void OnBackPressed()
	{
		Debug.Log("ShopMenu::OnBackPressed");
		SoundManager.Instance.PlayOneShot("audio/sfx_button_press", 1F);

		// Only starts the hide animation; the menu stays until OnAnimationHideComplete runs and
		// destroys it.
		m_animator.SetTrigger("hide");
	}

	//........................................................................

	public void OnAnimationShowComplete()
	{

	}

	public void OnAnimationHideComplete()
	{
		if (m_completeCallback != null)
		{
			m_completeCallback();
			// Cleared after the call, so a second hide-complete call cannot run the callback
			// again.
			m_completeCallback = null;
		}

		Destroy(gameObject);
	}
}
