/*
 * Names the top-level screens the app can switch between.
 */
using UnityEngine;

public enum ScreenEnum
{
	MAIN_MENU,
	SHOP,
	TOURNAMENT,
	INAPP
}
