/*
 * Serializable stat record for one unit or spell card, holding combat values, spawn cost, spell
 * settings and display assets. The parameterless constructor only sets characterName to empty. The
 * other constructor fills combat stats, spawn cost, score and the optional sprite and prefab, and
 * leaves characterName null. Under both constructors, combination starts as an empty list through
 * its field initializer.
 */
using System.Collections.Generic;
using UnityEngine;
using NordaVel.Helpers;

[System.Serializable]
public class playerInfo
{
    public SpellType spellType;
    public int health;
    public int attackCapacity;
    public float attackSpeed;
    public int speed;
    public int PowerTakenToSpawn;
    public int scoreAdded;
    public Sprite playerSprite;
    public GameObject playerPrefab;
    public PlayerOrigin playerOrigin;
    public int elementId;
    public ElementType elementType;
    public List<PlayerOrigin> playerTarget;
    public int duration;
    public int spellFactor;

    public string characterName;
    public int charLevel;
    public int Range;
    public HandType handTypeAllowed;
    public int minnionId;
    public int minnionCount;

    public List<int[]> combination = new List<int[]>();

    public playerInfo()
    {
        characterName = string.Empty;
    }

    public playerInfo(int health_, int attackCapacity_, float attackSpeed_, int speed_, int PowerTakenToSpawn_, int scoreAdded_, Sprite playersprite_ = null, GameObject playerPrefab_ = null)
    {
        playerSprite = playersprite_;

        health = health_;
        attackCapacity = attackCapacity_;
        attackSpeed = attackSpeed_;
        speed = speed_;
        PowerTakenToSpawn = PowerTakenToSpawn_;
        playerPrefab = playerPrefab_;
        scoreAdded = scoreAdded_;
    }
}
