/*
 * Builds Modbus RTU request frames and parses replies for the supported function codes.
 * DealMasterSnd writes a CModbusReg as address, function, start register, a body that depends on
 * the code, and the CRC low byte first. DealMasterRcv reads a receive buffer that may hold only
 * part of a frame. It returns a CMBC_WAIT marker when more bytes are needed and null when the
 * frame cannot be valid. Otherwise it returns a filled CModbusReg whose strinfo holds the frame's
 * hex, two characters per byte.
 */
using System;
using System.Collections.Generic;

namespace JYModbus
{
    /// <summary>
    /// Modbus RTU主站：组请求帧，解析应答帧
    /// </summary>
    public static class CModbus
    {
        //CRC-16/Modbus
        public static ushort CalculateCrc(byte[] data, int count)
        {
            // Starts at 0xFFFF, uses the reflected polynomial 0xA001 and covers only the first
            // count bytes.
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int j = 0; j < 8; j++)
                {
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
                }
            }
            return crc;
        }

        public static byte[] DealMasterSnd(CModbusReg reg)
        {
            // Every request starts with the slave address, the function code and a big-endian
            // start register; the casts keep only the low 8 bits, so addr 257 is sent as 1.
            List<byte> list = new List<byte>() { (byte)reg.addr, (byte)reg.code, (byte)(reg.regstart >> 8), (byte)reg.regstart };
            switch (reg.code)
            {
                case CModbusCode.CMBC_READ_DO_Regs:
                case CModbusCode.CMBC_READ_DI_Regs:
                case CModbusCode.CMBC_READ_REGs:
                case CModbusCode.CMBC_READ_AI_Regs:
                    // Reads add a big-endian quantity: addr 1, code 03, start 0, num 10 gives 01
                    // 03 00 00 00 0A followed by the CRC.
                    list.Add((byte)(reg.regnum >> 8));
                    list.Add((byte)reg.regnum);
                    break;
                case CModbusCode.CMBC_WRITE_DO_Reg:
                case CModbusCode.CMBC_WRITE_REG:
                    // Single writes copy two bytes from vbyte as the value, so vbyte must hold at
                    // least two, for example FF 00 to switch a coil on.
                    list.Add(reg.vbyte[0]);
                    list.Add(reg.vbyte[1]);
                    break;
                case CModbusCode.CMBC_WRITE_MULTI_DO_Regs:
                case CModbusCode.CMBC_WRITE_REGs:
                    // The byte count is two per register for 0x10, or one per eight coils rounded
                    // up for 0x0F: 10 coils give 2 bytes. vbyte must hold that many bytes.
                    int count = reg.code == CModbusCode.CMBC_WRITE_REGs ? reg.regnum * 2 : (reg.regnum + 7) / 8;
                    list.Add((byte)(reg.regnum >> 8));
                    list.Add((byte)reg.regnum);
                    list.Add((byte)count);
                    for (int i = 0; i < count; i++)
                    {
                        list.Add(reg.vbyte[i]);
                    }
                    break;
                default:
                    // Codes not built here, including CMBC_WAIT, give null instead of a frame.
                    return null;
            }
            ushort crc = CalculateCrc(list.ToArray(), list.Count);
            // The CRC is appended low byte first, as Modbus RTU sends it.
            list.Add((byte)crc);
            list.Add((byte)(crc >> 8));
            return list.ToArray();
        }

        /// <summary>
        /// 解析data开头的应答：不完整返回CMBC_WAIT，无效返回null；mbaddr为0时不检查地址
        /// </summary>
        public static CModbusReg DealMasterRcv(byte[] data, int mbaddr)
        {
            // Fewer than 5 bytes cannot hold even an exception reply, so this reports WAIT; null
            // data is treated the same way.
            if (data == null || data.Length < 5)
            {
                return new CModbusReg() { code = CModbusCode.CMBC_WAIT };
            }
            // A wrong address rejects the frame at once, without waiting for more bytes; mbaddr 0
            // accepts any address.
            if (mbaddr != 0 && data[0] != mbaddr)
            {
                return null;
            }
            CModbusReg reg = new CModbusReg() { addr = data[0], code = (CModbusCode)data[1] };
            int len;
            switch (reg.code)
            {
                case CModbusCode.CMBC_READ_DO_Regs:
                case CModbusCode.CMBC_READ_DI_Regs:
                case CModbusCode.CMBC_READ_REGs:
                case CModbusCode.CMBC_READ_AI_Regs:
                    // Read replies carry a byte count in data[2], and the frame is address, code,
                    // count, data and two CRC bytes, so count 20 gives a length of 25.
                    len = data[2] + 5;
                    // For register reads regnum counts registers (20 bytes give 10); for coil and
                    // discrete-input reads it is the byte count, not the number of bits.
                    reg.regnum = (reg.code == CModbusCode.CMBC_READ_REGs || reg.code == CModbusCode.CMBC_READ_AI_Regs) ? data[2] / 2 : data[2];
                    reg.vbyte = new byte[data[2]];
                    if (data.Length >= len)
                    {
                        // Data is copied only once the frame is complete; otherwise the length
                        // check below returns WAIT and this reg is discarded.
                        Array.Copy(data, 3, reg.vbyte, 0, data[2]);
                    }
                    break;
                case CModbusCode.CMBC_WRITE_DO_Reg:
                case CModbusCode.CMBC_WRITE_REG:
                case CModbusCode.CMBC_WRITE_MULTI_DO_Regs:
                case CModbusCode.CMBC_WRITE_REGs:
                    // Write replies echo a fixed 8 bytes: address, code, start, value or quantity,
                    // and CRC.
                    len = 8;
                    if (data.Length >= len)
                    {
                        reg.regstart = (data[2] << 8) + data[3];
                        bool single = reg.code == CModbusCode.CMBC_WRITE_DO_Reg || reg.code == CModbusCode.CMBC_WRITE_REG;
                        // Single writes report one register and keep the echoed value, while
                        // multiple writes report the echoed quantity and have no vbyte.
                        reg.regnum = single ? 1 : (data[4] << 8) + data[5];
                        reg.vbyte = single ? new byte[] { data[4], data[5] } : null;
                    }
                    break;
                default:
                    //异常应答：功能码最高位置1
                    if ((data[1] & 0x80) == 0 || !Enum.IsDefined(typeof(CModbusCode), data[1] & 0x7F))
                    {
                        // Anything else is rejected, including an exception reply for a function
                        // this enum does not define.
                        return null;
                    }
                    // An exception reply is address, code with 0x80 set, exception code and CRC.
                    // For example 01 83 02 plus CRC leaves code as the raw 0x83, which is not a
                    // CModbusCode member, and vbyte holds 02.
                    len = 5;
                    reg.vbyte = new byte[] { data[2] };
                    break;
            }
            // The full length is known only after the header; a partial frame returns a new WAIT
            // marker and drops what was parsed.
            if (data.Length < len)
            {
                return new CModbusReg() { code = CModbusCode.CMBC_WAIT };
            }
            // The CRC covers every byte before the last two and is compared low byte first; a
            // mismatch returns null.
            if (CalculateCrc(data, len - 2) != data[len - 2] + (data[len - 1] << 8))
            {
                return null;
            }
            reg.strinfo = CMethord.ToHexString(data, 0, len);
            return reg;
        }
    }
}
