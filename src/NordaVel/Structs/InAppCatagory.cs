/*
 * In-app purchase categories: gems, coins, character, chest, valued 0 to 3.
 */
using UnityEngine;
using NordaVel.Helpers;

namespace NordaVel.Structs
{
    public enum InAppCatagory
    {
        GEMS,
        COINS,
        CHARACTER,
        CHEST,
    }
}
