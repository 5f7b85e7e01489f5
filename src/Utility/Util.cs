using UnityEngine;
using UnityEngine.UI;                           // We need to reference the UI namespace in order to work with the new Unity UI system

namespace Brimerel.Utility {
    /// <summary>
    /// Hält ein Objekt vom Typ NotificationManager
    // Prüft ob ein Objekt reserviert ist und verhindert mehrfache Referenzen
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// A single shared instance for the lifetime of the app.
        /// </summary>
        private static NotificationManager notificationManagerInstance;
        private static System.Object notificationSyncRoot = new System.Object();

        /// <summary>
        /// Gibt ein Objekt vom Typ NotificationManager zurück, instanziert diese wenn nötig
        /// </summary>
        /// <returns>NotificationManager</returns>
        public static NotificationManager GetNotificationManager()
        {
            // The outer check skips the lock once the instance exists. The inner check stops two
            // threads that both saw null from each creating one.
            if (notificationManagerInstance == null)
            {
                lock (notificationSyncRoot)
                {
                    if (notificationManagerInstance == null)
                    {
                        notificationManagerInstance = new NotificationManager();
                    }
                }
            }
            return notificationManagerInstance;
        }
    }
}
