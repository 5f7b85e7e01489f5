/*
 * Keeps a registry that maps each Notification to the delegates registered for it and calls them
 * on Notify with an optional payload. All access goes through one lock object. Register accepts
 * the same delegate more than once, and that delegate is then invoked once per registration.
 * Unregister removes one registration and drops the key when its list becomes empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Brimerel;
using Brimerel.Enumerations;


namespace Brimerel.Utility
{
public class NotificationManager
{
    private object storageLock;
    private Dictionary<Notification, List<NotificationDelegate>> storage;

    public NotificationManager()
    {
        this.storageLock = new object();
        this.storage = new Dictionary<Notification, List<NotificationDelegate>>();
    }

    public void Register(Notification notification, NotificationDelegate notificationDelegate)
    {
        lock (storageLock)
        {
            if (!storage.ContainsKey(notification)) storage.Add(notification, new List<NotificationDelegate>());
            storage[notification].Add(notificationDelegate);
        }
    }

    public bool Unregister(Notification notification, NotificationDelegate notificationDelegate)
    {
        lock (storageLock)
        {
            // Unregister returns true on success and throws otherwise.
            if (!storage.ContainsKey(notification) || !storage[notification].Contains(notificationDelegate))
            {
                var message = "There is no notification \"" + notification.ToString() + "\" or your delegate isn't registered";
                throw new System.Exception(message);
            }
            else
            {
                storage[notification].Remove(notificationDelegate);
                if (storage[notification].Count == 0) storage.Remove(notification);
                return true;
            }
        }
    }

    // Notify without actual payload object
    public void Notify(Notification notification)
    {
        this.Notify(notification, null);
    }

    // Notify and hand over payload object
    public void Notify(Notification notification, object payload)
    {
        lock (storageLock)
        {
            if (storage.ContainsKey(notification))
            {
                // Iterating over a copy lets handlers register or unregister during the call.
                // Handlers run while the lock is held, and because C# locks are reentrant, a
                // handler on the same thread can call back into the manager.
                foreach (var d in new List<NotificationDelegate>(storage[notification]))
                {
                    d(notification, payload);
                }
            }
        }
    }
}
}
