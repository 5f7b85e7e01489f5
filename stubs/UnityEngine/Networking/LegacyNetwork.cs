// Stand-in for Unity's legacy networking: Network.isServer, Network.player and NetworkPlayer, answered by the UNet host of this process.
using UnityEngine.Networking;

namespace UnityEngine
{
    public struct NetworkPlayer
    {
        readonly int m_Index;

        public override bool Equals(object obj) { return obj is NetworkPlayer && ((NetworkPlayer)obj).m_Index == m_Index; }
        public override int GetHashCode() { return m_Index; }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.m_Index == b.m_Index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.m_Index != b.m_Index; }
    }

    public static class Network
    {
        public static bool isServer { get { return NetworkServer.active; } }

        // The only player of this process is the host, index 0.
        public static NetworkPlayer player { get { return default(NetworkPlayer); } }
    }
}
