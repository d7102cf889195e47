namespace JYCommon
{
    /// <summary>
    /// 多线程
    /// </summary>
    public static class CJYDelegateThread
    {

        /// <summary>
        /// 设备基本信息
        /// </summary>
        public delegate void BasicInfoDelegate();

        /// <summary>
        /// 网络参数
        /// </summary>
        public delegate void NetInfoDelegate();

        /// <summary>
        /// 串口参数
        /// </summary>
        public delegate void SerialInfoDelegate();

        /// <summary>
        /// Ping
        /// </summary>
        public delegate void PingDelegate();

        /// <summary>
        /// 串口接收数据
        /// </summary>
        /// <param name="info"></param>
        /// <param name="infolen"></param>
        public delegate void SerialRcvDelegate(byte[] info, int infolen);

        //定义实例
        public static BasicInfoDelegate BasicInfoThread;
        public static NetInfoDelegate NetInfoThread;
        public static SerialInfoDelegate SerialInfoThread;
        public static PingDelegate PingThread;
        /// <summary>
        /// This delegate receives each raw chunk before the frame parser sees it. infolen is the
        /// number of bytes actually read.
        /// </summary>
        public static SerialRcvDelegate SerialRcvThread;
    }
}
