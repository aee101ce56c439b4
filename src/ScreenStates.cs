/*
 * Enumerates the screen states for the menu panels.
 */
using UnityEngine;

public enum ScreenStates
{
	CARD_SHOP,
	DECK_SCREEN,
	MAIN_CENTER_SCREEN,
	CLAN_SCREEEN,
	TOURNAMENT_SCREEN,
	GEMS_SHOP_SCREEN,
	SPELL_DECK_SCREEN
}
