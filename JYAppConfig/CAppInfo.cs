/*
 * Holds the selected sub-device as one process-wide static string, empty at start.
 */
namespace JYAppConfig
{
    public static class CAppInfo
    {
        //选中的子设备
        public static string SelEquip = "";

    }
}
