/*
 * Reads the auto-send dialog when its OK-result button is clicked: packs the AI, DI and DO
 * checkboxes into a bit mask and queues it, with the AI change amplitude and send interval, for
 * the selected equipment via AddOprParam.
 */
using System;
using System.Windows.Forms;

namespace welnovan.View
{
    public partial class FrmParam : Form
    {
        #region 窗体信息
        /// <summary>
        /// 构造函数
        /// </summary>
        public FrmParam()
        {
            InitializeComponent();
        }

        #endregion

        #region 设定参数
        /// <summary>
        /// 设定参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSet_Click(object sender, EventArgs e)
        {
            // Bit flags are AI=1, DI=2, DO=4; the default state (AI and DI checked) gives 3.
            int prtCfg = 0; 
            if (this.chkai.Checked)
            {
                prtCfg += 1;
            }
            if (this.chkdi.Checked)
            {
                prtCfg += 2;
            }
            if (this.chkdo.Checked)
            {
                prtCfg += 4;
            }

            // ToUInt16 throws on empty, non-numeric, negative or above-65535 text.
            int aivariable = System.Convert.ToUInt16(this.txtai.Text);
            int periodtime = System.Convert.ToUInt16(this.txtInverseTime.Text); 
            EquipServer.CEquipServer.AddOprParam("AutoSend", JYAppConfig.CAppInfo.SelEquip, 0, aivariable, periodtime, prtCfg);
        }
        #endregion
    }
}
