/*
 * Dialog building blocks: a serializable map from a button kind to its prefab RectTransform, so an
 * inspector list can pick one prefab per button, and enums naming the dialog, button and
 * notification kinds.
 */
using UnityEngine;

[System.Serializable]
public struct ButtonPrefabMap
{
	public DialogButtonType name;
	public RectTransform prefabRect;
}

public enum DialogButtonType
{
	OK,
	CANCEL,
	ACCEPT,
	REJECT,
	BUY_COINS,
	BUY_GEMS,
	WATCH_VIDEO,
	EXIT,
	RETRY,
	LOGIN,
	CANCEL_GREEN,
	LOGIN_AS_GUEST,
	RETRY_GOOGLELOGIN
}

public enum DialogType
{
	GENERAL,
	RATE_US,
	INVITE,
	FORCE_UPDATE,
	VIDEO_GEMS,
	GEMS_BUY,
	INAPP,
	ERROR,
	NO_INTERNET,
	NO_INTERNET_IN_GAME,
	EXIT,
	PRIVATE_EXIT,
	LOGIN_EXIT,
	SWITCH_ACCOUNT,
	EARLY_ACCESS
}

public enum NotificationType
{
	GENERAL,
	REMATCH
}
