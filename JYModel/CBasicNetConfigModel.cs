/*
 * Converts network settings to and from a fixed 150-byte block of addresses, 16-bit timers, two
 * flagged text fields and an APN, with zeroed gaps between them. Update reads at fixed offsets
 * while ToByte appends pieces in order, so the appended sizes must add up to those offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveBex;
namespace JYModel
{
    public class CBasicNetConfigModel
    {
        public byte[] dns1 = { 192, 168, 1, 253 };
        public byte[] dns2 = { 255, 255, 255, 0 };
        public ushort ethrcvtimeout = 600;
        public ushort hearttime = 60;
        public bool registerinfotype = false;
        public string registerinfo = "";
        public bool heartinfotype = true;
        public string heartinfo = "";
        public ushort apnmode = 0;
        public string apn = "\"CMNET\",\"\",\"\"";
        public int Update(byte[] info, int index)
        {
            if (info == null)
            {
                return 0;
            }
            if (info.Length < index + 150)
            {
                return 0;
            }
            Array.Copy(info, index, dns1, 0, 4);
            Array.Copy(info, index + 4, dns2, 0, 4);
            ethrcvtimeout = CHex.bytetou16(info, index + 8);
            hearttime = CHex.bytetou16(info, index + 10);
            // The byte at offset 20 is a header: bit 0x80 is the flag passed to CHex and the low
            // five bits are the length, so 0x85 means the flag is set and five bytes follow, and
            // at most 31 bytes are read.
            registerinfotype = (info[index + 20] & 0x80) == 0x80;
            registerinfo = CHex.HextoString(info, index + 21, info[index + 20] & 0x1f, registerinfotype);
            heartinfotype = (info[index + 60] & 0x80) == 0x80;
            heartinfo = CHex.HextoString(info, index + 61, info[index + 60] & 0x1f, heartinfotype);
            apnmode = CHex.bytetou16(info, index + 100);
            apn = CHex.HextoString(info, index + 102, 46);

            return 150;
        }
        public byte[] ToByte()
        {
            List<byte> list = new List<byte>();
            list.AddRange(dns1);
            list.AddRange(dns2);
            list.AddRange(CHex.u16tobyte(ethrcvtimeout));
            list.AddRange(CHex.u16tobyte(hearttime));
            // Zero bytes fill offsets 12 to 19, so the 32-byte register block starts at offset 20,
            // where Update finds its header. The gaps at 52 and 92 likewise place the heart block
            // at 60 and apnmode at 100.
            list.AddRange(new byte[8]);
            list.AddRange(CHex.StringtoLenByte(registerinfo, 32, registerinfotype));
            list.AddRange(new byte[8]);
            list.AddRange(CHex.StringtoLenByte(heartinfo, 32, heartinfotype));
            list.AddRange(new byte[8]);
            list.AddRange(CHex.u16tobyte(apnmode));
            list.AddRange(CHex.StringtoHex(apn, 46));
            list.AddRange(new byte[2]);
            return list.ToArray();
        }
    }
}
