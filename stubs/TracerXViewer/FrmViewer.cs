// Stand-in for the TracerX log viewer, a separate program that the window's 查看日志 button
// starts from JYPlug-in\: a window showing the newest file under the program's Logs/ folder.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace TracerXViewer
{
    public class FrmViewer : Form
    {
        [STAThread]
        public static void Main()
        {
            Application.Run(new FrmViewer());
        }

        public FrmViewer()
        {
            TextBox txtLog = new TextBox() { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };
            Controls.Add(txtLog);
            Size = new System.Drawing.Size(900, 500);
            Text = "TracerX-Viewer";
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "Logs");
            FileInfo newest = Directory.Exists(dir) ? new DirectoryInfo(dir).GetFiles().OrderBy(f => f.LastWriteTime).LastOrDefault() : null;
            if (newest == null)
            {
                txtLog.Text = "没有日志文件";
                return;
            }
            Text = "TracerX-Viewer - " + newest.Name;
            using (StreamReader reader = new StreamReader(new FileStream(newest.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                txtLog.Text = reader.ReadToEnd();
            }
        }
    }
}
