// Stand-in for Unity's UNet networking: NetworkWriter, the byte buffer that messages, RPCs and sync state are written to.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        readonly MemoryStream m_Stream = new MemoryStream();

        void Bytes(byte[] b) { m_Stream.Write(b, 0, b.Length); }

        // Seven bits a byte, low bits first; the high bit says another byte follows.
        public void WritePackedUInt32(uint value)
        {
            while (value >= 0x80)
            {
                m_Stream.WriteByte((byte)(value | 0x80));
                value >>= 7;
            }
            m_Stream.WriteByte((byte)value);
        }

        public void Write(short value) { Bytes(BitConverter.GetBytes(value)); }
        public void Write(ushort value) { Bytes(BitConverter.GetBytes(value)); }
        public void Write(int value) { Bytes(BitConverter.GetBytes(value)); }
        public void Write(float value) { Bytes(BitConverter.GetBytes(value)); }
        public void Write(bool value) { m_Stream.WriteByte(value ? (byte)1 : (byte)0); }
        public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
        public void Write(Color value) { Write(value.r); Write(value.g); Write(value.b); Write(value.a); }
        public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }
        internal void Write(MessageBase msg) { msg.Serialize(this); }

        internal byte[] ToArray() { return m_Stream.ToArray(); }

        // A whole message: length (of what follows the 4-byte header), type, body.
        internal static byte[] Message(short msgType, MessageBase msg)
        {
            var w = new NetworkWriter();
            w.Write((short)0);
            w.Write(msgType);
            w.Write(msg);
            return w.Finish();
        }

        internal byte[] Finish()
        {
            byte[] bytes = ToArray();
            byte[] len = BitConverter.GetBytes((ushort)(bytes.Length - 4));
            bytes[0] = len[0];
            bytes[1] = len[1];
            return bytes;
        }
    }
}
