/*
 * Until requiredEvent is complete, a click opens the puzzle scene; after that, clicks toggle the
 * door open and shut with a sound and show or hide its contents.
 */
using UnityEngine;

public class PuzzleShedLockDoor : MonoBehaviour
{
	public string requiredEvent = string.Empty;
	public string puzzleScene = string.Empty;
	public Item[] contents;
	private SpriteRenderer m_renderer;
	private bool m_unlocked;
	private bool m_open;

	private void Start()
	{
		// Read only once here, so the door stays locked while this scene is loaded, even if the
		// event completes meanwhile.
		m_unlocked = Model.Instance.IsEventComplete(requiredEvent);
		m_renderer = GetComponent<SpriteRenderer>();
		GetComponent<ColliderClick>().onClickCallback += new OnCallback(OnClick);
		SetOpen(false);
	}

	private void OnClick()
	{
		if(!m_unlocked)
			Level.Instance.TransitionToScene(puzzleScene, Transition.TransitionType.TRANSITION_NOTHING, Vector2.zero, false);
		else
		{
			SoundManager.Instance.PlayOneShot(!m_open ? "audio/sfx_gun_door_open" : "audio/sfx_gun_door_close", 1);
			SetOpen(!m_open);
		}
	}

	private void SetOpen(bool _open)
	{
		m_open = _open;
		m_renderer.enabled = m_open;

		// show contents
		if(m_open)
		{
			foreach(Item item in contents)
			{
				// Only items that are still obtainable are shown, so contents already collected
				// stay hidden.
				if(Model.Instance.IsItemObtainable(item.identifier))
					item.gameObject.SetActive(true);
			}
		}
		else
		{
			foreach(Item item in contents)
				item.gameObject.SetActive(false);
		}
	}
}
