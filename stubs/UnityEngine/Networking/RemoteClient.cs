// Stand-in for one other player's machine joined to the host; that machine is not rebuilt. A second
// connection joins the hosted lobby as UNet's client does (the lobby manager's OnServerConnect, Ready,
// AddPlayer for a lobby slot), is ready to begin, and is ready again each time the server has changed
// the scene. What the host sends to it is dropped; what that machine's game code sends goes by Send.
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public class RemoteClient
    {
        readonly NetworkConnection m_ToClient;
        readonly NetworkConnection m_ToServer;

        RemoteClient()
        {
            m_ToClient = new NetworkConnection(NetworkServer.connections.Count, bytes => { });
            m_ToServer = new NetworkConnection(m_ToClient.connectionId, bytes => NetworkServer.Receive(m_ToClient, bytes));
        }

        // Its player object on the server: the lobby player, in the play scene the game player.
        public GameObject player
        {
            get { return m_ToClient.playerControllers.Count > 0 ? m_ToClient.playerControllers[0].gameObject : null; }
        }

        // Connects to the running host's lobby, takes a lobby slot and is ready to begin.
        public static RemoteClient Join()
        {
            var remote = new RemoteClient();
            NetworkServer.connections.Add(remote.m_ToClient);
            NetworkManager.singleton.OnServerConnect(remote.m_ToClient);
            remote.Send(SystemMsg.Ready, new IntegerMessage());
            remote.Send(SystemMsg.AddPlayer, new IntegerMessage(0));
            if (remote.player != null)
                remote.Send(SystemMsg.LobbyReadyToBegin, new IntegerMessage((int)remote.player.GetComponent<NetworkIdentity>().netId.Value));
            Engine.SceneLoaded += remote.OnSceneLoaded;
            return remote;
        }

        public bool Send(short msgType, MessageBase msg)
        {
            return m_ToServer.Send(msgType, msg);
        }

        // That machine has loaded the scene the server changed to (after the server's own steps).
        void OnSceneLoaded(string sceneName)
        {
            if (NetworkServer.connections.Contains(m_ToClient))
                Send(SystemMsg.Ready, new IntegerMessage());
            else
                Engine.SceneLoaded -= OnSceneLoaded;
        }
    }
}
