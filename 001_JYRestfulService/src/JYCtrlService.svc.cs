using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace JYRestfulService
{
    // 注意: 使用“重构”菜单上的“重命名”命令，可以同时更改代码、svc 和配置文件中的类名“JYCtrlService”。
    // 注意: 为了启动 WCF 测试客户端以测试此服务，请在解决方案资源管理器中选择 JYCtrlService.svc 或 JYCtrlService.svc.cs，然后开始调试。
    public class JYCtrlService : IJYCtrlService
    {
        public string DoWork()
        {
            return "JYCtlServices" + DateTime.Now;
        }
        public string EquipOprBasic(string oprtype, string unid, int io)
        {
            EquipServer.CEquipServer.AddOprParam(oprtype, unid, io, 0, 0, 0);
            return string.Format("[unid][{0}][ok]", unid);
        }
        public string EquipOprOne(string oprtype, string unid, int io, int time1)
        {
            EquipServer.CEquipServer.AddOprParam(oprtype, unid, io, 0, time1, 0);
            return string.Format("[unid][{0}][ok]", unid);
        }

        public string EquipServerMore(string oprtype, string unid, int io, int cnt, int time1, int time2)
        {
            EquipServer.CEquipServer.AddOprParam(oprtype, unid, io, cnt, time1, time2);
            return string.Format("[unid][{0}][ok]", unid);
        }

        public List<CEquipNowInfo> AllEquipInfoNow(string mima)
        {
            if (mima == "CHANGE_ME_PASSWORD")
            {
                List<CEquipNowInfo> lists = new List<CEquipNowInfo>();
                foreach (string key in EquipServer.CEquipServer.m_EquipInfo.Keys)
                {
                    try
                    {
                        CEquipNowInfo node = new CEquipNowInfo();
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
            if (mima == "CHANGE_ME_PASSWORD")
            {
                List<string> lists = new List<string>();
                foreach (string key in EquipServer.CEquipServer.m_EquipInfo.Keys)
                {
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
            CEquipNowInfo info = new CEquipNowInfo();
            if (EquipServer.CEquipServer.m_EquipInfo.ContainsKey(unid)) info.Copy(EquipServer.CEquipServer.m_EquipInfo[unid].m_equipnowmodel);
            return info;
        }

    }
}
