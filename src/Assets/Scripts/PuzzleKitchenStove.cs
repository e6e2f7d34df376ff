/*
 * Runs the kitchen kettle puzzle, in which the tap, the kettle on the hob and the stove switch are
 * separate toggles whose states are saved as 0/1 ints and restored in Start. Steam, the whistle
 * and the clue appear only while the fire is lit and the kettle is on the stove. Each time that
 * pairing starts during play, the stove event is recorded and the clue fades in from transparent,
 * driven by m_clueTimer in Update.
 */
using UnityEngine;

public class PuzzleKitchenStove : MonoBehaviour {

	public SpriteRenderer clue;
	public GameObject steam;
	public GameObject kettle;
	public GameObject waterObject;
	public GameObject fire;
	public ColliderClick water;
	public ColliderClick stove;
	public ColliderClick stoveButton;
	public AudioSource sfxTapWater;
	public AudioSource sfxTeapotWhistle;

	/// <summary>
	/// Save keys for the three toggles; each holds 1 for on and 0 for off.
	/// </summary>
	private string event_c1a2_water_on = "event_c1a2_water_on";
	private string event_c1a2_stove_on = "event_c1a2_stove_on";
	private string event_c1a2_kettle_used = "event_c1a2_kettle_on";
	private Vector3 m_stoveButtonOn = new Vector3(0F, 0F, 0F);
	/// <summary>
	/// Z rotation of the switch: 0 degrees when lit, 60 when off.
	/// </summary>
	private Vector3 m_stoveButtonOff = new Vector3(0F, 0F, 60F);
	private Timer m_clueTimer = new Timer(7.5F);

	/* LIFECYCLE */

	private void Start()
	{
		// setup callbacks
		water.onClickCallback = new OnCallback(OnWaterClick);
		stove.onClickCallback = new OnCallback(OnStoveClick);
		stoveButton.onClickCallback = new OnCallback(OnStoveButtonClick);

		// setup puzzle
		waterObject.SetActive(Model.Instance.GetSaveInt(event_c1a2_water_on, 0) == 1);
		fire.SetActive(Model.Instance.GetSaveInt(event_c1a2_stove_on, 0) == 1);
		ButtonOn(Model.Instance.GetSaveInt(event_c1a2_stove_on, 0) == 1);
		// This key defaults to 1, so with no saved value the kettle starts on the stove.
		kettle.SetActive(Model.Instance.GetSaveInt(event_c1a2_kettle_used, 1) == 1);
		steam.SetActive(fire.activeSelf && kettle.activeSelf); // yes || no
		clue.gameObject.SetActive(steam.activeSelf);

		// play some sfx
		if(Model.Instance.IsSFXEnabled())
		{
			if(waterObject.activeSelf)
				sfxTapWater.Play();
			if(steam.activeSelf)
				sfxTeapotWhistle.Play();
		}

		// stop timer
		m_clueTimer.timer = m_clueTimer.duration;
	}

	private void ButtonOn(bool _on)
	{
		stoveButton.transform.eulerAngles = _on ? m_stoveButtonOn : m_stoveButtonOff;
	}

	private void Update()
	{
		// Idle until a click handler resets the timer; the alpha then follows the timer's Percent
		// value, fading the clue in over 7.5 seconds.
		if(!m_clueTimer.IsComplete())
		{
			m_clueTimer.Update(Time.deltaTime);
			SetAlpha(clue, m_clueTimer.Percent());
		}
	}

	private void SetAlpha(SpriteRenderer _renderer, float _alpha)
	{
		Color color = _renderer.color;
		color.a = _alpha;
		_renderer.color = color;
	}

	/* CALLBACKS */

	private void OnWaterClick()
	{
		Utils.Log("PuzzleKitchenStove - OnWaterClick");
		// Clicking the running tap with the empty kettle selected fills it. Any other click,
		// including one with the kettle while the tap is off, only toggles the tap.
		if(waterObject.activeSelf && Model.Instance.GetInventoryItemSelected() == "item_c1a2_kettle")
		{
			// fill the kettle!
			Model.Instance.UseSelectedInventoryItem();
			Model.Instance.AddInventoryItem("item_c1a2_full_kettle");
			SoundManager.Instance.PlayOneShot("audio/sfx_itempickup", 1);
		}
		else
		{
			// turn the water on/off
			waterObject.SetActive(!waterObject.activeSelf);

			// The tap sound starts only when SFX are enabled, but it is always stopped when the
			// tap turns off.
			if(waterObject.activeSelf && Model.Instance.IsSFXEnabled())
				sfxTapWater.Play();
			else if(!waterObject.activeSelf)
				sfxTapWater.Stop();

			Model.Instance.SetSaveInt(event_c1a2_water_on, (waterObject.activeSelf ? 1 : 0));
		}
	}

	private void OnStoveClick()
	{
		Utils.Log("PuzzleKitchenStove - OnStoveClick");
		// A kettle on the stove is taken back as a full kettle, and the steam, clue and whistle
		// that depend on it are switched off.
		if(kettle.activeSelf)
		{
			// remove the current kettle
			Model.Instance.AddInventoryItem("item_c1a2_full_kettle");
			Model.Instance.RemoveItemUsed("item_c1a2_full_kettle");
			SoundManager.Instance.PlayOneShot("audio/sfx_itempickup", 1);
			kettle.SetActive(false);
			steam.SetActive(false);
			clue.gameObject.SetActive(false);
			sfxTeapotWhistle.Stop();
			Model.Instance.SetSaveInt(event_c1a2_kettle_used, 0);
		}
		else if(Model.Instance.GetInventoryItemSelected() == "item_c1a2_full_kettle")
		{
			// add the kettle
			Model.Instance.UseSelectedInventoryItem();
			kettle.SetActive(true);
			SoundManager.Instance.PlayOneShot("audio/sfx_item_placed", 1);
			Model.Instance.SetSaveInt(event_c1a2_kettle_used, 1);

			// play some sounds if you're lucky!
			if(fire.activeSelf)
			{
				// Placing the kettle on a lit stove completes the pairing here; with the fire off,
				// the pairing waits for OnStoveButtonClick.
				steam.SetActive(true);
				SendSteamEvent();
				if(Model.Instance.IsSFXEnabled())
					sfxTeapotWhistle.Play();
				clue.gameObject.SetActive(true);
				SetAlpha(clue, 0F);
				m_clueTimer.Reset();
			}
		}
	}

	private void SendSteamEvent()
	{
		// The guard keeps the event from being recorded again on every later pairing.
		if(!Model.Instance.IsEventComplete(Events.EVENT_ID_C1A2_STOVE))
			Model.Instance.EventComplete(Events.EVENT_ID_C1A2_STOVE);
	}

	private void OnStoveButtonClick()
	{
		Utils.Log("PuzzleKitchenStove - OnStoveButtonClick");
		SoundManager.Instance.PlayOneShot("audio/sfx_oven_switch", 1);
		fire.SetActive(!fire.activeSelf);
		ButtonOn(fire.activeSelf);
		Model.Instance.SetSaveInt(event_c1a2_stove_on, (fire.activeSelf ? 1 : 0));
		// Without a kettle, only the fire and the switch change. With one, the steam, whistle and
		// clue follow the fire, and relighting restarts the fade from 0.
		if(kettle.activeSelf)
		{
			steam.SetActive(fire.activeSelf); // yes | no steam
			if(steam.activeSelf)
			{
				SendSteamEvent();
				if(Model.Instance.IsSFXEnabled())
					sfxTeapotWhistle.Play();
			}
			else
				sfxTeapotWhistle.Stop();
			clue.gameObject.SetActive(fire.activeSelf);
			if(clue.gameObject.activeSelf)
			{
				SetAlpha(clue, 0F);
				m_clueTimer.Reset();
			}
		}
	}
}
