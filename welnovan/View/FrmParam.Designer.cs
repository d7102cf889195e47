namespace welnovan.View
{
    partial class FrmParam
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            this.gbxAutoSend = new System.Windows.Forms.GroupBox();
            this.label26 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.txtInverseTime = new System.Windows.Forms.TextBox();
            this.txtai = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.chkdo = new System.Windows.Forms.CheckBox();
            this.chkdi = new System.Windows.Forms.CheckBox();
            this.chkai = new System.Windows.Forms.CheckBox();
            this.btnSet = new System.Windows.Forms.Button();
            this.gbxAutoSend.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbxAutoSend
            // 
            this.gbxAutoSend.Controls.Add(this.label26);
            this.gbxAutoSend.Controls.Add(this.label25);
            this.gbxAutoSend.Controls.Add(this.txtInverseTime);
            this.gbxAutoSend.Controls.Add(this.txtai);
            this.gbxAutoSend.Controls.Add(this.label24);
            this.gbxAutoSend.Controls.Add(this.chkdo);
            this.gbxAutoSend.Controls.Add(this.chkdi);
            this.gbxAutoSend.Controls.Add(this.chkai);
            this.gbxAutoSend.Location = new System.Drawing.Point(12, 22);
            this.gbxAutoSend.Name = "gbxAutoSend";
            this.gbxAutoSend.Size = new System.Drawing.Size(341, 94);
            this.gbxAutoSend.TabIndex = 32;
            this.gbxAutoSend.TabStop = false;
            this.gbxAutoSend.Text = "自动回传";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(204, 70);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(125, 12);
            this.label26.TabIndex = 36;
            this.label26.Text = "默认0,代表不自动回传";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(113, 49);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(125, 12);
            this.label25.TabIndex = 35;
            this.label25.Text = "回传间隔时间（0.1s）";
            // 
            // txtInverseTime
            // 
            this.txtInverseTime.Location = new System.Drawing.Point(250, 46);
            this.txtInverseTime.Name = "txtInverseTime";
            this.txtInverseTime.Size = new System.Drawing.Size(79, 21);
            this.txtInverseTime.TabIndex = 34;
            this.txtInverseTime.Text = "300";
            // 
            // txtai
            // 
            this.txtai.Location = new System.Drawing.Point(250, 19);
            this.txtai.Name = "txtai";
            this.txtai.Size = new System.Drawing.Size(79, 21);
            this.txtai.TabIndex = 33;
            this.txtai.Text = "3";
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(113, 22);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(77, 12);
            this.label24.TabIndex = 32;
            this.label24.Text = "AI变化量幅度";
            // 
            // chkdo
            // 
            this.chkdo.AutoSize = true;
            this.chkdo.Location = new System.Drawing.Point(14, 65);
            this.chkdo.Name = "chkdo";
            this.chkdo.Size = new System.Drawing.Size(84, 16);
            this.chkdo.TabIndex = 2;
            this.chkdo.Text = "DO变化回传";
            this.chkdo.UseVisualStyleBackColor = true;
            // 
            // chkdi
            // 
            this.chkdi.AutoSize = true;
            this.chkdi.Checked = true;
            this.chkdi.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkdi.Location = new System.Drawing.Point(14, 43);
            this.chkdi.Name = "chkdi";
            this.chkdi.Size = new System.Drawing.Size(84, 16);
            this.chkdi.TabIndex = 1;
            this.chkdi.Text = "DI变化回传";
            this.chkdi.UseVisualStyleBackColor = true;
            // 
            // chkai
            // 
            this.chkai.AutoSize = true;
            this.chkai.Checked = true;
            this.chkai.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkai.Location = new System.Drawing.Point(14, 21);
            this.chkai.Name = "chkai";
            this.chkai.Size = new System.Drawing.Size(84, 16);
            this.chkai.TabIndex = 0;
            this.chkai.Text = "AI变化回传";
            this.chkai.UseVisualStyleBackColor = true;
            // 
            // btnSet
            // 
            this.btnSet.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSet.Location = new System.Drawing.Point(262, 142);
            this.btnSet.Name = "btnSet";
            this.btnSet.Size = new System.Drawing.Size(75, 23);
            this.btnSet.TabIndex = 33;
            this.btnSet.Text = "设定";
            this.btnSet.UseVisualStyleBackColor = true;
            this.btnSet.Click += new System.EventHandler(this.btnSet_Click);
            // 
            // FrmParam
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(376, 177);
            this.Controls.Add(this.btnSet);
            this.Controls.Add(this.gbxAutoSend);
            this.Name = "FrmParam";
            this.Text = "参数设置";
            this.gbxAutoSend.ResumeLayout(false);
            this.gbxAutoSend.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbxAutoSend;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.TextBox txtInverseTime;
        private System.Windows.Forms.TextBox txtai;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.CheckBox chkdo;
        private System.Windows.Forms.CheckBox chkdi;
        private System.Windows.Forms.CheckBox chkai;
        private System.Windows.Forms.Button btnSet;
    }
}
