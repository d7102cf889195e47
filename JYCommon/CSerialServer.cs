/*
 * Owns the program's serial link: Open creates and configures the port, then received bytes flow
 * from the port's DataReceived event to an optional raw hook and into clientinfo, which cuts them
 * into frames. Close discards the port object, so the next Open builds a new one with the given
 * settings. Writes are silently dropped while no port exists.
 */
using System;
using System.IO.Ports;
/************************************
 * 串口服务器
 ***********************************/
namespace JYCommon
{
    public class CSerialServer : IDisposable
    {
        /// <summary>
        /// 通讯串口
        /// </summary>
        private SerialPort Comm;

        /// <summary>
        /// 接收数据完成标志
        /// </summary>
        private bool IsRcvOk = false;

        /// <summary>
        /// 接收的数据
        /// </summary>
        public SerialClientInfo clientinfo = new SerialClientInfo();

        /// <summary>
        /// 上次请求时间
        /// </summary>
        private DateTime prevRqTime = DateTime.Now;

        public CSerialServer()
        {

        }

        public void Dispose()
        {
            Close();
            if (Comm != null)
            {
                Comm.Dispose();
                Comm = null;
            }
        }

        /// <summary>
        /// Returns false without reconfiguring if the port is already open; Comm.Open can throw,
        /// for instance when the port name is missing or in use, and that exception reaches the
        /// caller.
        /// </summary>
        public bool Open(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            if (Comm == null)
            {
                Comm = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
            }

            if (Comm.IsOpen)
            {
                return false;
            }

            Comm.NewLine = System.Environment.NewLine;//回车换行
            Comm.RtsEnable = true;//启用 RTS 引脚
            // A short read timeout keeps a read from blocking long once the buffered bytes run
            // out.
            Comm.ReadTimeout = 10;  //10ms接收不到下一个字符时返回
            Comm.WriteTimeout = 1000;  //1s发送异常则返回
            Comm.DataReceived += comm_DataReceived;
            Comm.ReadBufferSize = 2 * 1024;   //读取缓冲区大小2K
            Comm.Open();
            return true;
        }

        public void Close()
        {
            try
            {
                if (Comm != null)
                {
                    if (Comm.IsOpen == true)
                    {
                        Comm.Close();
                    }
                    // Nulling here makes IsOpen report false and lets Open create a fresh port.
                    Comm = null;
                }
            }
            catch (Exception)
            {
            }
        }

        public bool IsOpen()
        {
            if (Comm == null) return false;
            else return Comm.IsOpen;
        }

        /// <summary>
        /// 发送（string）
        /// </summary>
        /// <param name="text"></param>
        public void Write(string text)
        {
            if (Comm == null)
            {
                return;
            }
            Comm.Write(text);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if (Comm == null)
            {
                return;
            }
            Comm.Write(buffer, offset, count);
        }

        public void Write(char[] buffer, int offset, int count)
        {
            if (Comm == null)
            {
                return;
            }
            Comm.Write(buffer, offset, count);
        }

        public void WriteLine(string text)
        {
            if (Comm == null)
            {
                return;
            }
            Comm.WriteLine(text);
        }

        /// <summary>
        /// 接收数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void comm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // SerialPort raises DataReceived on a worker thread, so the hook and frame handling
            // run off the UI thread; any exception ends this pass quietly.
            try
            {
                // Loops because more bytes can arrive while a chunk is being handled; each chunk
                // is sized from the count seen at that moment.
                while (Comm.BytesToRead > 0)
                {
                    int count = Comm.BytesToRead;
                    byte[] buffer = new byte[count];
                    int readnum = Comm.Read(buffer, 0, count);
                    if (CJYDelegateThread.SerialRcvThread != null)
                    {
                        // The raw hook sees every chunk, whole frames or not, before framing.
                        CJYDelegateThread.SerialRcvThread(buffer, readnum);
                    }
                    clientinfo.dealRcv(buffer, 0, readnum);
                }
            }
            catch (Exception)
            {
               
            }
        }
    }
}
