/*
 * Pairs a list of conditions, all of which must hold, with the actions run when they do.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameBehavior
{
	public List<GameCondition> conditions;
	public List<GameAction> actions;
	
	public GameBehavior()
	{
		conditions = new List<GameCondition>();
		actions = new List<GameAction>();
	}
}
