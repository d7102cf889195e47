/*
 * Converts one socket's settings to and from a 44-byte block: six 16-bit values at offsets 0
 * through 11, converted by CHex, then a 32-byte remote name at offset 12. ToByte appends the
 * fields in the same order that Update reads them, so the two stay aligned.
 */
using System.Collections.Generic;
using System.Linq;
using GalveBex;
namespace JYModel
{
    public class CSocketConfigModel
    {
        public ushort workmode;
        public ushort remoteport = 10000;
        public ushort port = 10000;
        public ushort conntime = 300;
        public ushort netchannel;
        public ushort serialchannel = 255;
        public string remotename = "";
        /// <summary>
        /// Returns 44 when the block is read, or 0 with all fields unchanged if info is null or
        /// shorter than index + 44.
        /// </summary>
        public int Update(byte[] info, int index)
        {
            if(info == null)
            {
                return 0;
            }
            if(info.Length < index + 44)
            {
                return 0;
            }
            workmode = CHex.bytetou16(info, index);
            remoteport = CHex.bytetou16(info, index + 2);
            port = CHex.bytetou16(info, index + 4);
            conntime = CHex.bytetou16(info, index + 6);
            netchannel = CHex.bytetou16(info, index + 8);
            serialchannel = CHex.bytetou16(info, index + 10);
            // The name field spans offsets 12 to 43, the last bytes of the block.
            remotename = CHex.HextoString(info, index + 12, 32);
            return 44;
        }
        public byte[] ToByte()
        {
            List<byte> list = new List<byte>();
            list.AddRange(CHex.u16tobyte(workmode));
            list.AddRange(CHex.u16tobyte(remoteport));
            list.AddRange(CHex.u16tobyte(port));
            list.AddRange(CHex.u16tobyte(conntime));
            list.AddRange(CHex.u16tobyte(netchannel));
            list.AddRange(CHex.u16tobyte(serialchannel));
            list.AddRange(CHex.StringtoHex(remotename, 32));
            return list.ToArray();
        }
    }
}
