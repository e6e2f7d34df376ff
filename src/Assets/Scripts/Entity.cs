/*
 * Entity drives one scene object from data held by Model. Awake loads its data and saved state,
 * runs that state's start behaviors and subscribes to the global EventManager. A completed press
 * on the object is broadcast as EVENT_CLICK, and the broadcast comes back to every subscribed
 * Entity through OnGameEvent. There the current state's event definitions pick behaviors, whose
 * conditions query Model and Level and whose actions change animation, inventory, counts,
 * visibility, scene or state. Actions that broadcast events re-enter OnGameEvent synchronously
 * before the next action runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Entity : MonoBehaviour
{
	// public
	public string uniqueIdentifier = string.Empty;
	
	// private
	private EntityData m_entityData = null;
	/// <summary>
	/// One of m_entityData.states. It is read by every mouse callback and by event dispatch, so a
	/// state change immediately alters what clicks and events do.
	/// </summary>
	private EntityState m_currentState = null;
	private Animator m_animator = null;
	private SpriteRenderer m_spriteRenderer = null;
	private BoxCollider2D m_collider = null;

	/// <summary>
	/// Set only by a press that begins on this collider while the mouse is enabled. It is cleared
	/// on exit or release, so a click needs a press and a release without leaving the collider.
	/// </summary>
	private bool m_isPressed = false;
	
	private void Awake()
	{
		m_animator = GetComponent<Animator>();
		m_spriteRenderer = GetComponent<SpriteRenderer>();
		m_collider = GetComponent<BoxCollider2D>();
		
		// Awake relies on uniqueIdentifier being set beforehand. The identifier keys the data
		// lookup and the saved state index, and that index overwrites the data's currentState
		// before the state is entered with start actions enabled.
		m_entityData = Model.Instance.GetEntityData(uniqueIdentifier);

		// get state index
		m_entityData.currentState = Model.Instance.GetEntityState(uniqueIdentifier);
		
		// get state data
		ChangeState(m_entityData.states[m_entityData.currentState], true);
		
		// Subscription happens after the start actions have run, so any event those actions
		// broadcast does not reach this entity itself.
		EventManager.Instance.AddListener(OnGameEvent);
	}

	private void OnDestroy()
	{
		Utils.Log("Entity - OnDestroy - " + uniqueIdentifier);
		
		// A delegate built from the same method on the same instance compares equal, so this
		// removes the registration made in Awake.
		EventManager.Instance.RemoveListener(OnGameEvent);
	}

	/// <summary>
	/// Only the initial entry runs start actions. Later changes made by ACTION_CHANGE_STATE just
	/// swap the state reference.
	/// </summary>
	private void ChangeState(EntityState _state, bool _firstState = false)
	{
		m_currentState = _state;
		
		if (_firstState)
		{
			Utils.Log("Applying start actions for: " + uniqueIdentifier);
			// trigger start actions
			for (int i = 0; i < m_currentState.startActions.Count; i++)
			{
				// Start behaviors are tried in order and act as alternatives: if the first fails
				// its conditions and the second passes, only the second's actions run.
				if (HandleBehavior(m_currentState.startActions[i]))
				{
					break;
				}
			}
		}
	}

	private void Update()
	{
	}

	private void OnMouseDown()
	{
		Utils.Log("Entity - OnMouseDown - " + m_currentState.mouseEnabled + " - " + uniqueIdentifier);
		// A press made while the state ignores the mouse is not recorded, so its release can never
		// produce a click.
		if (!m_currentState.mouseEnabled)
		{
			return;
		}

		m_isPressed = true;
	}

	private void OnMouseExit()
	{
		if (!m_currentState.mouseEnabled)
		{
			return;
		}

		// Leaving the collider cancels a pending click, so pressing, dragging off and releasing
		// does nothing.
		m_isPressed = false;
	}

	private void OnMouseUp()
	{
		// The flag is captured and cleared before any early return, so a press that was filtered
		// out cannot carry over to a later release.
		bool clicked = m_isPressed;

		m_isPressed = false;

		// Releasing at the end of a camera scroll drag is not treated as a click.
		if (ScrollingCamera.isScrolling)
		{
			return;
		}

		if (!m_currentState.mouseEnabled)
		{
			return;
		}

		if (Utils.IsPointerOverUIObject())
		{
			return;
		}

		// The tutorial can restrict which entity identifiers respond, and blocked clicks are
		// dropped here.
		if (!Tutorial.IsActionAllowed(uniqueIdentifier))
		{
			return;
		}
		
		Utils.Log("Entity - OnMouseUp - " + uniqueIdentifier);
		if (clicked)
		{
			// The click is not handled locally. Every subscribed entity receives it, and their
			// event definitions filter on this identifier.
			EventManager.Instance.BroadcastEvent(new GameEvent(GameEvent.GameEventType.EVENT_CLICK, uniqueIdentifier));
		}
	}
	
	// Called via Animation component
	private void OnAnimationComplete(string _animation)
	{
		Utils.Log("Entity - OnAnimationCompelte - " + _animation);
	}
	
	/// <summary>
	/// EVENTS
	/// </summary>
	public void OnGameEvent(GameEvent _event)
	{
		// Definitions are scanned in list order and must match the event type. If none of a
		// matching definition's behaviors pass, the next matching definition is tried. Example: a
		// CLICK definition with behavior A, which needs an item, and behavior B, which has no
		// conditions: without the item A fails and B runs.
		for (int i = 0; i < m_currentState.events.Count; i++)
		{
			GameEvent gameEvent = m_currentState.events[i];
			if (gameEvent.eventType != _event.eventType)
			{
				continue;
			}
			
			// An empty entity on a definition matches any source. Otherwise it must equal the
			// broadcast's entity string, such as the clicked identifier or the used item.
			if (!string.IsNullOrEmpty(gameEvent.entity) && gameEvent.entity != _event.entity) // completely optional
			{
				continue;
			}

			bool handledBehavior = false;
			// run business logic tests
			for (int j = 0; j < gameEvent.behaviors.Count; j++)
			{
				if (HandleBehavior(gameEvent.behaviors[j]))
				{
					handledBehavior = true;
					break;
				}
			}

			// The loop ends right after a passing behavior, so if that behavior's actions changed
			// state, this call does not continue over the new state's events.
			if (handledBehavior) // stop at first behavior that handles the event
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns true if the event passes all conditions
	/// </summary>
	private bool HandleBehavior(GameBehavior _behavior)
	{
		// test all conditions
		bool conditionsMet = true;
		// Every condition is evaluated even after one fails, so all of them are logged. An empty
		// condition list counts as met.
		for (int i = 0; i < _behavior.conditions.Count; i++)
		{
			if (!IsConditionMet(_behavior.conditions[i]))
			{
				conditionsMet = false;
			}
		}
		
		// run all actions
		if (conditionsMet)
		{
			Utils.Log("Conditions Met!");
			// Actions run in list order, and any event an action broadcasts is fully handled
			// before the next action starts.
			for (int i = 0; i < _behavior.actions.Count; i++)
			{
				HandleAction(_behavior.actions[i]);
			}
			return true;
		}
		
		Utils.Log("Conditions Not Met!");
		
		return false;
	}

	private bool IsConditionMet(GameCondition _condition)
	{
		Utils.Log("Entity - IsConditionMet - " + _condition.conditionType);
		// extraData is the item, event or count key that the case tests.
		switch (_condition.conditionType)
		{
			case GameCondition.GameConditionType.CONDITION_ITEM:
			{
				return Model.Instance.GetInventoryItemSelected() == _condition.extraData;
			}
			case GameCondition.GameConditionType.CONDITION_HAS_ITEM:
			{
				return Model.Instance.IsItemInInventory(_condition.extraData);
			}
			case GameCondition.GameConditionType.CONDITION_ITEM_MISSING:
			{
				return !Model.Instance.IsItemInInventory(_condition.extraData);
			}
			case GameCondition.GameConditionType.CONDITION_ITEM_AVAILABLE:
			{
				return Model.Instance.IsItemObtainable(_condition.extraData);
			}
			case GameCondition.GameConditionType.CONDITION_ITEM_NOT_AVAILABLE:
			{
				return !Model.Instance.IsItemObtainable(_condition.extraData);
			}
			case GameCondition.GameConditionType.CONDITION_ITEM_USED:
			{
				return Model.Instance.IsItemUsed(_condition.extraData) ;
			}
			case GameCondition.GameConditionType.CONDITION_COUNT_MET:
			{
				// Exact equality: a count of 3 with countValue 2 fails, so the test passes only at
				// the target value.
				return Model.Instance.GetCount(_condition.extraData) == _condition.countValue;
			}
			case GameCondition.GameConditionType.CONDITION_EVENT_INCOMPLETE:
			{
				return !Model.Instance.IsEventComplete(_condition.extraData);
			}
			case GameCondition.GameConditionType.CONDITION_EVENT_COMPLETE:
			{
				return Model.Instance.IsEventComplete(_condition.extraData);
			}
			case GameCondition.GameConditionType.CONDITION_NOT_ITEM:
			{
				return Model.Instance.GetInventoryItemSelected() != _condition.extraData;
			}
			case GameCondition.GameConditionType.CONDITION_NO_SPEECH:
			{
				// This type imposes no restriction and always passes.
				return true;
			}
			case GameCondition.GameConditionType.CONDITION_NOT_PLAYING_THOUGHT:
			{
				return !Level.Instance.IsPlayingThought(_condition.extraData);
			}
			// INVALID_CONDITION_TYPE and any unlisted type fall through to false, so a behavior
			// containing one never passes.
			default:
				break;
		}
		
		return false;
	}

	private void HandleAction(GameAction _action)
	{
		Utils.Log("Entity - HandleAction - " + _action.actionType);
		switch (_action.actionType)
		{
			case GameAction.GameActionType.ACTION_ANIMATION:
			{
				// For the animation cases extraData is the Animator trigger or bool parameter
				// name.
				m_animator.SetTrigger(_action.extraData);
				break;
			}
			case GameAction.GameActionType.ACTION_ANIMATION_BOOL_TRUE:
			{
				m_animator.SetBool(_action.extraData, true);
				break;
			}
			case GameAction.GameActionType.ACTION_ANIMATION_BOOL_FALSE:
			{
				m_animator.SetBool(_action.extraData, false);
				break;
			}
			case GameAction.GameActionType.ACTION_PICK_ITEM:
			{
				SoundManager.Instance.PlayOneShot("audio/sfx_itempickup");
				
				Model.Instance.AddInventoryItem(_action.extraData);
				break;
			}
			case GameAction.GameActionType.ACTION_CONSUME_ITEM:
			{
				// The selected item is read before consuming it, so the broadcast carries the item
				// that was selected when the action ran.
				string itemUsed = Model.Instance.GetInventoryItemSelected();
				Model.Instance.UseSelectedInventoryItem();
				
				EventManager.Instance.BroadcastEvent(new GameEvent(GameEvent.GameEventType.EVENT_ITEM_USED, itemUsed));
				break;
			}
			case GameAction.GameActionType.ACTION_CHANGE_SCENE:
			{
				// The zoom transition is centred on this entity's world position.
				Level.Instance.TransitionToScene(_action.extraData, Transition.TransitionType.TRANSITION_ZOOM, transform.position);
				break;
			}
			case GameAction.GameActionType.ACTION_REMOVE_ENTITY:
			{
				// Deactivation does not call OnDestroy, so the listener stays registered. Later
				// actions in the same behavior still run.
				gameObject.SetActive(false);
				
				break;
			}
			case GameAction.GameActionType.ACTION_CHANGE_STATE:
			{
				// The state index is updated from the state identifier, then the new state is
				// entered without start actions. It persists in Model only when savesState is set,
				// and that saved value is what Awake reads back.
				m_entityData.SetStateWithIdentifier(_action.extraData);
				ChangeState(m_entityData.states[m_entityData.currentState]);

				if (m_entityData.savesState)
				{
					Model.Instance.SetEntityState(uniqueIdentifier, m_entityData.currentState);
				}
				break;
			}
			case GameAction.GameActionType.ACTION_INCREASE_COUNT:
			{
				// The count key is broadcast after the increment, so CONDITION_COUNT_MET checks
				// triggered by it see the new value.
				Model.Instance.IncreaseCountData(_action.extraData);
				EventManager.Instance.BroadcastEvent(new GameEvent(GameEvent.GameEventType.EVENT_COUNT_CHANGED, _action.extraData));
				break;
			}
			case GameAction.GameActionType.ACTION_HIDE:
			{
				// hide self and children
				if (m_spriteRenderer != null)
				{
					m_spriteRenderer.enabled = false;
				}
				
				// GetComponentsInChildren also returns components on this GameObject and skips
				// inactive children. HIDE and SHOW leave colliders alone, so a hidden entity still
				// receives clicks.
				SpriteRenderer[] children = GetComponentsInChildren<SpriteRenderer>();
				foreach (SpriteRenderer child in children)
				{
					child.enabled = false;
				}
				break;
			}
			case GameAction.GameActionType.ACTION_SHOW:
			{
				// show self and children
				if (m_spriteRenderer != null)
				{
					m_spriteRenderer.enabled = true;
				}
				
				SpriteRenderer[] children = GetComponentsInChildren<SpriteRenderer>();
				
				foreach (SpriteRenderer child in children)
				{
					child.enabled = true;
				}
				break;
			}
			// Unlike HIDE, this case also turns off child ColliderClick components and the own
			// BoxCollider2D, so the entity stops taking mouse input. ENABLE_ENTITY reverses each
			// step.
			case GameAction.GameActionType.ACTION_DISABLE_ENTITY:
			{
				SpriteRenderer[] children = GetComponentsInChildren<SpriteRenderer>();
				foreach (SpriteRenderer child in children)
				{
					child.enabled = false;
				}
				
				ColliderClick[] colliderClick = GetComponentsInChildren<ColliderClick>();
				foreach (ColliderClick click in colliderClick)
				{
					click.enabled = false;
				}
				
				// hide self
				if (m_spriteRenderer != null)
				{
					m_spriteRenderer.enabled = false;
				}
				
				// disable collider
				if (m_collider != null)
				{
					m_collider.enabled = false;
				}
				break;
			}
			case GameAction.GameActionType.ACTION_ENABLE_ENTITY:
			{
				SpriteRenderer[] children = GetComponentsInChildren<SpriteRenderer>();
				foreach (SpriteRenderer child in children)
				{
					child.enabled = true;
				}
				
				ColliderClick[] colliderClick = GetComponentsInChildren<ColliderClick>();
				foreach (ColliderClick click in colliderClick)
				{
					click.enabled = true;	
				}
				
				// show self
				if (m_spriteRenderer != null)
				{
					m_spriteRenderer.enabled = true;	
				}
				
				// enable collider
				if (m_collider != null)
				{
					m_collider.enabled = true;	
				}
				break;
			}
			case GameAction.GameActionType.ACTION_EVENT_COMPLETE:
			{
				// The event is marked complete before it is broadcast, so listeners testing
				// CONDITION_EVENT_COMPLETE see it as done.
				Model.Instance.EventComplete(_action.extraData);
				
				EventManager.Instance.BroadcastEvent(new GameEvent(GameEvent.GameEventType.EVENT_EVENT_COMPLETE, _action.extraData));
				break;
			}
			case GameAction.GameActionType.ACTION_PLAY_THOUGHT:
			{
				Level.Instance.PlayThoughtSpeech(_action.extraData);
				break;
			}
			case GameAction.GameActionType.ACTION_PLAY_SPEECH:
			{
				Level.Instance.PlayDialogSpeech(_action.extraData);
				break;
			}
			case GameAction.GameActionType.ACTION_PLAY_CINEMATIC:
			{
				break;
			}
			case GameAction.GameActionType.ACTION_PREFAB:
			{
				// The prefab is loaded from Resources under prefabs/ plus extraData and is placed
				// at the world origin, not at this entity.
				GameObject go = Instantiate(Resources.Load<GameObject>("prefabs/" + _action.extraData));
				go.transform.position = Vector3.zero;
				break;
			}
			case GameAction.GameActionType.ACTION_PLAY_SFX:
			{
				SoundManager.Instance.PlayOneShot(_action.extraData);
				break;
			}
			// Types with no case here, such as ACTION_DECREASE_COUNT or ACTION_CLOSE, are ignored
			// without effect.
			default:
			{
				break;
			}
		}
	}
}
