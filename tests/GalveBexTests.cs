using System;
using System.IO;
using System.Threading;
using GalveBex;
using Xunit;

namespace welnovan.Tests
{
    public class GalveBexTests
    {
        [Fact]
        public void CHexConvertsHexTextLengthPrefixAndIp()
        {
            // Text shorter than the length is padded with zero bytes up to 4.
            Assert.Equal(new byte[] { 0x41, 0x42, 0, 0 }, CHex.StringtoHex("AB", 4));
            Assert.Equal(new byte[] { 0xAB, 0x01, 0x20 }, CHex.StringtoHex("ab 01-2", 3, true, 0x20));
            Assert.Equal(new byte[] { 2, 0x41, 0x42, 0 }, CHex.StringtoLenByte("AB", 4));
            // Hex content sets the 0x80 bit of the length byte, so two hex bytes give 0x82, while
            // the two text bytes above give plain 2.
            Assert.Equal(new byte[] { 0x82, 0x12, 0x34, 0 }, CHex.StringtoLenByte("12 34", 4, true));
            // Reading stops at the first zero byte, so the 0x43 after it is dropped.
            Assert.Equal("AB", CHex.HextoString(new byte[] { 0x41, 0x42, 0, 0x43 }, 0, 4));
            Assert.Equal("41 42 ", CHex.HextoString(new byte[] { 0x41, 0x42 }, 0, 2, true));
            Assert.Equal(0x1234, CHex.bytetou16(CHex.u16tobyte(0x1234), 0));
            Assert.Equal("192.168.0.7", CHex.iptostring(CHex.stringtoip("192.168.0.7")));
            Assert.Equal("0.0.0.0", CHex.iptostring(new byte[2]));
        }

        [Fact]
        public void CXMLConfigSetParamKeepsOtherKeys()
        {
            string name = "Config\\JY_Test.xml";
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config/JY_Test.xml"));
            CXMLConfig cfg = new CXMLConfig(name, "Test");
            cfg.setParam("A", "1");
            cfg.setParam("B", "2");
            cfg.setParam("A", "3");
            Assert.Equal("3", cfg.getParam("A"));
            Assert.Equal("2", cfg.getParam("B"));
            Assert.Null(cfg.getParam("C"));
            // A key that is not a valid XML name must not disturb the keys already stored.
            cfg.setParam("not a name", "4");
            Assert.Equal("3", cfg.getParam("A"));
            // Another section of the same file sees none of the Test section's keys.
            Assert.Empty(new CXMLConfig(name, "Other").getParams());
        }

        [Fact]
        public void CLogQueueAddLogReachesTheLogFile()
        {
            CLogQueue.InitEvent();
            string text = "log-" + Guid.NewGuid();
            CLogQueue.AddLog(LogType.warn, text);
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            bool found = false;
            for (int i = 0; i < 100 && !found; i++)
            {
                Thread.Sleep(50);
                foreach (string f in Directory.GetFiles(dir, "WelnoVan_*.txt"))
                {
                    // ReadWrite sharing lets the file be read while the logger may still be
                    // appending to it.
                    using (var s = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // The empty field between the tabs is the thread name, which is empty for
                        // the queue's writer thread.
                        found |= new StreamReader(s).ReadToEnd().Contains("\tWarn\tCLogQueue\t\t" + text);
                    }
                }
            }
            CLogQueue.Close();
            Assert.True(found);
        }
    }
}
