/*
 * Holds five text settings and converts them to and from an 80-byte block of five consecutive
 * 16-byte fields, in the order unid, HVER, SVER, phone, passwrd. Update and ToByte use the same
 * order, so a block written by one can be read back by the other.
 */
using System.Collections.Generic;
using System.Linq;
using GalveBex;
namespace JYModel
{
    public class CBasicConfigModel
    {
        public string unid = "";
        public string HVER = "";
        public string SVER = "";
        public string phone = "138xxxxxxxx";
        public string passwrd = "123456";
        /// <summary>
        /// Returns the number of bytes consumed. It returns 0 and changes no field when info is
        /// null or fewer than 80 bytes remain after index; otherwise it returns 80.
        /// </summary>
        public int  Update( byte[] info,int index)
        {
            if(info == null)
            {
                return 0;
            }
            if(info.Length < index+80)
            {
                return 0;
            }
            unid = CHex.HextoString(info, index, 16);
            HVER = CHex.HextoString(info, index+16, 16);
            SVER = CHex.HextoString(info, index+32, 16);
            phone = CHex.HextoString(info, index+48, 16);
            passwrd = CHex.HextoString(info, index+64, 16);
            return 80;
        }
        public byte[] ToByte()
        {
            List<byte> list = new List<byte>();
            list.AddRange(CHex.StringtoHex(unid, 16));
            list.AddRange(CHex.StringtoHex(HVER, 16));
            list.AddRange(CHex.StringtoHex(SVER, 16));
            list.AddRange(CHex.StringtoHex(phone, 16));
            list.AddRange(CHex.StringtoHex(passwrd, 16));
            return list.ToArray();
        }
    }
}
