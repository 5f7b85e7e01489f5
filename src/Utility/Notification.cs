/*
 * Notification kinds, plus a delegate that passes one notification with an untyped payload.
 */
using UnityEngine;

namespace Brimerel.Utility
{
    public enum Notification
    {
        Test,
        LeaveLobby
    }

    public delegate void NotificationDelegate(Notification notification, object payload);
}
