/*
 * Chest kinds valued 0 to 8, from eChestTypeNone through the listed tiers to eChestTypeOffer; None
 * is the default.
 */
using UnityEngine;
using NordaVel.Helpers;

namespace NordaVel.Structs
{
    public enum EChestType 
    {
        eChestTypeNone,
        eChestTypeWooden,
        eChestTypeCrown,
        eChestTypeSilver,
        eChestTypeGold,
        eChestTypeMagical,
        eChestTypeSuperMagical,
        eChestTypeLegendary,
        eChestTypeOffer
    }
}
