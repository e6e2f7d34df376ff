/*
 * Plain data holders for items, dialogue, entities and acts. Only EntityData is a class with
 * behavior.
 */
using UnityEngine;
using System.Collections.Generic;

public struct ItemData {
	public string identifier;
	public string name;

	public string iconsheet;
	public string icon;

	public ItemData( string _identifier, string _name, string _iconsheet, string _icon)
	{
		identifier = _identifier;
		name = _name;

		iconsheet = _iconsheet;
		icon = _icon;
	}
}

public struct DialogueData {
	public string identifier;
	public string objectName;
	public string name;
	public string item;
	public Color speechColor;

	public List<string> speech;

	public DialogueData( string _identifier, string _objectName, string _name, Color _speechColor)
	{
		identifier = _identifier;
		objectName = _objectName;
		name = _name;
		// Struct constructors must assign every field, so item starts empty and speech gets a new
		// empty list.
		item = string.Empty;
		speechColor = _speechColor;

		speech = new List<string>();
	}

}

public class EntityData {
	public string identifier;
	public List<EntityState> states;
	/// <summary>
	/// An index into states. It starts at 0 even when states is empty.
	/// </summary>
	public int currentState;
	public bool savesState;

	public EntityData(  string _identifier, bool _savesState )
	{
		identifier = _identifier;
		states = new List<EntityState>();
		currentState = 0;
		savesState = _savesState;
	}

	/// <summary>
	/// Sets currentState to the index of the first state with a matching uniqueIdentifier. If none
	/// matches, it logs and leaves currentState unchanged.
	/// </summary>
	public void SetStateWithIdentifier( string _uniqueIdentifier )
	{
		for(int i = 0; i < states.Count; ++i)
		{
			EntityState state = states[i];

			if(state.uniqueIdentifier == _uniqueIdentifier)
			{
				currentState = i;
				return;
			}	
		}
		
		Utils.Log("Unable to find entity state: " + _uniqueIdentifier);
	}
}

public struct ActData {
	public string name;
	public string time;
	public string startingScene;
	public string introCinematic;

	public ActData(string _name, string _time, string _scene, string _intro)
	{
		name = _name;
		time = _time;
		startingScene = _scene;
		introCinematic = _intro;
	}
}
