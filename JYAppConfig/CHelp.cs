/*
 * Keeps update settings in public static fields that any code may overwrite: the update source,
 * product name and version, an available version, help text and a flag.
 */
namespace JYAppConfig
{
    public class CHelp
    {
        //程序更新源地址
        public static string UpdateURI = "http://updates.example/AppUpdate/NetDAM/";
        //程序，更新版本,以后作为全局配置文件
        public static string ProductName = "jynetdam";
        public static string ProductVer = "0101_20160420";
        //可以更新的版本
        public static string UpdateVer = "";
        public static string helphtml = "";
        //更新标志
        public static bool UpdateFlag = false;

    }
}
