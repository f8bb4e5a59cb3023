/*
 * Reads 16-, 32- and 64-bit integers from byte arrays in a fixed byte order, whatever the host's
 * order. When the two orders differ, the needed bytes are first reversed into a new array and then
 * handed to BitConverter at index 0. BigEndianBitConverter reads most-significant-byte-first data,
 * and LittleEndianBitConverter reads least-significant-first data.
 */
using System;

namespace Utilities.BitConverterUtil
{
    /// <summary>
    /// 大端
    /// </summary>
    public class BigEndianBitConverter
    {
        public static short ToInt16(byte[] value, int startIndex)
        {
            if (BitConverter.IsLittleEndian)
            {
                // On a little-endian host, {0x01, 0x02} at startIndex 0 is reversed to {0x02,
                // 0x01}, which BitConverter reads as 0x0102 = 258.
                return BitConverter.ToInt16(ReverseBytes(value, startIndex, 2), 0);
            }
            else
            {
                return BitConverter.ToInt16(value, startIndex);
            }
        }

        public static UInt16 ToUInt16(byte[] value, int startIndex)
        {
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToUInt16(ReverseBytes(value, startIndex, 2), 0);
            }
            else
            {
                return BitConverter.ToUInt16(value, startIndex);
            }
        }

        public static int ToInt32(byte[] value, int startIndex)
        {
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToInt32(ReverseBytes(value, startIndex, 4), 0);
            }
            else
            {
                return BitConverter.ToInt32(value, startIndex);
            }
        }

        public static UInt32 ToUInt32(byte[] value, int startIndex)
        {
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToUInt32(ReverseBytes(value, startIndex, 4), 0);
            }
            else
            {
                return BitConverter.ToUInt32(value, startIndex);
            }
        }

        public static Int64 ToInt64(byte[] value, int startIndex)
        {
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToInt64(ReverseBytes(value, startIndex, 8), 0);
            }
            else
            {
                return BitConverter.ToInt64(value, startIndex);
            }
        }

        /// <summary>
        /// Copies count bytes starting at offset into a new array in reverse order, filling it from
        /// the end. For example, offset 3 and count 2 over {x, x, x, A, B} give {B, A}. The input
        /// array is left unchanged, and an offset + count past its end throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static byte[] ReverseBytes(byte[] inArray, int offset, int count)
        {

            int highCounter = count;
            byte[] resultArray = new byte[count];
            for (int i = offset; i < offset + count; i++)
            {
                resultArray[--highCounter] = inArray[i];
            }
            return resultArray;
        }
    }

    /// <summary>
    /// 小端
    /// </summary>
    public class LittleEndianBitConverter
    {
        /// <summary>
        /// The same bytes {0x01, 0x02} read here give 0x0201 = 513 on any host.
        /// </summary>
        public static short ToInt16(byte[] value, int startIndex)
        {
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToInt16(value, startIndex);
            }
            else
            {
                return BitConverter.ToInt16(ReverseBytes(value, startIndex, 2), 0);
            }
        }

        public static UInt16 ToUInt16(byte[] value, int startIndex)
        {
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToUInt16(value, startIndex);
            }
            else
            {
                return BitConverter.ToUInt16(ReverseBytes(value, startIndex, 2), 0);
            }
        }

        public static int ToInt32(byte[] value, int startIndex)
        {
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToInt32(value, startIndex);
            }
            else
            {
                return BitConverter.ToInt32(ReverseBytes(value, startIndex, 4), 0);
            }
        }

        public static UInt32 ToUInt32(byte[] value, int startIndex)
        {
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToUInt32(value, startIndex);
            }
            else
            {
                return BitConverter.ToUInt32(ReverseBytes(value, startIndex, 4), 0);
            }
        }

        public static Int64 ToInt64(byte[] value, int startIndex)
        {
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToInt64(value, startIndex);
            }
            else
            {
                return BitConverter.ToInt64(ReverseBytes(value, startIndex, 8), 0);
            }
        }

        public static byte[] ToLittleEndianBytes(byte[] value, int startIndex)
        {
            // On a little-endian host the same array instance is returned and startIndex plays no
            // part. On a big-endian host, value.Length bytes from startIndex are reversed into a
            // new array.
            if (!BitConverter.IsLittleEndian)
            {
                // return the value with indianness reversed
                return ReverseBytes(value, startIndex, value.Length);
            }
            else
            {
                return value;
            }
        }

        private static byte[] ReverseBytes(byte[] inArray, int offset, int count)
        {
            int highCounter = count;
            byte[] resultArray = new byte[count];
            for (int i = offset; i < offset + count; i++)
            {
                resultArray[--highCounter] = inArray[i];
            }
            return resultArray;
        }
    }

}
