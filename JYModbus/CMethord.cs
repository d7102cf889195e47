/*
 * Converts between Modbus register bytes, which are big-endian, and .NET values. The 32-bit
 * readers reorder four bytes into the little-endian layout that BitConverter reads on a
 * little-endian machine.
 */
using System;
using System.Text;

namespace JYModbus
{
    /// <summary>
    /// 字节与数值转换，寄存器为大端
    /// </summary>
    public static class CMethord
    {
        /// <summary>
        /// Two uppercase hex digits per byte with no separators: 0x01, 0xAB gives 01AB.
        /// </summary>
        public static string ToHexString(byte[] buffer, int index, int count)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = index; i < index + count; i++)
            {
                sb.Append(buffer[i].ToString("X2"));
            }
            return sb.ToString();
        }

        public static short bytetos16(byte[] buffer, int index)
        {
            // The result is signed: bytes 0xFF, 0xFE give -2.
            return (short)((buffer[index] << 8) + buffer[index + 1]);
        }

        //两个寄存器组成32位，高寄存器在前，inverse为低寄存器在前
        private static byte[] Toword32(byte[] buffer, int index, bool inverse)
        {
            // Example: bytes 12 34 56 78 with inverse false give hi at 12 34 and lo at 56 78, so
            // the array is 78 56 34 12, read as 0x12345678; with inverse true the value is
            // 0x56781234.
            int hi = inverse ? index + 2 : index;
            int lo = inverse ? index : index + 2;
            return new byte[] { buffer[lo + 1], buffer[lo], buffer[hi + 1], buffer[hi] };
        }

        public static long bytetolong(byte[] buffer, int index, bool inverse)
        {
            // A signed 32-bit value widened to long, so bytes FF FF FF FF give -1.
            return BitConverter.ToInt32(Toword32(buffer, index, inverse), 0);
        }

        public static float bytetofloat(byte[] buffer, int index, bool inverse)
        {
            return BitConverter.ToSingle(Toword32(buffer, index, inverse), 0);
        }

        /// <summary>
        /// Writes the high byte at index and the low byte at index+1: 0x1234 gives 12 34.
        /// </summary>
        public static void Convertu16Tobyte(ref byte[] buffer, int index, ushort value)
        {
            buffer[index] = (byte)(value >> 8);
            buffer[index + 1] = (byte)value;
        }
    }
}
