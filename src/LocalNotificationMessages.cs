/*
 * Fixed text for local notifications about chests and rewards, held as compile-time constants so
 * callers can use them without an instance.
 */
using UnityEngine;

public class LocalNotificationMessages
{
    public const string MSG_FREE_CHEST_AVAILABLE = "Free treasure chest is waiting for you!";
    public const string MSG_CROWN_CHEST_AVAILABLE = "Crown chest available to win";
    public const string MSG_WIN_CHEST_AVAILABLE = "Chest is unlocked!";
    public const string MSG_FORGET_TO_UNLOCK_CHEST = "Oops! You forgot to unlock a chest!";
    public const string LUDO_LIVE_REWARD_MESSAGE = "Play Teen Patti Battle! and get rewarded Coins & Gems!";
}
