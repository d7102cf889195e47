/*
 * Parses the 40-byte heartbeat block into the device's identity and channel layout. UpdateByte
 * checks the buffer length, the serial and the channel counts before assigning any field, so when
 * it returns false the previous values stay unchanged. It then derives aireturnnum, the number of
 * registers needed to read all AI values.
 */
using System;
using System.Text;

namespace EquipServer
{
    /// <summary>
    /// 心跳包：从1000开始的20个输入寄存器，40字节大端
    /// </summary>
    public class sys_EquipUNIDModel
    {
        public string sn = "";
        public int PRODUCTID;
        public int mbaddr;
        public int aimode;
        public int ainum;
        public int dinum;
        public int donum;
        public int aonum;
        public bool IsInverse;
        public int[] regdi = new int[4];
        public int[] regdo = new int[4];
        //读取AI所需的寄存器数
        public int aireturnnum;

        /// <summary>
        /// Big-endian 16-bit word at index: bytes 0x01, 0x2C give 300.
        /// </summary>
        private static int Word(byte[] vbyte, int index)
        {
            return (vbyte[index] << 8) + vbyte[index + 1];
        }

        public bool UpdateByte(byte[] vbyte)
        {
            if (vbyte == null || vbyte.Length < 40)
            {
                return false;
            }
            // The serial is the first 12 bytes as ASCII, cut at the first NUL; a buffer that
            // starts with NUL gives an empty id and is rejected below.
            string id = Encoding.ASCII.GetString(vbyte, 0, 12).Split('\0')[0];
            // Accepts at most 16 AI, 32 DI and 32 DO channels; aonum is not range-checked.
            if (id == "" || Word(vbyte, 18) > 16 || Word(vbyte, 20) > 32 || Word(vbyte, 22) > 32)
            {
                return false;
            }
            sn = id;
            PRODUCTID = Word(vbyte, 12);
            mbaddr = Word(vbyte, 14);
            aimode = Word(vbyte, 16);
            ainum = Word(vbyte, 18);
            dinum = Word(vbyte, 20);
            donum = Word(vbyte, 22);
            aonum = Word(vbyte, 24);
            IsInverse = Word(vbyte, 26) == 1;
            for (int i = 0; i < 4; i++)
            {
                // regdi and regdo take one byte per element from bytes 28-31 and 32-35, not 16-bit
                // words.
                regdi[i] = vbyte[28 + i];
                regdo[i] = vbyte[32 + i];
            }
            // aimode 0 needs one register per AI and any other mode two: ainum 8 with aimode 2
            // gives 16.
            aireturnnum = aimode == 0 ? ainum : ainum * 2;
            return true;
        }

        /// <summary>
        /// Modes 2 and 3 both give the float text, and any value outside 0-3 gives the unknown
        /// text.
        /// </summary>
        public static string GetAIMode(int aimode)
        {
            switch (aimode)
            {
                case 0: return "16位整数";
                case 1: return "32位带符号整数";
                case 2:
                case 3: return "浮点数";
                default: return "未知";
            }
        }
    }
}
