// Stand-in for Unity's UNet networking: NetworkConnection (one end of the host's in-process link) and its PlayerController entries.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        public int connectionId;
        public List<PlayerController> playerControllers = new List<PlayerController>();
        internal bool isReady;
        Action<byte[]> m_Deliver;

        internal NetworkConnection(int id, Action<byte[]> deliver)
        {
            connectionId = id;
            m_Deliver = deliver;
        }

        public bool Send(short msgType, MessageBase msg)
        {
            return SendBytes(NetworkWriter.Message(msgType, msg));
        }

        // The bytes go to the reader of the other end at once, as a host's local link does.
        internal bool SendBytes(byte[] bytes)
        {
            if (m_Deliver == null)
                return false;
            m_Deliver(bytes);
            return true;
        }

        internal void Close() { m_Deliver = null; }
    }

    public class PlayerController
    {
        public GameObject gameObject;
        internal short playerControllerId;
    }
}
