/*
 * Drives the WinForms views directly in the test process. Each test seeds CEquipServer with one
 * fake device, PANEL1, and opens a form. It then sets controls or clicks and checks the operation
 * queued for PANEL1 or the text the form shows. Find looks controls up by name through all nested
 * containers.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using EquipServer;
using JYAppConfig;
using JYDbUtility;
using JYModel;
using welnovan.View;
using Xunit;

namespace welnovan.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// Controls.Find searches children recursively; a missing name throws on [0] instead of
        /// returning null.
        /// </summary>
        static T Find<T>(Form frm, string name) where T : Control
        {
            return (T)frm.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Runs the click and closes the "Error" message box that it shows; false when none showed.
        /// </summary>
        static bool ClickPastError(Action click)
        {
            bool shown = false;
            // A Forms timer ticks on the UI thread only while a message loop runs, which during
            // this synchronous click means while the modal Error window is open. The handler
            // returns right after Close, so OpenForms is not enumerated after it changes.
            Timer timer = new Timer() { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form frm in Application.OpenForms)
                {
                    if (frm.Text == "Error")
                    {
                        shown = true;
                        timer.Stop();
                        frm.Close();
                        return;
                    }
                }
            };
            timer.Start();
            click();
            timer.Dispose();
            return shown;
        }

        static void SelectDevice(int regdo)
        {
            CEquipServer.Init();
            // DI byte 0x02 sets DI2 only, and regai[15] is what the panel shows as AI16.
            sys_EquipNowModel model = new sys_EquipNowModel() { SN = "PANEL1", ip = "127.0.0.1:5000" };
            model.regdi[0] = 0x02;
            model.regdo[0] = regdo;
            model.regai[15] = 1.5;
            CEquipServer.UpdateEquipInfo(model);
            CAppInfo.SelEquip = "PANEL1";
        }

        [Fact]
        public void PanelDOButtonQueuesOpenThenClose()
        {
            // With DO byte 0, channel 2 is off, so its button queues OPEN on IO 2. After reseeding
            // with 0x02, the same click queues CLOSE.
            SelectDevice(0);
            using (Frm888 frm = new Frm888())
            {
                frm.Show();
                Find<Button>(frm, "btnDO2").PerformClick();
                COprParam code = CEquipServer.GetOprParam("PANEL1");
                Assert.Equal("OPEN", code.OprType);
                Assert.Equal(2, code.IO);
                SelectDevice(0x02);
                Find<Button>(frm, "btnDO2").PerformClick();
                Assert.Equal("CLOSE", CEquipServer.GetOprParam("PANEL1").OprType);
            }
        }

        [Fact]
        public void PanelRefreshShowsTheSelectedDevice()
        {
            SelectDevice(0x01);
            using (Frm1616 frm = new Frm1616())
            {
                frm.Show();
                // The refresh events are raised on the thread that created the form, so the panel
                // needs no Invoke and updates its labels before the asserts.
                CJYDelegateThread.EquipInfoThread();
                CJYDelegateThread.EquipAIThread();
                CJYDelegateThread.EquipDIThread();
                CJYDelegateThread.EquipDOThread();
                Assert.Contains("SN:PANEL1  IP:127.0.0.1:5000", Find<Label>(frm, "lblInfo").Text);
                Assert.Equal("AI16: 1.5", Find<Label>(frm, "lblAI16").Text);
                // From DI byte 0x02, DI1 reads 断开 and DI2 reads 闭合. From DO byte 0x01, DO1 reads 开
                // and DO16 reads 关.
                Assert.Equal("DI1 断开", Find<Label>(frm, "lblDI1").Text);
                Assert.Equal("DI2 闭合", Find<Label>(frm, "lblDI2").Text);
                Assert.Equal("DO1 开", Find<Button>(frm, "btnDO1").Text);
                Assert.Equal("DO16 关", Find<Button>(frm, "btnDO16").Text);
            }
        }

        [Fact]
        public void FrmParamSetQueuesAutoSendWithItsFlags()
        {
            SelectDevice(0);
            using (FrmParam frm = new FrmParam())
            {
                frm.Show();
                // With AI unchecked, DO checked and a count of 9, the expected operation is
                // AutoSend with Cnt 9, Time1 300 and Time2 6.
                Find<CheckBox>(frm, "chkai").Checked = false;
                Find<CheckBox>(frm, "chkdo").Checked = true;
                Find<TextBox>(frm, "txtai").Text = "9";
                Find<Button>(frm, "btnSet").PerformClick();
                COprParam code = CEquipServer.GetOprParam("PANEL1");
                Assert.Equal("AutoSend", code.OprType);
                Assert.Equal(new[] { 9, 300, 6 }, new[] { code.Cnt, code.Time1, code.Time2 });
            }
        }

        [Fact]
        public void FrmDbConfigProviderChoiceFillsTheDefaultConnection()
        {
            using (FrmDbConfig frm = new FrmDbConfig())
            {
                frm.Show();
                // Picking a provider must load that provider's default connection string and
                // remark into the text boxes.
                Find<ComboBox>(frm, "cbxDbProviderType").SelectedIndex = (int)DbProviderType.PostgreSql;
                Assert.Equal(DbProviderInfo.dbDefaultConnStr[7], Find<TextBox>(frm, "txtDbConnStr").Text);
                Assert.Equal(DbProviderInfo.dbRemark[7], Find<RichTextBox>(frm, "txtRemark").Text);
                Find<ComboBox>(frm, "cbxDbProviderType").SelectedIndex = (int)DbProviderType.SqlServerCe;
                Assert.Equal(DbProviderInfo.dbDefaultConnStr[10], Find<TextBox>(frm, "txtDbConnStr").Text);
            }
        }

        [Fact]
        public void FrmDbConfigSaveWithAnEmptyNumberChangesNothing()
        {
            int port = CSysConfig.ServerPort;
            using (FrmDbConfig frm = new FrmDbConfig())
            {
                frm.Show();
                Find<TextBox>(frm, "txtServerPort0").Text = "61234";
                // One empty number must make Save show Error and keep every value, so the valid
                // port typed above is not applied either.
                Find<TextBox>(frm, "txtCycleTime").Text = "";
                Assert.True(ClickPastError(Find<Button>(frm, "btnSave").PerformClick));
                Assert.Equal(port, CSysConfig.ServerPort);
            }
        }

        [Fact]
        public void FrmMainStartWithABadPortStaysStopped()
        {
            // Not shown, so its Shown handler starts no servers; a hidden button's PerformClick does
            // nothing, so the click is raised as the button raises it.
            using (FrmMain frm = new FrmMain())
            {
                Button start = Find<Button>(frm, "btnStart");
                start.Text = "启动服务";
                Find<TextBox>(frm, "txtServerPort").Text = "abc";
                // OnClick is called by reflection to raise Click on the hidden button. The
                // non-numeric port must show Error and leave the start caption unchanged.
                MethodInfo onClick = typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.True(ClickPastError(() => onClick.Invoke(start, new object[] { EventArgs.Empty })));
                Assert.Equal("启动服务", start.Text);
            }
        }
    }
}
