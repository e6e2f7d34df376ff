/*
 * A lazily created singleton that persists across scenes and relays GameEvent objects through one
 * UnityEvent. Entities subscribe in Awake and unsubscribe in OnDestroy. BroadcastEvent invokes
 * listeners synchronously, so a handler that broadcasts again is nested inside the outer call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class OnGameEvent : UnityEvent<GameEvent> { }

public class EventManager : MonoBehaviour
{
    private OnGameEvent m_broadcastGameEvent;
    private List<Entity> m_eventListeners;


    /*****************************************************************************
     *****                              STATICS                              *****
     *****************************************************************************/

    private static EventManager instance = null;

    // Call this function to delete the singleton EventManager instance.
    public static void DestroyManager()
    {
        // An instance must already exist here. The next Instance access builds a fresh manager
        // with no listeners.
        Destroy(instance.gameObject);
        instance = null;
    }

    private EventManager()
    {
    }

    private void Load()
    {
        // The UnityEvent is created here rather than in a constructor, so Instance must call Load
        // before any AddListener.
        m_broadcastGameEvent = new OnGameEvent();
    }

    public void AddListener(UnityAction<GameEvent> _listener)
    {
        m_broadcastGameEvent.AddListener(_listener);
    }

    public void RemoveListener(UnityAction<GameEvent> _listener)
    {
        m_broadcastGameEvent.RemoveListener(_listener);   
    }

    public void BroadcastEvent(GameEvent _event)
    {
        m_broadcastGameEvent.Invoke(_event);
    }

    // Property: Public GameObject instance accessor
    public static EventManager Instance
    {
        get
        {
            if (instance == null)
            {
                // The manager lives on its own new GameObject, and DontDestroyOnLoad keeps its
                // subscriptions across scene loads.
                instance = new GameObject().AddComponent<EventManager>();
                instance.gameObject.name = "EventManager";
                instance.Load();

                // Make instance persistent.
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }
}
