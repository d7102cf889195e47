/*
 * Holds one serial port's settings as six raw bytes, read and written in the same field order,
 * baudrate first and serialchannel last, so Update and ToByte round-trip without conversion.
 */
using System.Collections.Generic;
using System.Linq;
namespace JYModel
{
    public class CSerialConfigModel
    {
        public byte baudrate;
        public byte parity;
        public byte databits;
        public byte stopbit;
        public byte netchannel = 255;
        public byte serialchannel;
        /// <summary>
        /// Returns 6 on success, or 0 without touching any field when info is null or fewer than 6
        /// bytes follow index.
        /// </summary>
        public int Update(byte[] info, int index)
        {
            if(info == null)
            {
                return 0;
            }
            if(info.Length < index + 6)
            {
                return 0;
            }
            baudrate = info[index];
            parity = info[index + 1];
            databits = info[index + 2];
            stopbit = info[index + 3];
            netchannel = info[index + 4];
            serialchannel = info[index + 5];
            return 6;
        }

        public byte[] ToByte()
        {
            List<byte> list = new List<byte>() { baudrate, parity, databits, stopbit,netchannel, serialchannel };
            return list.ToArray();
        }
    }
}
