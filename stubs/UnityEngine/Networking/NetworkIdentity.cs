// Stand-in for Unity's UNet networking: NetworkIdentity and NetworkBehaviour (sync vars with dirty bits, RPCs that travel as bytes).
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        // Spawn state; a clone copies these fields, but only the instance the server registered counts as spawned.
        internal uint m_NetId;
        internal NetworkConnection m_Owner;
        internal short m_PlayerControllerId = -1;

        internal bool spawned { get { return m_NetId != 0 && NetworkServer.Lookup(m_NetId) == this; } }

        public NetworkInstanceId netId { get { return new NetworkInstanceId(spawned ? m_NetId : 0); } }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        protected delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        class Invoker
        {
            public Type type;
            public CmdDelegate func;
        }

        static readonly Dictionary<int, Invoker> s_Rpcs = new Dictionary<int, Invoker>();

        uint m_SyncVarDirtyBits;

        NetworkIdentity spawnedIdentity
        {
            get
            {
                var id = GetComponent<NetworkIdentity>();
                return id != null && id.spawned ? id : null;
            }
        }

        public bool isServer { get { return NetworkServer.active && spawnedIdentity != null; } }

        public bool isLocalPlayer
        {
            get
            {
                var id = spawnedIdentity;
                return id != null && id.m_Owner != null && id.m_Owner == NetworkServer.localConnection;
            }
        }

        public short playerControllerId
        {
            get
            {
                var id = spawnedIdentity;
                return id != null ? id.m_PlayerControllerId : (short)-1;
            }
        }

        public NetworkConnection connectionToClient
        {
            get
            {
                var id = spawnedIdentity;
                return id != null ? id.m_Owner : null;
            }
        }

        protected uint syncVarDirtyBits { get { return m_SyncVarDirtyBits; } }

        protected bool syncVarHookGuard { get; set; }

        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (!EqualityComparer<T>.Default.Equals(value, fieldValue))
                m_SyncVarDirtyBits |= dirtyBit;
            fieldValue = value;
        }

        // The server has sent the changed state to every observer (the host's client shares the objects).
        internal void ClearSyncVarDirtyBits() { m_SyncVarDirtyBits = 0; }

        /// <summary>
        /// Returns false and writes nothing; UNet's base OnSerialize also writes a packed zero when
        /// initialState is false.
        /// </summary>
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }

        /// <summary>
        /// Reads nothing; UNet's base version reads that packed value back when initialState is
        /// false.
        /// </summary>
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

        protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
        {
            s_Rpcs[cmdHash] = new Invoker { type = invokeClass, func = func };
        }

        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
        {
            if (!isServer)
            {
                Debug.LogWarning("ClientRpc call on un-spawned object: " + rpcName);
                return;
            }
            // channelId is ignored, and the bytes go to every ready connection; UNet sends the
            // writer on that channel and only to the observers of this object.
            NetworkServer.SendBytesToReady(writer.Finish());
        }

        // Client side of an RPC message: hash, target netId, then the arguments for the registered delegate.
        internal static void HandleRpc(NetworkMessage netMsg)
        {
            var reader = netMsg.reader;
            int hash = (int)reader.ReadPackedUInt32();
            NetworkInstanceId netId = reader.ReadNetworkId();
            GameObject target = ClientScene.FindLocalObject(netId);
            if (target == null)
            {
                Debug.LogWarning("Did not find target for RPC message for " + netId);
                return;
            }
            Invoker invoker;
            if (!s_Rpcs.TryGetValue(hash, out invoker))
            {
                Debug.LogError("Found no receiver for incoming RPC [" + hash + "] on " + target.name);
                return;
            }
            foreach (var behaviour in target.GetComponents<NetworkBehaviour>())
            {
                if (invoker.type.IsInstanceOfType(behaviour))
                {
                    invoker.func(behaviour, reader);
                    return;
                }
            }
            Debug.LogError("RPC [" + hash + "] found no " + invoker.type.Name + " on " + target.name);
        }
    }
}
