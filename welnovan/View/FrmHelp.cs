/*
 * Shows one WebBrowser filling an 800 by 600 client area, held in the public field web for callers
 * to navigate.
 */
using System.Windows.Forms;

namespace welnovan.View
{
    /// <summary>
    /// 帮助与版本更新页面
    /// </summary>
    public class FrmHelp : Form
    {
        public WebBrowser web;

        public FrmHelp()
        {
            web = new WebBrowser();
            web.Dock = DockStyle.Fill;
            Controls.Add(web);
            ClientSize = new System.Drawing.Size(800, 600);
            Text = "帮助";
        }
    }
}
