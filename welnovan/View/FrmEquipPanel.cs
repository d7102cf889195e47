/*
 * Builds a borderless, scrolling panel with a group of AI labels, a group of DI labels and a group
 * of DO buttons, sized by the counts each subclass passes in. It subscribes to the static refresh
 * events of CJYDelegateThread. Each refresh looks up the selected device's model in
 * CEquipServer.m_EquipInfo on the UI thread and redraws one group. Clicking a DO button queues
 * OPEN or CLOSE for the selected device, depending on that channel's current bit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EquipServer;
using JYAppConfig;
using JYModel;

namespace welnovan.View
{
    /// <summary>
    /// 设备面板：按通道数排列AI、DI、DO，显示选中设备（CAppInfo.SelEquip）的当前数据
    /// </summary>
    public class FrmEquipPanel : Form
    {
        private Label lblInfo;
        private Button btnParam;
        /// <summary>
        /// These arrays are indexed by channel minus one, and an array is empty when its count is
        /// 0.
        /// </summary>
        private Label[] lblAI;
        private Label[] lblDI;
        private Button[] btnDO;

        public FrmEquipPanel(int ainum, int dinum, int donum)
        {
            FormBorderStyle = FormBorderStyle.None;
            FlowLayoutPanel panel = new FlowLayoutPanel() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            lblInfo = new Label() { Name = "lblInfo", AutoSize = true, Text = "SN:\r\nAI时间:" };
            btnParam = new Button() { Name = "btnParam", Text = "参数设置", Width = 90 };
            btnParam.Click += btnParam_Click;
            panel.Controls.Add(lblInfo);
            panel.Controls.Add(btnParam);
            lblAI = AddGroup(panel, "AI", ainum, i => new Label() { Name = "lblAI" + (i + 1), Width = 140, Text = "AI" + (i + 1) });
            lblDI = AddGroup(panel, "DI", dinum, i => new Label() { Name = "lblDI" + (i + 1), Width = 68, Text = "DI" + (i + 1), TextAlign = ContentAlignment.MiddleCenter });
            // Tag keeps the 1-based channel number that btnDO_Click sends as the IO.
            btnDO = AddGroup(panel, "DO", donum, i => new Button() { Name = "btnDO" + (i + 1), Width = 68, Text = "DO" + (i + 1), Tag = i + 1 });
            foreach (Button btn in btnDO)
            {
                btn.Click += btnDO_Click;
            }
            Controls.Add(panel);
            //订阅刷新
            CJYDelegateThread.EquipInfoThread += ShowThreadInfo;
            CJYDelegateThread.EquipAIThread += ShowThreadAI;
            CJYDelegateThread.EquipDIThread += ShowThreadDI;
            CJYDelegateThread.EquipDOThread += ShowThreadDO;
        }

        private static T[] AddGroup<T>(Control parent, string title, int count, Func<int, T> create) where T : Control
        {
            T[] items = new T[count];
            // A zero count adds no group box, so FrmDO32 shows only its DO group, and the refresh
            // loops skip the empty arrays.
            if (count == 0)
            {
                return items;
            }
            // A row holds four AI items or eight DI/DO items, at 30 px per row plus 25. So 16 AI
            // give 4 rows and 145 px, and 8 DI give 1 row and 55 px.
            GroupBox gbx = new GroupBox() { Text = title, Width = 620, Height = (title == "AI" ? (count + 3) / 4 : (count + 7) / 8) * 30 + 25 };
            FlowLayoutPanel flow = new FlowLayoutPanel() { Dock = DockStyle.Fill };
            for (int i = 0; i < count; i++)
            {
                items[i] = create(i);
                items[i].Height = 24;
                flow.Controls.Add(items[i]);
            }
            gbx.Controls.Add(flow);
            parent.Controls.Add(gbx);
            return items;
        }

        private static sys_EquipNowModel SelModel()
        {
            CEquipInfo info;
            // Returns null when the selected device is not in the map; every refresh and click
            // then does nothing.
            return CEquipServer.m_EquipInfo.TryGetValue(CAppInfo.SelEquip, out info) ? info.m_equipnowmodel : null;
        }

        private static bool Bit(int[] reg, int index)
        {
            // Each register element holds eight channels; for example, index 10 reads bit 2 of
            // reg[1].
            return ((reg[index / 8] >> (index % 8)) & 1) == 1;
        }

        //其他线程的刷新转到界面线程
        private void ShowThread(Action<sys_EquipNowModel> act)
        {
            // BeginInvoke needs a window handle, and refreshes raised after the panel is disposed
            // must not touch its controls.
            if (!IsHandleCreated || IsDisposed)
            {
                return;
            }
            Action show = () =>
            {
                // The model is read when the delegate runs on the UI thread, so it reflects the
                // selection at that moment.
                sys_EquipNowModel model = SelModel();
                if (model != null)
                {
                    act(model);
                }
            };
            if (InvokeRequired)
            {
                // BeginInvoke does not wait, so drawing does not block the thread that raised the
                // event.
                BeginInvoke(show);
            }
            else
            {
                show();
            }
        }

        private void ShowThreadInfo()
        {
            ShowThread(m => lblInfo.Text = string.Format("SN:{0}  IP:{1}\r\nAI时间:{2}  DI时间:{3}  DO时间:{4}", m.SN, m.ip, m.AITime, m.DITime, m.DOTime));
        }

        private void ShowThreadAI()
        {
            ShowThread(m =>
            {
                for (int i = 0; i < lblAI.Length; i++)
                {
                    lblAI[i].Text = string.Format("AI{0}: {1}", i + 1, m.regai[i]);
                }
            });
        }

        private void ShowThreadDI()
        {
            ShowThread(m =>
            {
                for (int i = 0; i < lblDI.Length; i++)
                {
                    lblDI[i].Text = string.Format("DI{0} {1}", i + 1, Bit(m.regdi, i) ? "闭合" : "断开");
                    lblDI[i].BackColor = Bit(m.regdi, i) ? Color.LimeGreen : Color.LightGray;
                }
            });
        }

        private void ShowThreadDO()
        {
            ShowThread(m =>
            {
                for (int i = 0; i < btnDO.Length; i++)
                {
                    btnDO[i].Text = string.Format("DO{0} {1}", i + 1, Bit(m.regdo, i) ? "开" : "关");
                    btnDO[i].BackColor = Bit(m.regdo, i) ? Color.LimeGreen : Color.LightGray;
                }
            });
        }

        //打开的通道关闭，关闭的通道打开
        private void btnDO_Click(object sender, EventArgs e)
        {
            sys_EquipNowModel model = SelModel();
            if (model == null)
            {
                return;
            }
            // For example, with regdo[0] at 0x02, DO2 finds bit 1 set and queues CLOSE on IO 2,
            // while DO1 queues OPEN on IO 1.
            int io = (int)((Button)sender).Tag;
            CEquipServer.AddOprParam(Bit(model.regdo, io - 1) ? "CLOSE" : "OPEN", CAppInfo.SelEquip, io, 0, 0, 0);
        }

        private void btnParam_Click(object sender, EventArgs e)
        {
            // The parameter window opens only while the selected device is in the map.
            if (SelModel() != null)
            {
                new FrmParam().Show();
            }
        }
    }

    /// <summary>
    /// Each subclass fixes the AI, DI and DO counts, in that order.
    /// </summary>
    public class Frm888 : FrmEquipPanel
    {
        public Frm888() : base(8, 8, 8) { }
    }

    public class Frm816 : FrmEquipPanel
    {
        public Frm816() : base(16, 16, 8) { }
    }

    public class Frm1616 : FrmEquipPanel
    {
        public Frm1616() : base(16, 16, 16) { }
    }

    public class FrmDO32 : FrmEquipPanel
    {
        public FrmDO32() : base(0, 0, 32) { }
    }
}
