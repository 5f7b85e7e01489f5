/*
 * Sends the lobby ready message as soon as this player starts.
 */
using UnityEngine.Networking;

namespace Brimerel.Singleplayer
{
    public class SinglePlayerLobbyPlayer : NetworkLobbyPlayer
    {
        private void Start()
        {
            base.SendReadyToBeginMessage();
        }
    }
}
