// Stand-in for Unity's UNet networking: NetworkLobbyManager and NetworkLobbyPlayer (lobby player, ready, play scene, game player).
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public class NetworkLobbyManager : NetworkManager
    {
        public NetworkLobbyPlayer lobbyPlayerPrefab;
        public GameObject gamePlayerPrefab;
        public string lobbyScene = "";
        public string playScene = "";
        public int maxPlayers = 4;
        public NetworkLobbyPlayer[] lobbySlots = new NetworkLobbyPlayer[0];

        internal override string onlineSceneName { get { return lobbyScene; } }

        internal override void HostStarting()
        {
            lobbySlots = new NetworkLobbyPlayer[maxPlayers];
        }

        internal override void HostStopped()
        {
            lobbySlots = new NetworkLobbyPlayer[maxPlayers];
        }

        public override void OnStartClient(NetworkClient lobbyClient)
        {
            OnLobbyStartClient(lobbyClient);
        }

        public virtual void OnLobbyStartClient(NetworkClient lobbyClient) { }

        // The lobby player lives in the first free slot and survives the change to the play scene.
        internal override void ServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            int slot = System.Array.FindIndex(lobbySlots, s => s == null);
            if (slot < 0 || lobbyPlayerPrefab == null)
            {
                Debug.LogError("NetworkLobbyManager: no free lobby slot or no lobbyPlayerPrefab");
                return;
            }
            GameObject player = Instantiate(lobbyPlayerPrefab.gameObject);
            DontDestroyOnLoad(player);
            lobbySlots[slot] = player.GetComponent<NetworkLobbyPlayer>();
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        }

        internal override void ServerReadyToBegin(NetworkLobbyPlayer lobbyPlayer)
        {
            if (lobbyPlayer == null)
                return;
            lobbyPlayer.readyToBegin = true;
            int players = 0;
            foreach (var slot in lobbySlots)
            {
                if (slot == null)
                    continue;
                if (!slot.readyToBegin)
                    return;
                players++;
            }
            if (players > 0)
                ServerChangeScene(playScene);
        }

        public override void OnServerReady(NetworkConnection conn)
        {
            base.OnServerReady(conn);
            if (SceneManager.GetActiveScene().name != playScene)
                return;
            foreach (var lobbyPlayer in lobbySlots)
            {
                if (lobbyPlayer != null && lobbyPlayer.connectionToClient == conn)
                    SceneLoadedForPlayer(conn, lobbyPlayer);
            }
        }

        void SceneLoadedForPlayer(NetworkConnection conn, NetworkLobbyPlayer lobbyPlayer)
        {
            short playerControllerId = lobbyPlayer.playerControllerId;
            GameObject gamePlayer = OnLobbyServerCreateGamePlayer(conn, playerControllerId);
            if (gamePlayer == null)
                gamePlayer = Instantiate(gamePlayerPrefab);
            if (!OnLobbyServerSceneLoadedForPlayer(lobbyPlayer.gameObject, gamePlayer))
                return;
            // UNet swaps out the lobby player here with ReplacePlayerForConnection; this stub
            // calls AddPlayerForConnection instead.
            NetworkServer.AddPlayerForConnection(conn, gamePlayer, playerControllerId);
        }

        public virtual GameObject OnLobbyServerCreateGamePlayer(NetworkConnection conn, short playerControllerId)
        {
            return null;
        }

        public virtual bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer)
        {
            return true;
        }
    }

    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        public bool readyToBegin;

        public void SendReadyToBeginMessage()
        {
            NetworkManager manager = NetworkManager.singleton;
            if (!isLocalPlayer || manager == null || manager.client == null)
                return;
            var id = GetComponent<NetworkIdentity>().netId;
            manager.client.Send(SystemMsg.LobbyReadyToBegin, new IntegerMessage((int)id.Value));
        }
    }
}
