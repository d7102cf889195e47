/*
 * Checks the JYModbus frame builder and reply parser, the byte-order helpers in CMethord, parsing
 * of a device's 40-byte heartbeat block into sys_EquipUNIDModel, and the per-device operation
 * queue in CEquipServer. Frames are written as hex strings and turned into bytes by Hex, and built
 * frames are turned back into hex by Frame, so expectations are compared as text. The operation
 * test calls CEquipServer.Init at the start and again at the end because that queue is static and
 * also used by the service tests.
 */
using System;
using EquipServer;
using JYModbus;
using Xunit;

namespace welnovan.Tests
{
    public class ModbusEquipTests
    {
        /// <summary>
        /// Reads two hex digits per byte; an odd trailing digit is dropped because the length is
        /// halved.
        /// </summary>
        static byte[] Hex(string s)
        {
            byte[] b = new byte[s.Length / 2];
            for (int i = 0; i < b.Length; i++)
            {
                b[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
            }
            return b;
        }

        static string Frame(CModbusReg reg)
        {
            byte[] b = CModbus.DealMasterSnd(reg);
            return CMethord.ToHexString(b, 0, b.Length);
        }

        [Fact]
        public void DealMasterSndBuildsEachFrameWithItsCrc()
        {
            // Each expected frame is the request for the register arguments given, ending in its
            // two check bytes; a CMBC_WAIT register builds no frame, so DealMasterSnd returns
            // null.
            Assert.Equal("FE0403E80014647A", Frame(new CModbusReg(254, CModbusCode.CMBC_READ_AI_Regs, 1000, 20)));
            Assert.Equal("01050002FF002DFA", Frame(new CModbusReg(1, CModbusCode.CMBC_WRITE_DO_Reg, 2, 1, new byte[] { 0xFF, 0 })));
            Assert.Equal("010F0000000A02FF03E4C9", Frame(new CModbusReg(1, CModbusCode.CMBC_WRITE_MULTI_DO_Regs, 0, 10, new byte[] { 0xFF, 0x03 })));
            Assert.Equal("011003EE0003060003012C00034853", Frame(new CModbusReg(1, CModbusCode.CMBC_WRITE_REGs, 1006, 3, Hex("0003012C0003"))));
            Assert.Null(CModbus.DealMasterSnd(new CModbusReg(1, CModbusCode.CMBC_WAIT, 0, 1)));
        }

        [Fact]
        public void DealMasterRcvParsesEachReplyKind()
        {
            // The second argument is the address the reply must come from; besides the parsed
            // fields, the parser keeps the valid frame as hex in strinfo, without the extra
            // trailing byte that was passed in.
            CModbusReg reg = CModbus.DealMasterRcv(Hex("01010105918B00"), 1);
            Assert.Equal(CModbusCode.CMBC_READ_DO_Regs, reg.code);
            Assert.Equal(1, reg.regnum);
            Assert.Equal(new byte[] { 5 }, reg.vbyte);
            Assert.Equal("01010105918B", reg.strinfo);

            reg = CModbus.DealMasterRcv(Hex("010404000AFFFE1BF6"), 1);
            Assert.Equal(CModbusCode.CMBC_READ_AI_Regs, reg.code);
            Assert.Equal(2, reg.regnum);
            // bytetos16 reads the two bytes at the offset as a signed value, so the second
            // register comes back as -2.
            Assert.Equal(-2, CMethord.bytetos16(reg.vbyte, 2));

            // With 0 passed as the address this reply is still accepted.
            reg = CModbus.DealMasterRcv(Hex("01050002FF002DFA"), 0);
            Assert.Equal(CModbusCode.CMBC_WRITE_DO_Reg, reg.code);
            Assert.Equal(2, reg.regstart);
            Assert.Equal(0xFF, reg.vbyte[0]);

            reg = CModbus.DealMasterRcv(Hex("011003EE0003E079"), 1);
            Assert.Equal(CModbusCode.CMBC_WRITE_REGs, reg.code);
            Assert.Equal(1006, reg.regstart);
            Assert.Equal(3, reg.regnum);

            // An exception reply keeps its raw function code, cast from 0x84, and strinfo holds
            // the five-byte frame as ten hex characters.
            reg = CModbus.DealMasterRcv(Hex("018402C2C1"), 1);
            Assert.Equal((CModbusCode)0x84, reg.code);
            Assert.Equal(10, reg.strinfo.Length);
        }

        [Fact]
        public void DealMasterRcvRejectsBadCrcWrongAddressAndWaitsForTheRest()
        {
            // The same read reply accepted in the previous test but with its last byte changed, so
            // the check fails and null comes back.
            Assert.Null(CModbus.DealMasterRcv(Hex("010404000AFFFE1BF7"), 1));
            // The correct frame is refused too when a different address is expected.
            Assert.Null(CModbus.DealMasterRcv(Hex("010404000AFFFE1BF6"), 2));
            Assert.Null(CModbus.DealMasterRcv(Hex("0107000000"), 1));
            // A frame cut short gives a CMBC_WAIT register instead of null, so the caller knows to
            // wait for more bytes; both inputs are prefixes of valid frames used above.
            Assert.Equal(CModbusCode.CMBC_WAIT, CModbus.DealMasterRcv(Hex("010404000AFF"), 1).code);
            Assert.Equal(CModbusCode.CMBC_WAIT, CModbus.DealMasterRcv(Hex("01050002FF"), 1).code);
        }

        [Fact]
        public void ThirtyTwoBitValuesReadInBothRegisterOrders()
        {
            // The third argument swaps the two 16-bit words: 0000 FFFF read normally is 65535,
            // while swapped it is read as FFFF 0000, which is -65536; likewise 0000 41C8 swapped
            // becomes 41C8 0000, the float 25.
            byte[] value = Hex("FFFFFFFE" + "0000FFFF");
            Assert.Equal(-2L, CMethord.bytetolong(value, 0, false));
            Assert.Equal(65535L, CMethord.bytetolong(value, 4, false));
            Assert.Equal(-65536L, CMethord.bytetolong(value, 4, true));
            byte[] f = Hex("41480000" + "000041C8");
            Assert.Equal(12.5f, CMethord.bytetofloat(f, 0, false));
            Assert.Equal(25f, CMethord.bytetofloat(f, 4, true));
        }

        /// <summary>
        /// Lays out a 40-byte heartbeat: the ASCII SN from byte 0, then eight big-endian words from
        /// byte 12 whose high bytes stay zero, so each value must fit in one byte; bytes 28 and 35
        /// are expected back as regdi[0] and regdo[3].
        /// </summary>
        static byte[] Heartbeat(string sn, int aimode, int ai, int di, int dout, int inverse)
        {
            byte[] b = new byte[40];
            System.Text.Encoding.ASCII.GetBytes(sn).CopyTo(b, 0);
            // Word order: 7 is expected as PRODUCTID and 3 as mbaddr, then the AI mode, AI, DI and
            // DO counts, a zero word, and the inverse flag.
            int[] words = { 7, 3, aimode, ai, di, dout, 0, inverse };
            for (int i = 0; i < words.Length; i++)
            {
                b[12 + i * 2 + 1] = (byte)words[i];
            }
            b[28] = 0x81;
            b[35] = 0x02;
            return b;
        }

        [Fact]
        public void HeartbeatParsesAndRejectsBadBlocks()
        {
            sys_EquipUNIDModel model = new sys_EquipUNIDModel();
            // With aimode 1 the test expects aireturnnum to be twice the AI word (8 gives 16),
            // while with aimode 0 and AI 4 it stays 4.
            Assert.True(model.UpdateByte(Heartbeat("JY0001", 1, 8, 16, 8, 1)));
            Assert.Equal("JY0001", model.sn);
            Assert.Equal(7, model.PRODUCTID);
            Assert.Equal(3, model.mbaddr);
            Assert.Equal(16, model.aireturnnum);
            Assert.Equal(16, model.dinum);
            Assert.True(model.IsInverse);
            Assert.Equal(0x81, model.regdi[0]);
            Assert.Equal(0x02, model.regdo[3]);
            Assert.True(model.UpdateByte(Heartbeat("JY0002", 0, 4, 0, 8, 0)));
            Assert.Equal(4, model.aireturnnum);

            // A block shorter than 40 bytes, an empty SN and counts just past the accepted ones
            // (AI 17, DI 33, DO 33) are each rejected, and the SN check at the end shows a
            // rejected block leaves the model as the last good block set it.
            Assert.False(model.UpdateByte(new byte[39]));
            Assert.False(model.UpdateByte(Heartbeat("", 0, 4, 0, 8, 0)));
            Assert.False(model.UpdateByte(Heartbeat("X", 0, 17, 0, 8, 0)));
            Assert.False(model.UpdateByte(Heartbeat("X", 0, 4, 33, 8, 0)));
            Assert.False(model.UpdateByte(Heartbeat("X", 0, 4, 0, 33, 0)));
            Assert.Equal("JY0002", model.sn);
        }

        [Fact]
        public void OperationsAreKeptApartPerDeviceAndInOrder()
        {
            CEquipServer.Init();
            CEquipServer.AddOprParam("OPEN", "A", 1, 0, 0, 0);
            CEquipServer.AddOprParam("CLOSE", "B", 2, 0, 0, 0);
            CEquipServer.AddOprParam("DIR", "A", 3, 4, 5, 6);
            // GetOprParam hands back the oldest operation queued for that device and removes it,
            // so A yields OPEN, then DIR, then null, while B's entry stays until Init clears
            // everything.
            Assert.Equal("OPEN", CEquipServer.GetOprParam("A").OprType);
            COprParam dir = CEquipServer.GetOprParam("A");
            Assert.Equal(new[] { 3, 4, 5, 6 }, new[] { dir.IO, dir.Cnt, dir.Time1, dir.Time2 });
            Assert.Null(CEquipServer.GetOprParam("A"));
            Assert.Null(CEquipServer.GetOprParam("C"));
            CEquipServer.Init();
            Assert.Null(CEquipServer.GetOprParam("B"));
        }
    }
}
