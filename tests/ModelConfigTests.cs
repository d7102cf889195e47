/*
 * Round-trips configuration through two serialisers: CEquipModel's byte image, where a model
 * filled in section by section is written with ToByte and read into a fresh model with Update, and
 * CSystemParam, which writes the static CSysConfig values out and reads them back. Each test sets
 * distinct values, overwrites them or starts empty, then checks that every value returns.
 */
using JYAppConfig;
using JYModel;
using Xunit;

namespace welnovan.Tests
{
    public class ModelConfigTests
    {
        [Fact]
        public void CEquipModelToByteThenUpdateGivesBackEverySection()
        {
            CEquipModel src = new CEquipModel();
            src.BasicConfig.unid = "JY0001";
            src.BasicConfig.passwrd = "654321";
            src.BasicNetConfig.dns1 = new byte[] { 10, 0, 0, 1 };
            src.BasicNetConfig.hearttime = 30;
            src.BasicNetConfig.registerinfo = "A1B2";
            src.BasicNetConfig.registerinfotype = true;
            src.BasicNetConfig.heartinfo = "beat";
            src.BasicNetConfig.heartinfotype = false;
            src.BasicNetConfig.apn = "cmnet";
            // Entries 4 and 5 are set so the check covers array items beyond the first.
            src.SerialConfig[4].baudrate = 7;
            src.SerialConfig[4].serialchannel = 3;
            src.SocketModel[5].port = 502;
            src.SocketModel[5].remotename = "host.example";

            CEquipModel dst = new CEquipModel();
            // Update returns 600 for the full image read from offset 0 and 0 for a 599-byte
            // buffer, so an image one byte short is refused.
            Assert.Equal(600, dst.Update(src.ToByte(), 0));
            Assert.Equal("JY0001", dst.BasicConfig.unid);
            Assert.Equal("654321", dst.BasicConfig.passwrd);
            Assert.Equal(new byte[] { 10, 0, 0, 1 }, dst.BasicNetConfig.dns1);
            Assert.Equal(30, dst.BasicNetConfig.hearttime);
            Assert.True(dst.BasicNetConfig.registerinfotype);
            // With registerinfotype true the register text is treated as hex bytes and comes back
            // as space-separated pairs, "A1 B2 " with a trailing space, while heartinfo with its
            // type false returns as plain text.
            Assert.Equal("A1 B2 ", dst.BasicNetConfig.registerinfo);
            Assert.False(dst.BasicNetConfig.heartinfotype);
            Assert.Equal("beat", dst.BasicNetConfig.heartinfo);
            Assert.Equal("cmnet", dst.BasicNetConfig.apn);
            Assert.Equal(7, dst.SerialConfig[4].baudrate);
            Assert.Equal(3, dst.SerialConfig[4].serialchannel);
            Assert.Equal(502, dst.SocketModel[5].port);
            Assert.Equal("host.example", dst.SocketModel[5].remotename);
            Assert.Equal(0, dst.Update(new byte[599], 0));
        }

        [Fact]
        public void CSystemParamWriteThenReadGivesTheValuesBack()
        {
            CSysConfig.ServerPort = 60123;
            CSysConfig.CycleTime = 7;
            CSysConfig.ConnectMax = 12;
            CSysConfig.StackMax = 4096;
            CSysConfig.OffLineTime = 90;
            CSystemParam.Config_SystemParam_Write();
            // The static values are overwritten with 1 so the asserts below can pass only if
            // Config_SystemParam_Read restores the written values.
            CSysConfig.ServerPort = 1;
            CSysConfig.CycleTime = 1;
            CSysConfig.ConnectMax = 1;
            CSysConfig.StackMax = 1;
            CSysConfig.OffLineTime = 1;
            CSystemParam.Config_SystemParam_Read();
            Assert.Equal(60123, CSysConfig.ServerPort);
            Assert.Equal(7, CSysConfig.CycleTime);
            Assert.Equal(12, CSysConfig.ConnectMax);
            Assert.Equal(4096, CSysConfig.StackMax);
            Assert.Equal(90, CSysConfig.OffLineTime);
            // Writes a second set so the stored configuration ends with these values rather than
            // the test's.
            CSysConfig.ServerPort = 60000;
            CSysConfig.CycleTime = 60;
            CSysConfig.ConnectMax = 100;
            CSysConfig.StackMax = 2048;
            CSysConfig.OffLineTime = 600;
            CSystemParam.Config_SystemParam_Write();
        }
    }
}
