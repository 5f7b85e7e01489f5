// Stand-in for Unity's UNet networking: NetworkReader, which reads back what NetworkWriter wrote.
using System;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        readonly byte[] m_Buffer;
        int m_Pos;

        internal NetworkReader(byte[] buffer) { m_Buffer = buffer; }

        byte[] Take(int count)
        {
            if (m_Pos + count > m_Buffer.Length)
                throw new IndexOutOfRangeException("NetworkReader: read past the end of the message");
            var b = new byte[count];
            Array.Copy(m_Buffer, m_Pos, b, 0, count);
            m_Pos += count;
            return b;
        }

        /// <summary>
        /// Reads the form NetworkWriter writes, seven bits a byte with the low group first; UNet's
        /// own packed uint uses a different scheme keyed on the first byte's range, so these bytes
        /// do not match UNet's.
        /// </summary>
        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = Take(1)[0];
                value |= (uint)(b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                    return value;
            }
        }

        internal short ReadInt16() { return BitConverter.ToInt16(Take(2), 0); }
        public ushort ReadUInt16() { return BitConverter.ToUInt16(Take(2), 0); }
        public int ReadInt32() { return BitConverter.ToInt32(Take(4), 0); }
        public float ReadSingle() { return BitConverter.ToSingle(Take(4), 0); }
        public bool ReadBoolean() { return Take(1)[0] != 0; }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
        public Color ReadColor() { return new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
        public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }
        internal TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var msg = new TMsg();
            msg.Deserialize(this);
            return msg;
        }
    }
}
