/*
 * Slot kinds by source, with eSlotTypeFree as 0 and so the default value.
 */
using UnityEngine;
using NordaVel.Helpers;

namespace NordaVel.Structs
{
    public enum ESlotType
    {
        eSlotTypeFree,
        eSlotTypeCrown,
        eSlotTypeWinner,
        eSlotTypeInapp,
        eSlotTypeOffer,
        eSlotTypeTournament
    }
}
