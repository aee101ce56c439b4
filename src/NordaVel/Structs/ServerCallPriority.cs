/*
 * Server call priority: Normal, 0 and so the default, or High.
 */
using UnityEngine;
using NordaVel.Helpers;

namespace NordaVel.Structs
{
    public enum ServerCallPriority
    {
        Normal,
        High
    }
}
