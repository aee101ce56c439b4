/// <summary>
/// Game-wide enums: deploy mode, movement direction, element kinds where NORMAL_UNIT and CARD share
/// CHARACTER's value, game loop states, matchmaking steps, unit origins and notification ids with
/// fixed numbers.
/// </summary>
public enum DeployType
{
	IMMEDIATE,
	TRAVEL
}

public enum DirectionEnum
{
	FORWARD,
	BACKWARD
}

public enum ElementType
{
	CHARACTER,
	SPELL,
	NORMAL_UNIT = CHARACTER,
	CARD = CHARACTER
}

public enum GameState
{
	START,
	READY,
	RUNNING,
	PAUSE,
	RESULT,
	KILL
}

public enum MatchMakingState
{
	PUBLIC_TABLE,
	PRIVATE_TABLE,
	FACEBOOK_SELECTED,
	WATSAPP_SELECTED,
	FB_REQUEST_SEND,
	OPPONENT_FOUND
}

public enum PlayerOrigin
{
	GROUND,
	AIR,
	BUILDING,
	SPELL
}

public enum ENotificationID
{
	eNotifIDFreeChest = 100,
	eNotifIDCrownChest = 101,
	eNotifIDWinChestAvailable = 102,
	eNotifIDWinChestForget = 103,
	eNotifIDDailyBonus = 111
}
