/*
 * Starts the Windows Forms app on an STA thread with a Chinese UI culture and DevExpress skins
 * registered, then runs FrmMain until it closes.
 */
using System;
using System.Windows.Forms;

namespace welnovan
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Set before any form is built so resources load for zh-Hans.
            System.Threading.Thread.CurrentThread.CurrentUICulture =
           new System.Globalization.CultureInfo("zh-Hans");
            DevExpress.UserSkins.BonusSkins.Register();  //注册皮肤
            DevExpress.UserSkins.TouchSkins.Register();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmMain());
        }
    }
}
