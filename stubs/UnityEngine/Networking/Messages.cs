// Stand-in for Unity's UNet networking: messages (MessageBase, NetworkMessage, IntegerMessage), NetworkInstanceId, NetworkCRC and the attributes the weaver would read.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class NetworkMessage
    {
        public short msgType;
        internal NetworkConnection conn;
        internal NetworkReader reader;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            return reader.ReadMessage<TMsg>();
        }

        // Reads the header of a whole message and hands it to the handler registered for its type.
        internal static void Dispatch(byte[] bytes, NetworkConnection conn, Dictionary<short, NetworkMessageDelegate> handlers)
        {
            var reader = new NetworkReader(bytes);
            int length = reader.ReadUInt16();
            short msgType = reader.ReadInt16();
            if (length != bytes.Length - 4)
            {
                Debug.LogError("Malformed message of type " + msgType + ": length " + length + ", " + (bytes.Length - 4) + " bytes");
                return;
            }
            NetworkMessageDelegate handler;
            if (!handlers.TryGetValue(msgType, out handler))
            {
                Debug.LogError("Unknown message ID " + msgType + " connId:" + conn.connectionId);
                return;
            }
            // A receiver's fault stays on the receiving side, as it would on another machine.
            try { handler(new NetworkMessage { msgType = msgType, conn = conn, reader = reader }); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    // Message types of the stand-in's own host protocol (2 is the RPC type the game's weaver code writes).
    static class SystemMsg
    {
        public const short Rpc = 2;
        public const short ObjectDestroy = 3;
        public const short ObjectSpawn = 4;
        public const short Ready = 5;
        public const short AddPlayer = 6;
        public const short LobbyReadyToBegin = 7;
        public const short NotReady = 8;
    }

    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        internal readonly uint Value;

        internal NetworkInstanceId(uint value) { Value = value; }

        public bool Equals(NetworkInstanceId other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is NetworkInstanceId && Equals((NetworkInstanceId)obj); }
        public override int GetHashCode() { return (int)Value; }
        public override string ToString() { return Value.ToString(); }
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.Value == b.Value; }
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.Value != b.Value; }
    }

    public static class NetworkCRC
    {
        static readonly Dictionary<string, int> s_Scripts = new Dictionary<string, int>();

        public static void RegisterBehaviour(string name, int channel)
        {
            s_Scripts[name] = channel;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerAttribute : Attribute { }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class IntegerMessage : MessageBase
    {
        public int value;

        public IntegerMessage() { }
        public IntegerMessage(int v) { value = v; }

        public override void Serialize(NetworkWriter writer) { writer.WritePackedUInt32((uint)value); }
        public override void Deserialize(NetworkReader reader) { value = (int)reader.ReadPackedUInt32(); }
    }
}

namespace UnityEngine.Networking.Match
{
    // GeneratedNetworkCode.cs only imports this namespace; a type must exist for it to resolve.
    class MatchNamespace { }
}
