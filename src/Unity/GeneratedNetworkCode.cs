/*
 * Serializes int arrays and Color arrays for UNET network messages. Each array is written as a
 * ushort count followed by its elements, with ints in packed variable-length form. The read
 * methods mirror the write methods exactly. A null array is written as a count of 0 and comes back
 * as an empty array, not as null.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

namespace Unity
{
    public class GeneratedNetworkCode
    {
        public static void _WriteArrayInt32_None(NetworkWriter writer, int[] value)
        {
            if (value == null)
            {
                writer.Write(System.UInt16.MinValue);
                return;
            }

            // The cast keeps only the low 16 bits. For example, 70000 elements give a count of
            // 4464, and only the first 4464 elements are written.
            var count = (ushort)value.Length;
            writer.Write(count);
            for (var i = 0; i < count; i++)
            {
                // Negative ints keep their bit pattern: -1 is sent as 4294967295, the longest
                // packed encoding, and the reader casts it back to -1.
                writer.WritePackedUInt32((UInt32)value[i]);
            }
        }

        public static void _WriteArrayColor_None(NetworkWriter writer, Color[] value)
        {
            if (value == null)
            {
                writer.Write(System.UInt16.MinValue);
                return;
            }

            var count = (ushort)value.Length;
            writer.Write(count);
            for (var i = 0; i < count; i++)
            {
                writer.Write(value[i]);
            }
        }

        public static int[] _ReadArrayInt32_None(NetworkReader reader)
        {
            // Reads the same ushort count that the writer wrote first; a count of 0 returns a new
            // empty array.
            var length = reader.ReadUInt16();
            if (length == 0)
            {
                return new int[0];
            }

            var value = new int[length];
            for (ushort i = 0; i < length; i++)
            {
                value[i] = (int)reader.ReadPackedUInt32();
            }
            return value;
        }

        public static Color[] _ReadArrayColor_None(NetworkReader reader)
        {
            var length = reader.ReadUInt16();
            if (length == 0)
            {
                return new Color[0];
            }

            var value = new Color[length];
            for (ushort i = 0; i < length; i++)
            {
                value[i] = reader.ReadColor();
            }
            return value;
        }
    }
}
