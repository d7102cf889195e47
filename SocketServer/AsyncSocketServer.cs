/*
 * Runs a TCP listener with a fixed pool of connection tokens created up front. InitEvent must run
 * once before any connection: it wires each token's receive and send completions to IO_Completed,
 * then binds, starts the accept loop and starts a one-second idle timer. Each accepted socket
 * takes a pooled token, joins the connection list and m_activeTime, and gets a receive loop that
 * appends data to the token's ReceiveBuffer. m_activeTime also decides ownership: the thread that
 * removes a token from it closes the socket and returns the token to the pool. Receive errors,
 * send errors, the idle timeout and Close therefore cannot release one token twice.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SocketServer
{
    /// <summary>
    /// TCP监听与连接管理：接收数据写入令牌的ReceiveBuffer，由CSocketServer的线程处理
    /// </summary>
    public static class AsyncSocketServer
    {
        /// <summary>
        /// 当前连接
        /// </summary>
        public static AsyncSocketUserTokenList AsyncSocketUserTokenList = new AsyncSocketUserTokenList();

        private static Socket m_listenSocket;
        private static AsyncSocketUserTokenPool m_tokenPool;
        /// <summary>
        /// The idle limit in seconds, compared with the last receive time by CheckOffLine.
        /// </summary>
        private static int m_offLineTime;
        //各连接最后收到数据的时间
        private static ConcurrentDictionary<AsyncSocketUserToken, DateTime> m_activeTime = new ConcurrentDictionary<AsyncSocketUserToken, DateTime>();
        /// <summary>
        /// Its callback runs on a thread-pool thread, at the same time as socket completions.
        /// </summary>
        private static Timer m_checkTimer;

        public static void InitEvent(int connectMax, int stackMax, int offLineTime, int port)
        {
            m_offLineTime = offLineTime;
            m_tokenPool = new AsyncSocketUserTokenPool(connectMax);
            // All tokens and their buffers are allocated here and the pool never grows, so
            // connectMax is the hard connection limit.
            for (int i = 0; i < connectMax; i++)
            {
                AsyncSocketUserToken token = new AsyncSocketUserToken(stackMax);
                token.ReceiveEventArgs.Completed += IO_Completed;
                token.SendEventArgs.Completed += IO_Completed;
                m_tokenPool.Push(token);
            }
            m_listenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            m_listenSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            m_listenSocket.Bind(new IPEndPoint(IPAddress.Any, port));
            // The pending-connection backlog is also connectMax.
            m_listenSocket.Listen(connectMax);
            SocketAsyncEventArgs acceptArgs = new SocketAsyncEventArgs();
            // The listen socket is stored in UserToken so ProcessAccept can tell whether it is
            // still the current listener.
            acceptArgs.UserToken = m_listenSocket;
            acceptArgs.Completed += (sender, e) => ProcessAccept(e);
            StartAccept(acceptArgs);
            // The first check runs after one second, then every second.
            m_checkTimer = new Timer(CheckOffLine, null, 1000, 1000);
        }

        public static void Close()
        {
            if (m_checkTimer != null)
            {
                m_checkTimer.Dispose();
                m_checkTimer = null;
            }
            // Closing the listener ends the accept loop: a pending accept either reaches
            // ProcessAccept, which sees that the listener no longer matches, or ends in the
            // ObjectDisposedException catch.
            if (m_listenSocket != null)
            {
                m_listenSocket.Close();
                m_listenSocket = null;
            }
            AsyncSocketUserToken[] list = null;
            // Works on a copy, so CloseClientSocket can remove entries while the loop runs.
            AsyncSocketUserTokenList.CopyList(ref list);
            foreach (AsyncSocketUserToken token in list)
            {
                CloseClientSocket(token);
            }
        }

        private static void StartAccept(SocketAsyncEventArgs acceptArgs)
        {
            Socket listen = (Socket)acceptArgs.UserToken;
            // AcceptSocket is reset before the args are reused, because a non-null AcceptSocket
            // would be used as the socket for the next accept.
            acceptArgs.AcceptSocket = null;
            // An ObjectDisposedException means the listener was closed, and the accept loop ends
            // quietly.
            try
            {
                // false means the accept finished synchronously and Completed will not fire, so
                // the result is handled here.
                if (!listen.AcceptAsync(acceptArgs))
                {
                    ProcessAccept(acceptArgs);
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static void ProcessAccept(SocketAsyncEventArgs acceptArgs)
        {
            //监听已关闭
            if (acceptArgs.UserToken != m_listenSocket)
            {
                // A socket accepted after the listener was closed or replaced is dropped, and the
                // loop is not restarted.
                acceptArgs.AcceptSocket?.Close();
                return;
            }
            Socket socket = acceptArgs.AcceptSocket;
            if (acceptArgs.SocketError == SocketError.Success && socket != null)
            {
                AsyncSocketUserToken token = null;
                // Count and Pop run together under the pool lock, so two accepts cannot both take
                // the last token.
                lock (m_tokenPool)
                {
                    if (m_tokenPool.Count > 0)
                    {
                        token = m_tokenPool.Pop();
                    }
                }
                if (token == null)
                {
                    //超过最大连接数
                    socket.Close();
                }
                else
                {
                    // Marked active before receiving starts, because CloseClientSocket only acts
                    // on tokens found in m_activeTime.
                    m_activeTime[token] = DateTime.Now;
                    //先加入列表：设置ConnectSocket时刷新的树要列出这个连接
                    AsyncSocketUserTokenList.Add(token);
                    token.ConnectSocket = socket;
                    // Starts the receive loop, which re-arms itself until the connection closes.
                    StartReceive(token);
                }
            }
            // The same args object is reused for the next accept whatever happened to this one,
            // failed accepts included.
            StartAccept(acceptArgs);
        }

        private static void StartReceive(AsyncSocketUserToken token)
        {
            try
            {
                // A synchronous completion is handled inline, as with accept.
                if (!token.ConnectSocket.ReceiveAsync(token.ReceiveEventArgs))
                {
                    ProcessReceive(token.ReceiveEventArgs);
                }
            }
            catch (Exception)
            {
                // Any failure to start a receive, such as a socket already closed by another
                // thread, closes the connection.
                CloseClientSocket(token);
            }
        }

        private static void IO_Completed(object sender, SocketAsyncEventArgs e)
        {
            AsyncSocketUserToken token = (AsyncSocketUserToken)e.UserToken;
            // Both args of every token share this handler; LastOperation tells a receive from a
            // send.
            if (e.LastOperation == SocketAsyncOperation.Receive)
            {
                ProcessReceive(e);
            }
            else if (e.SocketError == SocketError.Success)
            {
                // Only successful sends reach SendCompleted; a failed send closes the connection.
                token.SendCompleted();
            }
            else
            {
                CloseClientSocket(token);
            }
        }

        private static void ProcessReceive(SocketAsyncEventArgs e)
        {
            AsyncSocketUserToken token = (AsyncSocketUserToken)e.UserToken;
            // Zero bytes means the peer closed the connection; a null ConnectSocket means the
            // token was already released.
            if (e.SocketError != SocketError.Success || e.BytesTransferred == 0 || token.ConnectSocket == null)
            {
                CloseClientSocket(token);
                return;
            }
            // The bytes are appended without parsing; framing is left to the reader of
            // ReceiveBuffer.
            token.ReceiveBuffer.WriteBuffer(e.Buffer, e.Offset, e.BytesTransferred);
            //已在关闭的连接不再加回
            DateTime last;
            if (m_activeTime.TryGetValue(token, out last))
            {
                // TryUpdate only replaces the exact value read above, so if CloseClientSocket
                // removed the entry in between, the entry is not added back as an indexer
                // assignment would do.
                m_activeTime.TryUpdate(token, DateTime.Now, last);
            }
            // Re-arms the receive for the next chunk.
            StartReceive(token);
        }

        public static bool SendAsyncEvent(Socket socket, SocketAsyncEventArgs args, byte[] buffer, int offset, int count)
        {
            // Returns false without sending when the socket is null or not connected; true only
            // means the send was started.
            if (socket == null || !socket.Connected)
            {
                return false;
            }
            // The args refer to the caller's buffer directly, so its bytes must stay unchanged
            // until the send completes.
            args.SetBuffer(buffer, offset, count);
            if (!socket.SendAsync(args))
            {
                // A synchronous completion goes to the same handler, so SendCompleted still runs.
                IO_Completed(socket, args);
            }
            return true;
        }

        private static void CloseClientSocket(AsyncSocketUserToken token)
        {
            //只有先移除时间的线程关闭连接，不加锁：ConnectSocket = null 会通过Invoke刷新界面
            DateTime time;
            Socket socket = token.ConnectSocket;
            // TryRemove succeeds for only one caller; every other caller, and any token without a
            // socket, returns here.
            if (socket == null || !m_activeTime.TryRemove(token, out time))
            {
                return;
            }
            try
            {
                // Shutdown can throw when the peer has already reset the connection; the socket is
                // closed either way.
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            socket.Close();
            // The token leaves the list before ConnectSocket is cleared, the reverse of the order
            // used on accept.
            AsyncSocketUserTokenList.Remove(token);
            try
            {
                token.ConnectSocket = null;
            }
            finally
            {
                // The finally block returns the token to the pool even if clearing ConnectSocket
                // throws, so the pool does not shrink.
                m_tokenPool.Push(token);
            }
        }

        //超时未收到数据的连接断开
        private static void CheckOffLine(object state)
        {
            // Iterates a snapshot, and each expired token goes through CloseClientSocket, so a
            // close running at the same time cannot release it twice.
            AsyncSocketUserToken[] list = null;
            AsyncSocketUserTokenList.CopyList(ref list);
            foreach (AsyncSocketUserToken token in list)
            {
                DateTime time;
                // Example: with m_offLineTime 60 and the last data at 10:00:00, the first check
                // after 10:01:00 closes the connection.
                if (m_activeTime.TryGetValue(token, out time) && time.AddSeconds(m_offLineTime) < DateTime.Now)
                {
                    CloseClientSocket(token);
                }
            }
        }
    }
}
