using UnityEngine;

#if GOOGLE_PURCHASE_IAP
using UnityEngine.Purchasing;
#endif

namespace NordaVel.UiScripts
{
#region EVENTS
enum Event_Type
{
    LOAD_PROFILE,
}
#endregion
}
