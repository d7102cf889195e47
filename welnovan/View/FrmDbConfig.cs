/*
 * Shows, tests and saves the database and server settings kept in the static CSysConfig fields. On
 * load, CSystemParam reads the settings into those fields, and the form copies them into its
 * controls. Picking a provider fills the read-only connection box and the description from the
 * DbProviderInfo arrays, using the combo box position as the index. Test opens a connection built
 * from the current text and provider. Save parses the numeric boxes, copies everything back into
 * CSysConfig and has CSystemParam write it.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Windows.Forms;
using JYAppConfig;
using JYDbUtility;

namespace welnovan.View
{
    public class FrmDbConfig : Form
    {
        private IContainer components;
        private Label label13;
        private Label label12;
        private Label label11;
        private TextBox txtOffLineTime;
        private TextBox txtStackByte;
        private TextBox txtConnMax;
        private TextBox txtCycleTime;
        private TextBox txtServerPort0;
        private Label label4;
        private Label label10;
        private RichTextBox txtRemark;
        private Label label3;
        private TextBox txtDbConnStr;
        private Label label2;
        private Button btnSave;
        private Button btnTest;
        private Button btnDefault;
        private ComboBox cbxDbProviderType;
        private Label label1;
        private Label label5;
        private Label label6;

        public FrmDbConfig()
        {
            InitializeComponent();
        }

        // Methods
        private void btnDefault_Click(object sender, EventArgs e)
        {
            // Replaces the current connection text with the default for the selected provider.
            GetDefaultSet(cbxDbProviderType.SelectedIndex);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Convert.ToInt32 throws on empty or non-numeric text. All five are converted
                // before any CSysConfig field is set, so then nothing changes and nothing is written.
                int port = Convert.ToInt32(txtServerPort0.Text);
                int cycletime = Convert.ToInt32(txtCycleTime.Text);
                int connectmax = Convert.ToInt32(txtConnMax.Text);
                int stackmax = Convert.ToInt32(txtStackByte.Text);
                int offlinetime = Convert.ToInt32(txtOffLineTime.Text);
                // The saved provider is the combo box position, not its text, so reordering the
                // Items list changes what a stored value means.
                CSysConfig.DbProvider = cbxDbProviderType.SelectedIndex;
                CSysConfig.DbConnStr = txtDbConnStr.Text;
                CSysConfig.ServerPort = port;
                CSysConfig.CycleTime = cycletime;
                CSysConfig.ConnectMax = connectmax;
                CSysConfig.StackMax = stackmax;
                CSysConfig.OffLineTime = offlinetime;
                // Writes the configuration only after all seven fields have been set.
                CSystemParam.Config_SystemParam_Write();
            }
            catch (Exception exception)
            {
                // Conversion failures and write failures both end up here. A failed write can
                // leave CSysConfig already updated.
                MessageBox.Show(exception.Message, "Error");
            }
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            try
            {
                // DbProviderType is a byte enum, so an index of -1 becomes 255.
                using (DbConnection connection = DbUtility.CreateConnection(this.txtDbConnStr.Text,(DbProviderType)this.cbxDbProviderType.SelectedIndex))
                {
                    // The using block disposes the connection whether Open succeeds or throws. No
                    // query is run, so success only shows that the server accepted the connection.
                    connection.Open();
                }
                // Reached only when Open returned without throwing.
                MessageBox.Show("连接成功");
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Error");
            }
        }

        private void cbxDbProviderType_SelectedIndexChanged(object sender, EventArgs e)
        {
            GetDefaultSet(cbxDbProviderType.SelectedIndex);
        }

        /// <summary>
        /// Disposes the designer container only when called from Dispose(), not from the finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void FrmDbConfig_Load(object sender, EventArgs e)
        {
            // If reading or applying the configuration throws, the rest of the fields keep their
            // designer values.
            try
            {
                CSystemParam.Config_SystemParam_Read();
                // Setting SelectedIndex raises SelectedIndexChanged, which fills in the default
                // connection text. The next line must run after it so that the saved string
                // replaces that default.
                this.cbxDbProviderType.SelectedIndex = CSysConfig.DbProvider;
                this.txtDbConnStr.Text = CSysConfig.DbConnStr;
                // This line indexes dbRemark directly, without GetDefaultSet's fallback to 0, so
                // an unselected combo box (-1) throws here.
                txtRemark.Text = DbProviderInfo.dbRemark[cbxDbProviderType.SelectedIndex];
                this.txtServerPort0.Text = CSysConfig.ServerPort.ToString();
                this.txtCycleTime.Text = CSysConfig.CycleTime.ToString();
                this.txtConnMax.Text = CSysConfig.ConnectMax.ToString();
                this.txtStackByte.Text = CSysConfig.StackMax.ToString();
                this.txtOffLineTime.Text = CSysConfig.OffLineTime.ToString();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps a provider index to its default connection text and description. Any index below 0
        /// or past the last provider falls back to 0. This includes -1, which is what the combo box
        /// reports when nothing is selected.
        /// </summary>
        private void GetDefaultSet(int SelDbType)
        {
            if (SelDbType < 0)
            {
                SelDbType = 0;
            }
            // Only the length of dbDefaultConnStr is checked, and the same index is then used on
            // dbRemark. For example, index 12 becomes 0 and loads entry 0 of both arrays.
            if (SelDbType >= DbProviderInfo.dbDefaultConnStr.Length)
            {
                SelDbType = 0;
            }
            this.txtDbConnStr.Text = DbProviderInfo.dbDefaultConnStr[SelDbType];
            txtRemark.Text = DbProviderInfo.dbRemark[SelDbType];
        }

        /// <summary>
        /// The order of the combo box items defines the provider indices used by Save, Test and
        /// Load. SelectedIndexChanged is hooked here, so it already fires when Load sets the index.
        /// </summary>
        private void InitializeComponent()
        {
            this.label13 = new Label();
            this.label12 = new Label();
            this.label11 = new Label();
            this.txtOffLineTime = new TextBox();
            this.txtStackByte = new TextBox();
            this.txtConnMax = new TextBox();
            this.txtCycleTime = new TextBox();
            this.txtServerPort0 = new TextBox();
            this.label4 = new Label();
            this.label10 = new Label();
            this.txtRemark = new RichTextBox();
            this.label3 = new Label();
            this.txtDbConnStr = new TextBox();
            this.label2 = new Label();
            this.btnSave = new Button();
            this.btnTest = new Button();
            this.btnDefault = new Button();
            this.cbxDbProviderType = new ComboBox();
            this.label1 = new Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            base.SuspendLayout();
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(0x133, 0xec);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(0x59, 12);
            this.label13.TabIndex = 0x3e;
            this.label13.Text = "超时断开时间：";
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(0x133, 0xd1);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(0x59, 12);
            this.label12.TabIndex = 0x3d;
            this.label12.Text = "数据缓冲堆栈：";
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(0x133, 0xae);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(0x59, 12);
            this.label11.TabIndex = 60;
            this.label11.Text = "最大并发数量：";
            this.txtOffLineTime.Location = new System.Drawing.Point(0x192, 0xe9);
            this.txtOffLineTime.Name = "txtOffLineTime";
            this.txtOffLineTime.Size = new System.Drawing.Size(0x42, 0x15);
            this.txtOffLineTime.TabIndex = 0x3b;
            this.txtOffLineTime.Text = "600";
            this.txtStackByte.Location = new System.Drawing.Point(0x192, 0xce);
            this.txtStackByte.Name = "txtStackByte";
            this.txtStackByte.Size = new System.Drawing.Size(0x42, 0x15);
            this.txtStackByte.TabIndex = 0x3a;
            this.txtStackByte.Text = "4096";
            this.txtConnMax.Location = new System.Drawing.Point(0x192, 0xab);
            this.txtConnMax.Name = "txtConnMax";
            this.txtConnMax.Size = new System.Drawing.Size(0x42, 0x15);
            this.txtConnMax.TabIndex = 0x39;
            this.txtConnMax.Text = "100";
            this.txtCycleTime.Location = new System.Drawing.Point(0xa8, 0xce);
            this.txtCycleTime.Name = "txtCycleTime";
            this.txtCycleTime.Size = new System.Drawing.Size(0x4f, 0x15);
            this.txtCycleTime.TabIndex = 0x36;
            this.txtServerPort0.Location = new System.Drawing.Point(0xa8, 0xab);
            this.txtServerPort0.Name = "txtServerPort0";
            this.txtServerPort0.Size = new System.Drawing.Size(0x4f, 0x15);
            this.txtServerPort0.TabIndex = 50;
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(0x49, 0xd1);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(0x41, 12);
            this.label4.TabIndex = 0x2e;
            this.label4.Text = "扫描间隔：";
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(0x49, 0xae);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(0x59, 12);
            this.label10.TabIndex = 0x2b;
            this.label10.Text = "设备服务接口：";
            this.txtRemark.Location = new System.Drawing.Point(0x4e, 0x63);
            this.txtRemark.Name = "txtRemark";
            this.txtRemark.ReadOnly = true;
            this.txtRemark.Size = new System.Drawing.Size(430, 0x2c);
            this.txtRemark.TabIndex = 0x2a;
            this.txtRemark.Text = "";
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(7, 0x66);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(0x41, 12);
            this.label3.TabIndex = 0x29;
            this.label3.Text = "数据库说明";
            this.txtDbConnStr.Location = new System.Drawing.Point(0x4e, 0x24);
            this.txtDbConnStr.Multiline = true;
            this.txtDbConnStr.Name = "txtDbConnStr";
            this.txtDbConnStr.ReadOnly = true;
            this.txtDbConnStr.Size = new System.Drawing.Size(430, 0x39);
            this.txtDbConnStr.TabIndex = 40;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 0x24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(0x41, 12);
            this.label2.TabIndex = 0x27;
            this.label2.Text = "数据库连接";
            this.btnSave.Location = new System.Drawing.Point(0x1b1, 1);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(0x4b, 0x17);
            this.btnSave.TabIndex = 0x26;
            this.btnSave.Text = "保存配置";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.btnTest.Location = new System.Drawing.Point(0x14b, 1);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(0x4b, 0x17);
            this.btnTest.TabIndex = 0x25;
            this.btnTest.Text = "测试链接";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new EventHandler(this.btnTest_Click);
            this.btnDefault.Location = new System.Drawing.Point(0xe5, 1);
            this.btnDefault.Name = "btnDefault";
            this.btnDefault.Size = new System.Drawing.Size(0x4b, 0x17);
            this.btnDefault.TabIndex = 0x24;
            this.btnDefault.Text = "恢复默认";
            this.btnDefault.UseVisualStyleBackColor = true;
            this.btnDefault.Click += new EventHandler(this.btnDefault_Click);
            this.cbxDbProviderType.FormattingEnabled = true;
            this.cbxDbProviderType.Items.AddRange(new object[] { "SqlServer", "MySql", "SQLite", "Oracle", "ODBC", "OleDb", "Firebird", "PostgreSql", "DB2", "Informix", "SqlServerCe" });
            this.cbxDbProviderType.Location = new System.Drawing.Point(0x4d, 3);
            this.cbxDbProviderType.Name = "cbxDbProviderType";
            this.cbxDbProviderType.Size = new System.Drawing.Size(0x79, 20);
            this.cbxDbProviderType.TabIndex = 0x23;
            this.cbxDbProviderType.SelectedIndexChanged += new EventHandler(this.cbxDbProviderType_SelectedIndexChanged);
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0x41, 12);
            this.label1.TabIndex = 0x22;
            this.label1.Text = "数据库类型";
           
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(253, 209);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(17, 12);
            this.label5.TabIndex = 63;
            this.label5.Text = "秒";
            

            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(474, 236);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(17, 12);
            this.label6.TabIndex = 64;
            this.label6.Text = "秒";

            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(0x22b, 0x11e);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            base.Controls.Add(this.label13);
            base.Controls.Add(this.label12);
            base.Controls.Add(this.label11);
            base.Controls.Add(this.txtOffLineTime);
            base.Controls.Add(this.txtStackByte);
            base.Controls.Add(this.txtConnMax);
            base.Controls.Add(this.txtCycleTime);
            base.Controls.Add(this.txtServerPort0);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.label10);
            base.Controls.Add(this.txtRemark);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.txtDbConnStr);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.btnSave);
            base.Controls.Add(this.btnTest);
            base.Controls.Add(this.btnDefault);
            base.Controls.Add(this.cbxDbProviderType);
            base.Controls.Add(this.label1);
            base.Name = "FrmDbConfig";
            this.Text = "FrmDbConfig";
            base.Load += new EventHandler(this.FrmDbConfig_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
