// The scenario constants that ScenarioTask uses.

/// <summary>
/// ScenarioTask's state indexes; READ_TASK reads the next task slot.
/// </summary>
public enum TaskNo
{
	READ_TASK = 0,
}

/// <summary>
/// Rows of the scenario parameter table. LEFT and RIGHT give the character slot of each side;
/// each task row is the task code whose value is that task's state index (code = index + 4).
/// </summary>
public enum ParamIndex
{
	LEFT = 1,
	RIGHT = 2,

	DISPSTORY = 5,
	DISPTOBECONTINUED = 6,
	DISPTITLE = 7,
	DIRECTIONQUAKE = 8,

	ACTION = 9,
	EXPRESSION = 10,
	EMOTION = 11,
	SHOWMESSAGE = 12,

	CHAR_01POSITION = 13,
	CHAR_02POSITION = 14,
	CHAR_01INOUT = 15,
	CHAR_02INOUT = 16,
	CHAR_01EXPRESSION = 17,
	CHAR_02EXPRESSION = 18,
	CHAR_01EMOTION = 19,
	CHAR_02EMOTION = 20,
	CHAR_01ACTION = 21,
	CHAR_02ACTION = 22,
	CHAR_O1MOVE = 23,
	CHAR_O2MOVE = 24,
	TALK = 25,
	SCREENFADE = 26,
	BGCHANGE = 27,
	LEFTCHANGINGCOSTUME = 28,
	RIGHTCHANGINGCOSTUME = 29,
	CLEARMESSAGE = 30,
}
