/*
 * Defines the function codes and the record passed to DealMasterSnd and returned by DealMasterRcv.
 * Each enum value equals the Modbus function byte, so casting a received byte gives the member
 * directly. CMBC_WAIT is 0x100, above any byte value, so no frame can produce it.
 */
namespace JYModbus
{
    /// <summary>
    /// Modbus功能码，CMBC_WAIT表示应答尚未接收完整
    /// </summary>
    public enum CModbusCode
    {
        CMBC_READ_DO_Regs = 0x01,
        CMBC_READ_DI_Regs = 0x02,
        CMBC_READ_REGs = 0x03,
        CMBC_READ_AI_Regs = 0x04,
        CMBC_WRITE_DO_Reg = 0x05,
        CMBC_WRITE_REG = 0x06,
        CMBC_WRITE_MULTI_DO_Regs = 0x0F,
        CMBC_WRITE_REGs = 0x10,
        CMBC_WAIT = 0x100
    }

    /// <summary>
    /// 一次Modbus请求或应答
    /// </summary>
    public class CModbusReg
    {
        public int addr;
        /// <summary>
        /// Holds the raw function byte, which for an exception reply is a value with 0x80 set that
        /// lies outside the enum.
        /// </summary>
        public CModbusCode code;
        public int regstart;
        public int regnum;
        /// <summary>
        /// The payload of a write request, or the data bytes of a parsed read reply.
        /// </summary>
        public byte[] vbyte;
        /// <summary>
        /// The hex text of the whole received frame, set by DealMasterRcv.
        /// </summary>
        public string strinfo = "";
        /// <summary>
        /// DealMasterRcv leaves this empty; only the second constructor sets it.
        /// </summary>
        public string SN = "";

        public CModbusReg()
        {
        }

        public CModbusReg(int addr, CModbusCode code, int regstart, int regnum, byte[] vbyte = null, string sn = "")
        {
            this.addr = addr;
            this.code = code;
            this.regstart = regstart;
            this.regnum = regnum;
            this.vbyte = vbyte;
            this.SN = sn;
        }
    }
}
