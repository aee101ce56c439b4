/*
 * Table betting events: initial bet, blind, chaal, show, side show and pack; NO_EVENT is 0.
 */
using UnityEngine;
using NordaVel.Helpers;

namespace NordaVel.Structs {
    public enum EVENT_TYPE {
        NO_EVENT,
        INITIAL_BET,
        PLAYED_BLIND,
        PLAYED_CHAAL,
        ASKED_FOR_SHOW,
        ASKED_FOR_SIDESHOW,
        PACK,
    };
}
