/*
 * Chest states valued 0 to 3: empty, unlocking, open, locked.
 */
using UnityEngine;
using NordaVel.Helpers;

namespace NordaVel.Structs
{
    public enum EChestState
    {
        eChestStateEmpty,
        eChestStateUnlocking,
        eChestStateOpen,
        eChestStateLocked

    }
}
