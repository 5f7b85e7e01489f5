/*
 * Keeps the active buffs of a networked unit and mirrors adding and stopping them to clients. On
 * the server, AddBuff resets an existing buff of that type or broadcasts RpcSendAddBuff, and each
 * client then builds the buff, links it to this manager and starts it. Buffs tick in Update and
 * queue themselves through RemoveBuff. The next Update sends RpcSendStopBuff for each queued buff,
 * and clients stop and drop it. The Call and Invoke pairs, together with the static constructor,
 * write, register and read those RPC messages.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using Brimerel.UnitScripts.Buffs;
using System.Collections.Generic;

namespace Brimerel.UnitScripts
{
    public class BuffManager : NetworkBehaviour
    {
        
        public Unit Unit;

        public enum BuffTypes
        {
            None,
            Burning,
            Rooted,
            Slowed
        }

        /// <summary>
        /// BuffList holds the active buffs, searched by type. RemoveList holds buffs waiting for
        /// the next Update to send their stop.
        /// </summary>
        ArrayList BuffList = new ArrayList();
        ArrayList RemoveList = new ArrayList();

        public GameObject BurnEffect;

        void Start()
        {                  
            Unit = GetComponent<Unit>();
        }

        void Update()
        {
            // Buffs tick first, so one that calls RemoveBuff during its Update is flushed in the
            // same frame.
            foreach(Buff b in BuffList)
            {
                b.Update();
            }          
            // The loop walks a copy, so RemoveList can shrink inside it.
            ArrayList removeList = (ArrayList)RemoveList.Clone();
            foreach(Buff b in removeList)
            {
                if(b != null)
                {
                    // A buff leaves BuffList only when the stop RPC arrives, so it keeps ticking
                    // until then.
                    CallRpcSendStopBuff(b.Typ);
                    RemoveList.Remove(b);
                }              
            }
        }

        public void AddBuff(BuffTypes BuffTyp)
        {
            // Reapplying a type refreshes the existing buff instead of stacking it; a Burning
            // buff, for example, goes back to 5 ticks. This must run on the server, or the RPC
            // call only logs an error.
            Buff b = BuffAlreadyExists(BuffTyp);
            if (b != null)
            {
                b.Reset();
                return;
            }
            CallRpcSendAddBuff(BuffTyp);
        }
        [Server]
        public Buff GetBuff(BuffTypes BuffTyp)
        {
            return BuffAlreadyExists(BuffTyp);
        }
        /// <summary>
        /// Typ and manager are set before Start because Start uses manager: Burning turns on
        /// BurnEffect, and Rooted and Slow change the Unit.
        /// </summary>
        [ClientRpc]
        void RpcSendAddBuff(BuffTypes BuffTyp)
        {
            Buff b = GenerateBuffObject(BuffTyp);
            if (b != null)
            {
                b.Typ = BuffTyp;
                b.manager = this;
                b.Start();
                BuffList.Add(b);
                return;
            }
            // A type with no buff class, such as None, only logs a message.
            Debug.Log("Buff existiert nicht im BuffManager!!!");
            return;
        }
        [ClientRpc]
        void RpcSendStopBuff(BuffTypes buffTyp)
        {
            Buff b = BuffAlreadyExists(buffTyp);
            // A client without a buff of this type (or one stopped already) has nothing to stop.
            if (b == null)
            {
                return;
            }
            b.Stop();
            BuffList.Remove(b);
        }
     
        /// <summary>
        /// Removal is deferred so a buff can ask for it from its own Update while BuffList is being
        /// walked.
        /// </summary>
        public void RemoveBuff(Buff b)
        {
            RemoveList.Add(b);
        }

        /// <summary>
        /// Builds a fresh instance on every call, and returns null for None.
        /// </summary>
        Buff GenerateBuffObject(BuffTypes buffTyp)
        {
            Buff b;
            switch (buffTyp)
            {
                case BuffTypes.Burning:
                    b = new Burning();
                    break;
                case BuffTypes.Rooted:
                    b = new Rooted();
                    break;
                case BuffTypes.Slowed:
                    b = new Slow();
                    break;
                default:
                    b = null;
                    break;
            }
            return b;
        }

        /// <summary>
        /// Returns the first buff of that type, or null.
        /// </summary>
        Buff BuffAlreadyExists(BuffTypes bufftyp)
        {
            foreach (Buff b in BuffList)
            {
                if (b.Typ == bufftyp)
                {
                    return b;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads back the int that CallRpcSendAddBuff wrote and casts it to BuffTypes; it does
        /// nothing unless a client is active.
        /// </summary>
        protected static void InvokeRpcRpcSendAddBuff(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSendAddBuff called on server.");
                return;
            }
            ((BuffManager)obj).RpcSendAddBuff((BuffTypes)reader.ReadInt32());
        }

        protected static void InvokeRpcRpcSendStopBuff(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSendStopBuff called on server.");
                return;
            }
            ((BuffManager)obj).RpcSendStopBuff((BuffTypes)reader.ReadInt32());
        }

        /// <summary>
        /// These ids are written into each message and matched to the handlers registered in the
        /// static constructor, so sender and receiver must use the same value.
        /// </summary>
        private static int kRpcRpcSendAddBuff = 1485220841;
        private static int kRpcRpcSendStopBuff = -2059318273;

        /// <summary>
        /// Runs once, before the type is first used, mapping each RPC id to its invoker.
        /// </summary>
        static BuffManager()
        {
            RegisterRpcDelegate(typeof(BuffManager), kRpcRpcSendAddBuff, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSendAddBuff));
            RegisterRpcDelegate(typeof(BuffManager), kRpcRpcSendStopBuff, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSendStopBuff));
            NetworkCRC.RegisterBehaviour("BuffManager", 0);
        }

        /// <summary>
        /// Server only. It writes two header values, the RPC id, the unit's netId and the buff type
        /// as an int, in the order the Invoke method reads them, and sends the message on channel
        /// 0.
        /// </summary>
        public void CallRpcSendAddBuff(BuffTypes BuffTyp)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSendAddBuff called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSendAddBuff);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write((int)BuffTyp);
            SendRPCInternal(networkWriter, 0, "RpcSendAddBuff");
        }

        /// <summary>
        /// Uses the same layout as CallRpcSendAddBuff, with the stop id.
        /// </summary>
        public void CallRpcSendStopBuff(BuffTypes buffTyp)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSendStopBuff called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSendStopBuff);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write((int)buffTyp);
            SendRPCInternal(networkWriter, 0, "RpcSendStopBuff");
        }
}

}
