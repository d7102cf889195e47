/*
 * Starts and stops the socket server, and drives each client's work from two background threads.
 * InitEvent sets up AsyncSocketServer from CSysConfig values. It then starts a send thread and a
 * receive thread. Each thread repeatedly copies the client token list, calls DealSnd or DealRcv on
 * every token, and pauses 10 ms. Close disconnects each client, closes the server and resets the
 * equipment server. Only then does it abort and join both threads.
 */
using JYAppConfig;
using System;
using System.Threading;
using TracerX;

namespace SocketServer
{
    public static class CSocketServer
    {
        private static readonly Logger Log = Logger.GetLogger("SocketServer");

        private static Thread m_txthread;

        private static Thread m_rxthread;

        public static void Close()
        {
            try
            {
                AsyncSocketUserToken[] list = null;
                // CopyList replaces the null reference with the array of tokens to visit. If
                // anything here throws, the outer catch still lets Close go on to shut down the
                // server.
                AsyncSocketServer.AsyncSocketUserTokenList.CopyList(ref list);

                for (int i = 0; i < list.Length; i++)
                {
                    // One client's failure must not keep the rest connected.
                    try
                    {
                        list[i].DisConnect();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            AsyncSocketServer.Close();
            EquipServer.CEquipServer.Init();
            try
            {
                CJYDelegateThread.EquipTreeThread();
            }
            catch (Exception)
            {
            }
            if (m_txthread != null)
            {
                // Abort raises ThreadAbortException in the worker. Join then blocks until that
                // thread has ended.
                m_txthread.Abort();
                m_txthread.Join();
            }
            if (m_rxthread != null)
            {
                m_rxthread.Abort();
                m_rxthread.Join();
            }
        }

        public static void InitEvent()
        {
            AsyncSocketServer.InitEvent(CSysConfig.ConnectMax, CSysConfig.StackMax, CSysConfig.OffLineTime, CSysConfig.ServerPort);
            // Both workers are background threads, so they do not keep the process alive when it
            // exits.
            m_txthread = new Thread(ServerTxThreadStart);
            m_txthread.IsBackground = true;
            m_txthread.Start();
            m_rxthread = new Thread(ServerRxThreadStart);
            m_rxthread.IsBackground = true;
            m_rxthread.Start();
        }

        private static void ServerTxThreadStart()
        {
            // The loop tests the thread's own IsAlive, so it runs until Abort ends it. The 10 ms
            // sleep after each pass limits how often every client is polled.
            while (m_txthread.IsAlive)
            {
                AsyncSocketUserToken[] list = null;
                AsyncSocketServer.AsyncSocketUserTokenList.CopyList(ref list);
                for (int i = 0; i < list.Length; i++)
                {
                    if (!m_txthread.IsAlive)
                    {
                        break;
                    }
                    try
                    {
                        list[i].DealSnd();
                    }
                    catch (Exception)
                    {
                    }
                }
                Thread.Sleep(10);
            }
        }

        private static void ServerRxThreadStart()
        {
            while (m_rxthread.IsAlive)
            {
                AsyncSocketUserToken[] list = null;
                AsyncSocketServer.AsyncSocketUserTokenList.CopyList(ref list);
                for (int i = 0; i < list.Length; i++)
                {
                    if (!m_txthread.IsAlive)
                    {
                        break;
                    }
                    try
                    {
                        list[i].DealRcv();
                    }
                    catch (Exception)
                    {
                    }
                }
                Thread.Sleep(10);
            }
        }
    }
}
