/*
 * Describes one test in a behavior: a type parsed by enum name, a key string, and an integer that
 * only CONDITION_COUNT_MET compares against.
 */
using System;

public class GameCondition
{
	public enum GameConditionType
	{
		INVALID_CONDITION_TYPE = -1,
		CONDITION_ITEM,
		CONDITION_HAS_ITEM,
		CONDITION_ITEM_MISSING,
		CONDITION_ITEM_AVAILABLE,
		CONDITION_ITEM_NOT_AVAILABLE,
		CONDITION_ITEM_USED,
		CONDITION_COUNT_MET,
		CONDITION_EVENT_INCOMPLETE,
		CONDITION_EVENT_COMPLETE,
		CONDITION_NOT_ITEM,
		CONDITION_NO_SPEECH,
		CONDITION_NOT_PLAYING_THOUGHT,
	}

	public GameConditionType conditionType = GameConditionType.INVALID_CONDITION_TYPE;
	
	public string extraData = string.Empty;
	public int countValue;

	/// <summary>
	/// The defaults let a condition be built from its type name alone. A count condition without a
	/// value therefore tests for a count of 0.
	/// </summary>
	public GameCondition(string _conditionType, string _extraData = "", int _countValue = 0)
	{
		conditionType = GetTypeFromString(_conditionType);
		extraData = _extraData;
		countValue = _countValue;
	}
	
	public static GameConditionType GetTypeFromString(string _conditionType)
	{
		// Enum.Parse throws on a name that is not in GameConditionType.
		return (GameConditionType) Enum.Parse(typeof(GameConditionType), _conditionType);
	}
}
