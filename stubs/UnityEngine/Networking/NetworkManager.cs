// Stand-in for Unity's UNet networking: NetworkManager, which runs the game as a host (server and its own client in this process).
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public string offlineScene = "";
        public NetworkClient client;

        string m_ChangingScene;

        public int numPlayers
        {
            get { return NetworkServer.connections.Sum(c => c.playerControllers.Count(pc => pc.gameObject != null)); }
        }

        /// <summary>
        /// Each Awake here takes over singleton and keeps its object across loads, so a second
        /// manager replaces the first; UNet's NetworkManager keeps the first persistent instance
        /// and destroys a later duplicate's game object.
        /// </summary>
        void Awake()
        {
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        void LateUpdate()
        {
            if (NetworkServer.active)
                NetworkServer.Update();
        }

        public NetworkClient StartHost()
        {
            if (NetworkServer.active)
            {
                Debug.LogWarning("StartHost: a host is already running");
                return null;
            }
            singleton = this;
            HostStarting();
            NetworkServer.Listen();
            client = NetworkClient.ConnectLocalServer();
            OnStartHost();
            OnStartClient(client);
            string online = onlineSceneName;
            if (!string.IsNullOrEmpty(online) && online != SceneManager.GetActiveScene().name)
                ServerChangeScene(online);
            OnServerConnect(NetworkServer.localConnection);
            if (m_ChangingScene == null)
                ClientScene.ReadyAndAddPlayer(client.connection);
            return client;
        }

        public void StopHost()
        {
            if (client != null)
                client.Disconnect();
            client = null;
            NetworkServer.Shutdown();
            HostStopped();
            m_ChangingScene = null;
            if (!string.IsNullOrEmpty(offlineScene))
                SceneManager.LoadScene(offlineScene);
        }

        internal void ServerChangeScene(string sceneName)
        {
            m_ChangingScene = sceneName;
            NetworkServer.SetAllClientsNotReady();
            SceneManager.LoadScene(sceneName);
        }

        // Scene objects are spawned; the host's client has the same scene, so it is ready at once.
        internal void ServerSceneLoaded(string sceneName)
        {
            m_ChangingScene = null;
            if (client != null)
                ClientScene.ReadyAndAddPlayer(client.connection);
        }

        internal virtual string onlineSceneName { get { return null; } }
        internal virtual void HostStarting() { }
        internal virtual void HostStopped() { }
        internal virtual void ServerAddPlayer(NetworkConnection conn, short playerControllerId) { }
        internal virtual void ServerReadyToBegin(NetworkLobbyPlayer lobbyPlayer) { }

        public virtual void OnStartHost() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnServerConnect(NetworkConnection conn) { }

        public virtual void OnServerReady(NetworkConnection conn)
        {
            NetworkServer.SetClientReady(conn);
        }

        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
            NetworkServer.DestroyPlayersForConnection(conn);
        }
    }
}
