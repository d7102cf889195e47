/*
 * Holds one shared serial server instance, created when this class is first used.
 */
using JYModel;
using System.Windows.Forms;

namespace JYCommon
{
    public static class SysRun
    {
        public static CSerialServer svr = new CSerialServer();
    }
}
