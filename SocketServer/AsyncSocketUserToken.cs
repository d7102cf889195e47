/*
 * Keeps the state of one connection to one Modbus device, acting as the master: the socket, a
 * receive buffer, the send and receive event args, and three equipment models. Received bytes go
 * into ReceiveBuffer, and DealRcv splits them into replies through CModbus.DealMasterRcv and hands
 * each one to DealModbusReg. The caller calls DealSnd again and again; it paces requests and asks
 * RqSndInfo for the next one. Until a 20-register read reply gives an SN, only that identity read
 * is sent, at most once every 5 seconds; after that, queued operations from CEquipServer come
 * before the periodic AI and status reads. AsyncSocketUserTokenList keeps the live tokens under a
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using GalveBex;
using JYModel;
using System.Text;
using JYModbus;

namespace SocketServer
{
    public class AsyncSocketUserToken
    {
        /// <summary>
        /// An empty string means the device has not identified itself yet. RqSndInfo and
        /// DealModbusReg both check this, the first good 20-register reply sets it, and it is
        /// cleared on a mismatch or when the socket is reassigned.
        /// </summary>
        public string SN = "";
        static readonly TracerX.Logger Log = TracerX.Logger.GetLogger("操作");


        /// <summary>
        /// 连接服务器的套接字
        /// </summary>
        protected Socket m_connectSocket;

        /// <summary>
        /// 接收参数
        /// </summary>
        public SocketAsyncEventArgs ReceiveEventArgs;

        /// <summary>
        /// socket缓冲区
        /// </summary>
        protected byte[] m_asyncReceiveBuffer;

        /// <summary>
        /// Twice the size of the socket buffer, so bytes from several receives can pile up until
        /// DealRcv has enough to frame a whole reply.
        /// </summary>
        public DynamicBufferManager ReceiveBuffer;

        /// <summary>
        /// 发送参数
        /// </summary>
        public SocketAsyncEventArgs SendEventArgs;

        /// <summary>
        /// A snapshot copied from m_EquipNowModel each time the state is stored, and queued for the
        /// database next to it.
        /// </summary>
        public JYModel.sys_EquipHistoryModel m_EquipHistoryModel = new JYModel.sys_EquipHistoryModel();

        /// <summary>
        /// The live decoded state of the device (DI/DO bit bytes, AI values, channel counts,
        /// timestamps). Its AITime and AOTime also decide when RqSndInfo's reads fall due.
        /// </summary>
        public JYModel.sys_EquipNowModel m_EquipNowModel = new JYModel.sys_EquipNowModel();

        /// <summary>
        /// Filled by UpdateByte from the 20-register reply. Its sn, mbaddr, channel counts, aimode
        /// and aireturnnum drive all later requests and decoding.
        /// </summary>
        public EquipServer.sys_EquipUNIDModel m_EquipUNIDModel = new EquipServer.sys_EquipUNIDModel();

        public DateTime ConnectTime;

        /// <summary>
        /// Set when a socket is assigned and on each DealRcv call.
        /// </summary>
        DateTime PrevRcvTime;

        /// <summary>
        /// DealSnd measures its 50 ms and 1 s send gaps from this value.
        /// </summary>
        DateTime PrevSndTime;

        /// <summary>
        /// The time the first wait-code reply arrived; DealRcv compares against it to give up after
        /// 1 s.
        /// </summary>
        DateTime PrevWaitTime;

        /// <summary>
        /// Starts at construction time, so the first identity request on a new token waits up to 5
        /// s. It is not reset when a socket is assigned.
        /// </summary>
        DateTime PrevASKSNTime = DateTime.Now;

        /// <summary>
        /// True while the last parsed reply was a wait code, so a second wait code can be timed
        /// against PrevWaitTime.
        /// </summary>
        bool IsWait;


        /// <summary>
        /// The slave address used for polls and passed to DealMasterRcv. It is 0 until identified,
        /// then the device's address, or 254 when the device reports 0.
        /// </summary>
        int mbaddr;

        /// <summary>
        /// Once true, each later decoded reply is stored to CEquipServer and CDBQueue. It is set by
        /// the first AI reply, or at once when the device reports no AI channels.
        /// </summary>
        bool IsReadAI;
        /// <summary>
        /// Set by each decoded reply and cleared by each send. DealSnd waits up to 1 s for a reply
        /// before it sends again.
        /// </summary>
        bool IsRcvOk;

        #region 构造函数
        /// <summary>
        /// Both event args carry this token as UserToken so completion handlers can get back to it.
        /// The receive args use a fixed buffer of asyncReceiveBufferSize bytes.
        /// </summary>
        public AsyncSocketUserToken(int asyncReceiveBufferSize)
        {
            m_connectSocket = null;

            ReceiveBuffer = new DynamicBufferManager(asyncReceiveBufferSize * 2);

            ReceiveEventArgs = new SocketAsyncEventArgs();
            ReceiveEventArgs.UserToken = this;
            m_asyncReceiveBuffer = new byte[asyncReceiveBufferSize];
            ReceiveEventArgs.SetBuffer(m_asyncReceiveBuffer, 0, m_asyncReceiveBuffer.Length);
            SendEventArgs = new SocketAsyncEventArgs();
            SendEventArgs.UserToken = this;
        }
        #endregion

        #region 属性

        /// <summary>
        /// 连接服务器的Socket
        /// </summary>
        public Socket ConnectSocket
        {
            get { return m_connectSocket; }
            // Runs for a new socket and for null alike. It resets the buffer, the models, SN, the
            // address and the flags, so a pooled token starts clean each time.
            set
            {
                m_connectSocket = value;
                ReceiveBuffer.Clear();
                ReceiveEventArgs.AcceptSocket = m_connectSocket;
                if (m_connectSocket != null)
                {
                    PrevRcvTime = DateTime.Now;
                    // Moving the last send time 600 s back lets DealSnd's 50 ms and 1 s gaps pass
                    // on the very first call.
                    PrevSndTime = DateTime.Now.AddSeconds(-600);
                    ConnectTime = DateTime.Now;
                    CLogQueue.AddLog(LogType.debug, string.Format("新IP登录：{0}", m_connectSocket.RemoteEndPoint.ToString()));
                    // Makes the AI poll due 1 s from now: with CycleTime 30, AITime is now minus
                    // 29 and AITime plus 30 passes now after 1 s. RqSndInfo still needs
                    // aireturnnum above 0.
                    m_EquipNowModel.AITime = DateTime.Now.AddSeconds(-JYAppConfig.CSysConfig.CycleTime + 1);
                }
                // Refreshes the equipment tree whether a socket was attached or released.
                JYAppConfig.CJYDelegateThread.EquipTreeThread?.Invoke();

                m_EquipHistoryModel.Clear();
                m_EquipNowModel.Clear();

                m_EquipUNIDModel.sn = "";
                SN = "";
                IsWait = false;
                mbaddr = 0;
                IsReadAI = false;
            }

        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 清除释放资源
        /// </summary>
        public void DisConnect()
        {
            // Disconnect(true) leaves the socket usable again. A null socket is ignored.
            if (m_connectSocket != null)
            {
                m_connectSocket.Disconnect(true);
            }
        }


        /// <summary>
        /// Notes when a send completed; the value DealSnd measures its gap from is updated here
        /// too. The result is always true.
        /// </summary>
        public bool SendCompleted()
        {
            PrevSndTime = DateTime.Now;
            return true;
        }
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="buffer">发送缓冲区</param>
        /// <param name="offset">开始位置</param>
        /// <param name="count">数据长度</param>
        /// <returns>发送是否成功</returns>
        public bool SendInfo(byte[] buffer, int offset, int count)
        {
            // PrevSndTime is set before the attempt, so a failed send still holds back the next
            // one. Any exception from SendAsyncEvent comes back as false.
            bool result = true;

            try
            {
                PrevSndTime = DateTime.Now;
                result = AsyncSocketServer.SendAsyncEvent(ConnectSocket, SendEventArgs, buffer, offset, count);
            }
            catch (Exception)
            {
                result = false;
            }
            
            return result;
            
        }

        public bool SendInfo(string info)
        {
            // Encoding.Default is the platform's default encoding, so the bytes sent depend on the
            // host.
            byte[] buffer = Encoding.Default.GetBytes(info);
            return SendInfo(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Chooses the next request in order: identity read while SN is empty, then any queued
        /// operation, then the AI read, then the status read. It returns null when nothing is due.
        /// </summary>
        public CModbusReg RqSndInfo()
        {
            if (SN == "")
            {
                // Throttles identity requests to one every 5 seconds while unidentified.
                if (PrevASKSNTime.AddSeconds(5) > DateTime.Now)
                {
                    return null;
                }
                PrevASKSNTime = DateTime.Now;
                // Puts AITime 50 s back so AI reads come soon after identification, given
                // CycleTime does not exceed 50 s.
                m_EquipNowModel.AITime = DateTime.Now.AddSeconds(-50);
                // Reads 20 registers from 1000 at address 254; DealModbusReg parses a 20-register
                // reply as the identity record.
                return new CModbusReg(254, CModbusCode.CMBC_READ_AI_Regs, 1000, 20);
            }

            if (SN == "")
            {
                return null;
            }

            //发送操作命令
            EquipServer.COprParam code = EquipServer.CEquipServer.GetOprParam(SN);
            // A queued operation for this SN comes before the periodic reads. If AddModbusReg
            // returns null, nothing is sent this round.
            if (code != null) 
            {
                return AddModbusReg(code);
            }

            // The AI read is due when CycleTime has passed since AITime and the device reported AI
            // registers to return.
            if (m_EquipNowModel.AITime.AddSeconds(JYAppConfig.CSysConfig.CycleTime) < DateTime.Now && m_EquipUNIDModel.aireturnnum > 0)
            {
                // Marks a retry 5 s ahead in case no reply refreshes AITime: with CycleTime 30,
                // AITime becomes now minus 25 and falls due again after 5 s.
                m_EquipNowModel.AITime = DateTime.Now.AddSeconds(-JYAppConfig.CSysConfig.CycleTime + 5);
                // AI modes 2 and 3 are read from register 50; every other mode starts at register
                // 0.
                if (m_EquipUNIDModel.aimode == 2 || m_EquipUNIDModel.aimode == 3)
                {
                    return new CModbusReg(mbaddr, CModbusCode.CMBC_READ_AI_Regs, 50, m_EquipUNIDModel.aireturnnum, null, SN);
                }
                return new CModbusReg(mbaddr, CModbusCode.CMBC_READ_AI_Regs, 0, m_EquipUNIDModel.aireturnnum, null, SN);
            }

            // The status read (register 1000, 20 registers) comes when AOTime is stale. Write
            // replies push AOTime back 60 s to bring it on, and the identity parse in
            // DealModbusReg refreshes AOTime.
            if (m_EquipNowModel.AOTime.AddSeconds(JYAppConfig.CSysConfig.CycleTime) < DateTime.Now)
            {
                // Pushes the next AI poll to 1 s after this status read.
                m_EquipNowModel.AITime = DateTime.Now.AddSeconds(-JYAppConfig.CSysConfig.CycleTime + 1);
                return new CModbusReg(mbaddr, CModbusCode.CMBC_READ_AI_Regs, 1000, 20, null, SN);
            }

            return null;
        }

        /// <summary>
        /// Called over and over to pace traffic. Example: 30 ms after a send it skips; 500 ms with
        /// no reply it skips; 500 ms after a reply, or 1200 ms in any case, it sends whatever
        /// RqSndInfo returns.
        /// </summary>
        public void DealSnd()
        {
            if ((DateTime.Now - PrevSndTime).TotalMilliseconds < 50)
            {
                return;
            }
            if ((DateTime.Now - PrevSndTime).TotalMilliseconds < 1000 && IsRcvOk == false)
            {
                return;
            }
            CModbusReg mbreg = RqSndInfo();
            if (mbreg == null)
            {
                return;
            }

            // If the request cannot be encoded, nothing is sent and IsRcvOk keeps its value.
            byte[] buffer = CModbus.DealMasterSnd(mbreg);
            if (buffer == null)
            {
                return;
            }
            // Cleared before sending so the next request waits up to 1 s for this reply.
            IsRcvOk = false;
            // Logs under the remote endpoint until an SN is known, then under the SN. The other
            // log lines in this class use the same prefix.
            Log.Info(string.Format("{0}发送:{1}", SN == "" ? ConnectSocket.RemoteEndPoint.ToString() : SN, CMethord.ToHexString(buffer, 0, buffer.Length)));

            SendInfo(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// The first switch writes each reply into the models by function code. Write replies and
        /// unknown codes return early. The middle step stores the state once identified and AI data
        /// exists. The second switch tells the UI when this device is the selected one.
        /// </summary>
        public void DealModbusReg(CModbusReg mreg)
        {
            IsRcvOk = true;
            switch(mreg.code)
            {
                case CModbusCode.CMBC_READ_DO_Regs:
                    // Takes the bits only when the byte count fits donum: donum 10 gives (10+7)/8
                    // = 2 bytes.
                    if (mreg.regnum == (m_EquipUNIDModel.donum + 7) / 8)
                    {

                        for (int i = 0; i < mreg.regnum; i++)
                        {
                            m_EquipNowModel.regdo[i] = mreg.vbyte[i];
                        }
                        m_EquipNowModel.DOTime = DateTime.Now;
                    }
                    m_EquipNowModel.mbInfo = mreg.strinfo;
                    Log.Info(string.Format("{0}接收DO状态:{1}", (SN == "" ? ConnectSocket.RemoteEndPoint.ToString() : SN), mreg.strinfo));
                    break;

                case CModbusCode.CMBC_READ_DI_Regs:
                    // Same rule as the DO case, using dinum.
                    if (mreg.regnum == (m_EquipUNIDModel.dinum + 7) / 8)
                    {
                        for (int i = 0; i < mreg.regnum; i++)
                        {
                            m_EquipNowModel.regdi[i] = mreg.vbyte[i];
                        }
                        m_EquipNowModel.DITime = DateTime.Now;
                    }
                    m_EquipNowModel.mbInfo = mreg.strinfo;
                    Log.Info(string.Format("{0}接收DI状态:{1}", (SN == "" ? ConnectSocket.RemoteEndPoint.ToString() : SN), mreg.strinfo));
                    break;

                case CModbusCode.CMBC_READ_REGs:
                    Log.Info(string.Format("{0}接收保持寄存器信息状态:{1}", (SN == "" ? ConnectSocket.RemoteEndPoint.ToString() : SN), mreg.strinfo));
                    break;

                case CModbusCode.CMBC_READ_AI_Regs:
                    // A 20-register reply is taken as the identity and heartbeat record and parsed
                    // by UpdateByte.
                    if (mreg.regnum == 20)
                    {
                        Log.Info(string.Format("{0}接收心跳包状态:{1}", (SN == "" ? ConnectSocket.RemoteEndPoint.ToString() : SN), mreg.strinfo));
                        if (m_EquipUNIDModel.UpdateByte(mreg.vbyte))
                        {
                            Log.Info(string.Format("{0}心跳包解析成功", (SN == "" ? ConnectSocket.RemoteEndPoint.ToString() : SN)));
                            // First identification on this connection: take the SN, queue a login
                            // event, publish the device and refresh the tree.
                            if (SN == "")
                            {
                                SN = m_EquipUNIDModel.sn;
                                string log = string.Format("设备登录[SN:{0}] [型号:{1}][addr: {2}][ai 模式:{3}] [ai {4}][di {5}][do {6}][ao{7}] [{8}].",
                                    m_EquipUNIDModel.sn,
                                    m_EquipUNIDModel.PRODUCTID,
                                    m_EquipUNIDModel.mbaddr,
                                    EquipServer.sys_EquipUNIDModel.GetAIMode(m_EquipUNIDModel.aimode),
                                    m_EquipUNIDModel.ainum,
                                    m_EquipUNIDModel.dinum,
                                    m_EquipUNIDModel.donum,
                                    m_EquipUNIDModel.aonum,
                                    m_connectSocket.RemoteEndPoint.ToString());
                                //添加新设备
                                JYModel.sys_EventInfoModel m_EventInfoModel = new JYModel.sys_EventInfoModel("登录", "设备登录",
                                    string.Format("Equip_{0}", SN),
                                    log,
                                    DateTime.Now, log);


                                JYDAL.CDBQueue.AddQueue(m_EventInfoModel);
                                CLogQueue.AddLog(LogType.debug, log);

                                // Puts AITime 60 s back so the first AI poll falls due soon after
                                // login.
                                m_EquipNowModel.AITime = DateTime.Now.AddSeconds(-60);
                                m_EquipNowModel.SN = SN;
                                m_EquipNowModel.ip = m_connectSocket.RemoteEndPoint.ToString();
                                EquipServer.CEquipServer.UpdateEquipInfo(m_EquipNowModel);

                                JYAppConfig.CJYDelegateThread.EquipTreeThread?.Invoke();
                            }

                            // A different SN on the same connection is logged as an abnormal
                            // login. SN is cleared so identification starts over, and the break
                            // skips copying this record.
                            if (SN != m_EquipUNIDModel.sn)//设备切换
                            {
                                string log = string.Format("设备异常登录[SN:{0}] [型号:{1}][addr: {2}][ai 模式:{3}] [ai {4}][di {5}][do {6}][ao{7}] [{8}].",
                                    m_EquipUNIDModel.sn,
                                    m_EquipUNIDModel.PRODUCTID,
                                    m_EquipUNIDModel.mbaddr,
                                    EquipServer.sys_EquipUNIDModel.GetAIMode(m_EquipUNIDModel.aimode),
                                    m_EquipUNIDModel.ainum,
                                    m_EquipUNIDModel.dinum,
                                    m_EquipUNIDModel.donum,
                                    m_EquipUNIDModel.aonum,
                                    m_connectSocket.RemoteEndPoint.ToString());
                                JYModel.sys_EventInfoModel m_EventInfoModel = new JYModel.sys_EventInfoModel("登录", "设备登录异常",
                                    string.Format("Equip_{0}_{1}", m_EquipUNIDModel.sn, SN),
                                    string.Format("设备[{0}][{1}]登录，异常SN{2}", m_EquipUNIDModel.sn, m_connectSocket.RemoteEndPoint.ToString(), SN),
                                    DateTime.Now, string.Format("设备[{0}][{1}]登录，异常SN{2}", m_EquipUNIDModel.sn, m_connectSocket.RemoteEndPoint.ToString(), SN));

                                JYDAL.CDBQueue.AddQueue(m_EventInfoModel);
                                CLogQueue.AddLog(LogType.debug, log);

                                SN = "";
                                JYAppConfig.CJYDelegateThread.EquipTreeThread?.Invoke();
                                break;
                            }
                            // A device with no AI channels is marked as read so its state is
                            // stored without AI polls.
                            if (m_EquipUNIDModel.ainum == 0)
                            {
                                IsReadAI = true;
                                m_EquipNowModel.AITime = DateTime.Now;
                            }
                            mbaddr = m_EquipUNIDModel.mbaddr;
                            // An address of 0 from the device is replaced with 254 for later
                            // requests and reply checks.
                            if (mbaddr == 0)
                            {
                                mbaddr = 254;
                            }
                            // Copies 4 bytes each of DI and DO bits, which is 32 channels, from
                            // the identity record.
                            for (int i = 0; i < 4; i++)
                            {
                                m_EquipNowModel.regdi[i] = m_EquipUNIDModel.regdi[i];
                                m_EquipNowModel.regdo[i] = m_EquipUNIDModel.regdo[i];
                            }
                            m_EquipNowModel.ainum = m_EquipUNIDModel.ainum;
                            m_EquipNowModel.dinum = m_EquipUNIDModel.dinum;
                            m_EquipNowModel.donum = m_EquipUNIDModel.donum;
                            m_EquipNowModel.aonum = m_EquipUNIDModel.aonum;
                            m_EquipNowModel.IsInverse = (m_EquipUNIDModel.IsInverse == true ? 1 : 0);
                            m_EquipNowModel.equiptype = m_EquipUNIDModel.PRODUCTID.ToString();

                            // Fresh timestamps; resetting AOTime means the status read is not due
                            // again until CycleTime has passed.
                            m_EquipNowModel.DITime = DateTime.Now;
                            m_EquipNowModel.DOTime = DateTime.Now;
                            m_EquipNowModel.AOTime = DateTime.Now;
                        }
                    }
                    else if (mreg.regnum == m_EquipUNIDModel.aireturnnum)
                    {
                        // Mode 0 takes 2 bytes per channel at offset i*2.
                        if (m_EquipUNIDModel.aimode == 0)//无符号整数
                        {
                            for (int i = 0; i < m_EquipUNIDModel.ainum; i++)
                            {
                                m_EquipNowModel.regai[i] = CMethord.bytetos16(mreg.vbyte, i * 2);
                            }
                        }
                        else if (m_EquipUNIDModel.aimode == 1)//带符号整数
                        {
                            // Mode 1 takes 4 bytes per channel at offset i*4, byte order set by
                            // IsInverse.
                            for (int i = 0; i < m_EquipUNIDModel.ainum; i++)
                            {
                                m_EquipNowModel.regai[i] = CMethord.bytetolong(mreg.vbyte, i * 4, m_EquipUNIDModel.IsInverse);
                            }
                        }
                        else if (m_EquipUNIDModel.aimode == 2 || m_EquipUNIDModel.aimode == 3)//float
                        {
                            // Modes 2 and 3 decode 4-byte floats at offset i*4: for ainum 4 that
                            // reads offsets 0, 4, 8 and 12, 16 bytes in all.
                            for (int i = 0; i < m_EquipUNIDModel.ainum; i++)
                            {
                                m_EquipNowModel.regai[i] = CMethord.bytetofloat(mreg.vbyte, i * 4, m_EquipUNIDModel.IsInverse);
                            }
                        }
                        m_EquipNowModel.AITime = DateTime.Now;
                        IsReadAI = true;

                        Log.Info(string.Format("{0}接收AI状态:{1}", (SN == "" ? ConnectSocket.RemoteEndPoint.ToString() : SN), mreg.strinfo));
                    }
                    else
                    {
                        Log.Info(string.Format("{0}接收未知只读寄存器返回状态:{1}", (SN == "" ? ConnectSocket.RemoteEndPoint.ToString() : SN), mreg.strinfo));
                    }
                    m_EquipNowModel.mbInfo = mreg.strinfo;
                    break;

                case CModbusCode.CMBC_WRITE_DO_Reg:
                    // A single-coil reply updates the cached bit. regstart < 32 keeps the index
                    // within the 4 tracked bytes: regstart 10 is byte 1, bit 2.
                    if (mreg.regnum == 1 && mreg.regstart < 32)
                    {
                        if (mreg.vbyte[0] == 0xff)
                        {
                            m_EquipNowModel.regdo[mreg.regstart / 8] |= (byte)(1 << ((mreg.regstart & 0x7)));
                        }
                        else
                        {
                            m_EquipNowModel.regdo[mreg.regstart / 8] &= (byte)~(1 << ((mreg.regstart & 0x7)));
                        }
                    }
                    m_EquipNowModel.mbInfo = mreg.strinfo;
                    Log.Info(string.Format("{0}接收控制第{1}路DO返回状态:{2}", (SN == "" ? ConnectSocket.RemoteEndPoint.ToString() : SN), mreg.regstart + 1, mreg.strinfo));
                    break;

                case CModbusCode.CMBC_WRITE_MULTI_DO_Regs:
                    // Multi-coil and register writes push AOTime back 60 s so RqSndInfo's status
                    // read comes next, given CycleTime is at most 60 s. The return skips storing.
                    m_EquipNowModel.AOTime = DateTime.Now.AddSeconds(-60);
                    Log.Info(string.Format("{0}接收控制多DO返回状态:{1}", (SN == "" ? ConnectSocket.RemoteEndPoint.ToString() : SN), mreg.strinfo));
                    return;

                case CModbusCode.CMBC_WRITE_REG:
                    m_EquipNowModel.AOTime = DateTime.Now.AddSeconds(-60);
                    Log.Info(string.Format("{0}写单寄存器返回状态:{1}", (SN == "" ? ConnectSocket.RemoteEndPoint.ToString() : SN), mreg.strinfo));
                    return;

                case CModbusCode.CMBC_WRITE_REGs:
                    m_EquipNowModel.AOTime = DateTime.Now.AddSeconds(-60);
                    Log.Info(string.Format("{0}写多寄存器返回状态:{1}", (SN == "" ? ConnectSocket.RemoteEndPoint.ToString() : SN), mreg.strinfo));
                    return;

                default:
                    Log.Info(string.Format("{0}未知操作返回状态:{1}", (SN == "" ? ConnectSocket.RemoteEndPoint.ToString() : SN), mreg.strinfo));
                    
                    return;
            }
            // Nothing is stored or shown until the device is identified.
            if (SN == "")
            {
                return;
            }
            if (IsReadAI == true)
            {
                m_EquipNowModel.SN = SN;
                m_EquipNowModel.ip = m_connectSocket.RemoteEndPoint.ToString();
                // The history snapshot is copied before both models are queued, so the two records
                // match at this moment.
                m_EquipHistoryModel.Copy(m_EquipNowModel);
                EquipServer.CEquipServer.UpdateEquipInfo(m_EquipNowModel);
                JYDAL.CDBQueue.AddQueue(m_EquipNowModel);
                JYDAL.CDBQueue.AddQueue(m_EquipHistoryModel);
            }
            switch (mreg.code)
            {
                
                case CModbusCode.CMBC_READ_DO_Regs:
                    // UI delegates fire only for the device selected in the application.
                    if (JYAppConfig.CAppInfo.SelEquip == SN)
                    {
                        JYAppConfig.CJYDelegateThread.EquipDOThread?.Invoke();
                    }
                    break;

                case CModbusCode.CMBC_READ_DI_Regs:
                    if (JYAppConfig.CAppInfo.SelEquip == SN)
                    {
                        JYAppConfig.CJYDelegateThread.EquipDIThread?.Invoke();
                    }
                    break;

                case CModbusCode.CMBC_READ_AI_Regs:
                    // The identity reply holds both DI and DO bits, so both views refresh.
                    if (mreg.regnum == 20)//心跳包数据
                    {
                        if (JYAppConfig.CAppInfo.SelEquip == SN)
                        {
                            JYAppConfig.CJYDelegateThread.EquipDOThread?.Invoke();
                            JYAppConfig.CJYDelegateThread.EquipDIThread?.Invoke();
                        }
                    }
                    else if (mreg.regnum == m_EquipUNIDModel.aireturnnum)
                    {
                        if (JYAppConfig.CAppInfo.SelEquip == SN)
                        {
                            JYAppConfig.CJYDelegateThread.EquipAIThread?.Invoke();
                        }
                    }
                    break;

                case CModbusCode.CMBC_WRITE_DO_Reg:
                    if (JYAppConfig.CAppInfo.SelEquip == SN)
                    {
                        JYAppConfig.CJYDelegateThread.EquipDOThread?.Invoke();
                    }
                    break;
                default:
                    return;
            }

        }

        /// <summary>
        /// Frames as many replies as the buffer holds while more than 5 bytes wait. A null parse
        /// drops one byte and tries again. A wait code returns and leaves the bytes in place, and
        /// if the wait lasts over 1 s the buffer is cleared. A parsed reply is removed from the
        /// front and dispatched.
        /// </summary>
        public void DealRcv()
        {
            try
            {
                PrevRcvTime = DateTime.Now;
                while (ReceiveBuffer.DataCount > 5)
                {
                    byte[] data = ReceiveBuffer.GetBytes();
                    CModbusReg mreg = CModbus.DealMasterRcv(data, mbaddr);
                    if (mreg != null)
                    {
                        if (mreg.code == CModbusCode.CMBC_WAIT)
                        {
                            if (IsWait == false)
                            {
                                IsWait = true;
                                PrevWaitTime = DateTime.Now;
                            }
                            else
                            {
                                if (PrevWaitTime.AddSeconds(1) < DateTime.Now)
                                { 
                                    ReceiveBuffer.Clear(0);
                                    IsWait = false;
                                }
                            }
                            return;
                        }
                        else
                        {
                            IsWait = false;
                        }
                    }
                    if (mreg == null)
                    {
                        ReceiveBuffer.Clear(1);
                        continue;
                    }
                    else if(mreg.code != CModbusCode.CMBC_WAIT)
                    {
                        // Removes strinfo.Length / 2 bytes from the front: a 16-character strinfo
                        // drops 8 bytes.
                        ReceiveBuffer.Clear(mreg.strinfo.Length / 2);
                        DealModbusReg(mreg);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while parsing or dispatching is swallowed, and the buffer is
                // cleared with Clear(0).
                ReceiveBuffer.Clear(0);
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// Turns a queued operation into a request. Each known OprType queues a manual-operation
        /// event, logs it and calls WriteDO with the current mbaddr. Unknown types return null.
        /// </summary>
        public CModbusReg AddModbusReg(EquipServer.COprParam code)
        {
            CModbusReg modbusreg = new CModbusReg();

            switch (code.OprType)
            {
                case "OPEN":
                    JYModel.sys_EventInfoModel m_EventInfoModel_OPEN = new JYModel.sys_EventInfoModel("手动", "设备操作", string.Format("Equip_{0}", SN),
                    string.Format("打开{0}通道", code.IO),
                    DateTime.Now, String.Format("{0}手动打开{1}通道", SN, code.IO));
                    JYDAL.CDBQueue.AddQueue(m_EventInfoModel_OPEN);
                    Log.Info(String.Format("{0}手动打开{1}通道", SN, code.IO));
                    return WriteDO(code.OprType, mbaddr, code.IO, code.Cnt, code.Time1, code.Time2);

                case "CLOSE":
                    JYModel.sys_EventInfoModel m_EventInfoModel_CLOSE = new JYModel.sys_EventInfoModel("手动", "设备操作", string.Format("Equip_{0}", SN),
                    string.Format("关闭{0}通道", code.IO),
                    DateTime.Now, String.Format("{0}手动关闭{1}通道", SN, code.IO));

                    Log.Info(String.Format("{0}手动关闭{1}通道", SN, code.IO));
                    JYDAL.CDBQueue.AddQueue(m_EventInfoModel_CLOSE);
                    return WriteDO(code.OprType, mbaddr, code.IO, code.Cnt, code.Time1, code.Time2);

                case "DIR":
                    JYModel.sys_EventInfoModel m_EventInfoModel_DIR = new JYModel.sys_EventInfoModel("手动", "设备操作", string.Format("Equip_{0}", SN),
                    string.Format("反向{0}通道", code.IO),
                    DateTime.Now, String.Format("{0}手动反向{1}通道", SN, code.IO));

                    Log.Info(String.Format("{0}手动反向{1}通道", SN, code.IO));
                    JYDAL.CDBQueue.AddQueue(m_EventInfoModel_DIR);
                    return WriteDO(code.OprType, mbaddr, code.IO, code.Cnt, code.Time1, code.Time2);

                case "AOPEN":
                    JYModel.sys_EventInfoModel m_EventInfoModel_AOPEN = new JYModel.sys_EventInfoModel("手动", "设备操作", string.Format("Equip_{0}", SN),
                    "打开全部通道",
                    DateTime.Now, SN + "打开全部通道");
                    JYDAL.CDBQueue.AddQueue(m_EventInfoModel_AOPEN);
                    Log.Info(SN + "打开全部通道");
                    return WriteDO(code.OprType, mbaddr, code.IO, code.Cnt, code.Time1, code.Time2);

                case "ACLOSE":
                    JYModel.sys_EventInfoModel m_EventInfoModel_ACLOSE = new JYModel.sys_EventInfoModel("手动", "设备操作", string.Format("Equip_{0}", SN),
                    "关闭全部通道",
                    DateTime.Now, SN + "关闭全部通道");
                    JYDAL.CDBQueue.AddQueue(m_EventInfoModel_ACLOSE);
                    Log.Info(SN + "关闭全部通道");
                    return WriteDO(code.OprType, mbaddr, code.IO, code.Cnt, code.Time1, code.Time2);

                case "ADIR":
                    JYModel.sys_EventInfoModel m_EventInfoModel_ADIR = new JYModel.sys_EventInfoModel("手动", "设备操作", string.Format("Equip_{0}", SN),
                    "取反全部通道",
                    DateTime.Now, SN + "取反全部通道");
                    JYDAL.CDBQueue.AddQueue(m_EventInfoModel_ADIR);
                    Log.Info(SN + "取反全部通道");
                    return WriteDO(code.OprType, mbaddr, code.IO, code.Cnt, code.Time1, code.Time2);

                case "CLOSEONE":
                    JYModel.sys_EventInfoModel m_EventInfoModel_CLOSEONE = new JYModel.sys_EventInfoModel("手动", "设备操作", string.Format("Equip_{0}", SN),
                    string.Format("闪断{0}通道{1}", code.IO, code.Time1),
                    DateTime.Now, String.Format("{0}闪断{1}通道{2}", SN, code.IO, code.Time1));

                    Log.Info(String.Format("{0}闪断{1}通道{2}", SN, code.IO, code.Time1));
                    JYDAL.CDBQueue.AddQueue(m_EventInfoModel_CLOSEONE);
                    return WriteDO(code.OprType, mbaddr, code.IO, code.Cnt, code.Time1, code.Time2);

                case "OPENONE":
                    JYModel.sys_EventInfoModel m_EventInfoModel_OPENONE = new JYModel.sys_EventInfoModel("手动", "设备操作", string.Format("Equip_{0}", SN),
                    string.Format("闪闭{0}通道{1}", code.IO, code.Time1),
                    DateTime.Now, String.Format("{0}闪闭{1}通道{2}", SN, code.IO, code.Time1));

                    Log.Info(String.Format("{0}闪闭{1}通道{2}", SN, code.IO, code.Time1));
                    JYDAL.CDBQueue.AddQueue(m_EventInfoModel_OPENONE);
                    return WriteDO(code.OprType, mbaddr, code.IO, code.Cnt, code.Time1, code.Time2);

                case "OPRMORE":
                    JYModel.sys_EventInfoModel m_EventInfoModel_OPRMORE = new JYModel.sys_EventInfoModel("手动", "设备操作", string.Format("Equip_{0}", SN),
                    string.Format("周期操作{0}通道{1}_{2}", code.IO, code.Time1, code.Time2),
                    DateTime.Now, String.Format("{0}周期操作{1}通道{2}_{3}", SN, code.IO, code.Time1, code.Time2));

                    Log.Info(String.Format("{0}周期操作{1}通道{2}_{3}", SN, code.IO, code.Time1, code.Time2));
                    JYDAL.CDBQueue.AddQueue(m_EventInfoModel_OPRMORE);
                    return WriteDO(code.OprType, mbaddr, code.IO, code.Cnt, code.Time1, code.Time2);

                case "AutoSend":
                    JYModel.sys_EventInfoModel m_EventInfoModel_AutoSend = new JYModel.sys_EventInfoModel("手动", "设备操作", string.Format("Equip_{0}", SN),
                    string.Format("自动回传{0}_{1}_{2}", code.Cnt, code.Time1, code.Time2),
                    DateTime.Now, String.Format("{0}设置自动回传{1}_{2}_{3}", SN, code.Cnt, code.Time1, code.Time2));

                    Log.Info(String.Format("{0}设置自动回传{1}_{2}_{3}", SN, code.Cnt, code.Time1, code.Time2));
                    JYDAL.CDBQueue.AddQueue(m_EventInfoModel_AutoSend);
                    return WriteDO(code.OprType, mbaddr, code.IO, code.Cnt, code.Time1, code.Time2);

                // STATUS sends no write, since WriteDO returns null for it. Setting AOTime back
                // CycleTime makes RqSndInfo's status read due on a later call.
                case "STATUS":
                    JYModel.sys_EventInfoModel m_EventInfoModel_STATUS = new JYModel.sys_EventInfoModel("手动", "设备操作", string.Format("Equip_{0}", SN),
                    "查询状态",
                    DateTime.Now, String.Format("{0}不支持的操作", SN));
                    JYDAL.CDBQueue.AddQueue(m_EventInfoModel_STATUS);
                    m_EquipNowModel.AOTime = DateTime.Now.AddSeconds(-JYAppConfig.CSysConfig.CycleTime);
                    return WriteDO(code.OprType, mbaddr, code.IO, code.Cnt, code.Time1, code.Time2);

                default:
                    return null;
            }
        }
        /// <summary>
        /// io is a 1-based channel number. Single-coil types write coil io - 1. The ALL types cover
        /// donum coils from 0 in packed bytes. The timed types write 16-bit registers in a block of
        /// 5 per channel. Ints are cast to ushort without a check.
        /// </summary>
        public CModbusReg WriteDO(string oprtype, int addr, int io, int cnt, int time1, int time2)
        {
            byte[] buffer = null;
            ushort[] code = new ushort[2];
            ushort[] code1 = new ushort[3];
            byte[] pvbyte = null;
            switch (oprtype)
            {
                case "OPEN":
                    buffer = new byte[2];
                    buffer[0] = 0xff;
                    buffer[1] = 0;
                    // The coil value is 0xff,0 to switch on and 0x00,0 to switch off, and
                    // DealModbusReg reads byte 0 of the reply the same way.
                    return new CModbusReg(addr, CModbusCode.CMBC_WRITE_DO_Reg, io - 1, 1, buffer);

                case "CLOSE":
                    buffer = new byte[2];
                    buffer[0] = 0x00;
                    buffer[1] = 0;
                    return new CModbusReg(addr, CModbusCode.CMBC_WRITE_DO_Reg, io - 1, 1, buffer);

                case "DIR":
                    buffer = new byte[2];
                    // Writes the opposite of the cached bit: io 10 reads byte 1, bit 1, and sends
                    // 0x00 if it is set, otherwise 0xff.
                    buffer[0] = (byte)(((m_EquipNowModel.regdo[(io - 1) / 8] >> ((io - 1) & 0x7)) & 1) == 1 ? 0x00 : 0xff);
                    buffer[1] = 0;
                    return new CModbusReg(addr, CModbusCode.CMBC_WRITE_DO_Reg, io - 1, 1, buffer);

                case "ADIR":
                    // Inverts the cached bytes for donum coils: donum 12 gives 2 bytes. Bits
                    // beyond donum in the last byte are inverted too.
                    buffer = new byte[(m_EquipUNIDModel.donum + 7) / 8];
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        buffer[i] = (byte)~m_EquipNowModel.regdo[i];
                    }
                    return new CModbusReg(addr, CModbusCode.CMBC_WRITE_MULTI_DO_Regs, 0, m_EquipUNIDModel.donum, buffer);

                case "AOPEN":
                    buffer = new byte[(m_EquipUNIDModel.donum + 7) / 8];
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        buffer[i] = 0xff;
                    }
                    return new CModbusReg(addr, CModbusCode.CMBC_WRITE_MULTI_DO_Regs, 0, m_EquipUNIDModel.donum, buffer);

                case "ACLOSE":
                    buffer = new byte[(m_EquipUNIDModel.donum + 7) / 8];
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        buffer[i] = 0x00;
                    }
                    return new CModbusReg(addr, CModbusCode.CMBC_WRITE_MULTI_DO_Regs, 0, m_EquipUNIDModel.donum, buffer);

                case "CLOSEONE":
                    // Two registers from (io-1)*5+3, holding the value 4 and then time1: io 2
                    // writes registers 8 and 9.
                    code[0] = 4;
                    code[1] = (ushort)time1;
                    pvbyte = new byte[4];
                    CMethord.Convertu16Tobyte(ref pvbyte, 0, code[0]);
                    CMethord.Convertu16Tobyte(ref pvbyte, 2, code[1]);
                    return new CModbusReg(addr, CModbusCode.CMBC_WRITE_REGs, (io - 1) * 5 + 3, 2, pvbyte);

                case "OPENONE":

                    // Same layout as CLOSEONE, holding the value 2 and then time1.
                    code[0] = 2;
                    code[1] = (ushort)time1;
                    pvbyte = new byte[4];
                    CMethord.Convertu16Tobyte(ref pvbyte, 0, code[0]);
                    CMethord.Convertu16Tobyte(ref pvbyte, 2, code[1]);
                    return new CModbusReg(addr, CModbusCode.CMBC_WRITE_REGs, (io - 1) * 5 + 3, 2, pvbyte);

                case "OPRMORE":
                    // Three registers from (io-1)*5, holding cnt, time1 and time2: io 2 writes
                    // registers 5, 6 and 7.
                    code1[0] = (ushort)cnt;
                    code1[1] = (ushort)time1;
                    code1[2] = (ushort)time2;
                    pvbyte = new byte[6];
                    CMethord.Convertu16Tobyte(ref pvbyte, 0, code1[0]);
                    CMethord.Convertu16Tobyte(ref pvbyte, 2, code1[1]);
                    CMethord.Convertu16Tobyte(ref pvbyte, 4, code1[2]);
                    return new CModbusReg(addr, CModbusCode.CMBC_WRITE_REGs, (io - 1) * 5, 3, pvbyte);
                case "AutoSend":
                    // The same three values are written to the fixed registers 1006 to 1008, not
                    // to a channel's block.
                    code1[0] = (ushort)cnt;
                    code1[1] = (ushort)time1;
                    code1[2] = (ushort)time2;
                    pvbyte = new byte[6];
                    CMethord.Convertu16Tobyte(ref pvbyte, 0, code1[0]);
                    CMethord.Convertu16Tobyte(ref pvbyte, 2, code1[1]);
                    CMethord.Convertu16Tobyte(ref pvbyte, 4, code1[2]);
                    return new CModbusReg(addr, CModbusCode.CMBC_WRITE_REGs, 1006, 3, pvbyte);
                default:
                    return null;
            }
        }

        #endregion
    }

    /// <summary>
    /// Keeps the live tokens. Each operation locks the list itself, so callers on different threads
    /// see one consistent list.
    /// </summary>
    public class AsyncSocketUserTokenList
    {
        private List<AsyncSocketUserToken> m_list;

        public AsyncSocketUserTokenList()
        {
            m_list = new List<AsyncSocketUserToken>();
        }
        public void Add(AsyncSocketUserToken userToken)
        {
            lock (m_list)
            {
                m_list.Add(userToken);
            }
        }
        public void Remove(AsyncSocketUserToken userToken)
        {
            lock (m_list)
            {
                m_list.Remove(userToken);
            }
        }
        /// <summary>
        /// Gives back a snapshot array so callers can walk the tokens without holding the lock
        /// while others add or remove.
        /// </summary>
        public void CopyList(ref AsyncSocketUserToken[] array)
        {
            lock (m_list)
            {
                array = new AsyncSocketUserToken[m_list.Count];
                m_list.CopyTo(array);
            }
        }
        public void Clear()
        {
            lock (m_list)
            {
                m_list.Clear();
            }
        }

    }
}
