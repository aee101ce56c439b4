/*
 * Spell range shapes and spell kinds with explicit codes; CHARACTER shares NONE's value 0.
 */
using UnityEngine;
using NordaVel.Structs;

public enum SpellRange
{
	LANE,
	CIRCULAR
};


public enum SpellType
{
	NONE = 0,
	POISON = 15,
	LANE_BOMB = 14,
	SPEED_UP = 13,
	SHIELD = 16,
	CARPET_BOMB = 17,
	HEALTH2X = 18,
	FREEZE = 19,
	WIND = 34,
	MIRROR = 31,
	CHARACTER = NONE,
}
