/*
 * Hosts the main window of a TCP equipment server: on first show it points the data layer at
 * SQLite, starts the log, parameter, database-queue and socket services, opens WCF and REST hosts,
 * docks one of four embedded panels and checks for a newer version on a BackgroundWorker. A thread
 * event from CJYDelegateThread redraws the equipment tree, marshalled onto the UI thread. Clicking
 * a connected device picks the panel from its channel counts. The host lists, the embedded forms
 * and the viewer processes are fields shared by startup, the click handlers and closing, which
 * stops the services and kills the processes.
 */
using System;
using JYDAL;
using EquipServer;
using SocketServer;
using System.Net.Sockets;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GalveBex;
using welnovan.Properties;
using System.Timers;
using System.Diagnostics;
using System.Threading;
using JYAppConfig;
using welnovan.View;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;

using ThreadState = System.Threading.ThreadState;
using System.Xml;

namespace welnovan
{
    public partial class FrmMain : Form
    { 
        public FrmMain()
        {
            InitializeComponent(); 
        }
        private void FrmMain_Load(object sender, EventArgs e)
        {
            // Subscribed in Load, ahead of the service starts in Shown; FormClosing removes the
            // same handler so the closed form is no longer invoked.
            CJYDelegateThread.EquipTreeThread += ShowThreadTree;
        }
        private void FrmMain_Shown(object sender, EventArgs e)
        {
            //启动SQLite数据库
            CDBHelp.ProviderType = JYDbUtility.DbProviderType.SQLite;
            // Index 2 (SQLite) of the default connection strings goes with this ProviderType and
            // DbProvider = 2 below; change all three together.
            CDBHelp.ConnStr = JYDbUtility.DbProviderInfo.dbDefaultConnStr[2];
            CSysConfig.DbProvider = 2;
            CSysConfig.DbConnStr = CDBHelp.ConnStr;

            //初始化系统日志
            GalveBex.CLogQueue.InitEvent();
            CSystemParam.Init();
            //数据库开启
            CDBQueue.InitEvent();
            //tcp服务器
            CSocketServer.InitEvent();
            // The port box is filled from CSysConfig.ServerPort only after the startup calls
            // above, and locked because the socket server is already running; btnStart unlocks it
            // when the server is stopped.
            txtServerPort.Text = Convert.ToString(CSysConfig.ServerPort);
            txtServerPort.ReadOnly = true;
            //WCF服务器
            ServiceStart();
            //界面启动
            frmdo32.TopLevel = false;
            // Each form needs TopLevel set to false before it can be added to Panel2 as a child
            // control; only frm888 starts visible and is the one docked at startup, while the
            // other three wait for a tree click.
            frmdo32.Visible = false;
            frmdo32.Dock = DockStyle.Fill;

            frm1616.TopLevel = false;
            frm1616.Visible = false;
            frm1616.Dock = DockStyle.Fill;

            frm816.TopLevel = false;
            frm816.Visible = false;
            frm816.Dock = DockStyle.Fill;

            frm888.TopLevel = false;
            frm888.Visible = true;
            frm888.Dock = DockStyle.Fill;

            splitCtlMain.Panel2.Controls.Add(frm888);
            //版本检测
            StartDoWork();
        } 
        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        { 
            // All shutdowns share one try, so an exception in one skips the calls after it;
            // killing the viewer processes below runs regardless.
            try
            {
                CJYDelegateThread.EquipTreeThread -= ShowThreadTree;
                GalveBex.CLogQueue.Close();
                CDBQueue.Close();
                CSocketServer.Close();
                ServiceClose();
            }
            catch (System.Exception ex)
            {

            }
            // Each process gets its own try, so one that has already exited and throws on Kill
            // does not stop the rest from being killed.
            foreach (Process p in listProcess)
            {
                try
                {
                    p.Kill();
                }
                catch (System.Exception ex)
                {

                }
            }
        }
        private void btnSetDB_Click(object sender, EventArgs e)
        {
            try
            {
                FrmDbConfig frm = new FrmDbConfig();
                frm.ShowDialog();
            }
            catch (System.Exception ex)
            {

            }
        }
        private void btnLog_Click(object sender, EventArgs e)
        {
            Process p = new Process();
            try
            {
                p.StartInfo.UseShellExecute = false;
                // The viewer path is built from the application base directory, not the working
                // directory; each click starts another instance and keeps it in listProcess so
                // FormClosing can kill it.
                p.StartInfo.FileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JYPlug-in", "TracerX-Viewer.exe");
                p.StartInfo.CreateNoWindow = true;
                p.Start();
                listProcess.Add(p);
            }
            catch (System.Exception ex)
            {

            }
        }
        private void btnStart_Click(object sender, EventArgs e)
        {

            // The button text is the running state: the designer sets 停止服务 because Shown already
            // started the server, and each branch flips it.
            if (btnStart.Text == "启动服务")
            {
                try
                {
                    CSysConfig.ServerPort = Convert.ToInt32(txtServerPort.Text);
                    CSocketServer.InitEvent();
                }
                catch (System.Exception ex)
                {
                    // A port that is not a number, out of range or in use starts nothing, and the
                    // button stays "启动服务".
                    MessageBox.Show(ex.Message, "Error");
                    return;
                }
                btnStart.Text = "停止服务";
                txtServerPort.ReadOnly = true;
                // Reached only after the new port parsed and the socket server started.
                CSystemParam.Config_SystemParam_Write();
            }
            else
            {
                btnStart.Text = "启动服务";
                txtServerPort.ReadOnly = false;
                CSocketServer.Close();
            }

          
        }
        private void btnHelp_Click(object sender, EventArgs e)
        {
            try
            {
                FrmHelp frm = new FrmHelp();
                // CHelp.helphtml is filled by bgwork_DoWork; while it is null or not a valid URI
                // the Uri constructor throws and no help window opens.
                frm.web.Url = new Uri(CHelp.helphtml);
                frm.Show();
            }
            catch (System.Exception ex)
            {

            }
        }
        private void treeMain_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                TreeNode node = e.Node;
                // Level 1 means a direct child of either root, 设备 or 未知设备; clicks on the roots are
                // ignored. Unknown-device nodes carry the remote endpoint as Tag, so they pass the
                // next check only if that text is also an equipment key.
                if (node.Level != 1)
                {
                    return;
                } 
                string sn = Convert.ToString(node.Tag);
                if (!CEquipServer.m_EquipInfo.ContainsKey(sn))
                {
                    return;
                }
                CAppInfo.SelEquip = sn;
                try
                {
                    AsyncSocketUserToken[] list = null;
                    AsyncSocketServer.AsyncSocketUserTokenList.CopyList(ref list);
                    // Every token whose SN matches redoes the choice, so with duplicates the last
                    // one wins; with no match Panel2 keeps its current form. Clear only detaches
                    // the forms, which are reused on later clicks.
                    for (int i = 0; i < list.Length; i++)
                    {
                        if (list[i].SN == CAppInfo.SelEquip)
                        {
                            sys_EquipUNIDModel model = list[i].m_EquipUNIDModel;
                            int ainum = model.ainum;
                            int dinum = model.dinum;
                            int donum = model.donum;
                            splitCtlMain.Panel2.Controls.Clear();
                            frm888.Visible = false;
                            frm816.Visible = false;
                            frm1616.Visible = false;
                            frmdo32.Visible = false;
                            // Examples: donum 20, or all three counts 0, gives frmdo32; donum 12
                            // gives frm1616; donum 8 with dinum 16 gives frm816; donum, dinum and
                            // ainum all 8 give frm888.
                            if (donum > 16 || (dinum == 0 && ainum == 0))
                            {
                                frmdo32.Visible = true;
                                splitCtlMain.Panel2.Controls.Add(frmdo32);
                            }
                            else if (donum > 8)
                            {
                                frm1616.Visible = true;
                                splitCtlMain.Panel2.Controls.Add(frm1616);
                            }
                            else if (dinum > 8 || ainum > 8)
                            {
                                frm816.Visible = true;
                                splitCtlMain.Panel2.Controls.Add(frm816);
                            }
                            else
                            {
                                frm888.Visible = true;
                                splitCtlMain.Panel2.Controls.Add(frm888);
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {

                }
                //更新数据
                CJYDelegateThread.EquipInfoThread();
                // These refresh calls sit outside the inner try, so they run even when no
                // connection matched or the panel switch threw.
                CJYDelegateThread.EquipAIThread();
                CJYDelegateThread.EquipDOThread();
                CJYDelegateThread.EquipDIThread();
            }
            catch (System.Exception ex)
            {

            }
        }
        FrmDO32 frmdo32 = new FrmDO32();
        Frm888 frm888 = new Frm888();
        Frm1616 frm1616 = new Frm1616();
        Frm816 frm816 = new Frm816();
        /// <summary>
        /// Viewer processes started by btnLog, killed in FormClosing.
        /// </summary>
        List<Process> listProcess = new List<Process>();        
        /// <summary>
        /// Open service hosts; ServiceStart refills these lists and ServiceClose empties them.
        /// </summary>
        List<ServiceHost> host = new List<ServiceHost>();
        List<WebServiceHost> webhost = new List<WebServiceHost>();
        //WCF
        private void ServiceStart()
        {
            // Each ServiceHost built from a Type takes its endpoints from the application
            // configuration for that service. Hosts left from an earlier call are closed and
            // dropped first, so repeated calls do not keep duplicates.
            Type[] sTypes = new Type[2] { typeof(JYWCFServer.JYCtrlService), typeof(JYWCFServer.JYDBService) };
            if (host != null)
            {
                foreach (ServiceHost s in host)
                {
                    s.Close();
                }
                host.Clear();
            }
            for (int i = 0; i < sTypes.Length; i++)
            {
                host.Add(new ServiceHost(sTypes[i]));
            }
            foreach (ServiceHost s in host)
            {
                s.Open();
            }
            // create rest 
            Type[] RTypes = new Type[1] { typeof(JYRestfulService.JYCtrlService) };
            if (webhost != null)
            {
                foreach (WebServiceHost w in webhost)
                {
                    w.Close();
                }
                webhost.Clear();
            }
            for (int i = 0; i < RTypes.Length; i++)
            {
                webhost.Add(new WebServiceHost(RTypes[i]));
            }
            // WebServiceHost derives from ServiceHost, so this loop opens the REST host the same
            // way.
            foreach (ServiceHost s in webhost)
            {
                s.Open();
            }
        }
        //服务结束
        private void ServiceClose()
        {
            if (host != null)
            {
                foreach (ServiceHost s in host)
                {
                    s.Close();
                }
                host.Clear();
            }
            if (webhost != null)
            {
                foreach (WebServiceHost w in webhost)
                {
                    w.Close();
                }
                webhost.Clear();
            }
        }
        private void ShowThreadTree()
        {
            // The event can be raised off the UI thread; Invoke runs the rebuild there and blocks
            // the caller until it finishes.
            Action act = new Action(ShowTreeList);
            if (this.InvokeRequired)
            {
                this.Invoke(act);
            }
            else
            {
                act();
            }
        }
        //显示界面
        private void ShowTreeList()
        {
            try
            {
                TreeNode nodeEquip = new TreeNode();
                nodeEquip.Text = "设备";
                TreeNode nodeUnknown = new TreeNode();
                nodeUnknown.Text = "未知设备";
                // The tree is rebuilt from scratch on every call: known equipment under 设备 from
                // the keys of m_EquipInfo, whether connected or not, and unmatched connections
                // under 未知设备.
                treeMain.Nodes.Clear();
                treeMain.Nodes.Add(nodeEquip);
                treeMain.Nodes.Add(nodeUnknown);
                foreach (string tag in CEquipServer.m_EquipInfo.Keys)
                {
                    TreeNode child = new TreeNode();
                    child.Text = tag;
                    child.ToolTipText = child.Text;
                    child.Tag = child.Text;
                    nodeEquip.Nodes.Add(child);
                }
                AsyncSocketUserToken[] list = null;
                AsyncSocketServer.AsyncSocketUserTokenList.CopyList(ref list);
                for (int i = 0; i < list.Length; i++)
                {
                    TreeNode child = new TreeNode();
                    // A connection goes to 未知设备 when its SN is empty or null, or when that SN is
                    // not an equipment key; one with a known SN gets no node here because the 设备
                    // branch already lists it. Unknown nodes are labelled and tagged with the
                    // remote endpoint.
                    if (list[i].SN == "" || list[i].SN == null)
                    {
                        child.Text = list[i].ConnectSocket.RemoteEndPoint.ToString();
                        child.ToolTipText = string.Format("连接时刻:{0}", list[i].ConnectTime.ToString());
                        child.Tag = child.Text;
                        nodeUnknown.Nodes.Add(child);
                    }
                    else
                    {
                        if (!CEquipServer.m_EquipInfo.ContainsKey(list[i].SN))
                        {
                            child.Text = list[i].ConnectSocket.RemoteEndPoint.ToString();
                            child.ToolTipText = string.Format("连接时刻:{0}", list[i].ConnectTime.ToString());
                            child.Tag = child.Text;
                            nodeUnknown.Nodes.Add(child);
                        }
                    }
                }
                // Sort orders every level by node text; ExpandAll then opens both branches.
                treeMain.Sort();
                treeMain.ExpandAll();
            }
            catch (System.Exception ex)
            {

            }
        }
        //检测版本所属
        private void StartDoWork()
        {
            // RunWorkerAsync throws while the worker is busy, so a call during a running check is
            // ignored.
            if (!bgwork.IsBusy)
            {
                bgwork.RunWorkerAsync();
            }
        }
        private void bgwork_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }
        private void bgwork_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Runs on a thread-pool thread and only sets CHelp fields; the UI reacts in
                // bgwork_RunWorkerCompleted. With XmlResolver null, external DTDs and entities are
                // not fetched.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                CHelp.UpdateURI = Resources.Configxml;
                // Load treats the string as a URI or file path.
                xmlDoc.Load(CHelp.UpdateURI);
                XmlNode appNode = xmlDoc.DocumentElement;
                // The root must be App with Product, Ver and html attributes; a missing attribute
                // throws before any assignment, and the catch leaves the version fields unchanged.
                if (appNode.Name.Trim().Equals("App"))
                {
                    string Product = appNode.Attributes["Product"].Value;
                    string Ver = appNode.Attributes["Ver"].Value;
                    string html = appNode.Attributes["html"].Value;
                    if (Product == CHelp.ProductName)
                    {
                        CHelp.UpdateVer = Ver;
                        CHelp.helphtml = html;
                        // Any difference flags an update, not only a higher version: Ver 1.0
                        // against ProductVer 1.1 also sets UpdateFlag.
                        if (Ver != CHelp.ProductVer)
                        {
                            CHelp.UpdateFlag = true;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
        }
        private void bgwork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs back on the UI thread; the prompt appears only when bgwork_DoWork set
            // UpdateFlag, and OK opens the html page read from the same XML.
            if (CHelp.UpdateFlag)
            {
                try
                {
                    if (MessageBox.Show(this, string.Format("最新版本为：【 {0} 】\r\n是否需要更新？", CHelp.UpdateVer), "版本更新", MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        FrmHelp frm = new FrmHelp();
                        frm.web.Url = new Uri(CHelp.helphtml);
                        frm.Show();
                    }
                }
                catch (System.Exception ex)
                {

                }
            }
        }


    }
}
