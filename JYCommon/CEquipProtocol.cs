/*
 * Builds and checks the device's framed packets: 0x01, a two-byte big-endian total length, a
 * command code, the payload, a CRC sent low byte first, then 0x02. The builder frames outgoing
 * data. The checker tells the receive loop how long the next complete frame is. The model helpers
 * turn a frame's payload into a CEquipModel and back.
 */
using JYModel;

/**
 * 
 *  CEquipProtocol 设备自定义协议
 *  
 */
namespace JYCommon
{
    public static class CEquipProtocol
    {
        public static byte[] CBasicprotocol(byte code, byte[] src)
        {
            // Seven bytes of overhead; a 3-byte payload gives length 10, written as 0x00, 0x0A.
            int length = (src == null ? 0 : src.Length) + 7;
            byte[] buffer = new byte[length];
            ushort index = 0;
            buffer[index++] = 1;
            buffer[index++] = (byte)(length >> 8);
            buffer[index++] = (byte)length;
            buffer[index++] = code;
            if (src != null)
            {
                foreach (byte b in src)
                {
                    buffer[index++] = b;
                }
            }
            // The CRC covers the start byte through the payload.
            ushort crc = CMBRTU.CalculateCrc(buffer, index);
            buffer[index++] = (byte)crc;
            buffer[index++] = (byte)(crc >> 8);
            buffer[index++] = 2;
            return buffer;
        }

        public static int CBasicprotocol(byte[] src)
        {
            if (src == null) return -1;    //无效数据
            // An empty array skips the first-byte check and returns -3 below.
            if (src.Length > 0 && src[0] != 1) return -2; //首个字节无效
            if (src.Length < 5) return -3; //所需长度不能小于5
            int index = src[1];
            index <<= 8;
            index += src[2];
            if (index < 1 || index > (1024 + 26)) return -4; //命令包所需长度
            if (src.Length < index) return 0; //数据包内容不完整
            if (src[index - 1] != 2) return -5; //尾字节无效
            // The range includes the two CRC bytes, so an intact frame is expected to give zero.
            if (CMBRTU.CalculateCrc(src, index - 1) != 0) return -6; //CRC校验错误
            return index; //返回协议所需的完整包长度
        }


        public static CEquipModel CEquiprotocol(byte[] src)
        {
            CEquipModel model = new CEquipModel();
            // Offset 4 skips the start byte, the two length bytes and the code.
            model.Update(src, 4);
            return model;
        }

        public static byte[] CEquiprotocol(CEquipModel model)
        {
            return CBasicprotocol(0x41, model.ToByte());
        }
    }
}
