/*
 * Which show or side-show button applies, with NO_BUTTON as 0 and so the default.
 */
using UnityEngine;
using NordaVel.Helpers;

namespace NordaVel.Structs {
    public enum ShowSideShowState {
        NO_BUTTON,
        SHOW_BUTTON,
        SIDESHOW_BUTTON,
        BET_SHOW_BUTTON,
    };
}
