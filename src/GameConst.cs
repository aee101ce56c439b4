/*
 * Shared game constants: the lane count, distances in the same integer z units as character
 * positions, limits, and string keys for table states, server unit states, a PlayerPrefs entry and
 * GameObject tags.
 */
using UnityEngine;

public class GameConst {

    public static readonly int lane_count = 3;
    public static readonly int FIGHT_DISTANCE = 1000;
    public static readonly int INT_MAX = 99999999;
    /// <summary>
    /// Character.MovePlayer compares the absolute z travel from initialPos against this value;
    /// reaching it ends the unit's run and adds score.
    /// </summary>
    public static readonly int TOTAL_LANE_DIST = 9379;
    public static readonly int LOG_LINE_TO_SEND = 50;
    public static readonly int TOTAL_CHARACTERS_ALLOWED = 17;

    public static readonly string table_state_game_started = "game_started";
    public static readonly string table_state_game_tutorial = "tutorail";
    public static readonly string showTutorialPlayerPref = "showtutorial";

    public static readonly string serverStateFighting = "fighting";
    public static readonly string serverStateMoving = "moving";
    public static readonly string serverStateBlocked = "blocked";
    public static readonly string serverStateDeath = "death";

    public static readonly string powerUpAnimTag = "powerup";
    public static readonly string myTroopsTag = "myarmy";
    public static readonly string opponentTroopsTag = "opponentarmy";
    public static readonly string invisibleTag = "invisible";
    public static readonly string buildingTag = "building";

    

}
