/*
 * Holds one state of an entity: whether it accepts mouse input, behaviors tried once on entry, and
 * the event definitions it reacts to.
 */
using System.Collections.Generic;

public class EntityState
{
	public string uniqueIdentifier = string.Empty;
	public bool mouseEnabled;

	public List<GameBehavior> startActions;
	public List<GameEvent> events;

	public EntityState(string _uniqueIdentifier, bool _mouseEnabled)
	{
		uniqueIdentifier = _uniqueIdentifier;
		mouseEnabled = _mouseEnabled;
		
		// actions
		startActions = new List<GameBehavior>();
		events = new List<GameEvent>();
	}
}
