/*
 * GameEvent serves both as a broadcast message and as a listener definition inside a state.
 * eventType and entity identify the event, and behaviors holds the responses of a definition.
 * Broadcasts built in Entity leave behaviors empty.
 */
using System;
using System.Collections.Generic;

public class GameEvent
{
	public enum GameEventType
	{
		INVALID_GAME_EVENT = -1,
		EVENT_CLICK,
		EVENT_HOVER,
		EVENT_OUT,
		EVENT_COUNT_CHANGED,
		EVENT_DISABLE_ENTITY,
		EVENT_ENABLE_ENTITY,
		EVENT_EVENT_COMPLETE,
		EVENT_ITEM_PICKED,
		EVENT_ITEM_SELECTED,
		EVENT_ITEM_USED,
		EVENT_CLOSE_ENTITY,
		EVENT_SPEECH_COMPLETE,
	}
	public GameEventType eventType;

	public List<GameBehavior> behaviors;
	/// <summary>
	/// In a broadcast this names the source, such as the clicked entity or the item. In a
	/// definition, an empty value matches any source.
	/// </summary>
	public string entity = string.Empty;

	public GameEvent(string _eventType, string _entity)
	{
		Init(GetTypeFromString(_eventType), _entity);
	}
	
	public GameEvent(GameEventType _eventType, string _entity)
	{
		Init(_eventType, _entity);
	}

	private void Init(GameEventType _eventType, string _entity)
	{
		eventType = _eventType;
		entity = _entity;
		
		// Both constructors go through here, so behaviors is never null.
		behaviors = new List<GameBehavior>();
	}
	
	public static GameEventType GetTypeFromString(string _eventType)
	{
		return (GameEventType) Enum.Parse(typeof(GameEventType), _eventType);
	}
}
