/*
 * Runs the socket server against simulated devices and raw TCP clients and checks what the server
 * records about them. xUnit builds a new instance for each test, so the constructor points the
 * database at SQLite, moves the listener to port 60100 and starts it, and Dispose stops it. Tests
 * connect a client, then poll the static CEquipServer.m_EquipInfo map until the device's model
 * matches. Handlers and settings are static, so tests that change them restore them in finally
 * blocks.
 */
using System;
using System.Linq;
using System.Threading;
using EquipServer;
using JYAppConfig;
using JYDAL;
using JYDbUtility;
using JYDevice;
using JYModel;
using SocketServer;
using Xunit;

namespace welnovan.Tests
{
    public class SocketServerTests : IDisposable
    {
        public SocketServerTests()
        {
            CDBHelp.ProviderType = DbProviderType.SQLite;
            CDBHelp.ConnStr = DbProviderInfo.dbDefaultConnStr[2];
            CSysConfig.ServerPort = 60100;
            CSocketServer.InitEvent();
        }

        public void Dispose()
        {
            CSocketServer.Close();
            CSysConfig.ServerPort = 60000;
        }

        /// <summary>
        /// Starts a simulated device whose AI channels are filled from values, with AINum set to
        /// their count. DI is fixed at 0x05 (bits 0 and 2), which DeviceLogsIn expects back in
        /// regdi[0].
        /// </summary>
        static CDevice Connect(string sn, int aimode = 0, bool inverse = false, params double[] values)
        {
            CDevice device = new CDevice() { SN = sn, AIMode = aimode, Inverse = inverse, AINum = values.Length, DI = 0x05 };
            values.CopyTo(device.AI, 0);
            device.Start("localhost", CSysConfig.ServerPort);
            return device;
        }

        /// <summary>
        /// Polls every 50 ms for up to 300 tries, about 15 s, until the device is registered and
        /// the condition holds. The asserts after the loop turn a timeout into a failure, and info
        /// is null if the last lookup missed.
        /// </summary>
        static sys_EquipNowModel WaitFor(string sn, Func<sys_EquipNowModel, bool> done)
        {
            CEquipInfo info = null;
            for (int i = 0; i < 300; i++)
            {
                if (CEquipServer.m_EquipInfo.TryGetValue(sn, out info) && done(info.m_equipnowmodel))
                {
                    break;
                }
                Thread.Sleep(50);
            }
            Assert.NotNull(info);
            Assert.True(done(info.m_equipnowmodel));
            return info.m_equipnowmodel;
        }

        [Fact]
        public void DeviceLogsIn()
        {
            // The tree event is raised from server threads, so the count uses Interlocked.
            int trees = 0;
            CJYDelegateThread.EquipTreeDelegate tree = () => Interlocked.Increment(ref trees);
            CJYDelegateThread.EquipTreeThread += tree;
            DataTests.StartQueue();
            // Removing any earlier login event lets the check below expect exactly one row from
            // this run.
            using (CDBHelp hp = new CDBHelp())
            {
                hp.ExecuteNonQuery("DELETE FROM info_event WHERE EventID='Equip_LOGIN1'", null);
            }
            try
            {
                Connect("LOGIN1", 0, false, 3);
                sys_EquipNowModel model = WaitFor("LOGIN1", m => m.ainum == 1);
                Assert.Equal(5, model.regdi[0]);
                Assert.Contains("127.0.0.1", model.ip);
                Assert.True(trees >= 2);
                using (CDBHelp hp = new CDBHelp())
                {
                    // Waits up to 100 × 50 ms for the login event row to be written before it is
                    // counted.
                    for (int i = 0; i < 100 && Convert.ToInt32(hp.ExecuteScalar("SELECT count(*) FROM info_event WHERE EventID='Equip_LOGIN1'", null)) == 0; i++)
                    {
                        Thread.Sleep(50);
                    }
                    Assert.Equal(1, Convert.ToInt32(hp.ExecuteScalar("SELECT count(*) FROM info_event WHERE EventID='Equip_LOGIN1'", null)));
                }
            }
            finally
            {
                // EquipTreeThread is static, so the handler would otherwise keep counting in later
                // tests.
                CJYDelegateThread.EquipTreeThread -= tree;
            }
        }

        [Fact]
        public void TheTreeRefreshOfANewConnectionListsIt()
        {
            // The handler runs on other threads, so the remote ports of the connected tokens go
            // into a concurrent bag.
            System.Collections.Concurrent.ConcurrentBag<int> ports = new System.Collections.Concurrent.ConcurrentBag<int>();
            CJYDelegateThread.EquipTreeDelegate tree = () =>
            {
                AsyncSocketUserToken[] list = null;
                AsyncSocketServer.AsyncSocketUserTokenList.CopyList(ref list);
                foreach (AsyncSocketUserToken token in list.Where(t => t.ConnectSocket != null))
                {
                    ports.Add(((System.Net.IPEndPoint)token.ConnectSocket.RemoteEndPoint).Port);
                }
            };
            CJYDelegateThread.EquipTreeThread += tree;
            try
            {
                // This client sends nothing. Its local port is the server's remote port for it, so
                // finding that port shows that a bare connection raised a tree refresh that listed
                // it. The wait is at most 2 s.
                using (System.Net.Sockets.TcpClient silent = new System.Net.Sockets.TcpClient("localhost", CSysConfig.ServerPort))
                {
                    int port = ((System.Net.IPEndPoint)silent.Client.LocalEndPoint).Port;
                    for (int i = 0; i < 40 && !ports.Contains(port); i++)
                    {
                        Thread.Sleep(50);
                    }
                    Assert.Contains(port, ports);
                }
            }
            finally
            {
                CJYDelegateThread.EquipTreeThread -= tree;
            }
        }

        [Fact]
        public void AIValuesAreDecodedInEachModeAndRegisterOrder()
        {
            // Each device sends two AI values in mode 0, 1 or 2. The R devices also set Inverse
            // and must decode to the same numbers, so both register orders are read. A nonzero
            // regai[1] means both channels have arrived.
            Connect("AI0", 0, false, -12, 300);
            Connect("AI1", 1, false, -70000, 5);
            Connect("AI1R", 1, true, -70000, 5);
            Connect("AI2", 2, false, 12.5, -0.25);
            Connect("AI2R", 2, true, 12.5, -0.25);
            Assert.Equal(300, WaitFor("AI0", m => m.regai[1] != 0).regai[1]);
            Assert.Equal(-12, WaitFor("AI0", m => m.regai[1] != 0).regai[0]);
            Assert.Equal(-70000, WaitFor("AI1", m => m.regai[1] != 0).regai[0]);
            Assert.Equal(-70000, WaitFor("AI1R", m => m.regai[1] != 0).regai[0]);
            Assert.Equal(-0.25, WaitFor("AI2", m => m.regai[1] != 0).regai[1]);
            Assert.Equal(12.5, WaitFor("AI2R", m => m.regai[1] != 0).regai[0]);
        }

        [Fact]
        public void QueuedOperationsSwitchTheDevicesOutputs()
        {
            // Bits are traced from 0 with a 1-based IO. OPEN 3 sets bit 2 (4), DIR 1 toggles bit 0
            // (5), DIR 3 toggles bit 2 (1) and CLOSE 1 gives 0. AOPEN sets all eight (0xFF), CLOSE
            // 2 clears bit 1 (0xFD) and ADIR inverts all eight (0x02).
            CDevice device = Connect("DO1");
            WaitFor("DO1", m => m.donum == 8);
            CEquipServer.AddOprParam("OPEN", "DO1", 3, 0, 0, 0);
            Assert.Equal(4, WaitFor("DO1", m => m.regdo[0] == 4).regdo[0]);
            // device.DO shows that the write reached the device itself, not only the server's
            // model.
            Assert.Equal(4u, device.DO);
            CEquipServer.AddOprParam("DIR", "DO1", 1, 0, 0, 0);
            WaitFor("DO1", m => m.regdo[0] == 5);
            CEquipServer.AddOprParam("DIR", "DO1", 3, 0, 0, 0);
            WaitFor("DO1", m => m.regdo[0] == 1);
            CEquipServer.AddOprParam("CLOSE", "DO1", 1, 0, 0, 0);
            WaitFor("DO1", m => m.regdo[0] == 0);
            CEquipServer.AddOprParam("AOPEN", "DO1", 0, 0, 0, 0);
            WaitFor("DO1", m => m.regdo[0] == 0xFF);
            Assert.Equal(0xFFu, device.DO);
            CEquipServer.AddOprParam("CLOSE", "DO1", 2, 0, 0, 0);
            WaitFor("DO1", m => m.regdo[0] == 0xFD);
            CEquipServer.AddOprParam("ADIR", "DO1", 0, 0, 0, 0);
            WaitFor("DO1", m => m.regdo[0] == 0x02);
        }

        [Fact]
        public void AutoSendReachesTheHoldingRegisters()
        {
            CDevice device = Connect("AUTO1");
            WaitFor("AUTO1", m => m.donum == 8);
            // The last three arguments must land in holding registers 1006 to 1008 in order; the
            // loop waits up to 5 s for 1008.
            CEquipServer.AddOprParam("AutoSend", "AUTO1", 0, 3, 300, 5);
            for (int i = 0; i < 100 && device.Holding[1008] == 0; i++)
            {
                Thread.Sleep(50);
            }
            Assert.Equal(new ushort[] { 3, 300, 5 }, new[] { device.Holding[1006], device.Holding[1007], device.Holding[1008] });
        }

        [Fact]
        public void CloseDropsEveryConnectionAndForgetsTheDevices()
        {
            Connect("CLOSE1");
            Connect("CLOSE2");
            WaitFor("CLOSE1", m => m.donum == 8);
            WaitFor("CLOSE2", m => m.donum == 8);
            // After Close, the token list and the device map must both be empty, and a second
            // InitEvent must accept a new device.
            CSocketServer.Close();
            AsyncSocketUserToken[] list = null;
            AsyncSocketServer.AsyncSocketUserTokenList.CopyList(ref list);
            Assert.Empty(list);
            Assert.Empty(CEquipServer.m_EquipInfo);
            CSocketServer.InitEvent();
            Connect("CLOSE3");
            WaitFor("CLOSE3", m => m.donum == 8);
        }
    
        [Fact]
        public void ConnectionsBeyondTheMaximumAndSilentOnesAreClosed()
        {
            // The server is stopped first so that it restarts with a limit of one connection and
            // OffLineTime 2.
            CSocketServer.Close();
            CSysConfig.ConnectMax = 1;
            CSysConfig.OffLineTime = 2;
            try
            {
                CSocketServer.InitEvent();
                using (System.Net.Sockets.TcpClient first = new System.Net.Sockets.TcpClient("localhost", CSysConfig.ServerPort))
                using (System.Net.Sockets.TcpClient second = new System.Net.Sockets.TcpClient("localhost", CSysConfig.ServerPort))
                {
                    // The receive timeout makes a hang fail instead of blocking. Read returning 0
                    // means the server closed the socket. The second client is refused at once,
                    // and the silent first one is dropped 0.5 to 5 s later.
                    second.ReceiveTimeout = first.ReceiveTimeout = 8000;
                    Assert.Equal(0, second.GetStream().Read(new byte[1], 0, 1));
                    DateTime start = DateTime.Now;
                    Assert.Equal(0, first.GetStream().Read(new byte[1], 0, 1));
                    Assert.InRange((DateTime.Now - start).TotalSeconds, 0.5, 5);
                }
            }
            finally
            {
                // Restores the usual limits for later tests; Dispose stops this restarted server.
                CSysConfig.ConnectMax = 100;
                CSysConfig.OffLineTime = 600;
            }
        }
    }
}
