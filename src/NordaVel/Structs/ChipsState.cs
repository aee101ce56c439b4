/*
 * Chip states: none, needing chips or getting chips, valued 0 to 2.
 */
using UnityEngine;
using NordaVel.Helpers;

namespace NordaVel.Structs
{
    public enum ChipsState
    {
        NO_CHIPS,
        NEED_CHIPS,
        GET_CHIPS
    }
}
