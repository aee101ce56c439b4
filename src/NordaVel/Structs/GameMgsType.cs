/*
 * Message sizes: small 0, big 1 or other 2.
 */
using UnityEngine;
using NordaVel.Helpers;

namespace NordaVel.Structs
{
    public enum GameMgsType
    {
        SMALL_MSG,
        BIG_MSG,
        OTHER_MSG,
    }
}
