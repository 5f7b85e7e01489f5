/*
 * Clears away an existing OwnLobbyManager and keeps the first instance as main; StartLevel stores
 * the level before starting a host, so it is set when hosting begins.
 */
using Brimerel.LevelScripts;
using Brimerel.NetworkScripts;
using UnityEngine;
using UnityEngine.Networking;

namespace Brimerel.Singleplayer
{
    public class SinglePlayerNetworkManager : NetworkLobbyManager
    {
        public static SinglePlayerNetworkManager main;
        public Level Level;

        private void Start()
        {
            if (OwnLobbyManager.main != null)
            {
                Destroy(OwnLobbyManager.main.gameObject);
                OwnLobbyManager.main = null;
            }
            if (!main)
            {
                main = this;
            }
        }

        public void StartLevel(Level newLevel)
        {
            Level = newLevel;
            base.StartHost();
        }
    }
}
