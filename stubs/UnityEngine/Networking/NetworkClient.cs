// Stand-in for Unity's UNet networking: NetworkClient (the host's own client) and ClientScene (the objects that client knows).
using System.Collections.Generic;
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();

        public static List<NetworkClient> allClients { get { return s_Clients; } }
        public static bool active { get { return s_Clients.Count > 0; } }

        readonly Dictionary<short, NetworkMessageDelegate> m_Handlers = new Dictionary<short, NetworkMessageDelegate>();
        internal NetworkConnection connection;

        // The client of this process, linked to the server's local connection.
        internal static NetworkClient ConnectLocalServer()
        {
            var client = new NetworkClient();
            client.m_Handlers[SystemMsg.Rpc] = NetworkBehaviour.HandleRpc;
            client.m_Handlers[SystemMsg.ObjectSpawn] = ClientScene.OnObjectSpawn;
            client.m_Handlers[SystemMsg.ObjectDestroy] = ClientScene.OnObjectDestroy;
            client.m_Handlers[SystemMsg.NotReady] = ClientScene.OnNotReady;
            NetworkConnection toClient = null;
            client.connection = new NetworkConnection(0, bytes => NetworkServer.Receive(toClient, bytes));
            toClient = NetworkServer.AddLocalConnection(bytes => client.Receive(bytes));
            s_Clients.Add(client);
            return client;
        }

        void Receive(byte[] bytes)
        {
            NetworkMessage.Dispatch(bytes, connection, m_Handlers);
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            m_Handlers[msgType] = handler;
        }

        public bool Send(short msgType, MessageBase msg)
        {
            // Once Disconnect has closed the connection, this returns false silently, where UNet's
            // client also logs an error.
            return connection.Send(msgType, msg);
        }

        public void Disconnect()
        {
            connection.Close();
            s_Clients.Remove(this);
            ClientScene.Clear();
        }
    }

    public static class ClientScene
    {
        static readonly Dictionary<uint, NetworkIdentity> s_Objects = new Dictionary<uint, NetworkIdentity>();
        internal static bool ready;
        internal static bool hasPlayer;

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            NetworkIdentity identity;
            if (s_Objects.TryGetValue(netId.Value, out identity) && identity != null)
                return identity.gameObject;
            return null;
        }

        // The host's client shares the server's instances, so a spawn message names one by netId.
        internal static void OnObjectSpawn(NetworkMessage netMsg)
        {
            uint id = (uint)netMsg.ReadMessage<IntegerMessage>().value;
            NetworkIdentity identity = NetworkServer.Lookup(id);
            if (identity != null)
                s_Objects[id] = identity;
        }

        internal static void OnObjectDestroy(NetworkMessage netMsg)
        {
            s_Objects.Remove((uint)netMsg.ReadMessage<IntegerMessage>().value);
        }

        internal static void OnNotReady(NetworkMessage netMsg)
        {
            ready = false;
            foreach (var id in new List<uint>(s_Objects.Keys))
            {
                if (s_Objects[id] == null)
                    s_Objects.Remove(id);
            }
        }

        // After connecting or loading a scene: tell the server the client is ready, and ask for its player once.
        internal static void ReadyAndAddPlayer(NetworkConnection conn)
        {
            if (!ready)
            {
                ready = true;
                conn.Send(SystemMsg.Ready, new IntegerMessage());
            }
            if (!hasPlayer)
            {
                hasPlayer = true;
                conn.Send(SystemMsg.AddPlayer, new IntegerMessage(0));
            }
        }

        internal static void Clear()
        {
            s_Objects.Clear();
            ready = false;
            hasPlayer = false;
        }
    }
}
