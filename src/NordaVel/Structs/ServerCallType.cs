/*
 * Server call kinds such as fetch, load, save, chat, control and ping; None is 0, the default.
 */
using UnityEngine;
using NordaVel.Helpers;

namespace NordaVel.Structs
{
    public enum ServerCallType
    {
        None,
        Fetch,
        FirstLoad,
        SaveCall,
        AttackSaveCall,
        LoadCall,
        Chat,
        Control,
        OnlinePing,
        Extra
    }
}
