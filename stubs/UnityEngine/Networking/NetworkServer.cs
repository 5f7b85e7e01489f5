// Stand-in for Unity's UNet networking: NetworkServer, the host's server side (spawned objects, handlers, sending to clients).
using System.Collections.Generic;
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        static readonly Dictionary<uint, NetworkIdentity> s_Objects = new Dictionary<uint, NetworkIdentity>();
        static readonly HashSet<uint> s_SceneObjects = new HashSet<uint>();
        static readonly Dictionary<short, NetworkMessageDelegate> s_Handlers = new Dictionary<short, NetworkMessageDelegate>();
        static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
        static uint s_NextNetId = 1;

        public static bool active { get; private set; }
        internal static NetworkConnection localConnection { get; private set; }
        internal static List<NetworkConnection> connections { get { return s_Connections; } }

        /// <summary>
        /// This only marks the server active, installs the built-in handlers and spawns the scene's
        /// objects; unlike UNet's Listen, it opens no socket and takes no port, so connections
        /// exist only as in-process entries added to the connection list.
        /// </summary>
        internal static void Listen()
        {
            active = true;
            s_Handlers[SystemMsg.Ready] = netMsg => NetworkManager.singleton.OnServerReady(netMsg.conn);
            s_Handlers[SystemMsg.AddPlayer] = netMsg =>
                NetworkManager.singleton.ServerAddPlayer(netMsg.conn, (short)netMsg.ReadMessage<IntegerMessage>().value);
            s_Handlers[SystemMsg.LobbyReadyToBegin] = netMsg =>
            {
                NetworkIdentity identity = Lookup((uint)netMsg.ReadMessage<IntegerMessage>().value);
                if (identity != null && identity.m_Owner == netMsg.conn)
                    NetworkManager.singleton.ServerReadyToBegin(identity.GetComponent<NetworkLobbyPlayer>());
            };
            Engine.SceneLoaded += OnSceneLoaded;
            SpawnSceneObjects();
        }

        internal static NetworkConnection AddLocalConnection(System.Action<byte[]> deliver)
        {
            localConnection = new NetworkConnection(0, deliver);
            s_Connections.Add(localConnection);
            return localConnection;
        }

        // Ends the server: players and other spawned objects go, scene objects stay as plain objects.
        internal static void Shutdown()
        {
            Engine.SceneLoaded -= OnSceneLoaded;
            foreach (var pair in new List<KeyValuePair<uint, NetworkIdentity>>(s_Objects))
            {
                if (!s_SceneObjects.Contains(pair.Key) && pair.Value != null)
                    Object.Destroy(pair.Value.gameObject);
            }
            foreach (var conn in s_Connections)
                conn.Close();
            s_Objects.Clear();
            s_SceneObjects.Clear();
            s_Handlers.Clear();
            s_Connections.Clear();
            localConnection = null;
            active = false;
        }

        internal static NetworkIdentity Lookup(uint netId)
        {
            NetworkIdentity identity;
            return s_Objects.TryGetValue(netId, out identity) && identity != null ? identity : null;
        }

        internal static void Receive(NetworkConnection conn, byte[] bytes)
        {
            if (active)
                NetworkMessage.Dispatch(bytes, conn, s_Handlers);
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            s_Handlers[msgType] = handler;
        }

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            byte[] bytes = NetworkWriter.Message(msgType, msg);
            bool sent = false;
            foreach (var conn in s_Connections.ToArray())
                sent |= conn.SendBytes(bytes);
            return sent;
        }

        // Every ready client observes every object here, so contextObj narrows nothing.
        public static bool SendToReady(GameObject contextObj, short msgType, MessageBase msg)
        {
            return SendBytesToReady(NetworkWriter.Message(msgType, msg));
        }

        internal static bool SendBytesToReady(byte[] bytes)
        {
            bool sent = false;
            foreach (var conn in s_Connections.ToArray())
            {
                if (conn.isReady)
                    sent |= conn.SendBytes(bytes);
            }
            return sent;
        }

        public static void Spawn(GameObject obj)
        {
            if (!active)
            {
                Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj);
                return;
            }
            if (identity.spawned)
                return;
            identity.m_NetId = s_NextNetId++;
            identity.m_Owner = null;
            identity.m_PlayerControllerId = -1;
            s_Objects[identity.m_NetId] = identity;
            // The spawn message here holds only the netId as an IntegerMessage; UNet's spawn
            // message also carries the asset id, position and serialized sync state.
            SendBytesToReady(NetworkWriter.Message(SystemMsg.ObjectSpawn, new IntegerMessage((int)identity.m_NetId)));
        }

        public static void Destroy(GameObject obj)
        {
            if (obj == null)
                return;
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity != null && identity.spawned)
            {
                SendBytesToReady(NetworkWriter.Message(SystemMsg.ObjectDestroy, new IntegerMessage((int)identity.m_NetId)));
                s_Objects.Remove(identity.m_NetId);
                s_SceneObjects.Remove(identity.m_NetId);
            }
            Object.Destroy(obj);
        }

        internal static void SetClientReady(NetworkConnection conn)
        {
            conn.isReady = true;
            foreach (var id in new List<uint>(s_Objects.Keys))
            {
                if (Lookup(id) != null)
                    conn.Send(SystemMsg.ObjectSpawn, new IntegerMessage((int)id));
            }
        }

        internal static void SetAllClientsNotReady()
        {
            foreach (var conn in s_Connections.ToArray())
            {
                conn.isReady = false;
                conn.Send(SystemMsg.NotReady, new IntegerMessage());
            }
        }

        internal static void AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            Spawn(player);
            NetworkIdentity identity = player.GetComponent<NetworkIdentity>();
            if (identity == null || !identity.spawned)
                return;
            identity.m_Owner = conn;
            identity.m_PlayerControllerId = playerControllerId;
            // An existing entry under the same playerControllerId is dropped and replaced, and its
            // object is not destroyed; UNet's AddPlayerForConnection logs an error and refuses
            // when that slot already has a player.
            conn.playerControllers.RemoveAll(pc => pc.playerControllerId == playerControllerId);
            conn.playerControllers.Add(new PlayerController { gameObject = player, playerControllerId = playerControllerId });
        }

        internal static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (var pc in conn.playerControllers)
                Destroy(pc.gameObject);
            conn.playerControllers.Clear();
        }

        // Called each frame by the NetworkManager: the host's client shares the objects, so the changed
        // sync state has no other reader and the dirty bits are simply done with.
        internal static void Update()
        {
            Prune();
            foreach (var identity in s_Objects.Values)
            {
                foreach (var behaviour in identity.GetComponents<NetworkBehaviour>())
                    behaviour.ClearSyncVarDirtyBits();
            }
        }

        // Objects destroyed without NetworkServer.Destroy (a scene change, a plain Destroy) leave the registry.
        static void Prune()
        {
            foreach (var id in new List<uint>(s_Objects.Keys))
            {
                if (Lookup(id) == null)
                {
                    s_Objects.Remove(id);
                    s_SceneObjects.Remove(id);
                }
            }
        }

        // Every NetworkIdentity of the active scene, inactive ones too, in the order the scene made them.
        static void SpawnSceneObjects()
        {
            foreach (NetworkIdentity identity in Engine.FindLive(typeof(NetworkIdentity), true))
            {
                if (identity.spawned || Engine.RootHandle(identity.gameObject) != Engine.CurrentSceneHandle)
                    continue;
                Spawn(identity.gameObject);
                s_SceneObjects.Add(identity.m_NetId);
            }
        }

        static void OnSceneLoaded(string sceneName)
        {
            Prune();
            SpawnSceneObjects();
            if (NetworkManager.singleton != null)
                NetworkManager.singleton.ServerSceneLoaded(sceneName);
        }
    }
}
