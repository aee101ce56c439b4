/*
 * Holds one queued notification; defaults to an empty auto-hiding message.
 */
using UnityEngine;

public class NotificationStruct {

    public string msg;
    public bool isAutoHide;
    public NotificationType notifyType;
    public NotificationStruct()
    {
        msg = string.Empty;
        isAutoHide = true;
    }
}
