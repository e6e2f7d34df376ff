using System;
using System.Collections.Generic;
using UnityEngine;

// The steps a scene teaches, in order: while one is on, only its action is allowed
public class Tutorial : MonoBehaviour
{
	[Serializable]
	public class Step
	{
		// an entity id, an item id, an inventory button's name, "inventory_expand", "hint_button" or "settings_button"
		public string action = string.Empty;
		// the Events.EVENT_ID_TUTORIAL_* completed when the step ends, if any
		public string eventIdentifier = string.Empty;
	}

	public List<Step> steps;

	private int m_stepIndex;

	private static Tutorial instance = null;

	// true while the scene's tutorial has steps left; a destroyed tutorial is gone with its scene
	public static bool isActive
	{
		// False when there is no tutorial or every step is done.
		get { return instance != null && instance.m_stepIndex < instance.steps.Count; }
	}

	public static bool IsActionAllowed(string _action)
	{
		// While a step is on, only its action is allowed. Otherwise everything is allowed.
		return !isActive || instance.steps[instance.m_stepIndex].action == _action;
	}

	private void Awake()
	{
		// The last tutorial to wake wins. OnDestroy clears the instance only if it is still this
		// one.
		instance = this;

		// steps done earlier in this act are not taught again
		while (m_stepIndex < steps.Count && steps[m_stepIndex].eventIdentifier.Length > 0 && Model.Instance.IsEventComplete(steps[m_stepIndex].eventIdentifier))
		{
			// Skipping stops at the first step with no event identifier or one not yet complete.
			// Steps after it are taught even if complete.
			m_stepIndex++;
		}

		EventManager.Instance.AddListener(OnGameEvent);
	}

	private void OnDestroy()
	{
		EventManager.Instance.RemoveListener(OnGameEvent);

		if (instance == this)
		{
			instance = null;
		}
	}

	public void OnGameEvent(GameEvent _event)
	{
		// Older tutorials still listening ignore events.
		if (instance != this || !isActive || !IsStepAction(steps[m_stepIndex].action, _event))
		{
			return;
		}

		// The index moves on before the broadcast, so a listener reacting to it sees the next
		// step.
		Step step = steps[m_stepIndex++];
		Utils.Log("Tutorial - step complete - " + step.action);

		if (step.eventIdentifier.Length > 0)
		{
			// Model is updated before the broadcast, so listeners see the event as complete.
			Model.Instance.EventComplete(step.eventIdentifier);
			EventManager.Instance.BroadcastEvent(new GameEvent(GameEvent.GameEventType.EVENT_EVENT_COMPLETE, step.eventIdentifier));
		}
	}

	private bool IsStepAction(string _action, GameEvent _event)
	{
		switch (_event.eventType)
		{
			case GameEvent.GameEventType.EVENT_CLICK:
			case GameEvent.GameEventType.EVENT_ITEM_PICKED:
			case GameEvent.GameEventType.EVENT_ITEM_USED:
			{
				return _event.entity == _action;
			}
			case GameEvent.GameEventType.EVENT_ITEM_SELECTED:
			{
				// selected through the inventory button that the step names
				foreach (InventoryItemButton button in Level.Instance.m_inventory.m_inventoryButtons)
				{
					if (button.name == _action && button.GetItemIdentifier() == _event.entity)
					{
						return true;
					}
				}
				// If no inventory button matches, the step's action is compared with the item id
				// directly.
				return _event.entity == _action;
			}
			default:
				return false;
		}
	}
}
