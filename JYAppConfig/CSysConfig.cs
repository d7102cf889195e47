/*
 * Keeps server settings in static fields with built-in defaults and moves them to and from the
 * SystemParam section of an XML file through a CXMLConfig. Init reads the stored values over the
 * defaults, and Config_SystemParam_Write saves the current values back as strings. Both methods
 * swallow every exception.
 */
using System;
using System.Collections.Generic;
using GalveBex;

namespace JYAppConfig
{
    public static class CSysConfig
    {
        //数据类型 
        public static int DbProvider = 0;
        public static string DbConnStr;
        private static string despass = "ChangeMe";       

        //服务主机端口
        public static int ServerPort = 60000;
        //主机轮询间隔
        public static int CycleTime = 60;
        //最大连接数
        public static int ConnectMax = 100;
        //客户端最大堆栈数
        public static int StackMax = 2048;
        //设置离线时间（10分钟）
        public static int OffLineTime = 60 * 10;
    }

    public static class CSystemParam
    {
        public static CXMLConfig Config_SystemParam =
         new CXMLConfig(@"Config\JY_SYSConfig.xml", "SystemParam");
        public static void Init()
        {
            Config_SystemParam_Read();
        }

        public static void Config_SystemParam_Read()
        {
            try
            {
               // A missing key throws KeyNotFoundException here, so that field and every later one
               // keep their current values.
               Dictionary<string, string> dic = Config_SystemParam.getParams(null);
                CSysConfig.ServerPort = Convert.ToInt32(dic["ServerPort"]);
                CSysConfig.CycleTime = Convert.ToInt32(dic["CycleTime"]);
                // ToInt16 throws above 32767, for example 40000, so these three fields stay within
                // short range although they are int.
                CSysConfig.ConnectMax = Convert.ToInt16(dic["ConnectMax"]);
                CSysConfig.StackMax = Convert.ToInt16(dic["StackMax"]);
                CSysConfig.OffLineTime = Convert.ToInt16(dic["OffLineTime"]);              

            }
            catch (Exception)
            {
            }
        }

        public static void Config_SystemParam_Write()
        {
            try
            {
                // Appending to "" converts each int to text, under the same keys that Read
                // expects.
                Config_SystemParam.setParam("ServerPort", "" + CSysConfig.ServerPort);
                Config_SystemParam.setParam("CycleTime", "" + CSysConfig.CycleTime);
                Config_SystemParam.setParam("ConnectMax", "" + CSysConfig.ConnectMax);
                Config_SystemParam.setParam("StackMax", "" + CSysConfig.StackMax);
                Config_SystemParam.setParam("OffLineTime", "" + CSysConfig.OffLineTime);               
            }
            catch (Exception)
            { 
            
            }
           
        }
       

    }
}
