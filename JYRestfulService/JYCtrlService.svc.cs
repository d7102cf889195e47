/*
 * Implements the control endpoints by checking mima against an appSettings value and returning
 * null on a mismatch. Command operations then hand their values to
 * EquipServer.CEquipServer.AddOprParam, filling zeros for whatever the route does not carry. Read
 * operations walk the static m_EquipInfo dictionary and copy each entry's m_equipnowmodel into a
 * CEquipNowInfo.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel;

namespace JYRestfulService
{
    // 注意: 使用“重构”菜单上的“重命名”命令，可以同时更改代码、svc 和配置文件中的类名“JYCtrlService”。
    // 注意: 为了启动 WCF 测试客户端以测试此服务，请在解决方案资源管理器中选择 JYCtrlService.svc 或 JYCtrlService.svc.cs，然后开始调试。
    public class JYCtrlService : IJYCtrlService
    {
        /// <summary>
        /// 访问密码是否正确，密码取自程序App.config的appSettings
        /// </summary>
        static bool CheckMima(string mima)
        {
            // Without the key every call is refused, including one whose mima is null, since null
            // == null would otherwise pass.
            string setting = ConfigurationManager.AppSettings["JYRestfulService.mima"];
            return setting != null && mima == setting;
        }

        public string DoWork()
        {
            return "JYCtlServices" + DateTime.Now;
        }
        public string EquipOprBasic(string oprtype, string unid, int io, string mima)
        {
            if (!CheckMima(mima))
            {
                return null;
            }
            // cnt, time1 and time2 are sent as 0 here; EquipOprOne passes only time1 and
            // EquipServerMore passes all three.
            EquipServer.CEquipServer.AddOprParam(oprtype, unid, io, 0, 0, 0);
            // The reply does not depend on AddOprParam, so a non-null string only confirms that
            // the mima matched.
            return string.Format("[unid][{0}][ok]", unid);
        }
        public string EquipOprOne(string oprtype, string unid, int io, int time1, string mima)
        {
            if (!CheckMima(mima))
            {
                return null;
            }
            EquipServer.CEquipServer.AddOprParam(oprtype, unid, io, 0, time1, 0);
            return string.Format("[unid][{0}][ok]", unid);
        }

        public string EquipServerMore(string oprtype, string unid, int io, int cnt, int time1, int time2, string mima)
        {
            if (!CheckMima(mima))
            {
                return null;
            }
            EquipServer.CEquipServer.AddOprParam(oprtype, unid, io, cnt, time1, time2);
            return string.Format("[unid][{0}][ok]", unid);
        }

        public List<CEquipNowInfo> AllEquipInfoNow(string mima)
        {
            if (CheckMima(mima))
            {
                List<CEquipNowInfo> lists = new List<CEquipNowInfo>();
                foreach (string key in EquipServer.CEquipServer.m_EquipInfo.Keys)
                {
                    try
                    {
                        CEquipNowInfo node = new CEquipNowInfo();
                        // An entry whose Copy throws, such as one with a null model or short
                        // arrays, is left out and the rest are still returned.
                        node.Copy(EquipServer.CEquipServer.m_EquipInfo[key].m_equipnowmodel);
                        lists.Add(node);
                    }
                    catch (System.Exception)
                    {

                    }
                }
                return lists;
            }
            else
            {
                return null;
            }
        }

        public List<string> AllEquipSNNow(string mima)
        {
            if (CheckMima(mima))
            {
                List<string> lists = new List<string>();
                foreach (string key in EquipServer.CEquipServer.m_EquipInfo.Keys)
                {
                    // Returns the dictionary keys, the same strings EquipInfoNow looks up as unid.
                    lists.Add(key);
                }
                return lists;
            }
            else
            {
                return null;
            }
        }

        public CEquipNowInfo EquipInfoNow(string unid, string mima)
        {
            if (!CheckMima(mima))
            {
                return null;
            }
            CEquipNowInfo info = new CEquipNowInfo();
            // An unknown unid yields an uncopied default instance rather than null, so null here
            // means only a wrong mima.
            if (EquipServer.CEquipServer.m_EquipInfo.ContainsKey(unid)) info.Copy(EquipServer.CEquipServer.m_EquipInfo[unid].m_equipnowmodel);
            return info;
        }

    }
}
