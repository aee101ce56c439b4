/*
 * Tournament states 0 to 3; WAITING_FOR_SERVER aliases CLOSED, so both are 0 and
 * indistinguishable.
 */
using UnityEngine;
using NordaVel.Helpers;

namespace NordaVel.Structs
{
    public enum TournamentStateEnum
    {
        CLOSED,
        OPEN,
        IN_PROGRESS,
        TO_BE_CLAIM,
        WAITING_FOR_SERVER = CLOSED
    }
}
