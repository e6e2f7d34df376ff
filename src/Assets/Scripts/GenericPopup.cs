using UnityEngine;
using UnityEngine.UI;

public class GenericPopup : MonoBehaviour
{
    public Text txtDescription = null;
    public Text txtButton = null;

    private OnCallback m_callback = null;
    private OnCallback m_closedCallback = null;

    private void Start()
    {
        // Zero offsets stretch the popup to its anchors, and the scale is reset to one.
        RectTransform rect = GetComponent<RectTransform>();
    	rect.offsetMin = Vector2.zero;
    	rect.offsetMax = Vector2.zero;
    	transform.localScale = Vector3.one;
    }

    public void Initialize(OnCallback _callback, OnCallback _closedCallback, string _description, string _button = "OKAY")
    {
	    m_callback = _callback;
	    m_closedCallback = _closedCallback;
	    txtDescription.text = _description;
	    txtButton.text = _button;
    }

    public void OnConfirmPressed()
    {
        Debug.Log("SettingsMenu::OnRatePressed");

        // The callbacks are not run here; they wait until the hide animation reports completion.
        GetComponent<Animator>().SetTrigger("hide");
    }

    public void Update()
    {
	    if (Input.GetKeyDown(KeyCode.Escape))
	    {
		    OnConfirmPressed();
	    }
    }

    // Called via Animation component
    public void OnAnimationShowComplete() // Keep intact!
    {

    }

    // Called via Animation component
    public void OnAnimationHideComplete() // Keep intact!
    {
	    // The closed callback runs before the main callback. Each is cleared after it runs, so a
	    // repeated animation event cannot invoke it again.
	    if (m_closedCallback != null)
	    {
		    m_closedCallback();
		    m_closedCallback = null;
	    }
	    
        if (m_callback != null)
	    {
		    m_callback();
		    m_callback = null;
	    }

        // The popup destroys itself only after both callbacks have run.
        Destroy(gameObject);
    }
}
